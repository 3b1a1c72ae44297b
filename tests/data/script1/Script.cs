// Sample table script (tests/data): the player compiles <table folder>/Script.cs after a load and calls
// Script.Init. Script adds SampleTable, a BxTableManager, to TABLE and sets the table up through it:
// Init, InitArrays, the Add* methods, the callbacks and PostInit. Every callback logs a "Script:" line.
using System.Collections.Generic;
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<SampleTable>().Setup();
	}
}

public class SampleTable : BxTableManager
{
	// The element names of the sample table (tests/data/play1).
	public static string s_trigger = "Trigger1";
	public static string s_target = "Target1";
	public static string s_drop = "DropTarget1-1";
	public static string s_bumper = "Bumper1";
	public static string s_kicker = "Kicker1";
	public static string s_lamp = "Lamp1";
	public static string s_gi = "GI1";
	public static string s_diverter = "Diverter1";
	public static string s_magnet = "Magnet1";
	public static string s_leftFlipper = "LeftFlipper";
	public static string s_rightFlipper = "RightFlipper";
	public static string s_plunger = "Plunger1";

	// Switches: the driver's (BxDriver_sam: start 16, coins 65-67, tilt -7, flippers 84/82), then the table's.
	public const int swTrigger = 20, swTarget = 21, swDrop = 22, swBumper = 23, swKicker = 25, swPulsed = 40;
	// Solenoids: 0 is the bumper's automatic kick (AddSwitch links it to the bumper's switch).
	public const int solKicker = 1, solDrop = 2, solDiverter = 3, solMagnet = 4, solLeftFlipper = 5, solRightFlipper = 6;
	public const int lampTrigger = 1, giPlayfield = 0;

	BxActivable m_lamp;
	BxKicker m_kickerCoil;
	BxBasicSwitch m_kickerSwitch;
	GameObject m_kickerBall;
	List<string> m_analogStates = new List<string>();

	public override void InitDriver()
	{
		m_driver = new BxDriver_sam();
	}

	public void Setup()
	{
		BxBumperKick.s_AutoKickBumperMode = true;
		Init();
		InitArrays(8, 8, 2, 128);

		AddSwitch(s_trigger, swTrigger, "BxTriggerSwitch");
		AddSwitch(s_target, swTarget);
		AddSwitch(s_drop, swDrop, "BxDropTargetSwitch");
		AddSwitch(s_bumper, swBumper);
		m_kickerSwitch = AddSwitch(s_kicker, swKicker);

		m_lamp = AddLamp(s_lamp, lampTrigger);
		AddGI(s_gi, giPlayfield);
		// A lamp that the table lacks, named twice and as a GI: its name is listed once and the setup goes on.
		AddLamp("NoLamp", lampTrigger);
		AddLamp("NoLamp", lampTrigger);
		AddGI("NoLamp", giPlayfield);

		m_kickerCoil = (BxKicker)AddSolenoid(s_kicker, solKicker, "BxKicker");
		AddSolenoid(s_drop, solDrop, "BxDropTargetSolenoid");
		AddSolenoid(s_diverter, solDiverter, "BxDiverter");
		AddSolenoid(s_magnet, solMagnet, "BxCoilMagnet");
		AddSolenoid(s_leftFlipper, solLeftFlipper, "BxBasicFlip");
		AddSolenoid(s_rightFlipper, solRightFlipper, "BxBasicFlip");
		BxPlunger plunger = AddPlungerBehaviour(s_plunger);

		foreach (int sw in new int[] { 16, 65, 66, 67, -7, -6, 82, 84, swTrigger, swTarget, swDrop, swBumper, swKicker, swPulsed }) {
			AddSwitchCallBack(sw, OnSwitch);
		}
		AddLampCallBack(lampTrigger, OnLamp);
		AddGICallBack(giPlayfield, OnGI);
		for (int s = 0; s < 7; s++) {
			AddSolenoidCallBack(s, OnSolenoid);
		}
		BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += OnAction;

		PostInit();
		Debug.Log("Script: ready, " + BxInputManager.g_InputManager.m_inputActions.Count + " actions, driver " + m_driver.GetType().Name
			+ ", nudge " + (GetComponent<BxNudge>() != null) + ", plunger " + (plunger != null) + ", DOF " + Globals.g_dofActivated);
	}

	// A switch: the state is stored before the callback runs.
	void OnSwitch(int slot, bool state)
	{
		Debug.Log("Script: switch " + slot + " " + state + " (GetSwitch " + GetSwitch(slot) + ")" + BallText());
		if (!state) {
			return;
		}
		switch (slot) {
		case 16:	// start: a new ball out of the kicker
			PulseSolenoid(solKicker, 50);
			break;
		case swTrigger:
			SetLamp(lampTrigger, true);
			SetGI(giPlayfield, 4);
			break;
		case swTarget:
			PulseSwitch(swPulsed, 50, 50);
			break;
		case swDrop:
			PulseSolenoid(solDrop, 50);
			break;
		case swKicker:
			m_kickerBall = m_kickerSwitch.m_Collided;
			PulseSolenoid(solKicker, 50);
			break;
		}
	}

	// A lamp: the behaviour that AddLamp added to the slot is called before this callback.
	void OnLamp(int slot, bool state)
	{
		Debug.Log("Script: lamp " + slot + " " + state + " (GetLamp " + GetLamp(slot) + ", behaviour " + (m_lamp != null ? m_lamp.GetState().ToString() : "none") + ")");
	}

	void OnGI(int slot, int value)
	{
		Debug.Log("Script: GI " + slot + " " + value + " (GetGI " + GetGI(slot) + ")");
	}

	void OnSolenoid(int slot, bool state)
	{
		string more = string.Empty;
		if (slot == solDiverter) {
			more = ", " + s_diverter + " motor " + GameObject.Find("Diverters/" + s_diverter + "/" + s_diverter).hingeJoint.motor.targetVelocity;
		}
		Debug.Log("Script: solenoid " + slot + " " + state + more);
		if (slot == solKicker && state && m_kickerCoil != null) {
			m_kickerCoil.EjectBall(m_kickerBall);
			m_kickerBall = null;
		}
	}

	// Runs after BxTableManager's own handler, which subscribed first.
	void OnAction(string name, bool state)
	{
		// Analog actions report every step of their ramp: only their on and off are logged.
		if (BxInputManager.g_InputManager.m_inputActions[name].m_type == BxInputAction.ActionType.Analogic) {
			if (m_analogStates.Contains(name) == state) {
				return;
			}
			if (state) {
				m_analogStates.Add(name);
			} else {
				m_analogStates.Remove(name);
			}
		}
		string more = string.Empty;
		if (name == "LeftFlipCommand" || name == "RightFlipCommand") {
			foreach (BxBasicFlip f in (name == "LeftFlipCommand") ? m_lfb : m_rfb) {
				JointMotor m = f.m_flip.hingeJoint.motor;
				more += ", " + f.name + " motor " + m.targetVelocity + "/" + m.force;
			}
		} else if (name == "keyGameSpecific1") {	// Q
			SetSolenoid(solDiverter, state);
		} else if (name == "keyGameSpecific2") {	// W
			SetSolenoid(solMagnet, state);
		} else if (name == "Tilt") {
			more = ", TABLE at " + transform.position;
		} else if (name == "Plunger" || name == "BallLaunch") {
			more = ", rod at " + GameObject.Find("Plungers/" + s_plunger + "/" + s_plunger).transform.localPosition;
		}
		Debug.Log("Script: action " + name + " " + state + more + BallText());
	}

	public override void Reset()
	{
		Debug.Log("Script: reset");
		base.Reset();
	}

	string BallText()
	{
		GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
		return balls.Length == 0 ? string.Empty : ", ball velocity " + balls[0].rigidbody.velocity;
	}
}
