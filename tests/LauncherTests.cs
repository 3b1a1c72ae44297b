using System;
using System.IO;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	/// <summary>
	/// The minimal launcher (/minimalLauncher). The code's default bindings drive it: LeftShift and
	/// RightShift are the flipper actions, Alpha1 is start, Escape is ShowMainMenu.
	/// </summary>
	public class LauncherTests
	{
		// A 4x3 PNG and a 4x3 JPG.
		const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAYAAAC09K7GAAAABGdBTUEAALGPC/xhBQAAAAFzUkdCAK7OHOkAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAABVJREFUCJlj/M/A8J8BCTAxoAEMAQBhawIEQdBAowAAAABJRU5ErkJggg==";
		const string Jpg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAADAAQDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDi6KKK+ZP3E//Z";

		const string Launcher = "/verbose 10 /minimalLauncher";

		/// <summary>An empty table file in the app copy; returns its full path.</summary>
		static string Table(PlayerRun run, string relative)
		{
			run.Write(relative, "");
			return run.AppPath(relative);
		}

		static void Thumb(PlayerRun run, string table, string base64)
		{
			string dir = Path.Combine(Path.GetDirectoryName(table), "captures");
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "thumb.png"), Convert.FromBase64String(base64));
		}

		static void Prefs(PlayerRun run, string launched, params string[] tables)
		{
			run.Write("PlayerPrefs.xml", "<PlayerPrefs><pref name=\"Last Tables\" type=\"string\">" + string.Join("|", tables) +
				"</pref><pref name=\"Last Launched\" type=\"string\">" + launched + "</pref></PlayerPrefs>");
		}

		static string PrefsFile(PlayerRun run) => File.ReadAllText(run.AppPath("PlayerPrefs.xml"));

		[Fact]
		public void RecentTablesAreListedWithThumbnailsFlippersSelectAndStartLaunches()
		{
			using (var run = new PlayerRun())
			{
				string a = Table(run, "t/a/a.upt"), b = Table(run, "t/b/b.upt"), c = Table(run, "t/c/c.upt");
				Thumb(run, b, Png);
				Thumb(run, c, Jpg);
				Prefs(run, a, a, b, c);
				string output = run.Run(Launcher, Commands("wait 10", "screen",
					Key("RightShift"), "screen", Key("RightShift"), "screen", Key("LeftShift"), Key("Alpha1"), "quit"));
				var s = Screens(output);
				Assert.Equal(3, s.Count);
				Assert.Matches("Button \"a\"[\\s\\S]*Button \"b\"[\\s\\S]*Button \"c\"", s[0]);
				// a (no thumbnail) is selected first, then b (PNG), then c (JPG data in thumb.png).
				Assert.DoesNotContain("Texture", s[0]);
				Assert.Contains("Texture []", s[1]);
				Assert.Contains("Texture []", s[2]);
				Assert.DoesNotContain("Cannot decode", output);
				// Back to b, and start launches it.
				Assert.Contains("Loading error:The asset bundle " + b, output);
				Assert.Contains("<pref name=\"Last Launched\" type=\"string\">" + b + "</pref>", PrefsFile(run));
			}
		}

		[Fact]
		public void BrowseOpensATableAndLaunchesIt()
		{
			using (var run = new PlayerRun())
			{
				string g = Table(run, "browse/gamma/gamma.fpt");
				run.Write("browse/gamma/notes.txt", "");
				string output = run.Run(Launcher, "wait 10", "click folder_icon", "wait 2", "click browse", "wait 2",
					"click gamma", "wait 2", "screen", "click gamma.fpt", "wait 5", "quit");
				string s = Screens(output)[0];
				Assert.Contains("Label \"" + Path.GetDirectoryName(g) + "\"", s);
				Assert.Contains("Toggle \"gamma.fpt\" = off", s);
				Assert.DoesNotContain("notes.txt", s);
				Assert.Contains("extractor stand-in: -fpt " + g, output);
				Assert.Contains("<pref name=\"Last Tables\" type=\"string\">" + g + "</pref>", PrefsFile(run));
			}
		}

		[Fact]
		public void ScanAddsTheTablesOfTheSubfolders()
		{
			using (var run = new PlayerRun())
			{
				Table(run, "scan/top.fpt");
				Table(run, "scan/x/x.fpt");
				Table(run, "scan/y/z/z.upt");
				string output = run.Run(Launcher, "wait 10", "screen", "click folder_scan_icon", "wait 2", "click scan", "wait 2",
					"click Select", "wait 2", "screen", "quit");
				var s = Screens(output);
				Assert.DoesNotContain("Button \"x\"", s[0]);
				Assert.Matches("Button \"x\"\\n.*Box \"Import\"\\n.*Button \"z\"\\n.*Box \"Native\"", s[1]);
				// Only subfolders are searched.
				Assert.DoesNotContain("Button \"top\"", s[1]);
			}
		}

		[Fact]
		public void ShowMainMenuButtonsReorderAndRemoveAndTheChoicesAreReadBack()
		{
			using (var run = new PlayerRun())
			{
				string a = Table(run, "t/a/a.upt"), b = Table(run, "t/b/b.upt"), c = Table(run, "t/c/c.upt");
				Prefs(run, a, a, b, c);
				// > on a's row moves a below b; X on the first row removes b; the editor mode is saved with the list.
				string output = run.Run(Launcher, Commands("wait 10", "screen", Key("Escape"), "screen", "click >", "wait 2",
					"click  Full Debug Mode", "wait 2", "click X", "wait 2", Key("Escape"), "screen", "quit"));
				var s = Screens(output);
				Assert.DoesNotContain("Button \"X\"", s[0]);
				Assert.Contains("Button \"<\" (disabled)", s[1]);
				Assert.Contains("Button \"X\"", s[1]);
				Assert.DoesNotContain("Button \"X\"", s[2]);
				Assert.DoesNotContain("Collection was modified", output);
				string prefs = PrefsFile(run);
				Assert.Contains(">" + a + "|" + c + "<", prefs);
				Assert.Contains("<pref name=\"Editor mode\" type=\"int\">1</pref>", prefs);

				s = Screens(run.Run(Launcher, "wait 10", "screen", "quit"));
				Assert.Matches("Button \"a\"[\\s\\S]*Button \"c\"", s[0]);
				Assert.DoesNotContain("Button \"b\"", s[0]);
				Assert.Contains("Toggle \" Full Debug Mode\" = on", s[0]);
			}
		}

		[Fact]
		public void LaunchingAnFptRunsTheExtractorThenLevel1()
		{
			using (var run = new PlayerRun())
			{
				string a = Table(run, "t/a/a.fpt");
				Prefs(run, a, a);
				string output = run.Run(Launcher, "wait 10", "click a", "wait 5", "screen", "tree", "quit");
				int extractor = output.IndexOf("extractor stand-in: -fpt " + a, StringComparison.Ordinal);
				Assert.True(extractor >= 0, output);
				// Once: the launcher and its input go with it, so level 1's input does not launch again.
				Assert.Equal(-1, output.IndexOf("extractor stand-in", extractor + 1, StringComparison.Ordinal));
				// Level 1 loads once the extractor has run (its TABLE is in the tree) or, where level 1 is
				// not registered, the engine says it was asked for.
				int level1 = output.IndexOf("Level '1'", StringComparison.Ordinal);
				string tree = output.Substring(output.IndexOf("--- tree", StringComparison.Ordinal));
				Assert.True(level1 > extractor || tree.Contains("TABLE"), output);
				Assert.DoesNotContain("Button \"a\"", Screens(output)[0]);
			}
		}
	}
}
