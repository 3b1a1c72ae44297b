using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	/// <summary>
	/// The input editor, bindings from Config/input.xml, joysticks and the serial axis device, on
	/// the sample table imported with the left flipper dump and table script of tests/data/input (the script
	/// draws the flipper's state and the actions' values).
	/// </summary>
	public class InputTests
	{
		static readonly string s_data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../data/input"));

		static readonly string[] s_openEditor = { "key Escape down", "wait 1", "key Escape up", "click Input", "wait 2" };

		/// <summary>
		/// Imports the input table (with inputXml, from tests/data/input, as Config/input.xml) and runs the
		/// commands after the load; more runs of the same copy follow with more.
		/// </summary>
		static string[] RunInputTable(string inputXml, params string[][] runs)
		{
			using (var run = new PlayerRun())
			{
				string fpt = run.InstallTable("table1");
				foreach (string f in new[] { "table.txt", "infos.txt" })
					File.Copy(Path.Combine(s_data, f), run.AppPath("tmp/" + f), true);
				File.Copy(Path.Combine(s_data, "Script.cs"), run.AppPath("tables/table1/Script.cs"), true);
				if (inputXml != null)
					File.Copy(Path.Combine(s_data, inputXml), run.AppPath("Config/input.xml"), true);
				var outputs = new List<string>();
				foreach (string[] commands in runs)
					outputs.Add(run.Run("\"" + fpt + "\" /verbose 10", AfterImport(commands)));
				if (File.Exists(run.AppPath("Config/input.xml")))
					outputs.Add(File.ReadAllText(run.AppPath("Config/input.xml")));
				return outputs.ToArray();
			}
		}

		static string[] Screens(string output)
		{
			return output.Split(new[] { "--- screen" }, StringSplitOptions.None);
		}

		static string Line(string screen, string start)
		{
			foreach (string l in screen.Split('\n'))
				if (l.Contains("\"" + start))
					return l;
			return "(no line " + start + ")";
		}

		/// <summary>The input editor's row of an action: its type box and its binding buttons.</summary>
		static string Row(string screen, string action)
		{
			string[] lines = screen.Split('\n');
			int i = Array.FindIndex(lines, l => l.EndsWith("Box \"" + action + "\""));
			var row = new List<string>();
			for (i++; i > 0 && i < lines.Length && !(lines[i].Contains("Box \"") && !lines[i].Contains("Box \"Binary\"") && !lines[i].Contains("Box \"Analogic\"")); i++)
				row.Add(lines[i].Substring(lines[i].IndexOf(' ') + 1));
			return string.Join(" | ", row);
		}

		/// <summary>The number of the first screen line at or after the line starting with after that contains text.</summary>
		static int Number(string screen, string after, string text)
		{
			string[] lines = screen.Split('\n');
			int i = Array.FindIndex(lines, l => l.Contains(after));
			while (!lines[i].Contains(text))
				i++;
			return int.Parse(lines[i].Substring(0, lines[i].IndexOf('.')));
		}

		/// <summary>
		/// The editor's steps up to the options of the LeftFlipCommand's first binding: LeftShift while the
		/// window shows, its slot rebound to A, the RightShift slot left to time out, Z added in the spare
		/// column.
		/// </summary>
		static readonly string[] s_edit = Commands(s_openEditor,
			new[] { "key LeftShift down", "wait 2", "screen", "key LeftShift up", "click LeftShift", "wait 2", "screen" },
			Key("A", 1), new[] { "screen", "click RightShift", "wait 250", "screen", "click ", "wait 2" },
			Key("Z", 1), new[] { "click +", "wait 2", "screen" });

		[Fact]
		public void EditorListensAddsSetsOptionsSavesAndTheNextStartLoads()
		{
			// A first run finds the option fields' lines; the second sets them and saves; the third is the next start.
			string[] s = Screens(RunInputTable(null, s_edit)[0]);
			string options = s[5];
			int invert = Number(options, "Window \"Activator Options\"", "Toggle");
			int sensitivity = Number(options, "Label \"Sensitivity\"", "TextField");
			int gravity = Number(options, "Label \"Gravity\"", "TextField");
			int threshold = Number(options, "Label \"Threshold\"", "TextField");
			string[] outputs = RunInputTable(null,
				Commands(s_edit, new[] { "set " + sensitivity + " 2", "set " + gravity + " 4", "set " + threshold + " 0.5", "wait 2", "click SAVE", "wait 2" }),
				Commands(new[] { "key A down", "wait 12", "screen", "wait 18", "screen", "key A up", "wait 2" }, s_openEditor, new[] { "screen" }));

			Assert.Contains("\"flipper LeftFlipper: type 0 on False\"", s[1]);
			Assert.Contains("\"input enabled False\"", s[1]);
			Assert.Contains("Button \"Press Input 3 s\"", Row(s[2], "LeftFlipCommand"));
			Assert.StartsWith("Box \"Binary\" | Button \"A\" | Button \"+\" | Button |", Row(s[3], "LeftFlipCommand"));
			Assert.DoesNotContain("RightShift", Row(s[4], "RightFlipCommand"));
			Assert.StartsWith("Box \"Binary\" | Button \"A\" | Button \"-\" | Button \"Z\" | Button \"+\" | Button |", Row(options, "LeftFlipCommand"));
			Assert.Contains("Label \"Invert\"", options);
			Assert.EndsWith("Toggle = off", options.Split('\n')[invert]);

			string xml = outputs[2];
			Assert.Contains("<name>A</name>", xml);
			Assert.Contains("<name>Z</name>", xml);
			Assert.Contains("<sensitivity>2</sensitivity>", xml);
			Assert.Contains("<gravity>4</gravity>", xml);
			Assert.Contains("<threshold>0.5</threshold>", xml);
			Assert.Contains("<action name=\"RightFlipCommand\" type=\"Binary\" inverted=\"false\" speed=\"Slow\" />", xml);

			string[] next = Screens(outputs[1]);
			Assert.Contains("\"flipper LeftFlipper: type 0 on False\"", next[1]);
			Assert.Contains("\"flipper LeftFlipper: type 0 on True\"", next[2]);
			Assert.StartsWith("Box \"Binary\" | Button \"A\" | Button \"+\" | Button \"Z\" |", Row(next[3], "LeftFlipCommand"));
		}

		/// <summary>
		/// bindings.xml: the left flipper on J and G, the plunger at sensitivity 1, NudgeX on K/L with sensitivity
		/// 2, gravity 2 and a dead zone of 0.5, and the test actions of the rules. The keys are held 12 frames,
		/// then 30, then let go for 2 and 8. Last, G is pressed and let go while J is held.
		/// </summary>
		static readonly Lazy<string[]> s_bindings = new Lazy<string[]>(() => Screens(RunInputTable("bindings.xml",
			new[] { "key LeftShift down", "wait 2", "screen", "key LeftShift up", "key J down", "wait 2", "screen", "key J up",
				"key Return down", "key K down", "key U down", "key V down", "key N down", "key Y down", "wait 12", "screen",
				"wait 18", "screen",
				"key Return up", "key K up", "key U up", "key V up", "key N up", "key Y up", "wait 2", "screen", "wait 6", "screen",
				"key J down", "wait 2", "key G down", "wait 2", "key G up", "wait 2", "screen", "key J up" })[0]));

		[Fact]
		public void ReboundKeysAndAnalogOptionsAct()
		{
			string[] s = s_bindings.Value;
			Assert.Contains("\"flipper LeftFlipper: type 0 on False\"", s[1]);
			Assert.Contains("\"flipper LeftFlipper: type 0 on True\"", s[2]);
			Assert.Contains("\"flipper LeftFlipper: type 0 on True\"", s[7]);
			Assert.Contains("\"action Plunger: value 0.20", s[3]);
			Assert.Contains("\"action Plunger: value 0.50", s[4]);
			Assert.Contains("\"action NudgeX: value 0.00 state False up 0.40\"", s[3]);
			Assert.Contains("\"action NudgeX: value 1.00", s[4]);
			Assert.Contains("\"action NudgeX: value 0.93", s[5]);
			Assert.Contains("\"action NudgeX: value 0.73", s[6]);
			Assert.Contains("\"TABLE x 0.00\"", s[3]);
			Assert.DoesNotContain("\"TABLE x 0.00\"", s[4]);
		}

		/// <summary>
		/// An activator is on above its threshold, ramps up by its sensitivity and down by its gravity, reads
		/// 0 under its dead zone and 1 - value when inverted; an inverted action reads minus its value.
		/// </summary>
		[Fact]
		public void ActivatorAndActionRules()
		{
			string[] s = s_bindings.Value;
			// Threshold 0.5, sensitivity 2, gravity 4.
			Assert.Contains("\"action TestThreshold: value 0.00 state False up 0.40\"", s[3]);
			Assert.Contains("\"action TestThreshold: value 1.00 state True up 1.00\"", s[4]);
			Assert.Contains("\"action TestThreshold: value 1.00 state True up 0.87\"", s[5]);
			Assert.Contains("\"action TestThreshold: value 0.00 state False up 0.47\"", s[6]);
			// Dead zone 0.3, sensitivity 1.
			Assert.Contains("\"action TestDead: value 0.00 state False up 0.20\"", s[3]);
			Assert.Contains("\"action TestDead: value 0.50 state True up 0.50\"", s[4]);
			// Inverted activator, inverted action.
			Assert.Contains("\"action TestInvert: value 1.00 state True up 0.00\"", s[1]);
			Assert.Contains("\"action TestInvert: value 0.00 state False up 1.00\"", s[4]);
			Assert.Contains("\"action TestActionInvert: value 0.00 state True up 0.00\"", s[1]);
			Assert.Contains("\"action TestActionInvert: value -1.00 state False up 1.00\"", s[4]);
		}

		/// <summary>
		/// devices.xml: a joystick axis, hat and button, and a ComAxis on COM4 at sensitivity 0.5. In the editor,
		/// the joystick axis slot is rebound to X and saved; the editor closed, X is held 12 frames.
		/// </summary>
		static readonly Lazy<string[]> s_devices = new Lazy<string[]>(() => RunInputTable("devices.xml",
			Commands(new[] { "screen", "tree TABLE" }, s_openEditor, new[] { "screen", "click Joystick not found", "wait 2" }, Key("X", 1),
				new[] { "screen", "click SAVE", "wait 2", "click Input", "wait 2", "key X down", "wait 12", "screen", "key X up" })));

		[Fact]
		public void JoystickBindingsFindNoJoystickAndASlotReboundToAKeyActs()
		{
			string[] s = Screens(s_devices.Value[0]);
			Assert.Equal("Box \"Analogic\" | Button \"Joystick not found\" | Button \"+\" | Button \"Joystick not found\" | Button \"+\" | Button | Label | Button | Label",
				Row(s[2], "TestJoystick"));
			Assert.StartsWith("Box \"Binary\" | Button \"Joystick not found\" | Button \"+\" |", Row(s[2], "TestJoyButton"));
			Assert.Contains("\"action TestJoystick: value 0.00 state False up 0.00\"", s[1]);
			Assert.Contains("\"action TestJoyButton: value 0.00 state False up 0.00\"", s[1]);
			Assert.StartsWith("Box \"Analogic\" | Button \"X\" | Button \"+\" | Button \"Joystick not found\"", Row(s[3], "TestJoystick"));
			Assert.Contains("\"action TestJoystick: value 1.00 state True up 1.00\"", s[4]);
		}

		[Fact]
		public void ComAxisAddsTheSerialDeviceWhichFindsNoPortAndKeepsItsSensitivity()
		{
			string output = s_devices.Value[0];
			Assert.Contains("InputTable, BxInputEditor, ComPortDevice", output);
			Assert.Contains("System.IO.IOException", output);
			Assert.Contains("at System.IO.Ports.SerialPort.Open", output);
			Assert.Contains("at ComPortDevice.Awake", output);
			string[] s = Screens(output);
			Assert.Contains("\"action TestCom: value 0.00 state False up 0.00\"", s[1]);
			Assert.StartsWith("Box \"Analogic\" | Button \"COM4-Axis1-Pos\" | Button \"+\"", Row(s[2], "TestCom"));
			string com = s_devices.Value[1].Substring(s_devices.Value[1].IndexOf("<type>ComAxis</type>"));
			Assert.Contains("<sensitivity>0.5</sensitivity>", com.Substring(0, com.IndexOf("</activator>")));
		}
	}
}
