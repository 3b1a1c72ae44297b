/*
 * Diverter solenoid that swings a child hinge between two positions through its motor. m_type,
 * read from the hinge limits, picks the sign of the motor velocity. SetState inverts the incoming
 * state into m_divState. UpdateDivState passes that to the base and drives the motor at 1000 one
 * way when m_divState is true, or 2000 the other way when it is false.
 */
using UnityEngine;



public class BxDiverter : BxSolenoid
{
	public FP_Diverter fpImport;

	protected Transform	m_div; /* = null */
	
	protected int m_type;
	
	protected bool m_divState = true;
	
	public BxDiverter() : base()
	{
		
	}

    void	Awake()
	{
		m_div = transform.FindChild(gameObject.name);
		if(!m_div) Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find the correct child of " + gameObject.name, 5);

		m_div.rigidbody.mass = 20;
	}

	public override void	Start()
	{		
		base.Start();
		
        // m_type is 1 when the max limit is above the min limit and 0 otherwise; e.g. limits
        // -45..45 give 1.
        m_type = (m_div.gameObject.hingeJoint.limits.max - m_div.gameObject.hingeJoint.limits.min) > 0 ? 1 : 0;
		
		fpImport = (FP_Diverter)gameObject.GetComponent("FP_Diverter");
		
		if(fpImport == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_Diverter script for " + gameObject.name, 1);
		}
		
		m_soundOn = null;
		// Uses the imported solenoid clip when there is one; otherwise the default below is used.
		m_soundOn = (fpImport == null || fpImport.Solenoid_sound == null) ? null : fpImport.Solenoid_sound.clip;

		if(m_soundOn == null)
		{
			m_soundOn = Global.Sound.GetDefaultSound("DiverterOn");
		}

		m_soundOff = Global.Sound.GetDefaultSound("DiverterOff");
	}
	
	public virtual void SetDivState(bool b)
	{
		// Stored inverted: switching the solenoid on clears m_divState.
		m_divState = !b;
	}

	public override	void	SetState(bool b)
	{
        SetDivState(b);
		UpdateDivState(m_divState);		
	}

	protected void UpdateDivState(bool b)
	{
		// The base receives m_divState as passed by the callers, not the state originally
		// requested.
		base.SetState(b);
		
        if (m_div == null)
        {

            Utils.U3DP_Debug(Utils.DebugType.Warning, "Diverter unset!!!! " + gameObject.name, 5);
            return;
        }

		JointMotor motor = m_div.gameObject.hingeJoint.motor;
				
		if(m_divState)
		{
			// The sign flips with m_type; e.g. m_type 1 with m_divState true gives -1000.
			motor.targetVelocity		= (m_type == 0) ? 1000 : -1000;
		}
		else
		{
			motor.targetVelocity		= (m_type == 0) ? -2000 : 2000;
		}
		
		// The motor copy must be written back for the change to reach the joint.
		m_div.gameObject.hingeJoint.motor = motor;
	}

	public void	SetAxis(Vector3 axis)
	{
		m_div.gameObject.hingeJoint.axis = axis;
	}
}
