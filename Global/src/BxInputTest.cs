/*
 * Test component: at start it adds the manager and editor, subscribes a logging callback and loads
 * the input file. Each late frame it logs any activator that ListenToActivator returns.
 */
using System;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Object = System.Object;

public class BxInputTest : MonoBehaviour // For test purpose only
{
	void Start ()
	{
		gameObject.AddComponent ("BxInputManager");
		gameObject.AddComponent ("BxInputEditor");
		// Unity runs Awake during AddComponent, so g_InputManager is already set here.
		BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += new BxInputActionStateChangedCB (TestCB);
		BxInputManager.g_InputManager.Load ();
	}
	
	void TestCB (string name, bool state)
	{
		if (name != "Plunger")
			Utils.U3DP_Debug(Utils.DebugType.Log, "Callback for input action " + name + " new state :" + state, 10);
	}
	
	void LateUpdate ()
	{
        BxInputActivator jb = BxInputActivator.ListenToActivator(null);
		if (jb != null) {
			Utils.U3DP_Debug(Utils.DebugType.Log, jb.m_Name, 10);
		}
	}
}
