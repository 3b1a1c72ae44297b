/*
 * Builds the table scene from one tagged block of a table text file. read consumes lines until the
 * block ends, and stores dimensions, colours, texture names and game defaults in Globals, the fpg
 * component and the pt/ltex fields. It then creates the playfield plane, a bare reflection helper,
 * a reflective child plane, the translite and the game room. set_texture and set_trans_texture
 * apply textures from the IMAGES hierarchy afterwards, so they rely on objects that read has
 * created.
 */
using System;
using System.IO;
using UnityEngine;

public class TableData : MonoBehaviour {
	
	public GameObject playfield, phpf, fond, vitre;
	public Material pfmat;
	public Texture2D loadingtex;
	/// <summary>
	/// Receives the game defaults parsed by read, so it must be assigned before read meets any of
	/// those keys.
	/// </summary>
	public FP_Globals fpg;
	
	
	/// <summary>
	/// Playfield texture name as read from the file, later used by set_texture to find the image
	/// under IMAGES.
	/// </summary>
	public string pt = "";
	public string ltex = "";

/// <summary>
/// Takes a reader positioned inside the block; the stream must contain a "tag end" line before it
/// runs out, since the loop has no end-of-stream check.
/// </summary>
public void read (StreamReader reader)
{
	// Every key test runs on every line with no else, so a key that appears twice keeps its last
	// value, and a line containing several key strings sets each of them.
	for(string line =reader.ReadLine(); !line.Contains("tag end"); line = reader.ReadLine()) {
			if(line.Contains("int width=")) 
				Globals.table_width = elem_params.get_int(line,"int width=");		
			if(line.Contains("int length=")) 
				Globals.table_height = elem_params.get_int(line,"int length=");
			if(line.Contains("int front_glass_height=")) 
				Globals.fgh = elem_params.get_int(line,"int front_glass_height=");
			if(line.Contains("int rear_glass_height=")) 
				Globals.rgh = elem_params.get_int(line,"int rear_glass_height=");
			if(line.Contains("int machine_type=")) 
				Globals.machine_type = elem_params.get_int(line,"int machine_type=");

			if(line.Contains("int translite_width=")) 
				Globals.twidth = elem_params.get_int(line,"int translite_width=");
			if(line.Contains("int translite_height=")) 
				Globals.theight = elem_params.get_int(line,"int translite_height=");

			if(line.Contains("float slope=")) 
				Globals.slope = elem_params.get_float(line,"float slope=");

			if(line.Contains("color cabinet_wood_color=0x00")) 
				Globals.cabcolor = elem_params.get_color(line, "color cabinet_wood_color=0x00");

			if(line.Contains("color button_color=0x00")) 
				Globals.buttoncolor = elem_params.get_color(line, "color button_color=0x00");

			if(line.Contains("color translite_color=0x00")) 
				Globals.transcolor = elem_params.get_color(line, "color translite_color=0x00");
			
			if(line.Contains("color loading_color=0x00")) 
				Globals.loadcolor = elem_params.get_color(line, "color loading_color=0x00");

			if(line.Contains("color playfield_color=0x00")) 
				Globals.pfcolor = elem_params.get_color(line, "color playfield_color=0x00");

			// The leading tab characters in some keys are part of the match, so those keys only
			// match lines with that indentation.
			if(line.Contains("\tstring cabinet_texture=")) 
				Globals.cabinet_tex = elem_params.get_string(line, "\tstring cabinet_texture=");

			if(line.Contains("\t\tstring loading_picture=")) 
				ltex = elem_params.get_string(line,"\t\tstring loading_picture=");

			if(line.Contains("\t\tstring translite_image=")) 
				Globals.trans_tex = elem_params.get_string(line, "\t\tstring translite_image=");

			if(line.Contains("string playfield_texture=")) 
				pt = elem_params.get_string(line,"\t\tstring playfield_texture=");

			if(line.Contains("float table_flipper_line=")) 
				Globals.flipper_line = elem_params.get_float(line, "float table_flipper_line=");

		if(line.Contains("int ball_per_game=") )
		 {
		 	fpg.g_init_ball_per_game = elem_params.get_int(line, "int ball_per_game=");		
		 }



		if(line.Contains("int initial_jackpot=") )
		 {
		 	fpg.g_init_initial_jackpot = elem_params.get_int(line, "int initial_jackpot=");		
		 }

		 if(line.Contains("string high_scores_default_initial_1=") )
		 {
		 	fpg.g_init_high_scores_default_initial_1 = elem_params.get_string(line, "string high_scores_default_initial_1=");		
		 }

		 if(line.Contains("string high_scores_default_initial_2=") )
		 {
		 	fpg.g_init_high_scores_default_initial_2 = elem_params.get_string(line, "string high_scores_default_initial_2=");		
		 }

		 if(line.Contains("string high_scores_default_initial_3=") )
		 {
		 	fpg.g_init_high_scores_default_initial_3 = elem_params.get_string(line, "string high_scores_default_initial_3=");		
		 }

		 if(line.Contains("string high_scores_default_initial_4=") )
		 {
		 	fpg.g_init_high_scores_default_initial_4 = elem_params.get_string(line, "string high_scores_default_initial_4=");		
		 }		 		 

		 if(line.Contains("int high_scores_default_score_1=") )
		 {
		 	fpg.g_init_high_scores_default_score_1 = elem_params.get_int(line, "int high_scores_default_score_1=");		
		 }

		 if(line.Contains("int high_scores_default_score_2=") )
		 {
		 	fpg.g_init_high_scores_default_score_2 = elem_params.get_int(line, "int high_scores_default_score_2=");		
		 }

		 if(line.Contains("int high_scores_default_score_3=") )
		 {
		 	fpg.g_init_high_scores_default_score_3 = elem_params.get_int(line, "int high_scores_default_score_3=");		
		 }

		 if(line.Contains("int high_scores_default_score_4=") )
		 {
		 	fpg.g_init_high_scores_default_score_4 = elem_params.get_int(line, "int high_scores_default_score_4=");		
		 }	

		 if(line.Contains("int special_score_value=") )
		 {
		 	fpg.g_init_special_score_value = elem_params.get_int(line, "int special_score_value=");		
		 }	


		 if(line.Contains("string special_score_text=") )
		 {
		 	fpg.g_init_special_score_text = elem_params.get_string(line, "string special_score_text=");		
		 }
	}

	// Cabinet material is built after parsing so it picks up the cabinet colour read above.
	Globals.cab_material = new Material(Resources.Load("Shaders/Managed_TexBack") as Shader);
	Globals.cab_material.color = Globals.cabcolor;
	Globals.cab_material.SetFloat("_Shininess", 0.1f);



// playfield
	playfield = GameObject.CreatePrimitive(PrimitiveType.Plane);
	playfield.name = "Playfield";
	playfield.layer = Utils.assign_layer("",true,true,false);
	// A Unity plane primitive is 10 by 10 units, so dividing by 10 gives a world size equal to the
	// table size; a width of 500 gives scale 50 and a plane 500 units wide.
	playfield.transform.localScale = new Vector3(	Globals.table_width/10.0f, 0.1f, Globals.table_height/10.0f);
	// Centres the plane at minus half the width and plus half the height, so it spans x from
	// -width to 0 and z from 0 to height.
	playfield.transform.position = new Vector3(		-Globals.table_width/2,    0f, Globals.table_height/2);
	playfield.transform.parent = GameObject.Find("TABLE").transform;
		Utils.SetStaticFlags(playfield, Utils.StaticFlags.Batching);
	
	// pour Playfield.material
	pfmat = Global.Materials.AffectMaterial(playfield.GetComponent<MeshRenderer>(), Globals.pfcolor, "playfield", 1f, false, pt,"",
		3, 0.00f, 6.00f, 2500);

	// playfield reflection
	phpf = GameObject.CreatePrimitive(PrimitiveType.Plane);
	phpf.name = "Phpf";
	phpf.layer = 22;
	phpf.transform.parent = GameObject.Find("TABLE").transform;
	// The lookup by path only works because the name and parent were set just above.
	GameObject.Find("TABLE/Phpf").transform.Rotate(new Vector3(270,180,0));

	// Shifts the target helper by the same offset as the playfield so it stays aligned with the
	// table.
	GameObject.Find("TABLE/HELPERS/Cible").transform.Translate(new Vector3(-Globals.table_width/2,   0f, Globals.table_height/2));
	// The plane primitives come with colliders and a renderer that are removed here; Phpf ends up
	// as a transform with no mesh collider or renderer.
	MeshCollider mc = (MeshCollider) playfield.GetComponent("MeshCollider");
	UnityEngine.Object.DestroyImmediate(mc);
	mc = (MeshCollider) phpf.GetComponent("MeshCollider");
	UnityEngine.Object.DestroyImmediate(mc);	
	MeshRenderer Mr= (MeshRenderer) phpf.GetComponent("MeshRenderer");
	UnityEngine.Object.Destroy(Mr);	

	// set it up
	Reflection rfl;

	GameObject pfr = GameObject.CreatePrimitive(PrimitiveType.Plane);
	pfr.name = "refl";
	pfr.layer = 26;
	rfl = (Reflection)pfr.AddComponent("Reflection");
	rfl.m_TextureSize = 512;
	rfl.m_ClipPlaneOffset = 0.0f;
	
	// Mask with bits for layers 8, 11, 14, 17 and 24, the only layers drawn into the reflection.
	rfl.m_ReflectLayers = 
    (1 << 8) |
    (1 << 11) |
    (1 << 14) |
    (1 << 17) |
    (1 << 24);

	pfr.transform.localScale = new Vector3(Globals.table_width/10.0f, 1, Globals.table_height/10.0f);
	// Set before parenting, so this acts as a world position 0.2 above the playfield; assigning
	// the parent next keeps that world placement and scale.
	pfr.transform.localPosition = new Vector3(-Globals.table_width/2, 0.2f, Globals.table_height/2);
	// Finds the playfield by the name and parent given to it earlier in this method.
	pfr.transform.parent = GameObject.Find("TABLE/Playfield").transform;
	
	Globals.reflmat = new Material(Resources.Load("Shaders/BxGlassShader") as Shader);
	Globals.reflmat.SetColor("_Color",new Color(0.5f,0.5f,0.5f,0f)); 
	Globals.reflmat.name = "refl";
    // Each call stores its reflection plane in the next slot and advances the shared counter.
    Globals.refl_pfs[Globals.current_pf] = pfr;
    Globals.current_pf++;
		((MeshRenderer) pfr.GetComponent("MeshRenderer")).material = Globals.reflmat;
	
	MeshCollider pfrm = (MeshCollider) pfr.GetComponent("MeshCollider");
	UnityEngine.Object.DestroyImmediate(pfrm);

	
	
	// translite	
	Globals.create_translite();

	// game room
	Globals.create_game_room();

}

/// <summary>
/// Does nothing when pt is empty or no matching image object exists; otherwise requires pfmat,
/// which read assigns.
/// </summary>
public void set_texture() {
	GameObject go;
	Texture2D tex;

	tex = null;
	go = GameObject.Find("IMAGES/" + pt.ToLower());
	if(pt != "" && go != null) {
		tex = ((Images) go.GetComponent("Images")).texture;
		pfmat.mainTexture = tex;
	}
}



public void set_trans_texture() {
	GameObject go;
	Texture2D tex;

	tex = null;
	// The lowercased name must match an object under IMAGES, and Globals.translite must already
	// exist from create_translite.
	go = GameObject.Find("IMAGES/" + Globals.trans_tex.ToLower());
	if(Globals.trans_tex != "" && go != null) {
		tex = ((Images) go.GetComponent("Images")).texture;
		Globals.translite.renderer.material.mainTexture = tex;
	}
}

public void set_cabinet_texture() {	
}




}
