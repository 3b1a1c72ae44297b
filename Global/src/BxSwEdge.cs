using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Middle object for graph, an edge links 2 nodes and keep track
/// of virtual balls on it. If two balls was to be injected in the same edge
/// the second one (in order of insertion) will be releases on the node
/// at the end of the edge with a request to create an physical ball on target.
/// </summary>
public class BxSwEdge
{
	public BxSwNode m_in;
	public BxSwNode m_out;
	public string m_name;
	public float m_length = 100.0f;		// length in millimeters
	public float m_speed = 0.01f;		// speed in millimeter per second
	public List<BxSwVirtualBall> m_balls = new List<BxSwVirtualBall>();

	public static int s_cpt = 0;
	
	// special attribute for switches
	public List<BxSwEdgeSwitch> m_switches = new List<BxSwEdgeSwitch>();
	
	public BxSwEdge()
	{
		m_name = "Edge " + s_cpt++;
	}
	
	/// <summary>
	/// For example, the default 100 mm at 0.01 mm/s gives 10000.
	/// </summary>
	public float CrossingTime()
	{
		return (m_length / m_speed);
	}
	public void SetCrossingTime(float t)
	{
		m_speed = (m_length / t);
	}
	
	/// <summary>
	/// Full when the balls fill the length, e.g. 100 mm holds 100 / ball diameter balls.
	/// </summary>
	public bool IsFull()
	{
		return (m_length - m_balls.Count * Global.Physics.g_BallDiameter <= 0.0f);
	}
	
	public virtual void InsertBall(BxSwVirtualBall b)
	{
		m_balls.Add (b);
		b.m_edge = this;
		b.m_pos = 0;
		// test enter found here
		CheckSwitches(-10000.0f, b.m_pos);
	}
	
	public virtual void BallGettingOut(BxSwVirtualBall b)
	{
		m_balls.Remove(b);
		// test exit here
		CheckSwitches(b.m_pos, 10000.0f);
	}
	
	
	public BxSwEdgeSwitch AddSwitch(int slot, float start, float length)
	{
		BxSwEdgeSwitch esw = new BxSwEdgeSwitch();
		esw.m_switchSlot = slot;
		esw.m_start = start;
		esw.m_length = length;
		
		m_switches.Add (esw);
		return esw;
	}
	
	public BxSwEdgeSwitch AddTimeSwitch(int slot, float start, float time)
	{
		// The placeholder length is replaced at once from the edge's current speed; a later speed
		// change does not update it.
		BxSwEdgeSwitch esw = AddSwitch (slot, start, 1.0f);
		
		esw.SetCrossingTime (time, m_speed);
		
		return esw;
	}	
	
	public virtual void CheckSwitches(float lastPos, float pos)
	{
		if(BxTableManager.s_TableManager == null)
			return;
		
		foreach(BxSwEdgeSwitch es in m_switches)
		{
			if(es.HasEntered(lastPos, pos))
			{
				BxTableManager.s_TableManager.SetSwitch(es.m_switchSlot, true);
			}
			
			if(es.HasExited(lastPos, pos))
			{
				BxTableManager.s_TableManager.SetSwitch(es.m_switchSlot, false);
			}
		}
	}
	
	/// <summary>
	/// Adds a ball on a switch on the edge
	/// </summary>
	public void AddBallOnSwitch(BxSwEdgeSwitch sw, BxSwVirtualBall b)
	{
		if(sw == null || b == null)
			return;
		
		InsertBall(b);
		// Important: ball is places in the middle of the switch
		b.m_pos = sw.m_start + 0.5f * sw.m_length;
		
		if(sw.m_switchSlot >= 0)
			BxTableManager.s_TableManager.SetSwitch(sw.m_switchSlot, true);//this switches on, when ball inserted, if we don't want that, we must wait until move 
																	      //beginnig of a ball
	}
}
