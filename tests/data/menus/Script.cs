// Test table script (MenuTests): sets up table1 with a lamp, a GI, a solenoid, a flipper, a DMD, a difficulty
// adjuster and table specifics, then prints "probe ..." each time something the options change has changed.
using System;
using UnityEngine;

/// <summary>
/// Adds MenuTable to TABLE, whose Start builds the table through Init, InitArrays, the Add calls,
/// the adjuster, the specifics and PostInit. Each Update then joins a probe of the slot behaviours'
/// callback flags, reflections, camera, options, lights and DMD colour into one line, and logs it
/// only when it differs from the last frame's.
/// </summary>
public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<MenuTable>();
	}
}

public class MenuSpecifics
{
	public static float ballWeight = 1.5f;
}

public class MenuTable : BxTableManager
{
	string m_last;

	/// <summary>
	/// Unity calls Start before the first Update, so the arrays exist by the time the probe reads
	/// slot [0][0].
	/// </summary>
	void Start()
	{
		Init();
		InitArrays(2, 2, 2, 2);
		AddLamp("Lamp1", 0);
		AddGI("Bumper1", 0);
		AddSolenoid("Kicker1", 0);
		AddSolenoid("LeftFlipper", 1, "BxBasicFlip");
		SetDMDObject("LeftWall");
		BxDifficultyAdjuster.AddAdjuster("Kicker1", "Trigger1", new string[] { "Lamp1" }, false);
		TableOptions.SetSpecifics("MenuSpecifics");
		PostInit();
	}

	/// <summary>
	/// Reads the private m_CBactivated field through reflection; its value is turned into text by
	/// concatenation.
	/// </summary>
	static string On(BxActivable a)
	{
		return "" + typeof(BxActivable).GetField("m_CBactivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(a);
	}

	/// <summary>
	/// Any exception, such as a missing object giving a null reference, turns that probe field into
	/// "?" rather than ending Update.
	/// </summary>
	static string Try(Func<object> f)
	{
		try { return "" + f(); } catch { return "?"; }
	}

	public override void Update()
	{
		base.Update();
		string s = "probe lamp=" + Try(() => On(m_Lamps[0][0]))
			+ " solenoid=" + Try(() => On(m_Solenoids[0][0]))
			+ " gi=" + Try(() => On(m_GIs[0][0]))
			+ " pfRefl=" + Try(() => GameObject.Find("Playfield/refl").GetComponent<Reflection>().enabled)
			+ " fgRefl=" + Try(() => GameObject.Find("front_glass").GetComponent<Reflection>().enabled)
			+ " cam=" + Try(() => Utils.GetActiveCamera().name)
			+ " cab=" + PlayerOptions.g_cabMode
			+ " trail=" + Try(() => GameObject.Find("Shop/ball").GetComponent<TrailRenderer>().enabled)
			+ " volume=" + AudioListener.volume
			+ " dof=" + Globals.g_dofActivated
			+ " nudgeDebug=" + BxNudge.s_debug
			+ " complex=" + Try(() => GetComponentInChildren<BxBasicFlip>().m_complexForceComputation)
			+ " backlight=" + Try(() => GameObject.Find("TABLE/Playfield").renderer.material.GetFloat("_BackLightingStrength"))
			+ " mainLight=" + Try(() => GameObject.Find("LIGHTS/MainLight").light.intensity)
			+ " dmd=" + Try(() => ((BxBasicDMD)FindObjectOfType(typeof(BxBasicDMD))).renderer.material.color)
			+ " lampX=" + Try(() => GameObject.Find("Lamp1").transform.position.x);
		// m_last starts null, so the first frame always logs; after that only a change logs, once.
		if (s != m_last)
			Debug.Log(s);
		m_last = s;
	}
}
