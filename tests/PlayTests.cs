// Table script and play: the sample table tests/data/play1 with the table scripts of tests/data/script1,
// through Player.exe.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	public class PlayTests : IClassFixture<PlayTests.ElementRun>, IClassFixture<PlayTests.ProbeRun>
	{
		static readonly string s_scripts = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../tests/data/script1"));

		/// <summary>
		/// Installs play1 with the script, runs Player.exe on it (the import takes about 20 frames) and the commands.
		/// </summary>
		static string Play(PlayerRun r, string script, params string[] commands)
		{
			return r.Run("\"" + r.InstallTable("play1", script) + "\" /verbose 10", AfterImport(commands));
		}

		static string Sample { get { return File.ReadAllText(Path.Combine(s_scripts, "Script.cs")); } }

		/// <summary>Each part is found after the one before.</summary>
		static void InOrder(string output, params string[] parts)
		{
			int at = 0;
			foreach (string p in parts)
			{
				int i = output.IndexOf(p, at, StringComparison.Ordinal);
				Assert.True(i >= 0, "not found after offset " + at + ": " + p + "\n" + output);
				at = i + p.Length;
			}
		}

		static int Count(string output, string part)
		{
			return Regex.Matches(output, Regex.Escape(part)).Count;
		}

		/// <summary>
		/// One run of the sample script for the switches, lamps, solenoids and elements: a ball out of the kicker
		/// (start key), then each element touched, the diverter and the magnet keys, the plunger.
		/// </summary>
		public sealed class ElementRun
		{
			public readonly string Output;

			public ElementRun()
			{
				using (var r = new PlayerRun())
				{
					Output = Play(r, Sample, Commands(Key("Alpha1"), "wait 30",
						"touch TABLE/Playfield/Triggers/Trigger1", "wait 2",
						"touch TABLE/Playfield/LeafTargets/Target1/Target1_animated", "wait 2", "tree TABLE/Playfield/LeafTargets/Target1", "wait 3",
						"tree TABLE/Playfield/LeafTargets/Target1", "wait 5",
						"touch TABLE/Playfield/DropTargets/DropTarget1-1", "wait 10",
						"touch TABLE/Playfield/Bumpers/Bumper1/base", "wait 2",
						Key("Q"),
						"key W down", "wait 2", "touch TABLE/Playfield/Magnets/Magnet1", "wait 2", "key W up", "wait 2",
						"touch TABLE/Playfield/Kickers/Kicker1", "wait 30",
						Key("Return", 30), "wait 10"));
				}
			}
		}

		/// <summary>One run of the probe script (tests/data/script1/Probe.cs) with a binary, a launch and a nudge key held.</summary>
		public sealed class ProbeRun
		{
			public readonly string Output;

			public ProbeRun()
			{
				using (var r = new PlayerRun())
				{
					Output = Play(r, File.ReadAllText(Path.Combine(s_scripts, "Probe.cs")),
						Commands(Key("LeftShift", 10), Key("Return", 10), Key("LeftArrow", 10), "wait 20"));
				}
			}
		}

		readonly string m_elements;
		readonly string m_probe;

		public PlayTests(ElementRun elements, ProbeRun probe)
		{
			m_elements = elements.Output;
			m_probe = probe.Output;
		}

		[Fact]
		public void ScriptCompilesAndInitLoadsInputXml_ACompileErrorIsLoggedWithLineAndColumn()
		{
			using (var r = new PlayerRun())
			{
				// input.xml binds the start button to S instead of 1.
				r.Write("Config/input.xml", "<InputActions><action name=\"StartCommand\" type=\"Binary\" inverted=\"false\" speed=\"Fast\">"
					+ "<couple><up><activator><type>KeyMouseButton</type><name>S</name><key>S</key></activator></up><down /></couple>"
					+ "</action></InputActions>");
				string output = Play(r, Sample, Commands(Key("Alpha1"), Key("S"), "tree TABLE"));
				InOrder(output, "Compilation successful", "input file loading =", "Script: ready, 61 actions, driver BxDriver_sam, nudge True, plunger True",
					"Script: switch 16 True", "TABLE [", "SampleTable, BxInputEditor, BxNudge");
				Assert.Equal(1, Count(output, "Script: switch 16 True"));
			}
			using (var r = new PlayerRun())
			{
				string output = Play(r, "public class Script\n{\n\tpublic void Init() { int x = ; }\n}\n");
				InOrder(output, "COMPILATION ERRORS", "at line 3 column 30", "Could Not Compile Script");
			}
		}

		[Fact]
		public void KeysReachFlippersDriverSwitchesAndHandlers()
		{
			using (var r = new PlayerRun())
			{
				r.Write("tables/play1/instructions/rules.txt", "Hit the bumper.\n");
				string output = Play(r, Sample, Commands(Key("LeftShift"), Key("RightShift"), Key("Alpha1"), Key("Alpha3"), Key("Alpha4"),
					Key("Alpha5"), Key("Backslash"), Key("Escape"), "screen", Key("Escape"), Key("O"), "screen", Key("O"),
					Key("I"), "screen", Key("I"), Key("C"), Key("F"), Key("Tab", 5), "key End down", "wait 5", "tree TABLE"));
				InOrder(output, "Switch 84 turned ON", "action LeftFlipCommand True, LeftFlipper motor 1E+07/5000",
					"action LeftFlipCommand False, LeftFlipper motor -1500000/5000",
					"action RightFlipCommand True, RightFlipper motor -1E+07/5000", "Switch 16 turned ON", "Script: solenoid 1 True",
					"Switch 65 turned ON", "Switch 66 turned ON", "Switch 67 turned ON", "Switch -7 turned ON",
					"1. Box \"Main Menu\"", "1. Box \"OPTIONS\"", "Hit the bumper.", "action ChangeCamera True",
					"action Enable/Disable FreeCam True", "action LookAtTranslite True", "action DirectQuit True");
				Assert.DoesNotContain("Unable to find CameraManager behaviour", output);
				Assert.DoesNotContain("Unable to find CameraEditor behaviour", output);
				Assert.DoesNotContain("Unable to find PlayerOptions behaviour", output);
				// End quits: the tree after it is never drawn.
				Assert.DoesNotContain("--- tree", output);
			}
		}

		[Fact]
		public void SwitchesCloseWhenTheBallTouchesTheirElement()
		{
			InOrder(m_elements, "Eject ball",
				"Switch 20 turned ON", "Script: switch 20 True", "collision ball(Clone)(SphereCollider) / Trigger1",
				"Switch 21 turned ON", "Script: switch 21 True", "/ Target1_animated",
				"Switch 22 turned ON", "Script: switch 22 True", "/ DropTarget1-1",
				"Switch 23 turned ON", "Script: switch 23 True", "/ base",
				"Switch 25 turned ON", "Script: switch 25 True", "/ Kicker1");
		}

		[Fact]
		public void LampsGiSolenoidsAndElementActions()
		{
			InOrder(m_elements,
				// Start: the kicker's solenoid ejects a new ball, which leaves with a velocity.
				"Script: solenoid 1 True", "Eject ball", "Script: switch 20 True (GetSwitch True), ball velocity (0.0, 522.6, -4972.6)",
				// Trigger: SetLamp and SetGI reach the lamp behaviour first, then the callbacks.
				"Script: lamp 1 True (GetLamp True, behaviour True)", "Script: GI 0 4",
				// Target: PulseSwitch closes switch 40 after 50 ms of game time (3 frames) and opens it 50 ms later.
				"--- tree", "Script: switch 40 True", "--- tree", "Script: switch 40 False",
				// Drop target: its reset solenoid raises it (switch 22 opens) before the script's callback.
				"Script: switch 22 True", "Script: switch 22 False", "Script: solenoid 2 True", "Script: solenoid 2 False",
				// Bumper: the linked kick pushes the ball.
				"Script: switch 23 True (GetSwitch True), ball velocity (-12594.8, -668.4, -15823.0)",
				// Q drives the diverter's hinge motor, W the magnet, which pulls the ball.
				"Script: solenoid 3 True, Diverter1 motor 2000", "Script: solenoid 3 False, Diverter1 motor -1000",
				"Script: solenoid 4 True", "Magnet1(SphereCollider): 1 messages", "ball velocity (-12405.8, -658.4, -15585.6)",
				// Kicker hole: the ball goes out again.
				"Script: switch 25 True", "Script: solenoid 1 True", "Eject ball",
				// Plunger: pulled back while Return is held, thrown forward past rest on release.
				"action Plunger True, rod at (0.0, 0.0, 0.0)", "action Plunger False, rod at (0.0, -1.9, -17.9)",
				"action BallLaunch False, rod at (0.0, 2.1, 19.9)");
			// A cup kicker (type 1) has no path to animate: the new ball leaves at once, with the same kick.
			using (var r = new PlayerRun())
			{
				string fpt = r.InstallTable("play1", Sample);
				File.WriteAllText(r.AppPath("tmp/table.txt"), File.ReadAllText(r.AppPath("tmp/table.txt"))
					.Replace("name=Kicker1\n", "name=Kicker1\n\t\tint type=1 (0x00000001)\n"));
				string output = r.Run("\"" + fpt + "\" /verbose 10", AfterImport(Key("Alpha1"), "touch TABLE/Playfield/Triggers/Trigger1", "wait 2"));
				InOrder(output, "Script: solenoid 1 True", "Eject ball", "Script: switch 20 True (GetSwitch True), ball velocity (0.0, 522.6, -4972.6)");
			}
		}

		[Fact]
		public void NudgeTiltsAndResetClearsTheTable()
		{
			using (var r = new PlayerRun())
			{
				string output = Play(r, Sample, Commands(Key("Alpha1"), "wait 30", "touch TABLE/Playfield/Triggers/Trigger1",
					Key("LeftArrow", 10), "wait 10", Key("F3"), "touch TABLE/Playfield/Triggers/Trigger1"));
				// The nudge moves TABLE sideways; crossing the threshold raises Tilt, which the driver passes to switch -7.
				Assert.Matches(@"action Tilt True, TABLE at \([1-9][0-9.]*, 0\.0, 0\.0\)", output);
				InOrder(output, "Script: lamp 1 True", "action NudgeX True", "Switch -7 turned ON", "action Tilt True",
					"Switch -7 turned OFF", "action Tilt False", "action NudgeX False",
					"Script: reset", "Script: lamp 1 False", "Script: solenoid 6 False", "Script: switch 20 False", "Script: GI 0 0",
					"error: no active object tagged Ball");
				// One reset a press, not one on the release too.
				Assert.Equal(1, Count(output, "Script: reset"));
			}
		}

		[Fact]
		public void DofLogsLampsSolenoidsGiAndSwitches()
		{
			using (var r = new PlayerRun())
			{
				string fpt = r.InstallTable("play1");
				File.WriteAllText(r.AppPath("Config/options.ui.puo"), File.ReadAllText(r.AppPath("Config/options.ui.puo"))
					.Replace("<CheckBoxes>", "<CheckBoxes><checkbox name=\"dofCB\">true</checkbox>"));
				r.Write("tables/play1/Script.cs", Sample);
				string output = r.Run("\"" + fpt + "\" /verbose 10", Commands("wait 40", Key("Alpha1"), "wait 30",
					"touch TABLE/Playfield/Triggers/Trigger1", "wait 5", "quit"));
				Assert.Contains("DOF True", output);
				InOrder(File.ReadAllText(r.AppPath("DirectOutput.log")), "Init config=", "Data W16=1", "Data S1=1", "Data W16=0",
					"Data W20=1", "Data L1=1", "Data G0=4", "Log finished");
			}
		}

		[Fact]
		public void RomDrivenTableStopsAtTheComController()
		{
			using (var r = new PlayerRun())
			{
				string output = Play(r, "using UnityEngine;\npublic class Script { public void Init() {\n"
					+ "\tVpmTable t = GameObject.Find(\"TABLE\").AddComponent<VpmTable>();\n"
					+ "\tt.Init(); t.InitArrays(64, 32, 5, 128); t.InitVPM(\"rom\", 100); t.PostInit(); } }\n"
					+ "public class VpmTable : BxVPMTableManager { }\n");
				InOrder(output, "Compilation successful", "Table script failed:", "DllNotFoundException: ole32.dll");
			}
		}

		[Fact]
		public void DriverSlotMaps()
		{
			InOrder(m_probe,
				"Probe: BxDriver:\n",
				"Probe: BxDriver_BALLY: StartCommand=6 keyInsertCoin1=11 keyInsertCoin2=10 keyInsertCoin3=9 Tilt=7 keySlamDoorHit=16 LeftFlipCommand=84 RightFlipCommand=82 keyCPUDiag=-6 keySoundDiag=-5\n",
				"Probe: BxDriver_GTS3: keyInsertCoin1=0 keyInsertCoin2=1 keyInsertCoin3=2 keyInsertCoin4=3 Tilt=-7 keySlamDoorHit=-6 LeftFlipCommand=143 RightFlipCommand=141 keyCPUDiag=-8\n",
				"Probe: BxDriver_SYS80: StartCommand=47 keyInsertCoin1=17 keyInsertCoin2=27 keyInsertCoin3=37 Tilt=57 keySlamDoorHit=-1 LeftFlipCommand=114 RightFlipCommand=112 keyCPUDiag=7\n",
				"Probe: BxDriver_s11: StartCommand=3 keyInsertCoin1=6 keyInsertCoin2=5 keyInsertCoin3=4 Tilt=1 keySlamDoorHit=7 LeftFlipCommand=84 RightFlipCommand=82 keyCPUDiag=-5 keySoundDiag=-4 keyAdvance=-7 keyUpDown=-6 keyHiScoreReset=8\n",
				"Probe: BxDriver_s7: StartCommand=3 keyInsertCoin1=6 keyInsertCoin2=5 keyInsertCoin3=4 Tilt=1 keySlamDoorHit=7 LeftFlipCommand=84 RightFlipCommand=82 keyCPUDiag=-5 keySoundDiag=-4 keyAdvance=-7 keyUpDown=-6 keyHiScoreReset=8\n",
				"Probe: BxDriver_sam: StartCommand=16 keyInsertCoin1=65 keyInsertCoin2=66 keyInsertCoin3=67 Tilt=-7 keySlamDoorHit=-6 LeftFlipCommand=84 RightFlipCommand=82 keyCancel=-3 keyDown=-2 keyUp=-1 keyEnter=0\n",
				"Probe: BxDriver_wpc: StartCommand=13 keyInsertCoin1=1 keyInsertCoin2=2 keyInsertCoin3=3 keyInsertCoin4=4 keySlamDoorHit=21 LeftFlipCommand=114,118 RightFlipCommand=112,116 keyCancel=5 keyDown=6 keyUp=7 keyEnter=8 keyCoinDoor=22\n");
		}

		[Fact]
		public void CallbackOrder()
		{
			// SetLamp stores at once and queues up to the lamp count; SetSwitch calls back at once, after storing.
			InOrder(m_probe, "Probe: lamps queued, GetLamp True", "Probe: switch True, GetSwitch True", "Probe: SetSwitch returned");
			// Update replays the queued lamp changes in order, each to the callbacks in the order they were added.
			InOrder(m_probe, "Probe: Update drains", "Probe: lamp first True", "Probe: lamp second True", "Probe: lamp first False",
				"Probe: lamp second False", "Probe: GI 6");
			Assert.Equal(2, Count(m_probe, "Probe: lamp first"));
			InOrder(m_probe, "Probe: FixedUpdate drains", "Probe: solenoid True");
		}

		[Fact]
		public void InputActionStateChanges()
		{
			// A binary action changes once when its key goes down and once when it comes up.
			InOrder(m_probe, "Probe: action LeftFlipCommand True frame", "Probe: action LeftFlipCommand False frame",
				"Probe: action BallLaunch True frame", "Probe: action BallLaunch False frame");
			Assert.Equal(2, Count(m_probe, "Probe: action LeftFlipCommand"));
			// Plunger is polled only by a plunger behaviour, and the probe table has none.
			Assert.DoesNotContain("Probe: action Plunger", m_probe);
			// An analog action reports every step of its ramp up and down, then off once; the nudge crosses the tilt threshold.
			InOrder(m_probe, "Probe: action NudgeX True", "Probe: action Tilt True", "Probe: action Tilt False", "Probe: action NudgeX False");
			Assert.True(Count(m_probe, "Probe: action NudgeX True") > 10);
			Assert.Equal(1, Count(m_probe, "Probe: action NudgeX False"));
		}
	}
}
