/*
 * Simulates a stepped pinball mechanism driven by solenoids. Start registers SolenoidCallBack,
 * which records which solenoids are on and derives m_Dir. FixedUpdate then calls Advance once per
 * elapsed step interval while a solenoid is on; step-solenoid types advance from the callback
 * instead. Advance moves m_Step according to the reverse, stop-at-end or circular mode, notifies
 * GraphicCallBack, and toggles table switches whose step ranges were entered or left. m_MType is a
 * bit mask built by adding the vpmMech constants, where the zero-valued constants stand for the
 * absence of a bit.
 */
using System.Collections.Generic;
using UnityEngine;

public class BxMech:BxBehaviour
{

	public const int vpmMechOneSol = 0;
	public const int vpmMechOneDirSol = 16;
	public const int vpmMechTwoDirSol = 32;
	public const int vpmMechStepSol = 64;
	public const int vpmMechCircle = 0;
	public const int vpmMechStopEnd = 2;
	public const int vpmMechReverse = 4;
	public const int vpmMechLinear = 0;
	public const int vpmMechNonLinear = 1;
	public const int vpmMechSlow = 0;
	public const int vpmMechFast = 128;
	public const int vpmMechStepSw = 0;
	public const int vpmMechLengthSw = 256;

	public int m_Sol1 = 0;
	public int m_Sol2 = 0;

	public struct SwitchSteps
	{
		public int sw;
		public int first;
		public int last;
		public int interval;
	}

	protected bool m_Sol1Activated = false;
	protected bool m_Sol2Activated = false;

	public int m_Length = 0;
	public int m_Step = 0;
	public int m_LastStep = 0;
	public int m_Speed = 0;
	public int m_LastSpeed = 0;
	public int m_Acc = 0;
	public int m_Retardation = 0;

	protected int m_Dir = 1;

	public List<SwitchSteps> m_sw = new List<SwitchSteps>();
	public int m_MType = vpmMechReverse;
	public int m_Steps = 10;
	public float m_elapsedTime;
	public float stepTime;

	/// <summary>
	/// Registers switch slot to be on while m_Step lies in the inclusive range first..last.
	/// </summary>
	public void AddSwitch(int slot,int first, int last, int interval=0)
	{
		SwitchSteps s;
		s.sw=slot;
		s.first=first;
		s.last=last;
		s.interval=interval;
		m_sw.Add(s);
	}

	public virtual void Start()
	{
        BxTableManager.s_TableManager.AddSolenoidCallBack(m_Sol1, SolenoidCallBack);
		// One-solenoid types listen only to m_Sol1; every other type also needs m_Sol2.
		if((m_MType&vpmMechOneDirSol)>0||(m_MType&vpmMechTwoDirSol)>0||(m_MType&vpmMechStepSol)>0)
		{
            BxTableManager.s_TableManager.AddSolenoidCallBack(m_Sol2, SolenoidCallBack);
		}
		// CheckSwitches only reports changes, so every switch is first set to match the starting
		// step.
		StaticCheckSwitches();
		return;
	}
	
	public virtual void FixedUpdate()
	{
		float gameTime = Time.fixedDeltaTime/Time.timeScale;
		m_elapsedTime+=gameTime;

		// Example: m_Length 600 and m_Steps 10 give 600/600 = 1 second per step.
		stepTime=m_Length/(m_Steps*60.0f);

		if(m_elapsedTime>stepTime)
		{
			// Subtracting instead of resetting keeps the leftover time, though at most one step
			// happens per FixedUpdate.
			m_elapsedTime-=stepTime;
	
			if(m_Sol1Activated||m_Sol2Activated)
			{
				// Step-solenoid types are moved only by SolenoidCallBack.
				if(m_Dir!=0&&((m_MType&vpmMechStepSol)<=0))
				{
					Advance();
				}
			}
		}
	}

	/// <summary>
	/// Advance this instance considering switches
	/// </summary>
	protected void Advance()
	{
		if((m_MType&vpmMechReverse)>0)
		{
			AdvanceReverse();
		}
		else if((m_MType&vpmMechStopEnd)>0)
		{			
			AdvanceStopEnd();
		}
		else
		{			
			AdvanceCircle();
		}

		GraphicCallBack(m_Step,m_LastStep);
		// Must run before m_LastStep is overwritten, since it compares old and new steps.
		CheckSwitches();
		m_LastStep=m_Step;
		return;
	}

	/// <summary>
	/// Statics the check switches.
	/// </summary>
	protected void StaticCheckSwitches()
	{
		foreach(SwitchSteps s in m_sw)
		{
			BxTableManager.s_TableManager.SetSwitch(s.sw,((m_Step>=s.first)&&(m_Step<=s.last)));
		}
		return;
	}

	/// <summary>
	/// Sets the switches on or off, depending on current step
	/// </summary>
	protected void CheckSwitches()
	{
		foreach(SwitchSteps s in m_sw)
		{
			// Example: range 3..5; step 2→3 turns the switch on, 5→6 turns it off, 3→4 makes no
			// call.
			if((m_Step>=s.first)&&(m_Step<=s.last))
			{
				if((m_LastStep<s.first)||(m_LastStep>s.last))
				{
                    BxTableManager.s_TableManager.SetSwitch(s.sw,true);
				}
			}
			else
			{
				if((m_LastStep>=s.first)&&(m_LastStep<=s.last))
				{
                    BxTableManager.s_TableManager.SetSwitch(s.sw, false);
				}
			}
		}
		return;
	}

	/// <summary>
	/// Advance reverse
	/// </summary>
	protected void AdvanceReverse()
	{
		// Bounces between the ends: with m_Steps 10 the step runs 0..9, then 9→8 down to 0→1.
		if(m_Step>=(m_Steps-1))
		{
			m_Dir=-1;
		}
		if(m_Step<=0)
		{
			m_Dir=1;
		}
		
		m_Step+=m_Dir;
		return;
	}

	/// <summary>
	/// Advance and stop at end
	/// </summary>
	protected void AdvanceStopEnd()
	{
		m_Step += m_Dir;
		if (m_Step < 0)
		{
			m_Step = 0;
		}
		if (m_Step >= m_Steps)
		{
			m_Step = (m_Steps - 1);
		}
		return;
	}

	/// <summary>
	/// Advance circular
	/// </summary>
	protected void AdvanceCircle()
	{
		m_Step += m_Dir;
		if (m_Step < 0)
		{
			// Wraps around: with m_Steps 10, -1 becomes 9 and 10 becomes 0.
			m_Step = m_Steps + m_Step;
		}
		if (m_Step >= m_Steps)
		{
			m_Step -= m_Steps;
		}
		return;
	}

	/// <summary>
	/// Solenoids the call back.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="state">If set to <c>true</c> state.</param>
	protected void SolenoidCallBack(int slot,bool state)
	{
		if(slot==m_Sol1)
		{
			m_Sol1Activated=state;
		}
		if(slot==m_Sol2)
		{
			m_Sol2Activated=state;
		}

		if ( ((m_MType & vpmMechStepSol)>0) || ( (m_MType & vpmMechTwoDirSol)>0) )
		{
			// Sol1 alone gives +1, sol2 alone gives -1, both or neither give 0.
			m_Dir = 0;
			if (m_Sol1Activated)
			{
				m_Dir++;
			}
			if (m_Sol2Activated)
			{
				m_Dir--;
			}
			if(((m_MType&vpmMechStepSol)>0))
			{
				// Each callback with a nonzero direction moves one step, including when one
				// solenoid drops while the other stays on.
				if(m_Dir!=0)
				{
					Advance();
				}
			}
		}
		if ( ((m_MType & vpmMechOneDirSol)>0) )
		{
			// Sol1 enables motion; sol2 selects forward (1) rather than backward (-1).
			m_Dir = (m_Sol2Activated?1:-1);
			if (!m_Sol1Activated)
			{
				m_Dir = 0;
			}
		}
		return;
	}

	/// <summary>
	/// Graphics the call back.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="lastPos">Last position.</param>
	public virtual void GraphicCallBack(int pos,int lastPos)
	{
		return;
	}

	/// <summary>
	/// Graphics the call back.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="speed">Speed.</param>
	/// <param name="lastPos">Last position.</param>
	public virtual void GraphicCallBack(int pos,int speed,int lastPos)
	{

	}


}
