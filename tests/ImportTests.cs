// The .fpt import (level 1 and FPTReader) through Player.exe, on the hand-written dumps in tests/data.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class ImportTests
	{
		/// <summary>
		/// The objects of every "tree" block of the output, by path ("TABLE/Walls/A"), with their components.
		/// </summary>
		static Dictionary<string, string> Tree(string output)
		{
			var objects = new Dictionary<string, string>();
			var path = new List<string>();
			bool inTree = false;
			foreach (string line in output.Split('\n'))
			{
				if (line.StartsWith("--- tree")) { inTree = true; path.Clear(); continue; }
				if (line.StartsWith("---")) { inTree = false; continue; }
				Match m = Regex.Match(line, @"^( *)(.+?) \[(.*)\]$");
				if (!inTree || !m.Success)
					continue;
				int depth = m.Groups[1].Length / 2;
				path.RemoveRange(depth, path.Count - depth);
				path.Add(m.Groups[2].Value);
				objects[string.Join("/", path)] = m.Groups[3].Value;
			}
			return objects;
		}

		[Fact]
		public void ImportBuildsEveryElementTypeTheCabinetAndTheResources()
		{
			using (var r = new PlayerRun())
			{
				string fpt = r.InstallTable("table2");
				string output = r.Run("\"" + fpt + "\" /verbose 10", "wait 3", "screen", "wait 20", "screen", "wait 150",
					"tree TABLE", "tree IMAGES", "tree SOUNDS", "tree IMAGELISTS", "tree LIGHTLISTS", "tree MODELS", "quit");
				Assert.Matches(@"Label ""[1-7]/7 Resources""", output);
				Assert.Matches(@"Label ""\d+/47 Elements""", output);
				var tree = Tree(output);

				// Done: the importer and its table data are gone, AddScript is on TABLE, MODELS and SHAPES destroyed.
				Assert.Contains("AddScript", tree["TABLE"]);
				Assert.DoesNotContain("FPTReader", tree["TABLE"]);
				Assert.DoesNotContain("TableData", tree["TABLE"]);
				Assert.False(tree.ContainsKey("MODELS"));
				Assert.Contains("Table loading finished.", output);
				Assert.Contains("Dmd1", File.ReadAllText(Path.Combine(Path.GetDirectoryName(fpt), "materials.xml")));

				// Each type code built under its group, then moved onto the playfield or its surface.
				string pf = "TABLE/Playfield/";
				foreach (string p in new[] {
					"TABLE/Surfaces/Upper", "TABLE/Walls/Wall1", "TABLE/Walls/Wall2", pf + "Ornaments/Ornament1", pf + "Pegs/Peg1",
					pf + "Bulbs/Bulb1", pf + "Lamps/Lamp1", pf + "Lamps/Shape1", pf + "Decals/Decal1", pf + "Wguides/Guide1",
					pf + "Wramps/WireRamp1", pf + "RampModels/RampModel1", pf + "Kickers/Kicker1", pf + "Toys/Toy1",
					pf + "Rubbers/Rubber1", pf + "SRubbers/SRubber1", pf + "ModelRubbers/ModelRubber1", pf + "Triggers/Trigger1",
					pf + "TriggerOptos/Opto1", pf + "Diverters/Diverter1", pf + "Gates/Gate1", pf + "DropTargets/DropTarget1-1",
					pf + "LeafTargets/Target1", pf + "Flippers/LeftFlipper", pf + "Plungers/Plunger1",
					pf + "AutoPlungers/AutoPlunger1", pf + "Flashers/Flasher1", pf + "LaneGuides/LaneGuide1", pf + "Popups/Popup1",
					pf + "Overlays/Overlay1", pf + "Bumpers/Bumper1", pf + "Ramps/Ramp1", pf + "Spinners/Spinner1",
					pf + "SpinDisks/SpinDisk1", pf + "VariTargets/VariTarget1", pf + "LightSequencers/LightSeq1",
					pf + "Timers/Timer1", pf + "EMreels/Reel1", pf + "Segments/Segment1", pf + "STAs/STA1",
					pf + "Emkickers/EMkicker1", pf + "Magnets/Mag1", "TABLE/Surfaces/Upper/Lamps/Lamp2",
					"TABLE/Surfaces/Upper/Kickers/Kicker2", "TABLE/Cabinet/a/b/d/lockdownbar", "TABLE/TRANSLITE/VirtualWindow" })
					Assert.True(tree.ContainsKey(p), p + " missing");
				// The emptied groups are destroyed.
				Assert.False(tree.ContainsKey("TABLE/Flippers"));

				// Options in names: NoLight, NoLamp, SpeedZoneLimit, DMD (its material is in materials.xml above).
				Assert.True(tree.ContainsKey(pf + "Lamps/Lamp1/_Halo"));
				Assert.False(tree.ContainsKey("TABLE/Surfaces/Upper/Lamps/Lamp2/_Halo"));
				Assert.True(tree.ContainsKey(pf + "Bumpers/Bumper1/cap/Halo(Clone)"));
				Assert.False(tree.ContainsKey(pf + "Bumpers/Bumper2/cap/Halo(Clone)"));
				Assert.Contains("BxSpeedLimitZone", tree["TABLE/Surfaces/Zone"]);
				Assert.True(tree.ContainsKey(pf + "Overlays/Dmd1"));

				// Resources: png, jpg and tga (made into a png by FreeImage), the sound, the image and light lists.
				foreach (string i in new[] { "img_png", "img_jpg", "img_tga" })
					Assert.Contains("Images", tree["IMAGES/" + i]);
				Assert.True(File.Exists(r.AppPath("tmp/table.grab/img_tga.png")));
				Assert.Contains("FP_Sound", tree["SOUNDS/snd1"]);
				Assert.Contains("ImageList", tree["IMAGELISTS/ilist"]);
				Assert.Contains("LightList", tree["LIGHTLISTS/llist"]);
			}
		}

		/// <summary>
		/// table2 with sounds and a start model that it does not hold, guides on every point of the wire ramp up to its
		/// last, a speed limit on a surface that is not collidable, and VariTarget1 on surface Upper: each element is
		/// built without what is missing and the import goes on to the end.
		/// </summary>
		[Fact]
		public void ImportGoesOnPastMissingSoundsAndModelsAndPlacesEachElementOnItsSurface()
		{
			using (var r = new PlayerRun())
			{
				string fpt = r.InstallTable("table2");
				string dump = File.ReadAllText(r.AppPath("tmp/table.txt"));
				int ramp = dump.IndexOf("name=WireRamp1"), rampEnd = dump.IndexOf("chunklist table_element", ramp);
				dump = dump.Substring(0, ramp) + dump.Substring(ramp, rampEnd - ramp).Replace("\t\tint ring_type=",
					"\t\tint left_guide=1 (0x00000001)\n\t\tint top_wire=1 (0x00000001)\n\t\tint ring_type=") + dump.Substring(rampEnd);
				foreach (string[] e in new[] {
					new[] { "name=Diverter1\n", "\t\tstring solenoid_sound=nosnd\n" }, new[] { "name=Peg1\n", "\t\tstring sound_when_hit=nosnd\n" },
					new[] { "name=Popup1\n", "\t\tstring solenoid=nosnd\n" }, new[] { "name=EMkicker1\n", "\t\tstring solenoid=nosnd\n" },
					new[] { "name=LeftFlipper\n", "\t\tstring flipper_up_sound=nosnd\n" }, new[] { "name=DropTarget1\n", "\t\tstring when_hit_sound=nosnd\n" },
					new[] { "name=WireRamp1\n", "\t\tstring start_model=nomodel\n" }, new[] { "name=VariTarget1\n", "\t\tstring surface=Upper\n" } })
					dump = dump.Replace(e[0], e[0] + e[1]);
				dump = dump.Replace("SpeedZoneLimit=5\n\t\tfloat top_height=0.000000\n\t\tint collidable=1", "SpeedZoneLimit=5\n\t\tfloat top_height=0.000000\n\t\tint collidable=0");
				File.WriteAllText(r.AppPath("tmp/table.txt"), dump);
				string output = r.Run("\"" + fpt + "\" /verbose 10", "wait 180", "tree TABLE", "quit");
				Assert.Contains("Table loading finished.", output);
				var tree = Tree(output);
				string pf = "TABLE/Playfield/";
				foreach (string p in new[] { pf + "Pegs/Peg1", pf + "Wramps/WireRamp1", pf + "Diverters/Diverter1", pf + "DropTargets/DropTarget1-1",
					pf + "Flippers/LeftFlipper", pf + "Popups/Popup1", pf + "Emkickers/EMkicker1", "TABLE/Surfaces/Upper/VariTargets/VariTarget1" })
					Assert.True(tree.ContainsKey(p), p + " missing");
				Assert.DoesNotContain("BxSpeedLimitZone", tree["TABLE/Surfaces/Zone"]);
			}
		}

		/// <summary>
		/// Under a culture with a decimal comma, the guide's points are still read with the dump's decimal point: a
		/// table script reports the guide's bounds.
		/// </summary>
		[Fact]
		public void GuidePointsReadTheDumpsDecimalPointInACommaCulture()
		{
			using (var r = new PlayerRun { Locale = "de_DE.UTF-8" })
			{
				string fpt = r.InstallTable("table2", "using UnityEngine;\npublic class Script { public void Init() {\n"
					+ "\tDebug.Log(\"probe guide \" + GameObject.Find(\"TABLE/Playfield/Wguides/Guide1\").GetComponent<MeshFilter>().mesh.bounds); } }\n");
				File.WriteAllText(r.AppPath("tmp/table.txt"), File.ReadAllText(r.AppPath("tmp/table.txt"))
					.Replace("position= [30,300]", "position= [30.5,300.5]").Replace("position= [30,400]", "position= [30.5,400.5]"));
				string output = r.Run("\"" + fpt + "\" /verbose 10", "wait 180", "quit");
				Assert.Contains("probe guide Center: (35.3, 400.3, 11.5), Extents: (6.3, 102.7, 11.5)", output);
			}
		}

		/// <summary>
		/// Wall B stands on wall A (listed after it) on surface S (top 30, five corners), C on a base that does not
		/// exist; kicker K1 is on the playfield, K2 on S and K3 on the three-corner surface U; an unknown type code is
		/// skipped. A table script reports the heights and the triangle counts of the cut playfield and of S's and
		/// U's physics meshes.
		/// </summary>
		[Fact]
		public void WallsStackAndKickersCutHoles()
		{
			using (var r = new PlayerRun())
			{
				string fpt = r.InstallTable("rules");
				r.Write("tables/rules/Script.cs", @"using UnityEngine;
public class Script
{
	public void Init()
	{
		foreach (string w in new[] { ""A"", ""B"", ""C"" })
			Debug.Log(""probe wall "" + w + "" z="" + GameObject.Find(""TABLE/Walls/"" + w).transform.localPosition.z);
		Debug.Log(""probe playfield triangles="" + GameObject.Find(""TABLE/Phpf"").GetComponent<MeshFilter>().mesh.triangles.Length / 3);
		foreach (string s in new[] { ""S"", ""U"" })
			Debug.Log(""probe "" + s + "" triangles="" + GameObject.Find(""TABLE/Surfaces/"" + s + ""/"" + s + ""_PH"").GetComponent<MeshFilter>().mesh.triangles.Length / 3);
	}
}");
				string output = r.Run("\"" + fpt + "\" /verbose 10", "wait 100", "tree TABLE", "quit");
				Assert.Contains("probe wall A z=30", output);
				Assert.Contains("probe wall B z=50", output);
				Assert.Contains("probe wall C z=0", output);
				// A rectangle with a triangular hole: 7 triangles (2 without); the whole outline is cut, whatever its
				// number of points: 8 for S's five, 6 for U's three.
				Assert.Contains("probe playfield triangles=7", output);
				Assert.Contains("probe S triangles=8", output);
				Assert.Contains("probe U triangles=6", output);
				var tree = Tree(output);
				Assert.True(tree.ContainsKey("TABLE/Walls/A/Pegs/P1"));
				Assert.True(tree.ContainsKey("TABLE/Playfield/Kickers/K1"));
				Assert.True(tree.ContainsKey("TABLE/Surfaces/S/Kickers/K2"));
				Assert.DoesNotContain("Unknown1", output);
			}
		}
	}
}
