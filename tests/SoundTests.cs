using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	/// <summary>
	/// Table sounds, element sounds, default sounds and music, on the sample table imported with
	/// the sound dump and table script of tests/data/sound (the script draws what the audio sources hold).
	/// </summary>
	public class SoundTests
	{
		static readonly string s_data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../data/sound"));

		/// <summary>
		/// Imports table1's models with the sound dump: bell and theme in the grab folder, chime (linked from
		/// a library) in the table's sounds folder, ghost nowhere. Runs the commands after the load.
		/// </summary>
		static string RunSoundTable(params string[] commands)
		{
			using (var run = new PlayerRun())
			{
				string fpt = run.InstallTable("table1");
				Copy("table.txt", "tmp/table.txt", run);
				Copy("infos.txt", "tmp/infos.txt", run);
				Copy("bell.wav", "tmp/table.grab/bell.wav", run);
				Copy("theme.wav", "tmp/table.grab/theme.wav", run);
				Copy("chime.wav", "tables/table1/sounds/mylib.fpl.grab/chime.wav", run);
				Copy("Script.cs", "tables/table1/Script.cs", run);
				return run.Run("\"" + fpt + "\" /verbose 10", AfterImport(commands));
			}
		}

		static void Copy(string name, string to, PlayerRun run)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(run.AppPath(to)));
			File.Copy(Path.Combine(s_data, name), run.AppPath(to), true);
		}

		static string[] Press(string key, int after = 0)
		{
			return new[] { "key " + key + " down", "wait 1", "key " + key + " up", "wait " + (after + 1), "screen" };
		}

		static string[] Screens(string output)
		{
			return output.Split(new[] { "--- screen" }, StringSplitOptions.None);
		}

		[Fact]
		public void TableSoundsLoadAtInitFromTheGrabAndTheSoundsFolder()
		{
			string output = RunSoundTable("screen");
			Assert.Contains("\"sound bell: clip bell length 0.50\"", output);
			Assert.Contains("\"sound chime: clip chime length 0.25\"", output);
			Assert.Contains("\"sound theme: clip theme length 3.00\"", output);
			Assert.Contains("\"sound ghost: clip none\"", output);
			Assert.Contains("External Sound not found:", output);
		}

		[Fact]
		public void ElementsPlayTheirSolenoidAndHitSounds()
		{
			var commands = new List<string> { "screen" };
			commands.AddRange(Press("Keypad1"));
			commands.Add("touch TABLE/Playfield/Triggers/Trigger1");
			commands.Add("wait 1");
			commands.Add("screen");
			string[] screens = Screens(RunSoundTable(commands.ToArray()));
			Assert.Contains("\"element LeftFlipper: on bell off flipperdown playing False\"", screens[1]);
			Assert.Contains("\"hit Trigger1: clip chime playing False\"", screens[1]);
			Assert.Contains("\"element LeftFlipper: on bell off flipperdown playing True\"", screens[2]);
			Assert.Contains("\"hit Trigger1: clip chime playing True\"", screens[3]);
		}

		[Fact]
		public void DefaultSoundsComeFromResources()
		{
			string[] screens = Screens(RunSoundTable(Press("Keypad3")));
			// The kicker has no sound of its own: KickerOn is "solenoid"; the flipper's down sound is FlipperOff.
			Assert.Contains("\"element Kicker1: on solenoid off none playing True\"", screens[1]);
			Assert.Contains("off flipperdown", screens[1]);
		}

		[Fact]
		public void MusicChannelsPlaySetVolumeFadePauseResumeAndStop()
		{
			var commands = new List<string>();
			commands.AddRange(Press("F7"));			// play theme at 0.8
			commands.AddRange(Press("F8"));			// volume 0.6
			commands.AddRange(Press("F9", 60));		// fade to 0.2 in 1 s
			commands.AddRange(Press("F10"));		// pause
			commands.AddRange(Press("F11"));		// resume at 1
			commands.AddRange(Press("Keypad4"));	// stop
			commands.AddRange(Press("Keypad5"));	// nine channels
			string[] s = Screens(RunSoundTable(commands.ToArray()));
			Assert.Contains("\"music 0: clip theme playing True volume 0.80 pitch 1.00\"", s[1]);
			Assert.Contains("\"music 0: clip theme playing True volume 0.60 pitch 1.00\"", s[2]);
			Assert.Contains("\"music 0: clip theme playing True volume 0.20 pitch 1.00\"", s[3]);
			Assert.Contains("\"music 0: clip theme playing False volume 0.20 pitch 1.00\"", s[4]);
			Assert.Contains("\"music 0: clip theme playing True volume 1.00 pitch 1.00\"", s[5]);
			Assert.Contains("\"music 0: clip theme playing False volume 1.00 pitch 1.00\"", s[6]);
			for (int i = 0; i < 9; i++)
				Assert.Contains("\"music " + i + ": clip " + (i % 2 == 0 ? "theme" : "bell") + " playing True volume 0." + (i + 1) + "0 pitch 1.00\"", s[7]);
		}

		/// <summary>
		/// Fades are linear in time, stand still while the channel is paused, pause or stop the channel at
		/// their end for FadeOutAndPause and FadeOutAndStop, start from 0 for PlayAndFadeIn, and jump at once
		/// for a time of 0. SetFrequency's time is a pitch percentage.
		/// </summary>
		[Fact]
		public void MusicFadeRules()
		{
			var commands = new List<string>();
			commands.AddRange(Press("F7"));			// play at 0.8
			commands.AddRange(Press("F9", 13));		// fade to 0.2 in 1 s: a quarter of it
			commands.AddRange(Press("F10"));		// pause
			commands.Add("wait 30");
			commands.Add("screen");
			commands.AddRange(Press("F13", 28));	// play and fade in to 1 in 1 s: half of it
			commands.AddRange(Press("F12", 30));	// fade out and pause in 0.5 s
			commands.AddRange(Press("F11"));		// resume at 1
			commands.AddRange(Press("F14", 30));	// fade out and stop in 0.5 s
			commands.AddRange(Press("F7"));			// play at 0.8
			commands.AddRange(Press("Keypad7"));	// fade to 0.5 in 0 ms
			commands.AddRange(Press("F15"));		// frequency 50 %
			string[] s = Screens(RunSoundTable(commands.ToArray()));
			Assert.Contains("\"music 0: clip theme playing True volume 0.80 pitch 1.00\"", s[1]);
			Assert.Contains("\"music 0: clip theme playing True volume 0.65 pitch 1.00\"", s[2]);
			string paused = Line(s[3], "music 0:");
			Assert.Contains("playing False", paused);
			Assert.Equal(paused, Line(s[4], "music 0:"));
			Assert.Contains("\"music 0: clip theme playing True volume 0.50 pitch 1.00\"", s[5]);
			Assert.Contains("\"music 0: clip theme playing False volume 0.00 pitch 1.00\"", s[6]);
			Assert.Contains("\"music 0: clip theme playing True volume 1.00 pitch 1.00\"", s[7]);
			Assert.Contains("\"music 0: clip theme playing False volume 0.00 pitch 1.00\"", s[8]);
			Assert.Contains("\"music 0: clip theme playing True volume 0.80 pitch 1.00\"", s[9]);
			Assert.Contains("\"music 0: clip theme playing True volume 0.50 pitch 1.00\"", s[10]);
			Assert.Contains("\"music 0: clip theme playing True volume 1.00 pitch 0.50\"", s[11]);
		}

		static string Line(string screen, string start)
		{
			foreach (string l in screen.Split('\n'))
				if (l.Contains("\"" + start))
					return l;
			return "(no line " + start + ")";
		}
	}
}
