// The objects that the engine's scene files held, created in code: level 0 (the player) and level 1 (the
// table importer).
using UnityEngine;

namespace Start
{
	static class Levels
	{
		public static void Register()
		{
			Host.RegisterLevel(0, "Player", Player);
			Host.RegisterLevel(1, "Importer", Importer);
		}

		/// <summary>
		/// Scene 0: the Player object with its scripts, and the user cameras that Player.Init needs.
		/// </summary>
		static void Player()
		{
			GameObject cameras = new GameObject("CAMERAS");
			GameObject userCams = Child(cameras, "UserCams");
			GameObject camera = Child(userCams, "Camera");
			camera.AddComponent<Camera>();
			camera.tag = "MainCamera";
			// The cabinet's screen mappings (CabCalib, in cabinet mode) view through these two.
			Child(userCams, "CameraCAB").AddComponent<Camera>();
			Child(userCams, "CameraTRANS").AddComponent<Camera>();
			GameObject player = new GameObject("Player");
			player.AddComponent<global::Player>();
			player.AddComponent<DirectJoyWrapper>();
			// The templates that the builders copy, under the Player as Global.Physics finds the ball
			// ("/Player/Shop/ball"), so they live as long as it does.
			GameObject shop = Child(player, "Shop");
			Child(shop, "Halo").AddComponent<Light>();
			Child(shop, "FakeLight");
			// The transform gizmo's handles, by the names TransformGizmo looks up: planes and rings that each
			// mode shows, and the three axes; a plain renderer each (the gizmo adds their colliders).
			GameObject gizmo = Child(shop, "gizmo");
			foreach (string h in new[] { "Txy", "Txz", "Tyz", "Rx", "Ry", "Rz", "Sxy", "Sxz", "Syz", "Sxyz", "xAxis", "yAxis", "zAxis" })
				Child(gizmo, h).AddComponent<MeshRenderer>();
			GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			ball.name = "ball";
			ball.transform.parent = shop.transform;
			ball.AddComponent<Rigidbody>();
			ball.AddComponent<TrailRenderer>();
		}

		// The groups that the importer's builders and Utils.attach_to look up under TABLE and TABLE/TRANSLITE.
		static readonly string[] s_tableGroups = { "Surfaces", "Walls", "Pegs", "Bulbs", "Lamps", "Decals", "Wguides",
			"Wramps", "RampModels", "Kickers", "Toys", "Rubbers", "SRubbers", "ModelRubbers", "Triggers", "TriggerOptos",
			"Diverters", "Gates", "DropTargets", "LeafTargets", "Flippers", "Plungers", "Flashers", "LaneGuides", "Popups",
			"Overlays", "Ornaments", "Bumpers", "Ramps", "Spinners", "SpinDisks", "VariTargets", "LightSequencers",
			"Timers", "EMreels", "Segments", "STAs", "EMkickers", "Magnets", "SUBWAY" };
		static readonly string[] s_transliteGroups = { "Bulbs", "Lamps", "Flashers", "Overlays", "LightSequencers",
			"Timers", "EMreels", "Segments", "STAs" };

		/// <summary>
		/// Scene 1, the .fpt importer: TABLE with its groups, the resource holders, the cabinet, the cameras, the
		/// main light, the editor panels, and the FPTReader that builds the table.
		/// </summary>
		static void Importer()
		{
			GameObject table = new GameObject("TABLE");
			foreach (string g in s_tableGroups)
				Child(table, g);
			GameObject translite = Child(table, "TRANSLITE");
			foreach (string g in s_transliteGroups)
				Child(translite, g);
			Child(Child(table, "HELPERS"), "Cible");
			foreach (string g in new[] { "IMAGES", "MODELS", "SHAPES", "SOUNDS", "IMAGELISTS", "LIGHTLISTS", "Cabinet" })
				new GameObject(g);
			// On TABLE, where its AddScript goes as in a bundle's load; first, so that its Start puts FP_Globals on
			// TABLE before the others start.
			table.AddComponent<FPTReader>();
			// The menus that code looks up on TABLE, after the input manager that InstructionsViewer joins in Start.
			table.AddComponent<BxInputManager>();
			table.AddComponent<MainMenu>();
			table.AddComponent<PlayerOptions>();
			table.AddComponent<TableOptions>();
			table.AddComponent<InstructionsViewer>();
			table.AddComponent<HUDFPS>();
			// The function library (Config/StandardFunctions.xml) that the flippers and the curves editor read.
			table.AddComponent<FunctionManager>();

			GameObject cameras = new GameObject("CAMERAS");
			GameObject userCams = Child(cameras, "UserCams");
			foreach (string c in new[] { "Camera", "CameraCAB", "CameraTRANS" })
			{
				GameObject cam = Child(userCams, c);
				cam.AddComponent<Camera>();
				// The image effect that PlayerOptions.SetBloom switches, found by name.
				cam.AddComponent<BloomAndLensFlares>();
				cam.tag = "Camera";
			}
			Child(Child(cameras, "HELPERS"), "Head");
			GameObject main = GameObject.Find("CAMERAS/UserCams/Camera");
			main.AddComponent<CamMove>().enabled = false;
			Child(new GameObject("LIGHTS"), "MainLight").AddComponent<Light>();

			new GameObject("EDITOR");
			// The camera manager and the panels read the built table (its size, its elements, the saved edits)
			// in their Start: they are added when the import is done, and start on the next frame.
			Globals.AddTableLoadingCB(TableLoaded);
		}

		static void TableLoaded()
		{
			GameObject table = GameObject.Find("TABLE");
			table.AddComponent<TransformManager>();
			// Starts on the next frame, once the import has saved materials.xml, and loads it and the edits.
			table.AddComponent<MaterialsManager>();
			table.AddComponent<ColliderPhysicsManager>();
			// Maps the virtual windows that the import put on the cabinet and the backglass.
			table.AddComponent<CabCalib>();
			GameObject.Find("CAMERAS/UserCams/Camera").AddComponent<CameraManager>();
			GameObject editor = GameObject.Find("EDITOR");
			editor.AddComponent<TableExplorer>();
			editor.AddComponent<CurveEditor>();
			editor.AddComponent<DetectLeaks>();
			editor.AddComponent("PhysicsTuner");
			editor.AddComponent<SlotExplorer>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
