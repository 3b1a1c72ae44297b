using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	/// <summary>
	/// The menus and options after an import of table1 with a script (tests/data/menus/Script.cs, which
	/// prints a "probe ..." line each time something that the options change has changed), and the parsing and
	/// saving rules of QtUiBuilder.
	/// </summary>
	public class MenuTests
	{
		static readonly string s_data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../tests/data/menus"));

		/// <summary>Installs table1 with the probe script; returns the command line that imports it.</summary>
		static string Table(PlayerRun run) => "\"" + run.InstallTable("table1", File.ReadAllText(Path.Combine(s_data, "Script.cs"))) + "\"";

		static string LastProbe(string output)
		{
			return output.Split('\n').Last(l => l.StartsWith("probe "));
		}

		[Fact]
		public void EscShowsAndHidesTheMainMenuAndItsButtonsOpenEachPanel()
		{
			using (var run = new PlayerRun())
			{
				string table = Table(run);
				string output = run.Run(table, AfterImport(
					"screen", Key("Escape", 1), "screen",
					"click Options", "wait 2", "screen", "click Options",
					"click Table Options", "wait 2", "screen", "click Table Options",
					"click Input", "wait 2", "screen", "click Input",
					"click Cameras", "wait 2", "screen",
					Key("Escape", 1), "screen"));
				List<string> s = Screens(output);
				Assert.Equal(7, s.Count);
				Assert.Equal("(nothing drawn)", s[0]);
				Assert.StartsWith("1. Box \"Main Menu\"\n2. Button \"Options\"\n3. Button \"Table Options\"\n4. Button \"Input\"\n5. Button \"Cameras\"\n6. Button \"Instructions\" (disabled)\n7. Button \"Quit\"\n8. Label \"SVN ", s[1]);
				Assert.DoesNotContain("Explorer", s[1]);
				Assert.Contains("Box \"OPTIONS\"", s[2]);
				Assert.Contains("Box \"TABLE OPTIONS\"", s[3]);
				Assert.DoesNotContain("OPTIONS", s[4]);
				Assert.Contains("Box \"Change Input\"", s[4]);
				Assert.Contains("Box \"Camera Editor\"", s[5]);
				// Esc hides the other panels and the menu.
				Assert.Equal("(nothing drawn)", s[6]);

				// In editor mode, the editor tools' buttons too.
				var panels = new[] { "Explorer", "Table Explorer", "Curves", "Curves Editor", "Memory", "Memory Monitor",
					"Physics", "Physics Tuner", "Slots", "Slot Explorer" };
				var commands = new List<object> { Key("Escape", 1) };
				for (int i = 0; i < panels.Length; i += 2)
					commands.AddRange(new[] { "click " + panels[i], "wait 2", "screen", "click " + panels[i] });
				commands.Add(Key("Escape", 1));
				commands.Add("screen");
				s = Screens(run.Run(table + " /editor", AfterImport(commands.ToArray())));
				Assert.Equal(6, s.Count);
				for (int i = 0; i < 5; i++)
				{
					Assert.Contains("Button \"" + panels[2 * i] + "\"", s[i]);
					Assert.Contains("15. Box \"" + panels[2 * i + 1] + "\"", s[i]);
				}
				Assert.Equal("(nothing drawn)", s[5]);
			}
		}

		/// <summary>
		/// Starts Player.exe through run, and kills by id every Player.exe of that app copy that Player.exe itself
		/// starts (Utils.QuitApplication's relaunch), so that the run ends; returns the relaunched command lines.
		/// </summary>
		static List<string> RunAndKillRelaunches(PlayerRun run, string args, string[] commands, out string output)
		{
			int self = Process.GetCurrentProcess().Id;
			string exe = run.AppPath("Player.exe");
			var relaunched = new List<string>();
			bool done = false;
			Task watcher = Task.Run(() =>
			{
				while (!Volatile.Read(ref done))
				{
					foreach (string dir in Directory.GetDirectories("/proc"))
					{
						int pid;
						if (!int.TryParse(Path.GetFileName(dir), out pid))
							continue;
						try
						{
							string cmd = File.ReadAllText(dir + "/cmdline").Replace('\0', ' ');
							string ppid = File.ReadAllLines(dir + "/status").First(l => l.StartsWith("PPid:")).Substring(5).Trim();
							if (cmd.Contains(exe) && ppid != self.ToString())
							{
								lock (relaunched)
									relaunched.Add(cmd);
								Process.GetProcessById(pid).Kill();
							}
						}
						catch (Exception) { }
					}
					Thread.Sleep(50);
				}
			});
			try
			{
				output = run.Run(args, commands);
			}
			finally
			{
				Volatile.Write(ref done, true);
				watcher.Wait();
			}
			return relaunched;
		}

		[Fact]
		public void QuitAndDirectQuitEndThePlayerAndRelaunchItInLauncherMode()
		{
			using (var run = new PlayerRun())
			{
				// DirectQuit (End) with a table loaded in launcher mode: the player starts itself again with its arguments.
				string table = Table(run);
				string output;
				List<string> relaunched = RunAndKillRelaunches(run, table + " /minimalLauncher", AfterImport(Key("End", 1), "wait 5"), out output);
				string cmd = Assert.Single(relaunched);
				Assert.Contains("/minimalLauncher", cmd);
				Assert.Contains("tables/table1/table1.fpt", cmd);

				// The Quit button, out of launcher mode: the player ends and nothing is relaunched.
				relaunched = RunAndKillRelaunches(run, table + " /verbose 10", AfterImport(Key("Escape", 1), "click Quit", "wait 5", "screen"), out output);
				Assert.Empty(relaunched);
				Assert.Contains("Button pressed: quitButton", output);
				Assert.DoesNotContain("--- screen", output);
			}
		}

		[Fact]
		public void PlayerOptionsApplyTheirEffectsAndSaveTheOptionsFileThatTheNextStartReads()
		{
			using (var run = new PlayerRun())
			{
				string defaults = File.ReadAllText(run.AppPath("Config/options.ui.puo"));
				string table = Table(run);
				string output = run.Run(table, AfterImport(
					Key("O", 1), "screen", "set 42 0.25", "wait 2",
					"click Lamps", "click Solenoids", "click GI", "click Playfield reflection", "click Front glass reflection",
					// Cabinet shows the cab options group above the volume slider, which is why that is set first.
					"click Cabinet", "click Ball trail", "click DOF", "click Nudge debug", "click Complex flippers",
					"wait 2", "click Save Options", "wait 2"));
				Assert.Contains("\n42. HorizontalSlider = 1 (0..1)\n", Screens(output)[0]);
				Assert.Contains("probe lamp=True solenoid=True gi=True pfRefl=True fgRefl=True cam=Camera cab=False trail=True volume=1 dof=False nudgeDebug=False complex=True ", output);
				Assert.StartsWith("probe lamp=False solenoid=False gi=False pfRefl=False fgRefl=False cam=CameraCAB cab=True trail=False volume=0.25 dof=True nudgeDebug=True complex=False ", LastProbe(output));
				string saved = File.ReadAllText(run.AppPath("Config/options.ui.puo"));
				foreach (string e in new[] { "<checkbox name=\"lampsCB\">false</checkbox>", "<checkbox name=\"camStandardRB\">false</checkbox>",
					"<checkbox name=\"camCabinetRB\">true</checkbox>", "<checkbox name=\"dofCB\">true</checkbox>",
					"<slider name=\"mechsMainVolumeSlider\">0.25</slider>", "<center>0,0</center>" })
					Assert.Contains(e, saved);

				// The next start, with that file as /config: it reads it back, and Save Options writes it there.
				File.WriteAllText(run.AppPath("my.puo"), saved);
				File.WriteAllText(run.AppPath("Config/options.ui.puo"), defaults);
				output = run.Run(table + " /config \"" + run.AppPath("my.puo") + "\"", AfterImport(
					Key("O", 1), "screen", "click FPS", "wait 2", "click Save Options", "wait 2"));
				string screen = Screens(output)[0];
				Assert.Contains("2. Toggle \"Lamps\" = off", screen);
				Assert.Contains("7. Toggle \"Cabinet\" = on", screen);
				Assert.Contains("cam=CameraCAB cab=True trail=False volume=0.25 dof=True nudgeDebug=True", LastProbe(output));
				Assert.Contains("<checkbox name=\"fpsCB\">true</checkbox>", File.ReadAllText(run.AppPath("my.puo")));
				Assert.Equal(defaults, File.ReadAllText(run.AppPath("Config/options.ui.puo")));
			}
		}

		[Fact]
		public void TableOptionsApplyTheirEffectsAndSaveBesideTheTable()
		{
			using (var run = new PlayerRun())
			{
				// The specifics field, backlight amount, main light, DMD red and difficulty, then the two Save
				// Options buttons drawn (the menu's and the panel's).
				string output = run.Run(Table(run), AfterImport(
					Key("Escape", 1), "click Table Options", "wait 2", "screen",
					"set 14 2.5", "set 17 0.7", "set 19 8", "set 33 0.5", "set 51 10", "wait 2",
					"click Save Options", "click Save Options", "wait 2"));
				string screen = Screens(output)[0];
				Assert.Contains("10. Box \"TABLE OPTIONS\"\n11. Box \"Table Specifics\"\n12. Button \"-\"\n13. Label \"ballWeight\"\n14. TextField = \"1.5\"\n", screen);
				Assert.Contains("\n17. HorizontalSlider = 0 (0..1)\n", screen);
				Assert.Contains("\n19. HorizontalSlider = 5 (0..10)\n", screen);
				Assert.Contains("\n30. Label \"R\"\n", screen);
				Assert.Contains("\n51. HorizontalSlider = 5 (0..10)\n", screen);
				Assert.Contains("backlight=6 mainLight=1 dmd=RGBA(1.000, 0.227, 0.125, 1.000) lampX=0", output);
				Assert.EndsWith("backlight=0.7 mainLight=0.8 dmd=RGBA(0.500, 0.227, 0.125, 1.000) lampX=-50", LastProbe(output).TrimEnd('\r'));
				string saved = File.ReadAllText(run.AppPath("tables/table1/table_options.ui.puo"));
				foreach (string e in new[] { "<slider name=\"pfBacklitSlider\">0.7</slider>", "<slider name=\"MLIslider\">8</slider>",
					"<slider name=\"DifficultySlider\">10</slider>", "<color name=\"dmdColorPicker\">0.5,0.227,0.125,1</color>",
					"<additionnalGuiDMD stretchMode=\"StretchToFill\" rotation=\"0\" fliph=\"False\" flipv=\"False\">10,10,256,64</additionnalGuiDMD>" })
					Assert.Contains(e, saved);
				Assert.Contains("<ballWeight>2.5</ballWeight>", File.ReadAllText(run.AppPath("tables/table1/specifics.xml")));
			}
		}

		[Fact]
		public void InstructionsShowTheTablesPagesAndTurnThemWithTheArrowsAndFlippers()
		{
			using (var run = new PlayerRun())
			{
				string args = Table(run);
				run.Write("tables/table1/instructions/a.txt", "[T1]Rules\nline one\n");
				File.WriteAllBytes(run.AppPath("tables/table1/instructions/b.png"), Convert.FromBase64String(
					"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
				string output = run.Run(args, AfterImport(
					Key("Escape", 1), "click Instructions", "wait 2", "screen", Key("Escape", 1),
					Key("I", 1), "screen", "click >", "wait 2", "screen", "click <", "wait 2", "screen",
					Key("RightShift", 1), "screen", Key("LeftShift", 1), "screen", Key("I", 1), "screen"));
				List<string> s = Screens(output);
				string text = "1. Button \"<\" (disabled)\n2. Button \">\"\n3. Label \"Rules\"\n4. Label \"line one\"";
				string picture = "1. Button \"<\"\n2. Button \">\" (disabled)\n3. Texture []";
				Assert.Contains("6. Button \"Instructions\"\n", s[0]);
				Assert.EndsWith(text.Replace("1.", "10.").Replace("\n2.", "\n11.").Replace("\n3.", "\n12.").Replace("\n4.", "\n13."), s[0]);
				Assert.Equal(text, s[1]);
				Assert.Equal(picture, s[2]);
				Assert.Equal(text, s[3]);
				Assert.Equal(picture, s[4]);
				Assert.Equal(text, s[5]);
				Assert.Equal("(nothing drawn)", s[6]);
			}
		}

		[Fact]
		public void TheFpsCounterShowsWhileTheOptionIsOn()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Table(run), AfterImport(
					Key("O", 1), "click FPS", "wait 1300", "screen", "click FPS", "wait 2", "screen"));
				List<string> s = Screens(output);
				Assert.Contains("Toggle \"FPS\" = on\n", s[0]);
				Assert.Contains("Window\n", s[0]);
				Assert.Contains("Label \"FPS: 60.0 Physics: ", s[0]);
				Assert.DoesNotContain("FPS:", s[1]);
			}
		}

		[Fact]
		public void TheMainMenuSavesItsStateThatTheNextStartReads()
		{
			using (var run = new PlayerRun())
			{
				string table = Table(run);
				run.Run(table, AfterImport(Key("Escape", 1), "click Save Options", "wait 2"));
				string saved = File.ReadAllText(run.AppPath("Config/MainMenu.ui.puo"));
				Assert.Contains("<text name=\"labelAdd\">SVN ", saved);
				Assert.Contains("<text name=\"quitButton\">Quit</text>", saved);

				File.WriteAllText(run.AppPath("Config/MainMenu.ui.puo"), saved.Replace("<text name=\"quitButton\">Quit</text>", "<text name=\"quitButton\">Leave</text>"));
				string output = run.Run(table, AfterImport(Key("Escape", 1), "screen"));
				Assert.Contains("7. Button \"Leave\"\n", Screens(output)[0]);
			}
		}

		/// <summary>
		/// QtUiBuilder, on a MainMenu.ui holding each widget class and connection (tests/data/menus/rules.ui): what
		/// each draws by default, what each connection does, and the file that Save Options writes.
		/// </summary>
		[Fact]
		public void QtUiBuilderDrawsEachWidgetFollowsItsConnectionsAndSavesItsState()
		{
			using (var run = new PlayerRun())
			{
				string args = Table(run);
				run.Write("Config/MainMenu.ui", File.ReadAllText(Path.Combine(s_data, "rules.ui")));
				string output = run.Run(args, AfterImport(
					Key("Escape", 1), "screen", "click A", "set 5 7.5", "wait 2", "screen", "click -", "wait 2", "screen",
					"click Save Options", "wait 2"));
				List<string> s = Screens(output);
				// A button without text reads "Button"; a <bool> property sets a check box; a combo without items draws
				// nothing; a group box draws its title and a -/+ button; explorerButton is hidden by MainMenu out of
				// editor mode.
				Assert.Equal("1. Box \"Main Menu\"\n2. Toggle \"A\" = off\n3. Button \"Button\"\n4. TextField = \"c\"\n" +
					"5. HorizontalSlider = 3 (0..10)\n6. Label \"3.00\"\n7. Label \"label\"\n8. Button \"+\"\n9. Button \"x\"\n" +
					"10. Box \"Group\"\n11. Button \"-\"\n12. Toggle \"R\" = on\n13. Button \"Save Options\"", s[0]);
				// toggled(bool): setVisible shows explorerButton, setDisabled disables the line edit, setEnabled keeps
				// the button enabled; valueChanged(int) -> setNum(int) writes the slider's value into the label.
				Assert.Equal("1. Box \"Main Menu\"\n2. Toggle \"A\" = on\n3. Button \"Explorer\"\n4. Button \"Button\"\n" +
					"5. TextField = \"c\" (disabled)\n6. HorizontalSlider = 7.5 (0..10)\n7. Label \"7.50\"\n8. Label \"7.5\"\n" +
					"9. Button \"+\"\n10. Button \"x\"\n11. Box \"Group\"\n12. Button \"-\"\n13. Toggle \"R\" = on\n14. Button \"Save Options\"", s[1]);
				// A collapsed group box draws only its header.
				Assert.Contains("11. Box \"Group\"\n12. Button \"+\"\n13. Button \"Save Options\"", s[2]);
				string saved = File.ReadAllText(run.AppPath("Config/MainMenu.ui.puo"));
				foreach (string e in new[] { "<CheckBoxes>\n    <checkbox name=\"boxA\">true</checkbox>\n    <checkbox name=\"radio\">true</checkbox>\n  </CheckBoxes>",
					"<Sliders>\n    <slider name=\"sl\">7.5</slider>\n  </Sliders>", "<text name=\"lbl\">7.5</text>", "<text name=\"plainButton\">Button</text>",
					"<Combos>\n    <combo name=\"cb\">0</combo>\n  </Combos>", "<GroupBoxes>\n    <groupbox name=\"GB_Group_TABLE\">false</groupbox>\n  </GroupBoxes>",
					"<Colors />\n</Options>" })
					Assert.Contains(e, saved.Replace("\r\n", "\n"));
			}
		}

		/// <summary>
		/// QtUiBuilder's reading of the saved state: any text but "false" is true, a changed value fires its
		/// connections as a user's edit would, a combo index out of range shows item 0, a group box state is set,
		/// and a value that fails to parse ends the reading there (the entries read before it stay).
		/// </summary>
		[Fact]
		public void QtUiBuilderReadsTheSavedStateBackUntilAValueFailsToParse()
		{
			using (var run = new PlayerRun())
			{
				string args = Table(run);
				run.Write("Config/MainMenu.ui", File.ReadAllText(Path.Combine(s_data, "rules.ui")));
				run.Write("Config/MainMenu.ui.puo", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Options>\n" +
					"  <CheckBoxes>\n    <checkbox name=\"boxA\">yes</checkbox>\n  </CheckBoxes>\n" +
					"  <Sliders>\n    <slider name=\"sl\">8</slider>\n  </Sliders>\n" +
					"  <Texts>\n    <text name=\"lineC\">loaded</text>\n  </Texts>\n" +
					"  <Combos>\n    <combo name=\"cb\">5</combo>\n  </Combos>\n" +
					"  <GroupBoxes>\n    <groupbox name=\"GB_Group_TABLE\">false</groupbox>\n  </GroupBoxes>\n" +
					"  <Sliders>\n    <slider name=\"bad\">abc</slider>\n  </Sliders>\n" +
					"  <Texts>\n    <text name=\"plainButton\">never read</text>\n  </Texts>\n</Options>\n");
				string output = run.Run(args, AfterImport(Key("Escape", 1), "screen"));
				Assert.Equal("1. Box \"Main Menu\"\n2. Toggle \"A\" = on\n3. Button \"Explorer\"\n4. Button \"Button\"\n" +
					"5. TextField = \"loaded\" (disabled)\n6. HorizontalSlider = 8 (0..10)\n7. Label \"8.00\"\n8. Label \"8\"\n" +
					"9. Button \"+\"\n10. Button \"x\"\n11. Box \"Group\"\n12. Button \"+\"\n13. Button \"Save Options\"", Screens(output)[0]);
			}
		}
	}
}
