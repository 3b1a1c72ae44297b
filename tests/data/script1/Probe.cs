// Probe table script (tests/data), for the rules the table scripts rest on: what each driver's actions set
// (its slot map), the order in which SetLamp/SetSwitch/SetSolenoid/SetGI reach their callbacks, and the
// input actions' state changes. Every finding is logged as a "Probe:" line.
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<ProbeTable>().Setup();
	}
}

public class ProbeTable : BxTableManager
{
	// Collects the slots that SetSwitch receives while a driver is probed.
	string m_seen = null;
	int m_frame = 0;

	public void Setup()
	{
		Init();
		InitArrays(2, 2, 1, 8);
		ProbeDrivers();
		ProbeCallbacks();
		BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += OnAction;
	}

	void ProbeDrivers()
	{
		string[] actions = { "StartCommand", "keyInsertCoin1", "keyInsertCoin2", "keyInsertCoin3", "keyInsertCoin4", "Tilt",
			"keySlamDoorHit", "LeftFlipCommand", "RightFlipCommand", "keyCPUDiag", "keySoundDiag", "keyAdvance", "keyUpDown",
			"keyHiScoreReset", "keyCancel", "keyDown", "keyUp", "keyEnter", "keyCoinDoor" };
		BxDriver[] drivers = { new BxDriver(), new BxDriver_BALLY(), new BxDriver_GTS3(), new BxDriver_SYS80(), new BxDriver_s11(),
			new BxDriver_s7(), new BxDriver_sam(), new BxDriver_wpc() };
		foreach (BxDriver d in drivers) {
			string line = string.Empty;
			foreach (string a in actions) {
				m_seen = string.Empty;
				d.OnActionChanged(a, true);
				if (m_seen.Length > 0) {
					line += " " + a + "=" + m_seen.Substring(1);
				}
			}
			m_seen = null;
			Debug.Log("Probe: " + d.GetType().Name + ":" + line);
		}
	}

	public override void SetSwitch(int slot, bool state)
	{
		if (m_seen != null) {
			m_seen += "," + slot;
			return;
		}
		base.SetSwitch(slot, state);
	}

	void ProbeCallbacks()
	{
		AddLampCallBack(1, (s, b) => Debug.Log("Probe: lamp first " + b));
		AddLampCallBack(1, (s, b) => Debug.Log("Probe: lamp second " + b));
		// Two lamps: the queue holds two changes, the third is only stored.
		SetLamp(1, true);
		SetLamp(1, false);
		SetLamp(1, true);
		Debug.Log("Probe: lamps queued, GetLamp " + GetLamp(1));
		AddGICallBack(0, (s, v) => Debug.Log("Probe: GI " + v));
		SetGI(0, 6);
		AddSolenoidCallBack(0, (s, b) => Debug.Log("Probe: solenoid " + b));
		SetSolenoid(0, true);
		AddSwitchCallBack(5, (s, b) => Debug.Log("Probe: switch " + b + ", GetSwitch " + GetSwitch(s)));
		SetSwitch(5, true);
		Debug.Log("Probe: SetSwitch returned");
	}

	public override void FixedUpdate()
	{
		if (m_nbChangedSolenoids > 0) {
			Debug.Log("Probe: FixedUpdate drains");
		}
		base.FixedUpdate();
	}

	public override void Update()
	{
		m_frame++;
		if (m_nbChangedLamps > 0) {
			Debug.Log("Probe: Update drains");
		}
		base.Update();
	}

	void OnAction(string name, bool state)
	{
		Debug.Log("Probe: action " + name + " " + state + " frame " + m_frame);
	}
}
