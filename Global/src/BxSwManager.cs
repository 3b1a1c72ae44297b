/*
 * Holds a graph of subway nodes and edges and steps the virtual balls that travel through it.
 * Setup code calls AddEntrance, AddExit, AddNode, LinkNodes or InitBallStack, and then Build;
 * until Build sets m_built, FixedUpdate does nothing. Each physics step advances every ball on its
 * edge or node, then calls each node's Update. Balls join m_balls through ReportNewBall when they
 * enter and leave it through ReportBallExit when an exit kicker takes them out. ResetSwitches
 * resyncs the table switches with ball positions, and DestroyBalls empties every ball list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

public class BxSwManager : MonoBehaviour
{
    protected bool m_built;
    protected List<BxSwNode> m_nodes = new List<BxSwNode>();
    protected List<BxSwEdge> m_edges = new List<BxSwEdge>();
    protected List<BxSwVirtualBall> m_balls = new List<BxSwVirtualBall>();


    public virtual void Build()
    {
        m_built = true;
    }

    float last_timestamp = 0.01f;

    void FixedUpdate()
    {
        // A paused game (timeScale 0) freezes the balls, and this check also keeps the division
        // below from dividing by zero.
        if (!m_built || Time.timeScale == 0)
        {
            return;
        }
        // Example: fixedDeltaTime 0.02 at timeScale 0.5 gives an elapsed value of 0.04 for this
        // step.
        DoStep(Time.fixedDeltaTime / Time.timeScale);
    }

    public void DoStep(float elapsed = 0.01f)
    {
        // Balls advance before node updates, so a node sees the positions of this step. A copy is
        // walked because a ball kicked out on its step leaves m_balls (ReportBallExit).
        foreach (BxSwVirtualBall vb in m_balls.ToArray())
        {
            vb.advance(elapsed);
        }
        foreach (BxSwNode n in m_nodes)
        {
            n.Update();
        }
    }

    /**********************
     *   BUILD INTERFACE
     **********************/

    public BxSwNode FindNode(string s)
    {
        // Returns the first node with this name, or null. AddEntrance and AddExit call it so that
        // an entrance and an exit on the same kicker share one node.
        foreach (BxSwNode nn in m_nodes)
        {
            if (nn.m_name == s)
            {
                return nn;
            }
        }
        return null;
    }

    public virtual BxSwNode AddEntrance(String kickerIn, int switchSlot = -1, bool destroyBall = true, String soundIn = "")
    {
        // The entrance needs a "Trigger" child under the named kicker, whereas AddExit looks up
        // the kicker object itself.
        GameObject kIn = GameObject.Find("Kickers/" + kickerIn + "/Trigger");
        if (kIn == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Cannot find SubWay kicker entrance " + kickerIn, 1);
            return null;
        }

        BxSwInput i = (BxSwInput)kIn.AddComponent("BxSwInput");
        if (i == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Cannot add SubWay Kicker Input behaviour to " + kickerIn, 1);
            return null;
        }

        i.m_swManager = this;
        i.m_DestroyBall = destroyBall;
        i.SetSound(soundIn);
        BxSwNode n = FindNode(kickerIn);
        if (n == null)
        {
            // A node created here holds one ball and has no hold time.
            n = AddNode(kickerIn, 0f, 1);
        }
        i.LinkToNode(n);
        // With the default -1 the node drives no table switch.
        i.m_nodeIn.m_switchSlot = switchSlot;

        return n;
    }


    public virtual BxSwNode AddExit(
        String kickerOut,
        [Optional, DefaultParameterValue(-1)]int solenoidSlot,
        [Optional, DefaultParameterValue(0.25f)]float releaseTime,
        [Optional, DefaultParameterValue(BxSwNode.SolenoidReleaseType.ON_RISING_EDGE)]BxSwNode.SolenoidReleaseType releaseType, 
        String soundOut = "")
    {
        GameObject kOut = GameObject.Find("Kickers/" + kickerOut);
        if (kOut == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Cannot find SubWay exit kicker " + kickerOut, 1);
            return null;
        }
        BxSwOutput o = (BxSwOutput)kOut.AddComponent("BxSwOutput");
        if (o == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Cannot add SubWay Kicker Output behaviour to " + kickerOut, 1);
            return null;
        }

        o.m_swManager = this;

        o.m_releaseTime = releaseTime;
        o.SetSound(soundOut);

        BxSwNode n = FindNode(kickerOut);
        if (n == null)
        {
            n = AddNode(kickerOut, 0f, 1);
        }
        o.LinkToNode(n);
        n.m_output = o;
        n.m_solenoidSlot = solenoidSlot;
        n.m_releaseType = releaseType;
        // The exit kicker's callback is registered with the table manager only for slots above
        // zero.
        if (solenoidSlot > 0)
        {
            BxTableManager.s_TableManager.AddSolenoidCallBack(solenoidSlot, o.SolenoidCallBack);
        }
        return n;
        
    }

    public virtual BxSwNode AddNode(string name = "", float holdTime = 0, int maxBalls = 1)
    {
        return this.AddNode<BxSwNode>(name, holdTime, maxBalls);
    }

    public virtual T AddNode<T>(string name = "", float holdTime = 0, int maxBalls = 1) where T : BxSwNode, new()
    {
        // The new() constraint lets callers build subclasses of BxSwNode. An empty name keeps the
        // "Node n" name given by the constructor.
        T n = new T();
        if (!name.Equals(String.Empty))
        {
            n.m_name = name;
        }
        n.m_holdTime = holdTime;
        n.m_maxBalls = maxBalls;
        m_nodes.Add(n);
        return n;
    }


    public virtual BxSwEdge LinkNodes(BxSwNode n1, BxSwNode n2, float crossingTime = 1f, float length = -1f)
    {
        BxSwEdge e = new BxSwEdge();
        e.m_in = n1;
        e.m_out = n2;
        // A negative length means the distance between the two node positions is used, so both
        // nodes need positions (set by LinkToNode) before linking. For example, nodes at (0,0,0)
        // and (3,4,0) give a length of 5.
        e.m_length = length < 0 ? (n1.m_position - n2.m_position).magnitude : length;
        e.SetCrossingTime(crossingTime);
        m_edges.Add(e);
        // The edge is registered at both ends; a node releases balls into m_out[OutEdge()].
        n1.m_out.Add(e);
        n2.m_in.Add(e);
        return e;
    }


    /// <summary>
    /// Joins an entrance kicker and an exit kicker with one edge. sw1 goes on the exit node, and
    /// sw2 to sw7 go along the edge, counting back from its far end. Any slot at 0 or below is
    /// skipped.
    /// </summary>
    public virtual BxSwNode InitBallStack(String inKickerName, String outKickerName,
        int entrySw = -1, int sw1 = -1, int sw2 = -1, int sw3 = -1, int sw4 = -1, int sw5 = -1, int sw6 = -1, int sw7 = - 1, int solIn = -1, int solOut = -1, float crossingTime = 1f)
    {
        BxSwNode incomingBalls = this.AddEntrance(inKickerName, entrySw);
        if (solIn > 0)
        {
            incomingBalls.SetSolenoidRelease(solIn, BxSwNode.SolenoidReleaseType.ON_RISING_EDGE);
        }
        BxSwNode exitingBalls = this.AddExit(outKickerName, solOut);
        if (sw1 > 0)
        {
            exitingBalls.m_switchSlot = sw1;
        }
        float sdMid = Global.Physics.g_BallDiameter * 0.5f;
        BxSwEdge e = this.LinkNodes(incomingBalls, exitingBalls, crossingTime);
        // Example with a ball diameter of 1 (sdMid 0.5) and an edge length of 10: sw2 sits at
        // 9.75, sw3 at 8.75 and sw4 at 7.75. Each switch receives sdMid as its third argument.
        // next shrinks even when a slot is skipped, so each switch keeps its own place.
        float next = e.m_length - sdMid*0.5f; // sd*0.5 is the radius
        if (sw2 > 0)
        {
            e.AddSwitch(sw2, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;
        if (sw3 > 0)
        {
            e.AddSwitch(sw3, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;

        if (sw4 > 0)
        {
            e.AddSwitch(sw4, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;
        if (sw5 > 0)
        {
            e.AddSwitch(sw5, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;
        if (sw6 > 0)
        {
            e.AddSwitch(sw6, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;
        if (sw7 > 0)
        {
            e.AddSwitch(sw7, next, sdMid);
        }
        next -= Global.Physics.g_BallDiameter;
        // The entrance node is returned, not the exit node.
        return incomingBalls;
    }

    public virtual void ReportNewBall(BxSwVirtualBall b)
    {
        m_balls.Add(b);
    }

    public virtual void ReportBallExit(BxSwVirtualBall b)
    {
        m_balls.Remove(b);   
    }


    public void AddBallOnNode(BxSwNode n)
    {
        if (n == null)
        {
            return;
        }
        BxSwVirtualBall b = new BxSwVirtualBall();
        // No IsFull check is made here, unlike in BxSwInput.TryInsertBall.
        n.InsertBall(b);
        ReportNewBall(b);
    }

    public void AddBallOnEdgeSwitch(BxSwEdge e, BxSwEdgeSwitch sw)
    {
        if (e == null)
        {
            return;
        }
        BxSwVirtualBall b = new BxSwVirtualBall();
        e.AddBallOnSwitch(sw, b);
        ReportNewBall(b);
    }

    public void ResetSwitches()
    {
        foreach (BxSwEdge e in m_edges)
        {
            foreach (BxSwEdgeSwitch sw in e.m_switches)
            {
                // A switch is on when any ball on its edge lies inside it. Nodes with a switch
                // slot follow whether they hold at least one ball.
                bool onV = false;
                foreach (BxSwVirtualBall b in e.m_balls)
                {
                    if (sw.IsInside(b.m_pos))
                    {
                        onV = true;
                        break;
                    }
                }
                BxTableManager.s_TableManager.SetSwitch(sw.m_switchSlot, onV);
            }
        }
        foreach (BxSwNode n in m_nodes)
        {
            if (n.m_switchSlot >= 0)
            {
                BxTableManager.s_TableManager.SetSwitch(n.m_switchSlot, n.m_balls.Count > 0);
            }
        }

    }
    /// <summary>
    /// Only the lists are emptied; no GameObject is destroyed and no switch changes state.
    /// </summary>
    public virtual void DestroyBalls()
    {
        foreach (BxSwEdge e in m_edges)
        {
            e.m_balls.Clear();
        }
        foreach (BxSwNode n in m_nodes) 
        {
            n.m_balls.Clear();
        }
        m_balls.Clear();
    }
    
}
