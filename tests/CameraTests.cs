using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The cameras of an imported table (tests/data/table1 with the script tests/data/cameras/Script.cs).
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
		public void CCyclesThePresetsShowsTheNameAndWritesTheLastCameraForTheNextStart()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				run.Write("tables/table1/CustomCams.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cameras>\n  <freecam enabled=\"off\" />\n  <camera name=\"Table View\" type=\"fixed\">\n"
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
				Assert.Contains("<lastcamera>Table View</lastcamera>", File.ReadAllText(run.AppPath("tables/table1/CustomCams.xml")));
				Assert.Contains("<lastcamera>Scroll</lastcamera>", File.ReadAllText(run.AppPath("Config/StandardCams.xml")));
				// The next start opens on it, though the table's file holds a freecam element (as Save writes it).
				Assert.StartsWith("at (-250, 500, 1000)", Views(run.Run(args, "wait 40", Cam, "quit"))[0]);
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
		public void TheFreeCameraTurnsWithTheMouseWhileTheRightButtonIsHeld()
		{
			using (var run = new PlayerRun())
			{
				// 100 px right and 50 down: Mouse X 10 and Mouse Y -5, 3 degrees each; no turn once released.
				string output = run.Run(Install(run), "wait 40", "key F down", "wait 2", "key F up", "mouse 500 400", "wait 2", Cam,
					"mouse 500 400 1 down", "wait 1", "mouse 600 350", "wait 1", Cam, "mouse 600 350 1 up", "mouse 700 350", "wait 1", Cam, "quit");
				string[] views = Views(output);
				Assert.Equal(3, views.Length);
				Assert.EndsWith("angles (37.05, 180, 0)", views[0]);
				Assert.EndsWith("angles (52.05, 210, 0)", views[1]);
				Assert.Equal(views[1], views[2]);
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
				Assert.Contains("<posy>600</posy>", File.ReadAllText(run.AppPath("Config/StandardCams.xml")));
				// No custom preset left: Save Custom deletes the table's file.
				Assert.False(File.Exists(run.AppPath("tables/table1/CustomCams.xml")));
			}
		}
			/// <summary>
		/// The shipped options file with some values changed.
		/// </summary>
		static void Options(PlayerRun run, string name, params string[] replace)
		{
			string text = File.ReadAllText(run.AppPath("Config/options.ui.puo"));
			for (int i = 0; i < replace.Length; i += 2)
				text = text.Replace(replace[i], replace[i + 1]);
			run.Write(name, text);
		}

		[Fact]
		public void CabinetModeMapsTheVirtualWindowsFromTheCalibrationFile()
		{
			using (var run = new PlayerRun())
			{
				string args;
				string[] open = CabOptions(run, out args);
				const string tree = "tree CAMERAS/UserCams";
				// No calibration file: CabCalib's two default mappings, the cabinet's and the backglass's.
				string first = run.Run(args, "wait 40", tree, "quit");
				Assert.Contains("CameraCAB [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, 0, 0) angles (281.71, 0, 0) rect (0, 576, 256, 192)", first);
				Assert.Contains("CameraTRANS [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, 0, 0) angles (0, 0, 0) rect (512, 576, 512, 192)", first);
				// A saved calibration (screen corners in GUI coordinates) is what the next start maps.
				run.Write("Config/CabCalibration.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<CabCalibration>\n"
					+ "  <vw2smapping name=\"Cabinet\" cam=\"CameraCAB\">\n    <topleft>\n      <screenpos>100,50</screenpos>\n    </topleft>\n"
					+ "    <bottomright>\n      <screenpos>600,700</screenpos>\n    </bottomright>\n    <realsize>900,1200</realsize>\n"
					+ "    <stretch>Full</stretch>\n  </vw2smapping>\n</CabCalibration>\n");
				string second = run.Run(args, Then(open, tree, "click Calibrate", "wait 2", "screen", "quit"));
				Assert.Contains("CameraCAB [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, 0, 0) angles (281.71, 0, 0) rect (100, 68, 500, 650)", second);
				Assert.Contains("CameraTRANS [Camera, BloomAndLensFlares] ", second);
				Assert.Contains("TextField = \"900\"", second);				// the real width, in the calibration's field
			}
		}

		/// <summary>
		/// Cabinet mode from the options file, the options panel open (Esc, Options).
		/// </summary>
		static string[] CabOptions(PlayerRun run, out string args)
		{
			args = Install(run) + " /config \"" + run.AppPath("cab.puo") + "\"";
			Options(run, "cab.puo", "name=\"camCabinetRB\">false", "name=\"camCabinetRB\">true");
			return new[] { "wait 40", "key Escape down", "wait 2", "key Escape up", "wait 2", "click Options", "wait 2" };
		}

		static string[] Then(string[] first, params string[] more)
		{
			string[] all = new string[first.Length + more.Length];
			first.CopyTo(all, 0);
			more.CopyTo(all, first.Length);
			return all;
		}

		[Fact]
		public void CalibratingEditsTheRealSizesAndLeavingWritesTheCalibrationFile()
		{
			using (var run = new PlayerRun())
			{
				string args;
				string[] open = CabOptions(run, out args);
				// Calibrate (in the Cab Options group, shown in cabinet mode) draws each mapping's markers
				// and real-size fields (lines 74 and 75 the cabinet's, 86 and 87 the backglass's).
				string output = run.Run(args, Then(open, "click Calibrate", "wait 2", "screen",
					"set 74 900", "set 87 800", "wait 2", "click Calibrate", "wait 2", "screen", "quit"));
				Assert.Contains("Box \"Cab Options\"", output);
				Assert.Contains("74. TextField = \"600\"", output);
				Assert.Contains("81. Label \"BOTTOM\\nRIGHT\"", output);
				Assert.Equal(4, Regex.Matches(output, "TextField").Count);		// none drawn once left
				string file = File.ReadAllText(run.AppPath("Config/CabCalibration.xml"));
				Assert.Contains("<vw2smapping name=\"Cabinet\" cam=\"CameraCAB\">", file);
				Assert.Contains("<screenpos>256,192</screenpos>", file);
				Assert.Contains("<realsize>900,1200</realsize>", file);
				Assert.Contains("<realsize>600,800</realsize>", file);
			}
		}

		[Fact]
		public void TheMouseDragsACalibrationCornerAndPicksTheStretchMode()
		{
			using (var run = new PlayerRun())
			{
				string args;
				string[] open = CabOptions(run, out args);
				// The cabinet's bottom right corner is at (256, 192) in the GUI, whose y runs down: (256, 576) on the
				// screen. Dragged by 40 px, then a right click in the mapping opens the grid of stretch modes.
				string output = run.Run(args, Then(open, "click Calibrate", "wait 2", "mouse 256 576 0 down", "wait 1",
					"mouse 296 536", "wait 1", "mouse 296 536 0 up", "wait 1", "tree CAMERAS/UserCams/CameraCAB",
					"mouse 100 668 1 down", "wait 1", "mouse 100 668 1 up", "wait 1", "screen", "click stretch_stretch", "wait 1",
					"click Calibrate", "wait 2", "quit"));
				Assert.Contains("CameraCAB [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, 0, 0) angles (281.71, 0, 0) rect (0, 536, 296, 232)", output);
				Assert.Contains("SelectionGrid [[stretch_full] | [stretch_fill] | [stretch_stretch] | [stretch_real]] = 0", output);
				Assert.Matches(@"name=""Cabinet""[\s\S]*<screenpos>296,232</screenpos>\s*</bottomright>\s*<realsize>600,1200</realsize>\s*<stretch>Stretched</stretch>",
					File.ReadAllText(run.AppPath("Config/CabCalibration.xml")));
			}
		}

		[Fact]
		public void TheCabinetCamerasFollowTheHeadPoint()
		{
			using (var run = new PlayerRun())
			{
				string args;
				const string tree = "tree CAMERAS/UserCams";
				// The Cab Options sliders: line 19 the head's depth (z), 21 its height (y).
				string[] open = CabOptions(run, out args);
				string output = run.Run(args, Then(open, tree, "screen", "set 19 30", "set 21 -20", "wait 2", tree, "quit"));
				Assert.Contains("CameraCAB [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, 0, 0) angles (281.71, 0, 0)", output);
				Assert.Contains("CameraCAB [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, -20, 30) angles (281.71, 0, 0)", output);
				Assert.Contains("CameraTRANS [Camera, BloomAndLensFlares, AsymetricFrustrum] at (0, -20, 30) ", output);
			}
		}

		[Fact]
		public void TheScreenManagerAppliesTheDisplayOptions()
		{
			using (var run = new PlayerRun())
			{
				Options(run, "display.puo", "name=\"CBVSync\">false", "name=\"CBVSync\">true", "name=\"AAoff\">true", "name=\"AAoff\">false",
					"name=\"AA2x\">false", "name=\"AA2x\">true", "name=\"displayModeCB\">0", "name=\"displayModeCB\">3");
				string output = run.Run(Install(run) + " /config \"" + run.AppPath("display.puo") + "\"", "wait 40", "quit");
				Assert.Contains("Early V-Sync set to 1", output);
				Assert.Contains("Early antiAliasing set to 2", output);
				Assert.DoesNotContain("Early antiAliasing set to 0", output);
				Assert.Contains("Display mode: RealFullScreenMono", output);
			}
		}
	}
}
