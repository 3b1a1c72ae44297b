/*
 * Process-wide static state for the loaded table: dimensions, colors, textures, materials, editor
 * and launcher flags, plus the table-loaded notification. AddTableLoadingCB chains callbacks onto
 * a delegate that already holds DefaultTableLoadedCB. TableLoadingfinished sets table_loaded and
 * then invokes them all in the order they were added. create_translite and create_game_room build
 * scene objects from these fields, so twidth, theight and table_height must be set before they
 * run.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Globals
{
	public delegate void EventVoid();
	private static Globals.EventVoid s_tableLoadingCB = new Globals.EventVoid(DefaultTableLoadedCB);



	public static void DefaultTableLoadedCB()
	{
		Utils.U3DP_Debug(Utils.DebugType.Log,"Table loading finished.",10);
	}
	//This function will assign to Table Loading finished the new CB
	public static void AddTableLoadingCB(Globals.EventVoid e)
	{
		// Adding the same handler twice makes it run twice.
		s_tableLoadingCB += e;
	}
	
	public static int table_width;
	public static int table_height;
	public static float slope;
	public static int fgh;
	public static int rgh;
	public static int twidth;
	public static int theight;
	
	public static string trans_tex = string.Empty;
	public static Color loadcolor;
	public static Color pfcolor;
	public static Color cabcolor;
	public static Color transcolor;
	public static Color buttoncolor;
	public static string cabinet_tex;
	public static string shader = "Specular";
	public static GameObject translite;
	public static LightRenderMode bulbrendermode = LightRenderMode.Auto;
	
	public static Material reflmat;
	public static RenderTexture m_ReflectionTexture = null;
	
	public static int machine_type;
	
	public static int tr_wood_size = 19;
	public static float flipper_line;
	public static Material cab_material;
	
	public static bool table_loaded=false;
	
	public static string[] g_commandLineArguments;

	public static bool render_beam = false;

	public static bool show_game_room = true;

	public static string TablePath = string.Empty;
	
	public static string app_name = string.Empty;

	public static int s_verbosity = 1; 

	public static GameObject[] refl_pfs = new GameObject[3];
	public static int current_pf = 0;


	public static List<FP_Sound> external_audio_files = new List<FP_Sound>();

	// add some variables to allow disable/enable fancy window lights

	public static bool fancyTableLights = true;



	public static void create_translite()
	{
		translite = GameObject.Find("TABLE/TRANSLITE");
		MeshFilter translitemeshfilter = translite.AddComponent<MeshFilter>();
		translitemeshfilter.mesh = new Mesh();
		// The plane is twidth by theight minus tr_wood_size: with theight 500 and the default 19,
		// it is 481 high.
		translitemeshfilter.mesh = Utils.create_plane(twidth, theight - tr_wood_size, false);
		Utils.rotateUV(translitemeshfilter.mesh, 180.0f);
		MeshRenderer m = translite.gameObject.AddComponent<MeshRenderer>();
		translite.transform.Rotate(new Vector3(270.0f,0.0f,0.0f));
		translite.transform.position = new Vector3(-twidth,0.0f,theight);
		
		Global.Materials.AffectMaterial(translite.renderer, Color.white, 
		                          "Translite", 1.0f, false, 
		                          trans_tex,string.Empty,2,0.0f,3.0f,3000);


		translite.layer = 14;

	}
	public static void create_game_room()
	{
		GameObject game_room = new GameObject("gameroom");
		msModel mdl = game_room.AddComponent<msModel>();
		// The model path is relative to the folder above Application.dataPath.
		mdl.creation(Application.dataPath + "/../libs/MODELS/gameroom.fpm.grab/gameroom.ms3d", "gameroom", game_room);
		MeshFilter game_room_meshfilter = game_room.AddComponent<MeshFilter>();
		game_room_meshfilter.mesh = mdl.mesh;
		// Only the mesh is kept; the loader component is destroyed once its mesh has been assigned
		// to the MeshFilter.
		GameObject.Destroy(mdl);
		game_room.AddComponent<MeshRenderer>();
		game_room.renderer.material = Resources.Load("Materials/GameRoom") as Material;
		game_room.transform.Rotate(new Vector3(180.0f,0.0f,0.0f));
		game_room.transform.position = new Vector3(700.0f,150.0f,600.0f + table_height);
		// The room is always built; show_game_room only decides whether it is drawn.
		game_room.renderer.enabled = show_game_room;
		
		game_room.layer = 8;
		BoxCollider box = game_room.AddComponent<BoxCollider>();
		// A trigger collider reports overlaps without physically blocking anything.
		box.isTrigger = true;

	}

	public static void TableLoadingfinished()
	{
		table_loaded = true;
		// table_loaded is already true while the callbacks run.
		s_tableLoadingCB.Invoke();
	}

	public static float g_Scale = 1f;

	/// <summary>
	/// Values of g_EditorMode: DEV (the /editor flag) shows every editor panel, GFX only the physics tuner.
	/// </summary>
	public enum EditorMode
	{
		E_EDITOR_MODE_OFF = 0,
		E_EDITOR_MODE_DEV = 1,
		E_EDITOR_MODE_GFX = 2
	}

	/// <summary>
	/// Stored as an int, so comparisons need casts of the EditorMode values.
	/// </summary>
	public static int g_EditorMode = (int)EditorMode.E_EDITOR_MODE_OFF;
	
	private static GUISkin s_dotSkin = null;
	public static bool g_dofActivated = false;
	public static GUISkin DotSkin
	{
		get
		{
			// Loaded from Resources on first access and then cached; a missing asset leaves it
			// null, so the load is tried again on the next access.
			if(s_dotSkin == null)
			{
				s_dotSkin = Resources.Load("DotSkin") as GUISkin;
			}
			return s_dotSkin;
		}
	}

	// launch mode : 0 = normal, 1 = hide HUD, 2 = tracIR Headset, 3 = send to templayer launcher
	public static int g_minimalLauncherMode = 0;

}
