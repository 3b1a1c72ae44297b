/*
 * A virtual ball in the subway graph, either waiting on a node or moving along an edge. Each step,
 * advance checks which of the two references is set and runs the matching routine.
 */
using UnityEngine;

public class BxSwVirtualBall
{
    public BxSwEdge m_edge; // edge where the ball is
    public float m_pos; // position in the edge
    public BxSwNode m_node; // in the case the ball is on a node (waiting), m_edge is null
    public float m_waited; // time elapsed in the node
    public GameObject m_linked;

    public BxSwVirtualBall()
    {

    }

    public void advance(float elapsed)
    {
        if (m_edge != null)
        {
            advanceEdge(elapsed);
        }
        else if (m_node != null)
        {
            advanceNode(elapsed);
        }
    }

    public void advanceEdge(float elapsed)
    {
        float prev = m_pos;
        m_pos += m_edge.m_speed * elapsed;
        
        foreach (BxSwVirtualBall b in m_edge.m_balls)
        {
            // The ball stays one diameter behind any ball ahead of it. Example with a diameter of
            // 1: the ball ahead is at 5.2, so a move to 4.6 is pulled back to 4.2.
            if (b != this && b.m_pos >= m_pos && b.m_pos - m_pos < Global.Physics.g_BallDiameter)
            {
                m_pos = b.m_pos - Global.Physics.g_BallDiameter;
            }
        }
        if (m_pos > m_edge.m_length)
        {
            // When the next node is full, the ball waits at the end of the edge.
            if (m_edge.m_out.IsFull())
            {
                m_pos = m_edge.m_length;
                m_edge.CheckSwitches(prev, m_pos);
            }
            else
            {
                m_edge.CheckSwitches(prev, m_pos);
                m_edge.BallGettingOut(this);
                m_edge.m_out.InsertBall(this);
                m_edge = null;
                m_pos = 0f;
            }
        }
        else
        {
            m_edge.CheckSwitches(prev, m_pos);
        }
    }

    public void advanceNode(float elapsed)
    {
        m_waited += elapsed;
        // Once the hold time has passed, the ball retries every step until a release clears
        // m_node.
        if (m_waited > m_node.m_holdTime)
        {
            m_node.TryReleaseBall(this);
        }
    }

}
