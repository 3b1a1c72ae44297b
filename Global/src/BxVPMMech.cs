/*
 * Drives a mechanism emulated by the VPinMame controller. On start it writes the solenoids,
 * length, steps, type, acceleration, retardation and switch ranges into the controller, then
 * registers the mech under the next process-wide number. From then on it polls the controller at a
 * fixed rate and passes step and speed changes to the graphic callbacks.
 */
using UnityEngine;

public class BxVPMMech:BxMech
{
	public static int s_MechNo = 1;
	protected int m_mechNo;
	protected VPinMameTypeLib.Controller m_controller = null;

	public override void Start()
	{
		BxVPMTableManager tableManager = BxTableManager.s_TableManager as BxVPMTableManager;
		if(tableManager == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Trying to set a VPM Mech on a non VPM Table Manager.", 1);
			return;
		}
		
		m_controller = tableManager.GetVPMController ();
		if(m_controller == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "VPM Mech seems to be called before VPM controllers initialization.",5);
			return;
		}	
		
		m_controller.set_Mech(1, m_Sol1);
		m_controller.set_Mech(2, m_Sol2);
		m_controller.set_Mech(3, m_Length);
		m_controller.set_Mech(4, m_Steps);
		m_controller.set_Mech(5, m_MType);
		m_controller.set_Mech(6, m_Acc);
		m_controller.set_Mech(7, m_Retardation);
		// Each switch descriptor gets its own block of indices starting at 10, e.g. 10 to 13 for
		// the first and 20 to 23 for the second.
		int i = 10;
		foreach(var s in m_sw)
		{
			m_controller.set_Mech(i, s.sw);
			m_controller.set_Mech(i+1, s.first);
			m_controller.set_Mech(i+2, s.last);
			m_controller.set_Mech(i+3, s.interval);
			i += 10;
		}	
		/* get the mech */
		m_mechNo = s_MechNo;
		// The mech number is written to index 0 only after all the parameters above.
		m_controller.set_Mech(0, m_mechNo);
		s_MechNo++;
		Utils.U3DP_Debug(Utils.DebugType.Log,"VPM Mech " + m_mechNo + " added - " + name,10);


		// A 4x spinner is polled four times as often: with timeScale 1, every 1/240 s instead of
		// every 1/60 s.
		if((m_MType & (int)MechType.MT_SPINNER_4X) > 0)
			InvokeRepeating ("VPMMechUpdate", 0.0f, Time.timeScale / (60.0f * 4.0f));
		else
			InvokeRepeating ("VPMMechUpdate", 0.0f, Time.timeScale / 60.0f);
	}
	
	/// <summary>
	/// Empty and does not call the base, so position comes only from the polled controller.
	/// </summary>
	public override void FixedUpdate()
	{
		
	}
	
	protected void VPMMechUpdate()
	{
		if(m_controller == null)
			return;
		
		/* Is the position changed? */
		m_Step = m_controller.get_GetMech(m_mechNo);
		// Reading with the negated mech number returns the speed rather than the step.
		m_Speed = m_controller.get_GetMech(-m_mechNo);
		// A negative step, or an unchanged step and speed, skips both callbacks.
		if(m_Step < 0 || (m_LastStep == m_Step && m_LastSpeed == m_Speed))	
			return;
		GraphicCallBack (m_Step, m_LastStep);
		GraphicCallBack (m_Step, m_Speed, m_LastStep);
		m_LastStep = m_Step;
		m_LastSpeed = m_Speed;
	}
}
