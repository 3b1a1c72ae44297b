// Table script of the displays table (tests/data/displays): drives the DMD, the segment display, the EM reel,
// the light sequencer, a timer, the STA, a difficulty adjuster, a mech, the subway and the ball's limits,
// and logs what each one does as "Script: ..." lines read back from the components' state.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entry point the table loads: it adds a DisplayTable to the TABLE object and hands all the setup
/// to it.
/// </summary>
public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<DisplayTable>().Setup();
	}
}

// A DMD that shows what the script gives it: a frame (one flag a dot) or a text, each character a column
// whose lower 8 dots are the bits of its code.
public class ScriptDMD : BxBasicDMD
{
	/// <summary>
	/// The frame waiting for the next updateTexture, one flag a dot in row-major order from the
	/// bottom row (index y * m_W + x); null means there is nothing new to draw.
	/// </summary>
	bool[] m_next;

	public override void Start()
	{
		base.Start();
		// Sets the texture to 128x32, the same size as the frames that Run builds.
		initTexture(128, 32);
	}

	public void ShowFrame(bool[] dots)
	{
		m_next = dots;
	}

	public void ShowText(string text)
	{
		// Character c goes in column c, and bit b of its code lights row b. For "HI 42", H (72)
		// lights rows 3 and 6 of column 0, which comes to 12 lit dots across the five columns.
		// Only the low 8 bits are kept, and text wider than m_W is cut off.
		bool[] dots = new bool[m_W * m_H];
		for (int c = 0; c < text.Length && c < m_W; c++) {
			for (int b = 0; b < 8; b++) {
				dots[b * m_W + c] = ((text[c] >> b) & 1) != 0;
			}
		}
		m_next = dots;
	}

	public override void updateTexture()
	{
		// A frame set before Start has created the texture waits here until there is one. m_next
		// must hold at least m_Pixels.Length flags.
		if (m_next == null || m_Texture == null) {
			return;
		}
		for (int i = 0; i < m_Pixels.Length; i++) {
			m_Pixels[i] = m_next[i] ? Color.white : Color.black;
		}
		// Cleared, so each frame is drawn and logged once and not redrawn on later calls.
		m_next = null;
		m_Texture.SetPixels(m_Pixels, 0);
		m_Texture.Apply();
		Debug.Log("Script: DMD " + m_W + "x" + m_H + " lit " + Lit() + ", text " + ReadText());
	}

	int Lit()
	{
		int n = 0;
		foreach (Color c in m_Texture.GetPixels(0)) {
			if (c.r > 0.5f) n++;
		}
		return n;
	}

	// Reads the columns back from the texture as characters.
	string ReadText()
	{
		string s = string.Empty;
		for (int c = 0; c < m_W; c++) {
			int v = 0;
			for (int b = 0; b < 8; b++) {
				// GetPixel(c, b) reads the same dot that ShowText set at index b * m_W + c, so the
				// text comes back as it went in.
				if (m_Texture.GetPixel(c, b).r > 0.5f) v |= 1 << b;
			}
			// The first empty column ends the text. A character whose low 8 bits are all zero
			// therefore cuts the text short, and the checkerboard frame reads back as non-empty
			// text.
			if (v == 0) break;
			s += (char)v;
		}
		return "\"" + s + "\"";
	}
}

// A mech that logs the positions it calls back with.
public class ScriptMech : BxMech
{
	public override void GraphicCallBack(int pos, int lastPos)
	{
		// With 10 steps the positions run from 0 to 9, so the angle goes from 0 to 90 degrees. The
		// log reads the angle back through localEulerAngles, which stays within 0 to 360.
		transform.localRotation = Quaternion.Euler(0f, pos * 10f, 0f);
		Debug.Log("Script: mech " + lastPos + " -> " + pos + ", angle " + transform.localEulerAngles.y.ToString("F0"));
	}
}

public class DisplayTable : BxTableManager
{
	public const int solMech = 10, solDiverter = 12, solExit = 13;
	public const int swEntry = 30, swEdge = 31, swDiverter = 32, swExit2 = 33, swExit3 = 34, swMechHome = 50, swMechEnd = 51;
	public const int swStack1 = 61, swStack2 = 62, swStack3 = 63;

	ScriptDMD m_dmd;
	BxSegment m_segment;
	string m_segmentText;
	BxEMReel m_reel;
	BxLightSequencer m_seq;
	/// <summary>
	/// Each lamp's "_Halo" light. Update treats an intensity above 4 as lit.
	/// </summary>
	Light[] m_halos = new Light[3];
	string m_lampText;
	BxTimer m_timer;
	int m_ticks;
	BxSTA m_sta;
	GameObject m_ball;
	Vector3 m_ballVelocity;
	/// <summary>
	/// The number of Ball-tagged objects last counted while m_ball was null.
	/// </summary>
	int m_swallowed;
	BxSwManager m_subway;
	BxSwNode m_stack;

	public void Setup()
	{
		// Init and InitArrays have to run before AddLamp and the callback registrations. PostInit
		// comes after all of them, and only then does the coroutine start.
		Init();
		InitArrays(8, 16, 1, 128);
		for (int i = 0; i < 3; i++) {
			BxActivable lamp = AddLamp("Lamp" + (i + 1), i + 1);
			// FindChild returns null when a lamp has no "_Halo" child, and reading .light from it
			// would then throw.
			m_halos[i] = lamp.transform.FindChild("_Halo").light;
		}
		foreach (int sw in new int[] { swEntry, swEdge, swDiverter, swExit2, swExit3, swMechHome, swMechEnd, swStack1, swStack2, swStack3 }) {
			AddSwitchCallBack(sw, OnSwitch);
		}

		// 1. DMD and segments
		SetDMDObject("DMD", "ScriptDMD");
		m_dmd = GameObject.Find("DMD").GetComponent<ScriptDMD>();
		m_segment = BxSegment.Find("Segment1");
		m_segment.EmptyCB = delegate { Debug.Log("Script: segment queue empty"); };
		foreach (BxDigit d in m_segment.GetComponentsInChildren<BxDigit>()) {
			Debug.Log("Script: digit " + d.gameObject.name + " index " + d.index + ", " + d.batons.Length + " batons, queue " + d.renderer.material.renderQueue + "/" + d.batons[0].renderer.material.renderQueue);
			// The break stops the loop after one digit, so only the first digit is logged as a
			// sample.
			break;
		}
		m_segment.QueueText("HELLO", BxSegmentEffect.seWipeRight, 100);
		m_segment.QueueText("WORLD", BxSegmentEffect.seScrollLeft, 100);
		m_segment.QueueText("BLINK", BxSegmentEffect.seBlink, 300);

		// 2. EM reel
		m_reel = BxEMReel.Find("Reel1");
		m_reel.AddValue(1234);

		// 3. Light sequencer (after AddLamp: its grid takes the lamps there are)
		m_seq = BxLightSequencer.Find("Seq1");
		m_seq.EmptyCB = delegate { Debug.Log("Script: sequencer queue empty"); };
		Debug.Log("Script: sequencer drives " + m_seq.m_list.Count + " lamps");
		m_seq.Play(BxLightSequencerEffect.SeqUpOn);
		m_seq.Play(BxLightSequencerEffect.SeqAllOff, 0, 1, 100);

		// 4. Timer, STA, difficulty
		m_timer = BxTimer.Find("Timer1", true);
		m_timer.Set(true, 100, OnTimer);
		m_sta = BxSTA.Find("STA1", true);
		m_sta.UpdateInterval = 100;
		m_sta.Frame(1, 3, 2);
		m_sta.MotorRotateTo(90f, 500);
		bool added = BxDifficultyAdjuster.AddAdjuster("Triggers/Trigger1", "LeafTargets/Target1", new string[] { "Bumpers/Bumper1" }, false);
		Debug.Log("Script: adjuster " + added + ", bumper at " + Pos("Bumpers/Bumper1"));
		BxDifficultyAdjuster.SetGlobalDifficulty(0.5f);
		Debug.Log("Script: difficulty 0.5, bumper at " + Pos("Bumpers/Bumper1") + ", refs " + Pos("Triggers/Trigger1") + " " + Pos("LeafTargets/Target1"));
		BxDifficultyAdjuster.SetGlobalDifficulty(1f);
		Debug.Log("Script: difficulty 1, bumper at " + Pos("Bumpers/Bumper1"));
		// The last setting, 0, is the one that holds for the rest of the run.
		BxDifficultyAdjuster.SetGlobalDifficulty(0f);
		Debug.Log("Script: difficulty 0, bumper at " + Pos("Bumpers/Bumper1"));

		// 5. Mech: solenoid 10 runs it, switch 50 at step 0, 51 at step 9
		GameObject mechObj = new GameObject("Mech");
		mechObj.transform.parent = transform;
		ScriptMech mech = mechObj.AddComponent<ScriptMech>();
		mech.m_Sol1 = solMech;
		// The mech turns while solenoid 10 is on and reverses at its ends. Switch 50 covers step 0
		// and switch 51 covers step 9.
		mech.m_MType = BxMech.vpmMechOneSol | BxMech.vpmMechReverse;
		mech.m_Length = 60;
		mech.m_Steps = 10;
		mech.AddSwitch(swMechHome, 0, 0);
		mech.AddSwitch(swMechEnd, 9, 9);

		// 6. Subway, and a stack of three balls
		AddSolenoidCallBack(solExit, delegate(int slot, bool on) { Debug.Log("Script: solenoid " + slot + " " + (on ? "on" : "off")); });
		InitSubwaySystem();

		// 7. Ball: a speed cap, then an air ball off a rubber
		m_ball = Utils.CreateBall();
		m_ball.transform.position = new Vector3(0f, 100f, 0f);
		m_ball.rigidbody.isKinematic = false;
		GameObject rubber = GameObject.CreatePrimitive(PrimitiveType.Cube);
		rubber.name = "AirRubber";
		// The cube is 50 units along z from the ball, which lies in the path of the (0, 0, 40)
		// velocity the ball is given once air ball is on.
		rubber.transform.position = new Vector3(0f, 100f, 50f);
		PhysicMaterial rm = new PhysicMaterial();
		rm.name = "Rubber";
		rubber.collider.material = rm;

		PostInit();
		Debug.Log("Script: time scale " + Time.timeScale + ", fixed step " + Time.fixedDeltaTime + ", time " + Time.time);
		StartCoroutine(Run());
	}

	public override void InitSubwaySystem()
	{
		BxSwVisualManager sw = GameObject.Find("TABLE/SUBWAY").AddComponent<BxSwVisualManager>();
		BxSwNode entry = sw.AddEntrance("Kicker1", swEntry);
		BxSwDiverterNode div = sw.AddNode<BxSwDiverterNode>("Diverter", 0.1f, 1);
		// The diverter is placed halfway between the entrance and Kicker2.
		div.m_position = (entry.m_position + GameObject.Find("Kickers/Kicker2").transform.position) * 0.5f;
		div.m_switchSlot = swDiverter;
		div.m_solenoidSlot = solDiverter;
		BxSwNode exit2 = sw.AddExit("Kicker2", -1, 0.25f, BxSwNode.SolenoidReleaseType.ON_RISING_EDGE, "");
		exit2.m_switchSlot = swExit2;
		BxSwNode exit3 = sw.AddExit("Kicker3", solExit, 0.25f, BxSwNode.SolenoidReleaseType.ON_FAILING_EDGE, "");
		exit3.m_switchSlot = swExit3;
		// Edge lengths and switch positions are in the same units, so swEdge sits at 40 on this
		// 100-long edge.
		BxSwEdge e = sw.LinkNodes(entry, div, 0.5f, 100f);
		e.AddSwitch(swEdge, 40f, 20f);
		sw.LinkNodes(div, exit2, 0.25f, 50f);
		sw.LinkNodes(div, exit3, 0.25f, 50f);
		m_subway = sw;
		// a stack of three balls: a node that holds one (switch 61) at the end of an edge whose switches 62 and 63 lie
		// under the balls queued behind it; crossed in 0.26 s, a ball steps from before switch 62 past the end
		m_stack = sw.AddNode("StackIn");
		BxSwNode stackOut = sw.AddNode("StackOut");
		stackOut.m_switchSlot = swStack1;
		BxSwEdge stack = sw.LinkNodes(m_stack, stackOut, 0.26f, 300f);
		stack.AddSwitch(swStack2, 290f, 20f);
		stack.AddSwitch(swStack3, 260f, 20f);
		// Build runs after every node and edge has been added. m_subway keeps the manager so Run
		// can put balls on m_stack later.
		sw.Build();
		Debug.Log("Script: subway built, entry at " + entry.m_position + ", " + div.m_out.Count + " ways out of the diverter");
	}

	IEnumerator Run()
	{
		Global.Physics.g_BallSpeedLimit = 10f;
		// This velocity has a magnitude of 50, five times the limit of 10. Two frames pass before
		// the velocity and speed are read back.
		m_ball.rigidbody.velocity = new Vector3(30f, 0f, 40f);
		yield return null;
		yield return null;
		Debug.Log("Script: ball speed limit 10, velocity " + m_ball.rigidbody.velocity + " speed " + m_ball.rigidbody.velocity.magnitude.ToString("F1"));
		Global.Physics.g_BallSpeedLimit = -1f;
		Global.Physics.g_AirBall = true;
		m_ball.rigidbody.velocity = new Vector3(0f, 0f, 40f);
		m_ballVelocity = m_ball.rigidbody.velocity;
		Debug.Log("Script: air ball on, velocity " + m_ballVelocity);

		// WaitForSeconds counts scaled time, so scaling by Time.timeScale makes each wait in Run
		// last about the same real time whatever the time scale.
		yield return new WaitForSeconds(0.4f * Time.timeScale);
		m_segment.QueueText("SCORE", BxSegmentEffect.seScrollIn, 100);
		m_segment.QueueText("RIDE", BxSegmentEffect.seWipeLeft, 100);
		m_segment.QueueText("HI", BxSegmentEffect.seScrollUp, 100);
		m_segment.QueueText("LO", BxSegmentEffect.seScrollDownOver, 100);
		m_dmd.ShowText("HI 42");
		yield return new WaitForSeconds(0.2f * Time.timeScale);
		bool[] frame = new bool[128 * 32];
		for (int i = 0; i < frame.Length; i++) {
			// Checkerboard pattern: the dot at (x, y) is lit when x + y is even, which lights 2048
			// of the 4096 dots.
			frame[i] = ((i % 128) + (i / 128)) % 2 == 0;
		}
		m_dmd.ShowFrame(frame);

		// the mech runs while solenoid 10 is on
		SetSolenoid(solMech, true);
		// The solenoid stays on for 1.25 s, which is how long the mech runs.
		yield return new WaitForSeconds(1.25f * Time.timeScale);
		SetSolenoid(solMech, false);
		Debug.Log("Script: reel value " + m_reel.Value + ", reels " + Reels());
		m_reel.SetValue(56);
		Debug.Log("Script: reel set to " + m_reel.Value + ", reels " + Reels());

		// three balls into the stack
		for (int i = 0; i < 3; i++) {
			m_subway.AddBallOnNode(m_stack);
		}

		// the STA from 0 to 50 in 275 ms, then anticlockwise to 350 in 200 ms
		m_sta.MotorRotateTo(0f);
		m_sta.MotorRotateTo(50f, 275);
		// The 0.5 s wait is longer than the 275 ms turn, so the motor has had time to finish
		// before the angle is logged (the same holds for the 200 ms turn after it).
		yield return new WaitForSeconds(0.5f * Time.timeScale);
		Debug.Log("Script: STA at " + m_sta.CurrentAngle.ToString("F1") + ", z " + m_sta.transform.localEulerAngles.z.ToString("F1"));
		m_sta.MotorRotateTo(350f, 200, true);
		yield return new WaitForSeconds(0.5f * Time.timeScale);
		Debug.Log("Script: STA at " + m_sta.CurrentAngle.ToString("F1") + ", z " + m_sta.transform.localEulerAngles.z.ToString("F1"));
	}

	void OnTimer()
	{
		m_ticks++;
		Debug.Log("Script: timer tick " + m_ticks + " at " + Time.time.ToString("F2") + ", STA frame " + m_sta.CurrentFrame + " angle " + m_sta.CurrentAngle.ToString("F0") + ", reels " + Reels());
		// After eight ticks the timer disables itself, so the log shows exactly eight ticks.
		if (m_ticks == 8) {
			m_timer.Enabled = false;
		}
	}

	void OnSwitch(int slot, bool state)
	{
		Debug.Log("Script: switch " + slot + " " + (state ? "on" : "off"));
		// When the ball leaves exit 2, the diverter is switched on and stays on, so every later
		// ball is sent to exit 3.
		if (slot == swExit2 && !state) {
			// the next ball goes the other way and waits for solenoid 13
			SetSolenoid(solDiverter, true);
		}
		if (slot == swExit3 && state) {
			PulseSolenoid(solExit, 50, 300);
		}
	}

	public override void Update()
	{
		base.Update();
		if (m_segment != null) {
			string s = SegmentText();
			// The segment text is logged only when it changes. m_segmentText starts out null, so
			// the first read is always logged.
			if (s != m_segmentText) {
				m_segmentText = s;
				Debug.Log("Script: segment \"" + s + "\"");
			}
		}
		string l = string.Empty;
		foreach (Light h in m_halos) {
			// A missing halo counts as unlit. For example, "*.." means only lamp 1 is lit.
			l += (h != null && h.intensity > 4f) ? "*" : ".";
		}
		if (l != m_lampText) {
			m_lampText = l;
			Debug.Log("Script: lamps " + l);
		}
		// The ball's velocity is logged whenever it differs from the last value logged or set.
		if (m_ball != null && m_ball.rigidbody.velocity != m_ballVelocity) {
			m_ballVelocity = m_ball.rigidbody.velocity;
			Debug.Log("Script: ball velocity " + m_ballVelocity);
		}
		int balls = GameObject.FindGameObjectsWithTag("Ball").Length;
		// Once m_ball is gone, whether Unity destroyed it or it was never set, the last
		// Ball-tagged object found becomes the tracked ball. With no ball on the table, m_ball
		// stays null and the tracked velocity drops back to zero.
		if (m_ball == null && balls != m_swallowed) {
			m_swallowed = balls;
			foreach (GameObject b in GameObject.FindGameObjectsWithTag("Ball")) {
				m_ball = b;
			}
			Debug.Log("Script: " + balls + " ball(s) on the table" + (m_ball != null ? ", one at " + m_ball.transform.position : ""));
			m_ballVelocity = m_ball != null ? m_ball.rigidbody.velocity : Vector3.zero;
		}
	}

	// The text on the digits, read back from the segments that are lit.
	string SegmentText()
	{
		Dictionary<int, char> shapes = new Dictionary<int, char>();
		shapes[0] = ' '; shapes[221] = 'O'; shapes[977] = 'E'; shapes[972] = 'H'; shapes[208] = 'L'; shapes[49356] = 'W';
		shapes[33733] = 'R'; shapes[3101] = 'D'; shapes[3869] = 'B'; shapes[3089] = 'I'; shapes[37068] = 'N'; shapes[41408] = 'K';
		shapes[921] = 'S'; shapes[209] = 'C';
		string s = string.Empty;
		Transform plate = m_segment.transform.FindChild("faceplate");
		for (int i = 0; i < m_segment.m_nbDigits; i++) {
			BxDigit d = plate.FindChild(i.ToString()).GetComponent<BxDigit>();
			int mask = 0;
			for (int b = 0; b < 18; b++) {
				// Bit b is set when baton b of the digit is shown. This reads 18 batons per digit,
				// so every digit needs at least that many.
				if (d.batons[b].renderer.enabled) mask |= 1 << b;
			}
			// A mask with no entry is written as {mask}, so an unknown shape still shows up in the
			// log.
			s += shapes.ContainsKey(mask) ? shapes[mask].ToString() : "{" + mask + "}";
		}
		return s;
	}

	string Reels()
	{
		string s = string.Empty;
		Transform plate = m_reel.transform.FindChild("faceplate");
		for (int i = 0; i < 4; i++) {
			// Each of the four reel drums is read as its texture's vertical offset, rounded to two
			// decimals.
			s += (i > 0 ? " " : "") + plate.FindChild(i.ToString()).renderer.material.mainTextureOffset.y.ToString("F2");
		}
		return s;
	}

	static string Pos(string path)
	{
		Vector3 p = GameObject.Find(path).transform.position;
		// Positions are rounded to whole units, so smaller moves of the adjusted objects do not
		// show up in the log.
		return "(" + p.x.ToString("F0") + "," + p.y.ToString("F0") + "," + p.z.ToString("F0") + ")";
	}
}
