using System;
using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Displays, effects, mechs and the subway, driven by the table script of tests/data/displays
	/// (one Player run, shared by the tests; each reads the "Script:" lines of its part of the script), and a ROM table's
	/// displays on the same table (a second run).
	/// </summary>
	public class DisplayTests : IClassFixture<DisplayTests.Run>
	{
		public sealed class Run
		{
			public readonly string Output, RomOutput;

			public Run()
			{
				using (var r = new PlayerRun())
				{
					string fpt = r.InstallTable("displays");
					Output = r.Run("\"" + fpt + "\" /verbose 10", "wait 60", "touch AirRubber", "wait 20",
						"touch Kickers/Kicker1/Trigger", "wait 150", "touch Kickers/Kicker1/Trigger", "wait 150",
						"tree TABLE/SUBWAY", "quit");
				}
				// the ROM table: tests/data/displays/rom/Script.cs on the same table
				using (var r = new PlayerRun())
				{
					string fpt = r.InstallTable("displays", File.ReadAllText(CameraTests.Data("displays/rom/Script.cs")));
					RomOutput = r.Run("\"" + fpt + "\" /verbose 10", "wait 60", "quit");
				}
			}
		}

		readonly string m_out, m_rom;

		public DisplayTests(Run run)
		{
			m_out = run.Output;
			m_rom = run.RomOutput;
		}

		// Each line is found after the one before it.
		void InOrder(params string[] lines)
		{
			int at = 0;
			foreach (string l in lines)
			{
				int i = m_out.IndexOf(l, at, StringComparison.Ordinal);
				Assert.True(i >= 0, "not found after position " + at + ": " + l + "\n" + m_out);
				at = i + l.Length;
			}
		}

		[Fact]
		public void DmdShowsTheTextThenTheFrameItIsGiven()
		{
			InOrder("Script: DMD 128x32 lit 12, text \"HI 42\"", "Script: DMD 128x32 lit 2048,");
		}

		[Fact]
		public void RomDisplaysShowTheControllersFrame()
		{
			// the first frame resizes the 10x10 textures to the controller's 128x32; every fifth dot is lit
			Assert.Contains("Script: DMD 128x32 lit 820, Seg1 128x32 lit 820, Seg2 128x32 lit 820", m_rom);
			Assert.DoesNotContain("InvalidOperationException", m_rom);
		}

		[Fact]
		public void SegmentQueueRunsItsEffectsOnTheDigits()
		{
			Assert.Contains("Script: digit 0 index 0, 18 batons, queue 2000/2050", m_out);
			InOrder(
				// the first text wipes in from the right, one digit a step, over the blank digits
				"Script: segment \"    O   \"", "\"   LO   \"", "\"HELLO   \"",
				// scroll left: one digit a step from the next text
				"\"ELLO   W\"", "\"LLO   WO\"", "\"   WORLD\"", "\"WORLD   \"",
				// blink: blank and shown in turn, ending shown
				"Script: segment \"        \"", "\"BLINK   \"", "Script: segment \"        \"", "\"BLINK   \"",
				// scroll in from the text queued before
				"\"SCORE   \"",
				// wipe left: one digit a step from the left
				"\"RCORE   \"", "\"RIORE   \"", "\"RIDE    \"",
				// scroll up by half a digit at a time ({mask} a shape that is no character): R's middle bar on top, its
				// lower verticals as upper ones; then R's bottom (none) on top, a blank row, H's upper half below
				"\"{8321}{1808}{1796}{897}    \"", "\"{88}{2817}{1}{1}    \"", "\"HI      \"",
				// scroll down over: L's bottom bar over H's top, then L's lower half over H's upper half
				"\"{973}I      \"", "\"{968}{2964}      \"", "\"LO      \"", "Script: segment queue empty");
			// the first text's transition starts from the blank digits, not from a missing text
			Assert.DoesNotContain("ArgumentOutOfRangeException", m_out);
		}

		[Fact]
		public void EmReelTurnsToItsValueThenIsSetAtOnce()
		{
			// units on reel 0: 0.9 - digit/10
			InOrder("Script: reel value 1234, reels 0.50 0.60 0.70 0.80", "Script: reel set to 56, reels 0.30 0.40 0.90 0.90");
		}

		[Fact]
		public void LightSequencerSweepsTheLampsThenRestoresThem()
		{
			InOrder("Script: sequencer drives 3 lamps", "Script: lamps ...", "Script: lamps ..*", "Script: lamps .**",
				"Script: lamps ***", "Script: lamps ...", "Script: sequencer queue empty");
		}

		[Fact]
		public void TimerCallsBackOnItsIntervalUntilDisabled()
		{
			// 100 ms at the game's time scale of 200 is 20 s of game time
			InOrder("Script: timer tick 1 at 20.85", "Script: timer tick 2 at 40.85", "Script: timer tick 8 at");
			Assert.DoesNotContain("Script: timer tick 9", m_out);
		}

		[Fact]
		public void StaFramesLoopFromTheRepeatFrameAndRotateToTheAngle()
		{
			InOrder("STA frame 0 angle 18", "STA frame 1 angle 36", "STA frame 2", "STA frame 1", "STA frame 2 angle 90", "STA frame 1 angle 90");
			// a timed rotation ends at the angle asked for, clockwise and anticlockwise
			InOrder("Script: STA at 50.0, z 50.0", "Script: STA at 350.0, z 350.0");
		}

		[Fact]
		public void DifficultyAdjusterSlidesBetweenItsReferences()
		{
			InOrder("Script: adjuster True, bumper at (-250,-52,497)",
				"Script: difficulty 0.5, bumper at (-55,-47,448), refs (-450,-73,696) (-60,-63,597)",
				"Script: difficulty 1, bumper at (140,-42,398)",
				"Script: difficulty 0, bumper at (-250,-52,497)");
		}

		[Fact]
		public void MechMovesOnItsSolenoidSetsItsSwitchesAndReverses()
		{
			InOrder("Script: switch 50 on", "Script: switch 51 off", "Script: mech 0 -> 1, angle 10", "Script: switch 50 off",
				"Script: mech 8 -> 9, angle 90", "Script: switch 51 on", "Script: mech 9 -> 8", "Script: switch 51 off");
		}

		[Fact]
		public void SubwayCarriesTheBallToAnExitKickerThroughItsSwitches()
		{
			Assert.Contains("SUBWAY [BxSwVisualManager]", m_out);
			InOrder("Script: subway built, entry at", "2 ways out of the diverter",
				// first ball: diverter off, out through Kicker2 at once
				"trigger ball(Clone)(SphereCollider) / Trigger(BoxCollider)", "Script: switch 30 off", "Script: switch 31 on",
				"Script: switch 31 off", "Script: switch 32 on", "Script: switch 32 off", "Script: switch 33 on",
				"Ball kickout Kicker2", "Script: switch 33 off", "Script: 1 ball(s) on the table",
				// second ball: diverter on, waits in Kicker3 for its solenoid to go off (ON_FAILING_EDGE)
				"Script: switch 30 on", "Script: 0 ball(s) on the table", "Script: switch 32 off", "Script: switch 34 on",
				"Script: solenoid 13 on", "Script: solenoid 13 off", "Ball kickout Kicker3", "Script: switch 34 off", "Script: 1 ball(s) on the table");
		}

		[Fact]
		public void BallStackTurnsOnTheSwitchUnderEachBall()
		{
			// the first ball waits in the exit kicker, the second at the end of the edge, the third behind it
			InOrder("Script: switch 61 on", "Script: switch 62 on", "Script: switch 63 on");
		}

		[Fact]
		public void BallSpeedIsCappedAndRubberLiftsAnAirBall()
		{
			InOrder("Script: ball speed limit 10, velocity (6.0, 0.0, 8.0) speed 10.0", "Script: air ball on, velocity (0.0, 0.0, 40.0)",
				"collision ball(Clone)(SphereCollider) / AirRubber(BoxCollider)", "Script: ball velocity (0.0, 522.9,");
		}
	}
}
