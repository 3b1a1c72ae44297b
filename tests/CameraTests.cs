using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issue 12: the cameras of an imported table (tests/data/table1 with the script tests/data/cameras/Script.cs).
	/// </summary>
	public class CameraTests
	{
		const string Cam = "tree CAMERAS/UserCams/Camera";

		internal static string Data(string relative)
		{
			return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../tests/data", relative);
		}

		/// <summary>
		/// Installs the sample table with the minimal script; returns the arguments that open it.
		/// </summary>
		static string Install(PlayerRun run)
		{
			string fpt = run.InstallTable("table1");
			run.Write("tables/table1/Script.cs", File.ReadAllText(Data("cameras/Script.cs")));
			return "\"" + fpt + "\" /verbose 10";
		}

		/// <summary>
		/// The user camera's place and angles, as `tree` prints them, at each `tree` of the run.
		/// </summary>
		static string[] Views(string output)
		{
			MatchCollection m = Regex.Matches(output, @"Camera \[Camera[^\]]*\] (at \S+, \S+, \S+ angles \S+, \S+, \S+)");
			string[] v = new string[m.Count];
			for (int i = 0; i < v.Length; i++)
				v[i] = m[i].Groups[1].Value;
			return v;
		}

		[Fact]
		public void CCyclesThePresetsShowsTheNameAndWritesTheLastCamera()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				run.Write("tables/table1/CustomCams.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cameras>\n  <camera name=\"Table View\" type=\"fixed\">\n"
					+ "    <posy>500</posy>\n    <posz>1000</posz>\n    <targetposz>500</targetposz>\n  </camera>\n</cameras>\n");
				string output = run.Run(args, "wait 40", Cam,
					"key C down", "wait 2", "key C up", "wait 70",
					"key C down", "wait 2", "key C up", "wait 70",
					"key C down", "wait 2", "key C up", "wait 2", "screen", "wait 60", Cam, "quit");
				string[] views = Views(output);
				Assert.Equal(2, views.Length);
				Assert.StartsWith("at (-250, 350, 1200)", views[0]);		// Fixed, the standard file's lastcamera
				Assert.StartsWith("at (-250, 500, 1000)", views[1]);		// Table View, from the table's file
				Assert.Contains("Label \"Table View\"", output);
				Assert.Contains("<lastcamera>Table View</lastcamera>", File.ReadAllText(run.Path2("tables/table1/CustomCams.xml")));
				Assert.Contains("<lastcamera>Scroll</lastcamera>", File.ReadAllText(run.Path2("Config/StandardCams.xml")));
			}
		}

		[Fact]
		public void HoldingTabLooksAtTheBackglassAndBack()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Install(run), "wait 40", Cam,
					"key Tab down", "wait 90", Cam, "key Tab up", "wait 90", Cam, "quit");
				string[] views = Views(output);
				Assert.Equal(3, views.Length);
				Assert.NotEqual(views[0], views[1]);
				Assert.StartsWith("at (-250, 350, 1200)", views[1]);		// it only turns
				Assert.Equal(views[0], views[2]);
			}
		}

		[Fact]
		public void FTogglesTheFreeCamera()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Install(run), "wait 40", Cam,
					"key F down", "wait 2", "key F up", "key W down", "wait 30", "key W up", Cam,
					"key F down", "wait 2", "key F up", "wait 2", Cam, "quit");
				string[] views = Views(output);
				Assert.Equal(3, views.Length);
				Assert.NotEqual(views[0], views[1]);						// W flies forward
				Assert.Equal(views[0], views[2]);							// off again: back on the preset
			}
		}
			[Fact]
		public void TheCameraEditorTunesAPresetAndSavesOrDeletesTheFiles()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				run.Write("tables/table1/CustomCams.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cameras>\n  <freecam enabled=\"off\" />\n</cameras>\n");
				// Esc shows the main menu; its Cameras button the editor, whose tree lists the presets; Fixed's
				// Default node shows the tuner's sliders (line 35: the camera's height).
				string output = run.Run(args, "wait 40", "key Escape down", "wait 2", "key Escape up", "wait 2",
					"click Cameras", "wait 2", "click Default", "wait 2", "screen", "set 35 600", "wait 2",
					"click Save Default", "click Save Custom", "wait 2", Cam, "quit");
				Assert.Contains("Box \"Camera Editor\"", output);
				Assert.Contains("Button \"Follow\"", output);
				Assert.Contains("35. HorizontalSlider = 350", output);
				Assert.StartsWith("at (-250, 600, 1200)", Views(output)[0]);
				Assert.Contains("<posy>600</posy>", File.ReadAllText(run.Path2("Config/StandardCams.xml")));
				// No custom preset left: Save Custom deletes the table's file.
				Assert.False(File.Exists(run.Path2("tables/table1/CustomCams.xml")));
			}
		}
	}
}
