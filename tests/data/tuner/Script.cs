// Table script for the editor tool tests (tests/TunerTests.cs), on the sample table play1. The start key
// ejects a ball from the kicker and lights lamp 1, GI 0 and solenoid 3; the left flipper is a BxBasicFlip;
// GI1 gets no slot. TunerProbe logs the left flipper's motor force each time it changes ("Probe:" lines);
// after G it also feeds that force to DebugCurves each frame and turns its plot on (nothing else feeds it).
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject table = GameObject.Find("TABLE");
		table.AddComponent<TunerTable>().Setup();
		table.AddComponent<TunerProbe>();
	}
}

public class TunerTable : BxTableManager
{
	BxKicker m_kicker;

	public override void InitDriver()
	{
		m_driver = new BxDriver_sam();	// start 16, left flipper 84
	}

	public void Setup()
	{
		Init();
		InitArrays(8, 8, 2, 128);
		AddLamp("Lamp1", 1);
		m_kicker = (BxKicker)AddSolenoid("Kicker1", 1, "BxKicker");
		AddSolenoid("Diverter1", 3, "BxDiverter");
		AddSolenoid("Magnet1", 4, "BxCoilMagnet");
		AddSolenoid("LeftFlipper", 5, "BxBasicFlip");
		AddSwitchCallBack(16, OnStart);
		PostInit();
	}

	void OnStart(int slot, bool state)
	{
		if (state) {
			m_kicker.EjectBall(null);
			SetLamp(1, true);
			SetGI(0, 4);
			SetSolenoid(3, true);
		}
	}
}

public class TunerProbe : MonoBehaviour
{
	float m_force = -1f;
	bool m_plot = false;

	void Update()
	{
		GameObject flip = GameObject.Find("Flippers/LeftFlipper/LeftFlipper");
		if (flip != null && flip.hingeJoint.motor.force != m_force) {
			m_force = flip.hingeJoint.motor.force;
			Debug.Log("Probe: flipper force " + m_force);
		}
		if (Input.GetKeyDown(KeyCode.G)) {
			m_plot = true;
			DebugCurves.GetInstance().m_guiDebug = true;
		}
		if (m_plot) {
			DebugCurves.GetInstance().AddValue("flipper force", m_force / 25000f);
		}
	}
}
