/*
 * A stop in the subway graph that queues virtual balls in arrival order, up to m_maxBalls. It
 * hands the oldest ball to its first outgoing edge, or to its exit kicker when it has no outgoing
 * edge. Balls call TryReleaseBall from advanceNode once they have waited longer than m_holdTime.
 * When a solenoid slot is set, a table callback records the solenoid state, and m_releaseType
 * compares it with the previous sampled state to decide whether this call releases. The node keeps
 * its table switch on while it holds a ball. Update and OutEdge are overridable hooks for
 * subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;


public class BxSwNode
{
    public float m_holdTime;
    public List<BxSwVirtualBall> m_balls;
    public List<BxSwEdge> m_in;
    public List<BxSwEdge> m_out;
    public String m_name;

    public Vector3 m_position;

    public int m_switchSlot = -1; // for the switchboard, activate when ball is on this node
    public int m_solenoidSlot = -1; // the solenoid than will release balls
    public int m_maxBalls = 1;
    public SolenoidReleaseType m_releaseType = SolenoidReleaseType.ON_RISING_EDGE;
    

    public BxSwOutput m_output;

    public enum SolenoidReleaseType {
        ALWAYS_WHEN_ON,
        ON_EDGE,
        ON_RISING_EDGE,
        ON_FAILING_EDGE
    };

    protected bool m_solState;
    private bool m_lastSolState;
    protected bool m_solRelease = true;

    protected AudioClip m_SolRealeaseSound;
    protected AudioSource m_audio;
    protected GameObject m_audioObj;

    public BxSwNode()
    {
        // The list capacity comes from the field default of 1; AddNode sets m_maxBalls only after
        // construction.
        m_balls = new List<BxSwVirtualBall>(m_maxBalls);
        m_in = new List<BxSwEdge>();
        m_out = new List<BxSwEdge>();
        m_name = "Node " + s_cpt++;
        m_audioObj = new GameObject();
        // Each node creates a child object under "TABLE/SUBWAY" to carry its sound, so that object
        // must exist whenever a node is built.
        m_audioObj.transform.parent = GameObject.Find("TABLE/SUBWAY").transform;
        m_audio = Global.Sound.AddAudioSourceToObject(m_audioObj);
    }

    public static int s_cpt = 0;

    public virtual void Update()
    {

    }

    public bool IsFull()
    {
        // Example: with m_maxBalls 1, a single held ball makes the node full.
        return m_balls.Count >= m_maxBalls;
    }

    public virtual void InsertBall(BxSwVirtualBall b)
    {
        b.m_node = this;
        b.m_waited = 0f;
        m_balls.Add(b);
        Utils.U3DP_Debug(Utils.DebugType.Log, "Ball inserted in " + m_name, 10);
        if (m_switchSlot >= 0)
        {
            BxTableManager.s_TableManager.SetSwitch(m_switchSlot, true);
        }
    }

    public virtual BxSwVirtualBall ExitingBall()
    {
        if (m_balls.Count == 0)
        {
            return null;
        }
        return m_balls[0];
    }

    public virtual bool TryReleaseBall(BxSwVirtualBall b)
    {
        if (m_out.Count == 0)
        {
            // With no outgoing edge, the node empties only through its exit kicker. It kicks here
            // only when no solenoid slot is set; otherwise BxSwOutput.SolenoidCallBack decides
            // when to kick.
            if (m_output != null && m_solenoidSlot < 0)
            {
                return m_output.KickOut();
            }
            else
            {
                return false;
            }
        }

        // Only the front ball of the queue may leave.
        if (b != ExitingBall())
        {
            return false;
        }
        if (m_solenoidSlot >= 0)
        {
            // Example for ON_RISING_EDGE: the last state is false and the state is true, so the
            // ball releases. On the next call the last state is true, so nothing releases even
            // while the solenoid stays on. The last state is updated only when a ball asks to
            // leave.
            switch (m_releaseType)
            {
                case SolenoidReleaseType.ALWAYS_WHEN_ON:
                    m_solRelease = m_solState;
                    break;
                case SolenoidReleaseType.ON_EDGE:
                    m_solRelease = m_solState != m_lastSolState;
                    break;
                case SolenoidReleaseType.ON_RISING_EDGE:
                    m_solRelease = m_solState == true && m_lastSolState == false;
                    break;
                case SolenoidReleaseType.ON_FAILING_EDGE:
                    m_solRelease = m_solState == false && m_lastSolState == true;
                    break;
            }
            m_lastSolState = m_solState;
        }
        else
        {
            m_solRelease = true;
        }
        if (!m_solRelease)
        {
            return false;
        }
        // if outgoing edge is not full, insert ball and pop in node
        if (!m_out[OutEdge()].IsFull())
        {
            m_balls.Remove(b);
            b.m_node = null;
            b.m_waited = 0f;
            m_out[OutEdge()].InsertBall(b);            
        }
        if (m_balls.Count <= 0 && m_switchSlot >= 0)
        {
            BxTableManager.s_TableManager.SetSwitch(m_switchSlot, false);
        }
        return true;
    }

    public virtual Int32 OutEdge()
    {
        return 0;
    }

    /// <summary>
    /// Removes the front ball with no edge or solenoid check; BxSwOutput uses it to take balls out
    /// of the graph.
    /// </summary>
    public virtual BxSwVirtualBall KickOut()
    {
        BxSwVirtualBall b = ExitingBall();
        if (b == null)
        {
            return null;
        }
        m_balls.Remove(b);
        b.m_node = null;
        b.m_waited = 0f;
        if (m_balls.Count <= 0 && m_switchSlot >= 0)
        {
            BxTableManager.s_TableManager.SetSwitch(m_switchSlot, false);
        }
        return b;
    }


    public void SetSolenoidRelease(
        [Optional, DefaultParameterValue(-1)]int solenoidSlot,
        [Optional, DefaultParameterValue(SolenoidReleaseType.ON_RISING_EDGE)]SolenoidReleaseType type)
    {

        if (solenoidSlot < 0)
        {
            return;
        }
        m_releaseType = type;
        m_solenoidSlot = solenoidSlot;
        // Both states start false, so the first time the solenoid turns on counts as a rising
        // edge.
        m_solState = false;
        m_lastSolState = false;
        if (m_SolRealeaseSound == null)
        {
            m_SolRealeaseSound = Global.Sound.GetDefaultSound("SubwaySolenoidRelease");
        }
        BxTableManager.s_TableManager.AddSolenoidCallBack(m_solenoidSlot, SolenoidCallBack);
    }

    private void SolenoidCallBack(int slot, bool state)
    {
        // Only the state is stored here; TryReleaseBall makes the release decision when a ball
        // next asks.
        m_solState = state;
        if (state && m_SolRealeaseSound != null)
        {
            m_audioObj.transform.position = m_position;
            m_audio.clip = m_SolRealeaseSound;
            m_audio.Play();
        }
    }

}
