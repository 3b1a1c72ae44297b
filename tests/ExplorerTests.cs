using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
	/// <summary>
	/// The table explorer, the transform editor and the materials editor of /editor, after an
	/// import of table1; the undo rules of BxUndo as the panels use them, and the save/load rules of
	/// modified_trafos.xml and modified_materials.xml.
	/// </summary>
	public class ExplorerTests
	{
		// The plainest table script: a BxTableManager, whose PostInit registers the input actions (Esc: main menu).
		const string Script = "using UnityEngine;\npublic class Script\n{\n\tpublic void Init()\n\t{\n"
			+ "\t\tBxTableManager t = GameObject.Find(\"TABLE\").AddComponent<BxTableManager>();\n"
			+ "\t\tt.Init();\n\t\tt.InitArrays(1, 1, 1, 1);\n\t\tt.PostInit();\n\t}\n}\n";

		const string Trafos = "tables/table1/modified_trafos.xml";
		const string Materials = "tables/table1/modified_materials.xml";

		/// <summary>Installs table1 with the script; returns the command line that imports it in editor mode.</summary>
		static string Install(PlayerRun run) => "\"" + run.InstallTable("table1", Script) + "\" /verbose 10 /editor";

		/// <summary>
		/// Opens the explorer from the main menu, filters its tree by name (line 20: the filter field) and opens
		/// the levels down to the element's mesh (the first "+" drawn each time), then the given commands.
		/// </summary>
		static string[] Explore(string filter, params string[] then)
		{
			var c = new List<string> { "wait 40", "key Escape down", "wait 2", "key Escape up", "wait 2", "click Explorer", "wait 2",
				"screen", "set 20 " + filter, "wait 2" };
			for (int i = 0; i < 5; i++)
				c.AddRange(new[] { "click +", "wait 2" });
			c.AddRange(then);
			c.Add("quit");
			return c.ToArray();
		}

		static string[] Do(params string[] commands)
		{
			return commands.SelectMany(x => new[] { x, "wait 2" }).Concat(new[] { "screen" }).ToArray();
		}

		// The transform editor's fields (translation, rotation, scale) when base is selected.
		const string X = "45. TextField = ", Y = "46. TextField = ", Z = "47. TextField = ", RotY = "50. TextField = ", Sx = "53. TextField = ";
		// The materials editor's fields when a material is selected.
		const string Name = "44. TextField = ", Shininess = "52. TextField = ", Emission = "71. TextField = ";

		[Fact]
		public void TheExplorerShowsTheTreeWithMaterialsAndPhysicsFiltersAndSelects()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Install(run), Explore("base", Do("click base").Concat(Do("click Undo")).Concat(Do("click Redo"))
					.Concat(new[] { "tree TABLE/Playfield/Bumpers/Bumper1/base" }).Concat(Do("set 20 Metal")).ToArray()));
				List<string> s = Screens(output);
				Assert.Equal(5, s.Count);
				Assert.Contains("15. Box \"Table Explorer\"", s[0]);
				Assert.Contains("22. Button \"TABLE\"", s[0]);
				Assert.DoesNotContain("Playfield", s[0]);									// closed
				// Filtered by "base": the path to the bumper's base, with its material and its collider's physics.
				Assert.Contains("28. Button \"Bumpers\"", s[1]);
				Assert.Contains("34. Button \"base\"", s[1]);
				Assert.Contains("37. Button \"Material 1(Bumper1)\"", s[1]);
				Assert.Contains("40. Button \"Physics Metal(Clone)", s[1]);
				Assert.DoesNotContain("Lamps", s[1]);
				Assert.DoesNotContain("ring", s[1]);
				// Selected: the transform editor shows it, and the gizmo sits on it.
				Assert.Contains("43. Box \"base\"", s[1]);
				Assert.Contains(X + "\"-250\"", s[1]);
				Assert.Contains("gizmo(Clone) [TransformGizmo]", output);
				Assert.Contains("  xAxis [MeshRenderer, MeshCollider]", output);
				// Undo: nothing selected; Redo: selected again.
				Assert.Contains("16. Button \"Undo\" (disabled)", s[2]);
				Assert.DoesNotContain("Transform Editor", s[2]);
				Assert.Contains("43. Box \"base\"", s[3]);
				Assert.Contains("17. Button \"Redo\" (disabled)", s[3]);
				// Filtered by "Metal", in no object's name: the items of the physics and materials named so, with their paths.
				Assert.Contains("40. Button \"Physics Metal(Clone) (Instance)\"", s[4]);	// under base
				Assert.Contains("52. Button \"Cabinet\"", s[4]);								// its legs' MetalCab material
			}
		}

		[Fact]
		public void AClickInTheViewPicksThroughTheUserCamera()
		{
			using (var run = new PlayerRun())
			{
				// The ray goes from the user camera, which carries the highlight camera and its blit; the stand-in's
				// raycast hits nothing, so the click selects nothing.
				string output = run.Run(Install(run), Commands("wait 40", Key("Escape"), "click Explorer", "wait 2",
					"mouse 700 300 0 down", "wait 1", "mouse 700 300 0 up", "wait 1", "tree CAMERAS/UserCams/Camera", "quit"));
				Assert.Matches(@"\nCamera \[[^\]]*HighLightBlit\][^\n]*\n  HighlightCam \[Camera, HighLight\]", output);
				Assert.DoesNotContain("Transform Editor", output);
				Assert.DoesNotContain("Exception", output);
			}
		}

		[Fact]
		public void TheTransformEditorMovesRotatesAndScalesUndoesAndSavesForTheNextLoad()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				string output = run.Run(args, Explore("base", Do("click base", "set 45 -200", "set 50 90", "click Scale", "set 53 2")
					.Concat(Do("click Undo")).Concat(Do("click Redo")).Concat(Do("click Undo", "set 46 -", "set 47 400", "click Save Modified Transforms")).ToArray()));
				List<string> s = Screens(output);
				Assert.Equal(5, s.Count);
				Assert.Contains("41. Box \"Transform Editor (1)\"", s[1]);
				Assert.Contains(X + "\"-200\"", s[1]);
				Assert.Contains(Sx + "\"2\"", s[1]);
				Assert.DoesNotContain(RotY + "\"180\"", s[1]);
				// The edits of one object undo as one step, back to the import's place.
				Assert.Contains(X + "\"-250\"", s[2]);
				Assert.Contains(RotY + "\"180\"", s[2]);
				Assert.Contains(Sx + "\"1\"", s[2]);
				Assert.Equal(s[1].Substring(s[1].IndexOf("41.")), s[3].Substring(s[3].IndexOf("41.")));
				Assert.Contains(Z + "\"400\"", s[4]);
				string saved = File.ReadAllText(run.AppPath(Trafos));
				Assert.Contains("<transform path=\"/TABLE/Playfield/Bumpers/Bumper1/base\">", saved);
				// The lone minus in Y, which does not parse, left Y where it was.
				Assert.Contains("<position>-250,-52.2642", saved);
				Assert.Contains(",400</position>", saved);
				Assert.Contains("<localScale>1,1,1</localScale>", saved);

				// The next load puts it there.
				s = Screens(run.Run(args, Explore("base", Do("click base"))));
				Assert.Contains(X + "\"-250\"", s[1]);
				Assert.Contains(Z + "\"400\"", s[1]);
			}
		}

		[Fact]
		public void TheMaterialsEditorEditsCopiesPastesAndSavesForTheNextLoad()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				string output = run.Run(args, Explore("base", Do("click Material 1(Bumper1)", "set 52 0.3", "set 71 0.5", "click Copy", "set 20 flipper",
					"click +", "click +", "click +", "click Material 1(LeftFlipper)").Concat(Do("click Paste", "click Save Materials")).ToArray()));
				List<string> s = Screens(output);
				Assert.Equal(3, s.Count);
				Assert.Contains("41. Box \"Materials Editor\"", s[1]);
				Assert.Contains(Name + "\"LeftFlipper\"", s[1]);
				Assert.Contains(Shininess + "\"0.8\"", s[1]);
				Assert.Contains(Name + "\"LeftFlipper\"", s[2]);
				Assert.Contains(Shininess + "\"0.3\"", s[2]);
				Assert.Contains(Emission + "\"0.5\"", s[2]);
				// Only the two edited materials are saved.
				string saved = File.ReadAllText(run.AppPath(Materials));
				Assert.Equal(2, saved.Split(new[] { "<material " }, StringSplitOptions.None).Length - 1);
				Assert.Contains("objectPath=\"/TABLE/Playfield/Bumpers/Bumper1/base\" materialNumber=\"0\"", saved);
				Assert.Contains("objectPath=\"/TABLE/Playfield/Flippers/LeftFlipper/LeftFlipper\" materialNumber=\"0\"", saved);
				Assert.Equal(2, saved.Split(new[] { "<shininess>0.3</shininess>" }, StringSplitOptions.None).Length - 1);

				// The next load reads them back into the table's materials.
				s = Screens(run.Run(args, Explore("flipper", Do("click Material 1(LeftFlipper)"))));
				Assert.Contains(Shininess + "\"0.3\"", s[1]);
				Assert.Contains(Emission + "\"0.5\"", s[1]);
			}
		}

		[Fact]
		public void UndoGroupsAClickMergesEditsOfOneObjectAndANewEditClearsRedo()
		{
			using (var run = new PlayerRun())
			{
				string output = run.Run(Install(run), Explore("base", Do("click base", "click Material 1(Bumper1)", "click Undo")
					.Concat(Do("set 45 -200", "set 46 -40")).Concat(Do("click Undo")).Concat(Do("click Undo"))
					.Concat(Do("click Redo", "click Redo")).ToArray()));
				List<string> s = Screens(output);
				Assert.Equal(6, s.Count);
				// A click is one step (the selection before and after it): undone, base is selected again.
				Assert.Contains("43. Box \"base\"", s[1]);
				Assert.DoesNotContain("Materials Editor", s[1]);
				Assert.Contains("17. Button \"Redo\"\n", s[1]);
				// A new edit clears what was left to redo.
				Assert.Contains("17. Button \"Redo\" (disabled)", s[2]);
				Assert.Contains(X + "\"-200\"", s[2]);
				Assert.Contains(Y + "\"-40\"", s[2]);
				// Two edits of one object merge into one step, back to the import's place...
				Assert.Contains(X + "\"-250\"", s[3]);
				Assert.Contains(Y + "\"-52.2642", s[3]);
				// ...and the step before it is the click on base.
				Assert.DoesNotContain("Transform Editor", s[4]);
				Assert.Contains(X + "\"-200\"", s[5]);
				Assert.Contains(Y + "\"-40\"", s[5]);
				Assert.Contains("17. Button \"Redo\" (disabled)", s[5]);
			}
		}

		[Fact]
		public void TheTransformsFileAppliesWhatItCanReadAndKeepsEveryEntry()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				// Rotation is w first: (w 0.7071068, y 0.7071068) turns 90 degrees around y. The scale doesn't parse.
				run.Write(Trafos, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Transforms>\n"
					+ "  <transform path=\"/TABLE/Nothing\">\n    <position>1,2,3</position>\n  </transform>\n"
					+ "  <transform path=\"/TABLE/Playfield/Bumpers/Bumper1/base\">\n    <position>-240,-50,450</position>\n"
					+ "    <rotation>0.7071068,0,0.7071068,0</rotation>\n    <localScale>2,x,2</localScale>\n  </transform>\n</Transforms>\n");
				string output = run.Run(args, Explore("base", Do("click base", "click Save Modified Transforms")));
				Assert.Contains("Object not found while looking for transform: /TABLE/Nothing", output);
				Assert.Contains("Unable to parse transform's local scale.", output);
				string s = Screens(output)[1];
				Assert.Contains("41. Box \"Transform Editor (2)\"", s);				// the missing object's entry stays
				Assert.Contains(X + "\"-240\"", s);
				Assert.Contains(Z + "\"450\"", s);
				Assert.Contains(RotY + "\"90", s);
				Assert.Contains(Sx + "\"1\"", s);										// the default
				string saved = File.ReadAllText(run.AppPath(Trafos));
				Assert.Contains("<transform path=\"/TABLE/Nothing\">\n    <position>1,2,3</position>\n    <rotation>1,0,0,0</rotation>", saved.Replace("\r", ""));
				Assert.Contains("<position>-240,-50,450</position>", saved);
				Assert.Contains("<rotation>0.7071068,0,0.7071068,0</rotation>", saved);
			}
		}

		[Fact]
		public void TheMaterialsFileUpdatesTheTablesMaterialsAndSavesOnlyWhatItFound()
		{
			using (var run = new PlayerRun())
			{
				string args = Install(run);
				run.Write(Materials, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Materials>\n"
					+ "  <material objectPath=\"/TABLE/Nothing\" materialNumber=\"0\" managed=\"False\">\n    <shininess>0.1</shininess>\n  </material>\n"
					+ "  <material objectPath=\"/TABLE/Playfield/Flippers/LeftFlipper/LeftFlipper\" materialNumber=\"0\" managed=\"False\">\n"
					+ "    <color>1,x</color>\n    <shininess>0.25</shininess>\n    <renderQueue>2001</renderQueue>\n  </material>\n</Materials>\n");
				string output = run.Run(args, Explore("flipper", Do("click Material 1(LeftFlipper)", "click Save Materials")));
				Assert.Contains("Object not found while looking for renderer: /TABLE/Nothing", output);
				Assert.Contains("Error reading material's color. Need to be R,G,B,A.", output);
				string s = Screens(output)[1];
				Assert.Contains(Name + "\"LeftFlipper\"", s);							// what the file doesn't hold is kept
				Assert.Contains(Shininess + "\"0.25\"", s);
				Assert.Contains("69. TextField = \"2001\"", s);
				string saved = File.ReadAllText(run.AppPath(Materials));
				Assert.DoesNotContain("Nothing", saved);
				Assert.Contains("<color>1,1,1,1</color>", saved);						// white, for the bad one
				Assert.Contains("<shininess>0.25</shininess>", saved);
				Assert.Contains("<renderQueue>2001</renderQueue>", saved);
			}
		}
	}
}
