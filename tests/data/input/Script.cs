// Table script for the input tests (tests/data/input): InputTable, a BxTableManager, sets the table up
// (Init creates the input actions, the input editor and loads Config/input.xml) with a left flipper.
// Each frame it draws, as labels read with `screen`, what input drives, without polling the actions
// itself (polling is the input manager's, and the readers' of the analog actions):
//   "flipper LeftFlipper: type T on S"    the flipper's solenoid state
//   "action NAME: value V state S up U"   the actions below as last read, U their first activator's
//   "input enabled E"                     whether the input manager polls
//   "TABLE x X"                           the table's offset, moved by nudging
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<InputTable>().Setup();
	}
}

public class InputTable : BxTableManager
{
	static readonly string[] s_actions = { "LeftFlipCommand", "Plunger", "NudgeX", "TestThreshold", "TestDead", "TestInvert", "TestActionInvert", "TestJoystick", "TestJoyButton", "TestCom" };

	BxBasicFlip m_flipper;
	float m_x0;

	public void Setup()
	{
		Init();
		InitArrays(4, 4, 1, 64);
		m_flipper = (BxBasicFlip)AddSolenoid("LeftFlipper", 1, "BxBasicFlip");
		PostInit();
		m_x0 = transform.position.x;
		Debug.Log("Script: input table ready");
	}

	void OnGUI()
	{
		int y = 0;
		Label(ref y, "flipper LeftFlipper: type " + m_flipper.m_type + " on " + m_flipper.GetState());
		BxInputManager g = BxInputManager.g_InputManager;
		foreach (string name in s_actions) {
			if (g.m_inputActions.ContainsKey(name)) {
				BxInputAction a = g.m_inputActions[name];
				if (name == "Plunger") {
					// Read as the plunger behaviour reads it (table1 has no plunger): GetValue polls it.
					g.GetValue(name);
				}
				BxInputActivator up = a.m_activators.Count > 0 ? a.m_activators[0].up : null;
				Label(ref y, "action " + name + ": value " + a.GetValue().ToString("0.00") + " state " + a.GetState()
					+ (up != null ? " up " + up.m_Value.ToString("0.00") : string.Empty));
			}
		}
		Label(ref y, "input enabled " + g.m_enabled);
		Label(ref y, "TABLE x " + (transform.position.x - m_x0).ToString("0.00"));
	}

	static void Label(ref int y, string text)
	{
		GUI.Label(new Rect(0, Screen.height - 200 + y, 600, 20), text);
		y += 20;
	}
}
