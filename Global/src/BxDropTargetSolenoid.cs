/*
 * Drop target reset solenoid: switching it on raises the BxDropTargetSwitch on this object if that
 * switch is down, then sets it off. Start reads the reset sound from the FP_DropTarget on another
 * object, found by name.
 */
using UnityEngine;

public class BxDropTargetSolenoid : BxSolenoid
{
	public FP_DropTarget fpImport;

	public bool m_disableSound = false;

	public BxDropTargetSolenoid() : base()
	{
	}

	public override void	Start()
	{
		base.Start();

		// Replaces everything after the last '-' with "1"; e.g. "Bank-3" becomes "Bank-1". A name
		// with no '-' makes Substring throw.
		string sourceSwitchName = name.Substring(0, name.LastIndexOf('-')) + "-1";

		fpImport = GameObject.Find(sourceSwitchName).GetComponent<FP_DropTarget>();
		if(fpImport == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_DropTarget script for " + gameObject.name, 1);
		}
		else
		{
			m_soundOn = null;
			if(fpImport.When_Reset_Sound != null)
			{
				m_soundOn = fpImport.When_Reset_Sound.clip;
			}
			if(m_soundOn == null)
			{
				m_soundOn = Global.Sound.GetDefaultSound("DropTargetResetOn");
			}
			m_soundOff = Global.Sound.GetDefaultSound("DropTargetResetOff");
		}
	}



	public override	void	SetState(bool b)
	{
		base.SetState(b);
		if(m_state)
		{
			BxDropTargetSwitch s = (BxDropTargetSwitch)gameObject.GetComponent("BxDropTargetSwitch");

			// Only a target that is down is reset.
			if(s != null && s.Dropped)
			{
				s.SetDropped(false);
				s.SetState(false);
			}
		}
	}
}
