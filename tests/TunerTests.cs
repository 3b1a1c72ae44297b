// The editor tools (/editor) for physics, slots, curves and debugging, on the sample
// table play1 with the script tests/data/tuner/Script.cs (its "Probe:" lines give the left flipper's force).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	public class TunerTests
	{
		const string Red = " (background RGBA(1.000, 0.000, 0.000, 1.000))";

		static string Install(PlayerRun run) => "\"" + run.InstallTable("play1", File.ReadAllText(CameraTests.Data("tuner/Script.cs"))) + "\" /editor /verbose 10";

		/// <summary>Esc shows the main menu; its button opens the panel.</summary>
		static string[] Open(string button)
		{
			var c = new List<string>(Key("Escape"));
			c.Add("click " + button);
			c.Add("wait 2");
			return c.ToArray();
		}

		static string[] Forces(string output)
		{
			MatchCollection m = Regex.Matches(output, @"Probe: flipper force (\S+)");
			string[] f = new string[m.Count];
			for (int i = 0; i < f.Length; i++)
				f[i] = m[i].Groups[1].Value;
			return f;
		}

		/// <summary>
		/// The explorer filtered on the left flipper, its nodes opened down to the flipper's collider, whose
		/// Physics node shows the collider physics editor (line 45 bounciness, 60 and 68 the ball's).
		/// </summary>
		static string[] FlipperPhysics(string node)
		{
			var c = new List<string>(Open("Explorer"));
			c.AddRange(new[] { "set 20 leftflipper", "wait 2" });
			for (int i = 0; i < 5; i++)
				c.AddRange(new[] { "click +", "wait 1" });
			c.AddRange(new[] { "click " + node, "wait 2", "screen" });
			return c.ToArray();
		}

		[Fact]
		public void ColliderPhysicsEditorEditsAFlipperAndTheBallAndTheFileIsReloadedAtStart()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				// A ball out of the kicker (start key) gives the ball's panel; the ball is edited in two frames.
				string output = run.Run(args, AfterImport(Key("Alpha1"), "wait 30", FlipperPhysics("Physics Rubber(Clone)"),
					"set 45 0.8", "click >", "set 60 0.9", "set 68 5", "wait 2", "set 60 0.7", "wait 2",
					"click Save Collider Physics", "wait 2", "screen"));
				List<string> s = Screens(output);
				Assert.Contains("45. HorizontalSlider = 0.5 (0..1)", s[0]);
				Assert.Contains("Box \"Ball Physics (Default (Instance))\"", s[0]);
				Assert.Contains("41. Box \"Collider Physics Editor (2)\"", s[1]);
				Assert.Contains("48. Label \"Multiply\"", s[1]);
				Assert.Contains("60. HorizontalSlider = 0.7 (0..1)", s[1]);
				string file = File.ReadAllText(run.AppPath("tables/play1/modified_physics.xml"));
				Assert.Matches(@"path=""/TABLE/Playfield/Flippers/LeftFlipper/LeftFlipper"">\s*<name>Rubber\(Clone\)\(Clone\)</name>\s*"
					+ @"<bounciness>0.8</bounciness>\s*<bounceCombine>Multiply</bounceCombine>", file);
				Assert.Matches(@"path=""\*BALL\*"">\s*<name>[^<]*</name>\s*<bounciness>0.7</bounciness>[\s\S]*<staticFriction>5</staticFriction>", file);

				// At the next start the manager applies the file (an entry whose object is gone is only warned
				// about, and still counts): the collider and the ball, with no ball in play yet.
				run.Write("tables/play1/modified_physics.xml", file.Replace("<PhysicMaterials>",
					"<PhysicMaterials>\n  <physicMaterial path=\"/TABLE/Gone\">\n    <bounciness>1</bounciness>\n  </physicMaterial>"));
				output = run.Run(args, AfterImport(FlipperPhysics("Physics Rubber(Clone)(Clone)")));
				Assert.Contains("Object not found while looking for collider: /TABLE/Gone", output);
				s = Screens(output);
				Assert.Contains("41. Box \"Collider Physics Editor (3)\"", s[0]);
				Assert.Contains("45. HorizontalSlider = 0.8 (0..1)", s[0]);
				Assert.Contains("48. Label \"Multiply\"", s[0]);
				Assert.Contains("60. HorizontalSlider = 0.7 (0..1)", s[0]);
				Assert.Contains("68. HorizontalSlider = 5 (0..20)", s[0]);
			}
		}

		[Fact]
		public void PhysicsTunerLoadsTheConfigThenTheTableFile_SaveAndReloadUseTheTableFile()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				string config = File.ReadAllText(run.AppPath("Config/GlobalPhysics.xml"));
				run.Write("tables/play1/GlobalPhysics.xml", "<GlobalPhysics>\n  <g_FlipperForceMultiplier>1500</g_FlipperForceMultiplier>\n"
					+ "  <g_Unknown>3</g_Unknown>\n</GlobalPhysics>\n");
				// Line 25: g_FlipperForceMultiplier, 69: g_BallMass, 77: g_TimeScale.
				string output = run.Run(args, AfterImport(Open("Physics"), "screen", "set 25 1200", "set 69 2", "wait 2",
					Key("LeftShift", 5), "click Save", "wait 2", "set 25 700", "wait 2", "screen", "click Reload", "wait 2", "screen"));
				List<string> s = Screens(output);
				Assert.Contains("15. Box \"Physics Tuner\"", s[0]);
				Assert.Contains("25. TextField = \"1500\"", s[0]);		// the table's file over the config's 1000
				Assert.Contains("77. TextField = \"200\"", s[0]);		// the config's
				Assert.Contains("25. TextField = \"700\"", s[1]);
				Assert.Contains("25. TextField = \"1200\"", s[2]);
				Assert.Contains("69. TextField = \"2\"", s[2]);
				// At rest the force is strength 5 x the multiplier, then x 5 x 0.5 (the flat curves) each physics
				// step; the edit reaches the flipper at its next press.
				Assert.Equal(new[] { "7500", "18750", "15000" }, Forces(output));
				string saved = File.ReadAllText(run.AppPath("tables/play1/GlobalPhysics.xml"));
				Assert.Contains("<g_FlipperForceMultiplier>1200</g_FlipperForceMultiplier>", saved);
				Assert.Contains("<g_BallMass>2</g_BallMass>", saved);
				Assert.DoesNotContain("g_Unknown", saved);
				Assert.Equal(config, File.ReadAllText(run.AppPath("Config/GlobalPhysics.xml")));
			}
		}

		/// <summary>
		/// A time scale of 0 (line 77) pauses the game; once it is set back, the flipper key holds its switch and Esc
		/// hides the menu again.
		/// </summary>
		[Fact]
		public void PhysicsTunerPausesWithTimeScaleZeroAndTheKeysActAfterTheResume()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Install(run), AfterImport(Open("Physics"), "screen", "set 77 0", "wait 2", "set 77 200", "wait 2",
					"key LeftShift down", "wait 3", Key("Escape"), "screen"));
				string resumed = output.Substring(output.IndexOf("g_TimeScale set to 0"));
				Assert.Matches("g_TimeScale set to 200\n(.*\n)*.*Switch 84 turned ON", resumed);
				Assert.Equal("(nothing drawn)", Screens(output)[1]);
			}
		}

		[Fact]
		public void SlotExplorerShowsTheLiveSlotsAndListsTheLampsWithoutASlot()
		{
			using (var run = new PlayerRun())
			{
				// Start lights lamp 1, GI 0 (level 4 of 8) and solenoid 3; the left flipper key holds switch 84.
				string output = run.Run(Install(run), AfterImport(Key("Alpha1"), "wait 5", "key LeftShift down", "wait 3",
					Open("Slots"), "click Show unassigned Lamps", "wait 2", "screen"));
				string s = Screens(output)[0];
				Assert.Contains("15. Box \"Slot Explorer\"", s);
				Assert.Contains("18. Button \"0\"\n19. Button \"1\"" + Red + "\n20. Button \"2\"\n", s);
				Assert.Contains("30. Button \"2\"\n31. Button \"3\"" + Red + "\n32. Button \"4\"\n", s);
				Assert.Contains("38. Button \"0\" (background RGBA(1.000, 0.461, 0.008, 1.000))\n39. Button \"1\"\n", s);
				Assert.Contains("57. Button \"15\"\n58. Button \"16\"\n", s);				// start released
				Assert.Contains("126. Button \"84\"" + Red, s);
				Assert.Contains("TextArea = \"Probably Unassigned Lamps: \\n------------------------------------\\n/TABLE/Playfield/Lamps/GI1\\n\"", s);
			}
		}

		[Fact]
		public void CurvesEditorBoundsShapeTheFlipperForceAndTheLibraryIsSavedToConfig()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				// The curve's points need the mouse; its bounds are text fields once E is on (line 37: y max).
				string output = run.Run(args, AfterImport(Open("Curves"), "click Flipper Force/Stroke", "wait 2",
					"click E", "wait 2", "screen", "set 37 0.5", "wait 2", "click Save", "wait 2",
					"set 37 2", "wait 2", "click Reload", "wait 2", "screen"));
				List<string> s = Screens(output);
				Assert.Contains("21. Toggle \"Flipper Force/Stroke\" = on", s[0]);
				Assert.Contains("37. TextField = \"1\"", s[0]);
				// Each physics step the force is strength 5 x 1000 x 5 x the stroke curve x 0.5: the flat curve, its top
				// halved, then doubled. Reload gives the panel back the saved curve (the edit to 2 was not saved); the
				// flipper keeps the curve objects it took at its start.
				Assert.Equal(new[] { "5000", "12500", "6250", "25000" }, Forces(output));
				Assert.Contains("Label \"0.5\"", s[1]);
				string saved = File.ReadAllText(run.AppPath("Config/StandardFunctions.xml"));
				Assert.Matches(@"name=""Flipper Force/Stroke""[^>]*>[\s\S]*?<bounds xmin=""0"" xmax=""1"" ymin=""0"" ymax=""0.5"" />", saved);
				Assert.Equal(4, Regex.Matches(saved, "<function ").Count);

				// The next start loads the saved library: the flipper has the halved force from its first step.
				output = run.Run(args, AfterImport("wait 5"));
				Assert.Equal(new[] { "5000", "6250" }, Forces(output));
			}
		}

		[Fact]
		public void CurvesEditorDragsAPointOfTheFlipperForceAndTheLibraryIsSaved()
		{
			using (var run = new PlayerRun())
			{
				// The stroke curve's first point (0, 1) is at (632, 381) in the GUI: (632, 387) on the screen, y up. Dragged
				// down by half the canvas' 120 px, it is (0, 0.5): the force at rest is halved.
				string output = run.Run(Install(run), AfterImport(Open("Curves"), "click Flipper Force/Stroke", "wait 2", "click E", "wait 2",
					"mouse 632 387 0 down", "wait 1", "mouse 632 327", "wait 1", "mouse 632 327 0 up", "wait 1", "click Save", "wait 2"));
				Assert.Equal(new[] { "5000", "12500", "6250" }, Forces(output));
				Assert.Matches(@"name=""Flipper Force/Stroke""[^>]*>[\s\S]*?<nodes>\s*<node type=""SmoothCorner"">\s*<pos>0,0.5</pos>",
					File.ReadAllText(run.AppPath("Config/StandardFunctions.xml")));
			}
		}

		[Fact]
		public void MemoryMonitorCountsTheNewBallAndDebugCurvesPlotsWhatAScriptFeedsIt()
		{
			using (var run = new PlayerRun())
			{
				// G makes the probe feed the flipper force to DebugCurves and turn its plot on.
				string output = run.Run(Install(run), AfterImport(Open("Memory"), "click Count objects", "wait 2", "screen",
					Key("Alpha1"), "wait 5", "click Count objects", "wait 2", "screen", Key("G"), "wait 2", "screen", "tree DebugCurves"));
				List<string> s = Screens(output);
				Assert.Contains("15. Box \"Memory Monitor\"", s[0]);
				Assert.Matches(@"17\. Label ""Objects: \d+   Managed heap: \d+ MB""", s[0]);
				Assert.Contains("Label \"GameObject\"\n19. Label \"", s[0]);
				Assert.DoesNotContain("BxBall", s[0]);
				Assert.Contains("18. Label \"GameObject\"\n19. Label \"", s[1]);
				Assert.Matches(@"19\. Label ""\d+ \(\+1\)""", s[1]);					// the ball
				Assert.Matches(@"Label ""BxBall""\n\d+\. Label ""1 \(new\)""", s[1]);
				// The plot: one segment a pixel column of the 1024-wide screen, and the two threshold lines.
				Assert.Equal(1025, Regex.Matches(s[2], "Texture \\[\\]").Count - Regex.Matches(s[1], "Texture \\[\\]").Count);
				Assert.Contains("DebugCurves [DebugCurves]", output);
			}
		}
	}
}
