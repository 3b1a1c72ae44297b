using System;
using UnityEngine;

/// <summary>
/// Special node for switching balls between two exits
/// State determines which edge will be taken.
/// Out edge 0 is taken is solenoid slot is not set or equal to -1
/// </summary>
public class BxSwDiverterNode : BxSwNode
{
	public int m_solenoidSlot = -1;
	
	public override int OutEdge()
	{
		// if no solenoid is set, or there is only one out edge
		// then use the first edge
		if( m_out.Count < 2 ||
		   m_solenoidSlot == -1)
			return 0;
		
		// else use the state to choose it
		return (BxTableManager.s_TableManager.GetSolenoid(m_solenoidSlot)?1:0);
	}
}
