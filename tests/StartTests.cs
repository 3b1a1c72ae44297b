/*
 * Runs Player.exe in a fresh app copy for each case and checks what it prints at startup for
 * different command lines: none (the extractor's -select picks the table from tmp/selected.txt), a
 * .upt bundle, no selection, bad paths, and the /config and /verbose options. Each run feeds wait,
 * tree, screen and quit commands on stdin, and the assertions match substrings of the combined
 * stdout and stderr.
 */
using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Player.exe runs the player from scene 0.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void NoTableRunsTheExtractorAndOpensTheSelectedTable()
		{
			using (var run = new PlayerRun())
			{
				run.Write("tables/t/t.fpt", "");
				// The command line names no table, so the extractor runs with -select and the
				// player opens the path written here, one line.
				run.Write("tmp/selected.txt", run.AppPath("tables/t/t.fpt") + "\n");
				string output = run.Run("/verbose 10", "wait 5", "tree", "quit");
				Assert.Contains("extractor stand-in: -select", output);
				// Two spaces after the colon match the printed line exactly.
				Assert.Contains("SelectedFile:  " + run.AppPath("tables/t/t.fpt"), output);
				Assert.Contains("WindowsManager [BxWindowsManager]", output);
				Assert.Contains("\nTABLE [", output);
			}
			using (var run = new PlayerRun())
			{
				// The selected .upt file goes the bundle route and ends in a loading error, not a
				// TABLE.
				run.Write("tables/u/u.upt", "");
				run.Write("tmp/selected.txt", run.AppPath("tables/u/u.upt") + "\n");
				string output = run.Run("/verbose 10", "wait 5", "quit");
				Assert.Contains("Loading error:", output);
			}
		}

		[Fact]
		public void UptPathLogsTheBundleError()
		{
			using (var run = new PlayerRun())
			{
				run.Write("tables/u/u.upt", "");
				// The bundle is read on the first frame, while the loading window draws its dots.
				string output = run.Run(run.AppPath("tables/u/u.upt") + " /verbose 10", "wait 1", "screen", "wait 2", "quit");
				Assert.Contains("Loading error:The asset bundle " + run.AppPath("tables/u/u.upt") + " is in the engine's own format", output);
				Assert.Contains("Label \"Loading\"", output);
				Assert.Contains("Texture [dotdark]", output);
				Assert.Contains("Texture [dotlight]", output);
			}
		}

		[Fact]
		public void NoSelectionQuits()
		{
			using (var run = new PlayerRun())
			{
				// There is no selected.txt and no quit command, so the run ends only if the player
				// quits by itself; otherwise Run throws after its 120 s timeout.
				string output = run.Run("/verbose 10", "wait 20");
				Assert.Contains("extractor stand-in: -select", output);
				Assert.Contains("Extractor exception:", output);
			}
		}

		[Fact]
		public void BadPathRunsTheExtractorWithBadfileAndQuits()
		{
			using (var run = new PlayerRun())
			{
				run.Write("tables/notes.txt", "");
				run.Write("tables/t/t.fpt", "");
				// Arguments before the first existing table set badfile: the extractor gets -badfile, once, then the player quits.
				string output = run.Run(run.AppPath("tables/missing.fpt") + " " + run.AppPath("tables/t/t.fpt"), "wait 20");
				Assert.Contains("extractor stand-in: -badfile " + run.AppPath("tables/t/t.fpt"), output);
				// The extractor runs once, with -badfile only, never with -fpt.
				Assert.DoesNotContain("extractor stand-in: -fpt", output);
				// A file that exists but is not a table also counts as a bad path.
				output = run.Run(run.AppPath("tables/notes.txt") + " " + run.AppPath("tables/t/t.fpt"), "wait 20");
				Assert.Contains("extractor stand-in: -badfile", output);
			}
		}

		[Fact]
		public void ConfigAndVerboseOptions()
		{
			using (var run = new PlayerRun())
			{
				run.Write("tables/t/t.fpt", "");
				run.Write("tmp/selected.txt", run.AppPath("tables/t/t.fpt") + "\n");
				string output = run.Run("/config missing.puo /verbose", "wait 5", "tree WindowsManager", "quit");
				Assert.Contains("Specified Configuration file doesn't exist", output);
				Assert.Contains("/verbose commandline argument must be followed by a value", output);
				Assert.DoesNotContain("SelectedFile:", output);

				// A copy of the default options with camCabinetRB on, passed by its full path;
				// CabCalib in the WindowsManager tree shows that the cabinet setting took effect.
				run.Write("cab.puo", File.ReadAllText(run.AppPath("Config/options.ui.puo")).Replace("\"camCabinetRB\">false", "\"camCabinetRB\">true"));
				output = run.Run("/config " + run.AppPath("cab.puo") + " /verbose 10", "wait 5", "tree WindowsManager", "quit");
				Assert.DoesNotContain("Specified Configuration file doesn't exist", output);
				Assert.Contains("SelectedFile:", output);
				Assert.Contains("CabCalib", output);
			}
		}
	}
}
