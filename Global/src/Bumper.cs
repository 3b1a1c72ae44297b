/*
 * Reads one bumper's settings from a line-based text stream, stopping at a line containing "tag
 * end", and then builds the bumper in the scene. It clones a base model and a cap model from
 * objects under "MODELS", and can add a halo light, a chrome ring loaded from an ms3d file, and a
 * trigger skirt with a sphere collider. The cap, halo, ring and skirt are built only when the base
 * model was found. The parsed colors, blink settings, strength and solenoid sound are then handed
 * to an FP_Bumper component, so parsing must finish before any building starts.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;
 
public class Bumper : pos_element
{
	/// <summary>
	/// Passed to FP_Bumper as its blink state.
	/// </summary>
	public int state;
	public int strength;
	public String cap_tex;
	public Color unlit;
	public Color lit;
	public Color base_color;
	public Color skirt_color;
	public bool crystal;
	public bool passive;
	public bool trigger_skirt;
	public bool flashwh;
	private Material mat;
	public MeshRenderer mr;
	/// <summary>
	/// Passed to FP_Bumper as its blink interval.
	/// </summary>
	public int interval;	
	public String cap_modl_str = "";		
	public GameObject cap_modl;		
	public String solsoundstr = "";	
	public AudioSource solsound;	
	private MeshFilter mfcap;	
	
	public void read(StreamReader reader)
	{
		String s = reader.ReadLine();
		// Each line is tested against every key with separate ifs rather than else-if, so a line
		// matching several keys sets each matching field.
		while (!(s.Contains("tag end")))
		{						
			if (s.Contains("wstring name="))
			{
				name = m_importerParams.Parse(s.Replace("wstring name=", "").Trim());
			}			
			
			if (s.Contains("vector2d position= ["))
			{				                			
               	pos = elem_params.get_position(s, "vector2d position= [");				
	        }    
			
			if (s.Contains("string base_model="))
			{              
				modl_str = elem_params.get_string(s, "		string base_model=");
	        }						
			if (s.Contains("string cap_model="))
			{              
				cap_modl_str = elem_params.get_string(s, "		string cap_model=");
	        }			
			if (s.Contains("string surface="))
			{              
				surface = elem_params.get_string(s, "		string surface=");
	        }					
			if (s.Contains("string cap_texture="))
			{              
				cap_tex = elem_params.get_string(s, "		string cap_texture=");
	        }		
			if (s.Contains("int passive="))
			{              
				passive = elem_params.get_boolean(s, "int passive=");
	        }	
			if (s.Contains("int trigger_skirt="))
			{              
				this.trigger_skirt = elem_params.get_boolean(s, "int trigger_skirt=");
	        }
			if (s.Contains("int reflects_off_playfield="))
			{              
				reflected = elem_params.get_boolean(s, "int reflects_off_playfield=");
	        }					
			if (s.Contains("int state="))
			{              
				state = elem_params.get_int(s, "int state=");
	        }
			if (s.Contains("int blink_interval="))
			{              
				interval = elem_params.get_int(s, "int blink_interval=");
	        }
			if (s.Contains("int flash_when_hit="))
			{              
				flashwh = elem_params.get_boolean(s, "int flash_when_hit=");
	        }	
			if (s.Contains("int strength="))
			{              
				strength = elem_params.get_int(s, "int strength=");
	        }		
			if (s.Contains("int crystal="))
			{              
				crystal = elem_params.get_boolean(s, "int crystal=");
	        }				
			if (s.Contains("color lit_color=0x00"))
			{              
				lit = elem_params.get_color(s, "color lit_color=0x00");
	        }
			if (s.Contains("color unlit_color=0x00"))
			{              
				unlit = elem_params.get_color(s, "color unlit_color=0x00");
	        }
			if (s.Contains("color base_color=0x00"))
			{              
				base_color = elem_params.get_color(s, "color base_color=0x00");
	        }
			if (s.Contains("color skirt_color=0x00"))
			{              
				skirt_color = elem_params.get_color(s, "color skirt_color=0x00");
	        }			
			if (s.Contains("int unknown_1="))
			{              
				this.rotation = elem_params.get_int(s, "int unknown_1=");
	        }		

			if (s.Contains("string solenoid_sound="))
			{              
				solsoundstr = elem_params.get_string(s, "string solenoid_sound=");
	        }						            
			s = reader.ReadLine();
		}	
		
		// This stays 0 when no base model is found, so the bumper is then placed with position(0).
		float bumper_pos = 0;
		if (modl_str != "" && GameObject.Find("MODELS/" + modl_str) != null)
		{
			this.modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
		}		
		
		if (modl == null){
			Utils.U3DP_Debug(Utils.DebugType.Log, "base model bumper:"+ modl_str + " introuvable", 10); 		
		}
		else
		{
				
		// This is the base model's local Y, read while it is still unparented. It is doubled later
		// to place the bumper and to offset the skirt.
		bumper_pos = this.modl.transform.localPosition.y;
		modl.name = "base";
		this.modl.transform.parent = this.transform;
		MeshFilter mf = (MeshFilter)this.modl.GetComponent("MeshFilter");
		mf.mesh = ((MeshFilter)this.modl.GetComponent("MeshFilter")).mesh;
		MeshRenderer mr =	(MeshRenderer)this.modl.GetComponent("MeshRenderer");
				
		mf.mesh.name = modl_str;
		mr.enabled = true;	
		Global.Materials.AffectMaterial(mr, this.base_color, base.name,
		                                     1f, false, "", "", 2, 0f, 0.8F, -1);	
		
		this.modl.layer = Utils.assign_layer(surface, true, false, reflected);
		LudoShapes.AffectLudoShapes (this.modl, this.modl_str);		
	
		if (cap_modl_str != "" && GameObject.Find("MODELS/" + cap_modl_str) != null){
			this.cap_modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + this.cap_modl_str));					
			}		
				
		if (cap_modl == null){
			Utils.U3DP_Debug(Utils.DebugType.Log, "cap model bumper:"+ cap_modl_str + " introuvable", 10); 		
		}
		else
		{
			
		cap_modl.name = "cap";
		this.cap_modl.transform.parent = this.transform;
		mfcap = (MeshFilter)this.cap_modl.GetComponent("MeshFilter");
		mfcap.mesh = ((MeshFilter)this.cap_modl.GetComponent("MeshFilter")).mesh;
		MeshRenderer mrcap =	(MeshRenderer)this.cap_modl.GetComponent("MeshRenderer");
		
		mfcap.mesh.name = cap_modl_str;
		mrcap.enabled = true;	
	
		// X and Z are zeroed and Y becomes minus half the cap's current local Y. For example, a
		// local Y of 4 becomes -2.
		cap_modl.transform.localPosition = new Vector3 (0, -(cap_modl.transform.localPosition.y/2),0);
        
		
		// The halo is skipped when the importer parameters contain "NoLamp". Because it sits
		// inside the cap branch, it also needs a cap model.
		if (!m_importerParams.Contains("NoLamp"))
		{
			GameObject halo = (GameObject)GameObject.Instantiate(GameObject.Find("Shop/Halo"));													
			halo.light.color = this.lit;
			halo.transform.parent = this.cap_modl.transform;				
			halo.transform.position = this.cap_modl.transform.position;
			// The range scales with the global scale. For example, a g_Scale of 0.5 gives a range
			// of 50.
			halo.light.range = 100 * Globals.g_Scale;
			halo.light.intensity = 8F;				
			// The light starts switched off.
			halo.light.enabled = false;			
		}
		
		// Crystal bumpers get alpha 0.9 on both lit and unlit, and other bumpers get alpha 1. The
		// changed alphas also reach FP_Bumper at the end. The cap material always starts with the
		// unlit color.
		if (this.crystal)
		{	
			this.lit.a = 0.9f;
			this.unlit.a = 0.9f;
			this.mat = Global.Materials.AffectMaterial(mrcap, this.unlit, this.name,
		                                      	0.9f, false, cap_tex, "", 2, 0f, 0.8F, -1);												
		}
		else		
		{	
			this.lit.a = 1f;
			this.unlit.a = 1f;
			this.mat = Global.Materials.AffectMaterial(mrcap, this.unlit, this.name,
														1f, false, cap_tex, "", 2, 0f, 0.8F, -1);			
		}
		
		// mat is the cap material returned just above, so these settings apply only to the cap.
		mat.SetFloat("_Shininess", 0.1F);
		mat.SetColor("_SpecColor",  new Color(1,1,1,1));
		cap_modl.layer = Utils.assign_layer(surface, true, true, reflected);
		}
		
		// Only non-passive bumpers get the chrome ring.
		if (passive == false)
		{
		GameObject go = new GameObject("ring");
		msModel ms = go.AddComponent<msModel>();
		float ring_pos = ms.creation(Application.dataPath+"/../libs/MODELS/bumperring.fpm.grab/bumperring.ms3d", "ring", go);				
		go.transform.parent = this.transform;
		// This lookup depends on the bumper sitting at TABLE/Bumpers/<name> in the hierarchy and
		// on creation having made a ring_animated child under the ring.
		GameObject target = GameObject.Find("TABLE/Bumpers/"+ name+"/ring/ring_animated");

		SkinnedMeshRenderer ms_mr = (SkinnedMeshRenderer)target.GetComponent("SkinnedMeshRenderer");
		Global.Materials.AffectMaterial(ms_mr, Color.white, go.name,
                                         1f, true, "", "libraries/fpSphereMaps.fpl.grab/[Chrome-Silver]", 1, 0f, 0f, -1);
		
		// A second chrome mesh is attached to the ring object itself, using the mesh loaded by
		// msModel.
		MeshFilter mfg = (MeshFilter)go.AddComponent("MeshFilter");
		mfg.mesh = ms.mesh;
		
		go.AddComponent("MeshRenderer");				
		Global.Materials.AffectMaterial(go.renderer, Color.white, go.name,
                                 1f, true, "", "libraries/fpSphereMaps.fpl.grab/[Chrome-Silver]", 1, 0f, 0f, -1);		
		
		// Translate works in the ring's local space here, raising it 17 units.
		go.transform.Translate(0, 17f, 0);
		// The loader component is removed once its mesh has been copied into the MeshFilter.
		UnityEngine.GameObject.Destroy(ms);					
		
		target.layer = Utils.assign_layer(surface, true, false, reflected);
		}									
		
		if (trigger_skirt)
		{		
		GameObject go = new GameObject("skirt");
		msModel ms = go.AddComponent<msModel>();
		float skirt_pos = ms.creation(Application.dataPath+"/../libs/MODELS/bumperskirt.fpm.grab/bumperskirt.ms3d", "skirt", go);
		go.transform.parent = this.transform;
		// The skirt height is twice the base height plus the skirt's own offset. For example,
		// bumper_pos 1.5 and skirt_pos 0.5 give a local Y of 3.5.
		go.transform.localPosition = new Vector3(0,bumper_pos*2f + skirt_pos,0);
		
		MeshFilter mfg = go.AddComponent<MeshFilter>();
		mfg.sharedMesh = ms.mesh;
		
		MeshRenderer mrs = go.AddComponent<MeshRenderer>();	
		Global.Materials.AffectMaterial(mrs, this.skirt_color, "",
                                 1f, false, "", "", 2, surftop, 0.8F, -1);		
		UnityEngine.GameObject.Destroy(ms);					
		
		// Unlike the base, cap and ring, the skirt layer always passes false for the last argument
		// instead of reflected.
		go.layer = Utils.assign_layer(surface, true, false, false);
		// The sphere collider is only a trigger, so it detects overlap without any physical
		// response.
		SphereCollider sc = go.AddComponent<SphereCollider>();
		sc.isTrigger = true;		
		}		
		}
		
		// The whole bumper is placed using twice the base model's height.
		this.position(bumper_pos*2);
		this.transform.Rotate(new Vector3(0,rotation + 180,180));	
		
		// The sound is optional. If its name is not found under "SOUNDS", a log entry is written
		// and solsound keeps its previous value, which is null unless it was set elsewhere.
		if (solsoundstr != "")
		{		
		if ((GameObject.Find("SOUNDS/" + solsoundstr)) == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Log, "Sound missing:" + solsoundstr, 10); 
		}		
		else{
		solsound = (AudioSource)GameObject.Find("SOUNDS/" + solsoundstr).GetComponent("AudioSource");		
		}	
		}
		// Everything parsed above, including the colors whose alpha was changed, is copied into
		// this component at the end.
		FP_Bumper bumper = gameObject.AddComponent<FP_Bumper>();
		bumper.blink_state = state;
		bumper.blink_interval = interval;
		bumper.flash_when_hit = flashwh;
		bumper.Solenoid_Sound =solsound;
		bumper.strength = strength;
		bumper.lit = lit;
		bumper.unlit = unlit;
	}
}
