/*
 * Parses table elements from a text stream and turns each one into a Unity game object: lamps,
 * lane guides, leaf targets, light lists, light sequencers and rubber models. Each read method
 * matches known key prefixes line by line until its end marker, then builds the object from the
 * stored values. The model-based elements instantiate a template under MODELS, copy its mesh, then
 * position and rotate the object and destroy the template. Most elements also attach a runtime FP_
 * component filled from the parsed values. Each read expects the reader to sit at the start of
 * that element's block and leaves it just past the block's end marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Poly2Tri;

/// <summary>
/// Builds a lamp whose outline is either a polygon of shape points or a circle of points. Round
/// lamps whose name carries a magnet marker become magnet triggers instead of lamps.
/// </summary>
public class Lamp : pos_element
{
    /// <summary>
    /// Picks the end marker of the first parsing loop and the outline source: true builds a circle
    /// from diametre and borderW, false reads the shape_point list.
    /// </summary>
    public bool   round;
    public String tt;
    public bool   cookie;
	/// <summary>
	/// Glow radius, used as the halo light range (times Globals.g_Scale) and as the magnet collider
	/// radius.
	/// </summary>
	public int  radius;
	public int    state;
	public int    interval;
	public Color  lit,unlit,bcolor;
	public String pattern = string.Empty;
   	public int    typeL;
    public int    diametre;
    public int    borderW;
	public bool   onTranslite;
	/// <summary>
	/// Halo position, read from halo_position for polygon lamps and from glow_center for round
	/// ones.
	/// </summary>
	public Vector3 hpos;

    public Lamp()
    { }

	/// <summary>
	/// The first line read must be the name line; it is used without checking its key.
	/// </summary>
	public void read(StreamReader reader)
	{
		name = m_importerParams.Parse( reader.ReadLine().Replace("wstring name=", string.Empty).Trim());
		string str = reader.ReadLine();
		// For polygon lamps this stops at the start of the shape_point list, leaving the point
		// chunks for the second loop below; round lamps read up to the tag end. The marker must
		// come before the stream ends, or the loop gets a null line.
		while( !str.Contains(round ? "tag end" : "chunklist shape_point"))
		{
			if( str.Contains("vector2d position= ["))
			{
				pos = elem_params.get_position(str, "vector2d position= [");
			}

			if( !round)
			{
				if( str.Contains("vector2d halo_position= ["))
				{
					hpos = elem_params.get_position(str, "vector2d halo_position= [");
				}
			}
            else if (str.Contains("	vector2d glow_center= ["))
            {
            	hpos = elem_params.get_position(str, "	vector2d glow_center= [");
            }
		   
			if( str.Contains("string surface="))
			{
			   surface = elem_params.get_string(str, "		string surface=");
			}

	 		if( str.Contains( "color lit_color=0x00"))
			{
				lit = elem_params.get_color(str, "color lit_color=0x00");
			}

	   		if( str.Contains("color unlit_color=0x00"))
			{
				unlit = elem_params.get_color(str, "color unlit_color=0x00");
			}

			if( str.Contains("color border_color=0x00"))
			{
				bcolor = elem_params.get_color(str, "color border_color=0x00");
			}

			if( str.Contains("string lens_texture="))
			{
				tt = elem_params.get_string(str, "string lens_texture=");
			}

			if( str.Contains("int cookie_cut="))
			{
				cookie = elem_params.get_boolean(str, "int cookie_cut=");
			}

			if( str.Contains("int object_appers_on="))
			{
				onTranslite = elem_params.get_boolean2(str, "int object_appers_on=");
			}

			if(str.Contains("int state="))
			{
				state = elem_params.get_int(str, "int state=");
			}

			if(str.Contains("int blink_interval="))
			{
				interval = elem_params.get_int(str, "int blink_interval=");
			}

			if(str.Contains("string blink_pattern="))
			{
				pattern = elem_params.get_string(str+" ", "string blink_pattern=");
			}

			if(str.Contains("int glow_radius="))
			{
				radius = elem_params.get_int(str, "int glow_radius=");
				// A zero glow radius becomes 32, so the halo range and the magnet collider are
				// never zero.
				if(radius == 0)
				   radius = 32;
			}

			if(str.Contains("int diameter="))
			{
				diametre = elem_params.get_int(str, "int diameter=");
			}

			if(str.Contains("int border_width="))
			{
				borderW = elem_params.get_int(str, "int border_width=");
			}
            str = reader.ReadLine();
        }

		List<Vector3> vList = new List<Vector3>(); 
		List<Vector3> vExtruded = new List<Vector3>(); 
		List<bool>    drag = new List<bool>();		

		// Each texture_position line adds one outline point, and the line right after it sets that
		// point's smooth flag. The rest of that point's chunk is skipped up to its "end" line, and
		// the outer loop stops at the next line containing "end".
		if( !round)
		{
			while(!str.Contains("end"))
			{
				str = reader.ReadLine();
				if( str.Contains("vector2d texture_position= ["))
				{
					str = str.Replace("vector2d texture_position= [",string.Empty);
					str = str.Replace("]",string.Empty);
					str.Trim();
					string px = string.Empty;
					string py = string.Empty;
					// x is taken from the second character up to the first comma, y from after the
					// comma to the end. For example, "\t12.5, 30" gives px "12.5" and py " 30",
					// and float.Parse accepts the leading space.
					int i = 1;
					for(;str.ToCharArray()[i] != ','; i++)
					{
						px += str.ToCharArray()[i];
					}
					i++;
					for(; i < str.Length ; i++)
					{
						py += str.ToCharArray()[i];
					}
					px.Trim();
					py.Trim();
					float x = float.Parse(px);
					float y = float.Parse(py);
					float z = 0;
					vList.Add( new Vector3( x, y, z));
	
                    str = reader.ReadLine();
					// Only the line right after the position is checked: "int smooth=0" gives
					// false, and any other text gives true.
					if(str.Contains("int smooth=0"))
						drag.Add(false);
					else
						drag.Add(true);
	
					while(!str.Contains("end"))
					{
						str = reader.ReadLine() ;
					}
				}
				str = reader.ReadLine();
			}
		}
		else
		{
            // A positive "Diameter" importer parameter overrides the parsed diameter, while -1
            // (absent) or non-positive values keep it.
            int d = m_importerParams.GetInt("Diameter", -1);
            if (d > 0) {
                diametre = d;
            }

            Vector3 center = new Vector3(pos.x, pos.y, 0);
            Vector3 newVec = Vector3.zero;

            // The circle is 18 points at 20° steps on radius borderW + diametre/2. For example,
            // diameter 20 and border 2 give radius 12, and the theta 0 point is (center.x + 12,
            // center.y). drag stays empty on this path.
            float outerRadius = (borderW + diametre / 2.0f);
            for (int theta = 0; theta < 360; theta += 20) {
                newVec.y = center.y + outerRadius * Mathf.Sin(Mathf.Deg2Rad * (float)theta);
                newVec.x = center.x + outerRadius * Mathf.Cos(Mathf.Deg2Rad * (float)theta);

                vList.Add(newVec);
            }
		}

		// The magnet path returns before any mesh is built. Its fields are reused: diametre
		// becomes the magnet strength, cookie becomes grabcenter, and state and interval become
		// the blink settings.
		if( round &&
		    (name.Contains("PU3D#Magnet#") || name.Contains("UP3D#Magnet#")))
        {
            // Strip off the marker
            name = name.Replace("PU3D#Magnet#", string.Empty);
            name = name.Replace("UP3D#Magnet#", string.Empty);

			base.transform.parent = GameObject.Find("TABLE/Magnets").transform;

            SphereCollider c = base.gameObject.AddComponent<SphereCollider>();
            c.isTrigger = true;
            c.radius = radius;

            position(0);

			base.gameObject.layer = Utils.assign_layer(string.Empty,true,true,false);

            FP_CoilMagnet cm = base.gameObject.AddComponent<FP_CoilMagnet>();
            cm.strength = diametre;
            cm.grabcenter = cookie;
            cm.blink_state = state;
            cm.blink_interval = interval;
            return;
		}

		MeshFilter mf = base.gameObject.AddComponent<MeshFilter>();
	    MeshRenderer render = base.gameObject.AddComponent<MeshRenderer>();

		mf.mesh = new Mesh();
		Mesh lightmeshTop = mf.mesh;
		lightmeshTop.name = base.gameObject.name;
		lightmeshTop.Clear();

		List<Dragpoint> dpL = new List<Dragpoint>();
		// The outline mesh is built from vList as it stands after this call, which takes vList by
		// ref.
		Utils.smooth_points_old(ref dpL, ref vList, round, true, drag);

		// Both arrays keep the same index order, so the triangle indices from the 2D triangulation
		// also address the 3D vertices.
		Vector2[] vINS = new Vector2[ vList.Count];
		Vector3[] vINS2D = new Vector3[ vList.Count];
		for( int i = 0; i < vList.Count; i++)
		{
			vINS[i] = new Vector2(vList[i].x, vList[i].y);
			vINS2D[i] = new Vector3(vList[i].x, vList[i].y,vList[i].z);
		}

		Triangulator tr = new Triangulator(vINS);

		lightmeshTop.vertices  = vINS2D;
		lightmeshTop.triangles = tr.Triangulate();
		lightmeshTop.RecalculateBounds();
		lightmeshTop.RecalculateNormals();

		Texture2D tex = Utils.set_texture(tt);
		// Cookie-cut lamps get UVs spread over the table area, or over the translite height minus
		// its wood border; other lamps get UVs for their own texture.
		if( cookie)
		{
		  if(!onTranslite)
		     Utils.doUV(lightmeshTop,Globals.table_width, Globals.table_height);
		  else
		     Utils.doUV(lightmeshTop,Globals.twidth, Globals.theight - Globals.tr_wood_size);
		}
		else
		{
		  Utils.doUVtex( lightmeshTop);
		}

		// Two extrusion frames, at local z 0 and z -3, give the lamp its depth. LookRotation
		// toward +z with up +y is the identity rotation, so the frames only translate.
		Matrix4x4[] frames = new Matrix4x4[2];
		Matrix4x4 m = base.transform.worldToLocalMatrix;
		Quaternion rotation = Quaternion.LookRotation(new Vector3(0,0,1), Vector3.up);

		frames[0] = m*Matrix4x4.TRS(new Vector3(0.0f ,0.0f, 0), rotation, Vector3.one);
		frames[1] = m*Matrix4x4.TRS(new Vector3(0.0f ,0.0f,-3), rotation, Vector3.one);

        bool fancyLights = Globals.fancyTableLights;
        // Only an ARGB32 texture skips the cutout material; a missing texture or any other format
        // counts as masked.
        bool  masked = !((tex != null) && (tex.format == TextureFormat.ARGB32));
		// The fancy path builds a mask child and a decal child, both extruded from the top mesh,
		// and then extrudes the top mesh into itself. The halo is added unless the importer
		// parameters contain "NoLight".
		if (fancyLights)
        {
	        GameObject go;
			if(!m_importerParams.Contains("NoLight")) 
			{			
		        go = (GameObject)GameObject.Instantiate(GameObject.Find("Shop/Halo"));
		        go.name = "_Halo";
		        // These alphas carry into the FP_Lamp colors set at the end. When "NoLight" skips
		        // this block, lit and unlit keep their parsed alpha.
		        lit.a = 0.75f;
				unlit.a=0.75f;
		        go.light.color = lit;
		        go.transform.position = new Vector3(hpos.x,hpos.y,-1.0f);
		        go.transform.parent = base.transform;
		        go.light.intensity = 8.0f;
		        go.light.range = radius * Globals.g_Scale;
			}
	        GameObject mask = new GameObject();
			mask.name = "mask";
	        MeshFilter maskmesh = mask.AddComponent<MeshFilter>();
	        MeshRenderer maskrender = mask.AddComponent<MeshRenderer>();
	        maskmesh.mesh = new Mesh();
	        maskmesh.mesh.name = base.gameObject.name;
	        maskmesh.mesh.Clear();
	        // The mask and decal are extruded here, before the top mesh's UVs are redone below.
	        MeshExtrusion.ExtrudeMesh(lightmeshTop, maskmesh.mesh, frames, true, true, -1, "mask");  // Launch the extrusion
	        mask.transform.parent = base.gameObject.transform;
	        mask.transform.localPosition = new Vector3(0,0,0);			
	        mask.renderer.material = new Material(Resources.Load("Shaders/ColorMask0") as Shader);
		
	        GameObject decal = new GameObject();
			decal.name = "decal";
	        MeshFilter dmesh = decal.AddComponent<MeshFilter>();
	        MeshRenderer drender = decal.AddComponent<MeshRenderer>();
	        dmesh.mesh = new Mesh();
	        dmesh.mesh.name = base.gameObject.name;
	        dmesh.mesh.Clear();
	        MeshExtrusion.ExtrudeMesh(lightmeshTop, dmesh.mesh, frames, true, true, -1, "decal");  // Launch the extrusion
	        decal.transform.parent = base.gameObject.transform;
	        // The decal sits 0.1 along local z from the mask.
	        decal.transform.localPosition = new Vector3(0,0,0.1f);
			
	        if( masked)
	        {
	            string shader = "ColorCutoutTest-Glossy";

	            Material mat = new Material( Resources.Load("Shaders/" + shader) as Shader);
	            if(tex != null)
		        {
	                mat.mainTexture = tex;
				}
	            else
	            {
	                // A built-in bitmap is the fallback when the lamp has no texture.
	                mat.mainTexture = Resources.Load("BITMAP/254b") as Texture2D;
	            }
	            mat.SetFloat("_Cutoff", 0.7f );
	            mat.SetColor("_Color",new Color(lit.r, lit.g, lit.b, 0.5f));
	            mat.SetColor("_Emission",	new Color(0.1f,0.1f,0.1f,1));
	            mat.name = this.name;
	            mat.renderQueue = 3000;
	            decal.renderer.material = mat;
	            // A masked decal on a lamp that is not cookie-cut is built but hidden.
	            if(!cookie) decal.renderer.enabled = false;
	        }
	        else
	        {
	            Global.Materials.AffectMaterial(decal.renderer,new Color(1,1,1,1),string.Empty,0.95f,false,tt,string.Empty,2,0,1.0f, 1001);
	        }
			
	        Utils.doUVtex(lightmeshTop);
	        MeshExtrusion.ExtrudeMesh2(lightmeshTop, lightmeshTop, frames, false, base.gameObject.name, false, true, true, true);
	        Global.Materials.AffectMaterial(base.gameObject.renderer,new Color(lit.r, lit.g, lit.b, 0.5f),this.name,0.95f,false,"254b",string.Empty,2,0, 1.0f, 1000);		
        }
		else
        {
            // The simple path extrudes the top mesh into itself and gives it one Illumin-Diffuse
            // material, with the halo at z 9 instead of -1.
            MeshExtrusion.ExtrudeMesh(lightmeshTop, lightmeshTop, frames, true, true, -1, base.gameObject.name);  // Launch the extrusion
		    Material mat = new Material( Resources.Load("Shaders/Illumin-Diffuse") as Shader);
	    
            if(tex != null)
	        {
	            mat.mainTexture = tex;
	        }
	        else
	        {
	            mat.mainTexture = Resources.Load("BITMAP/254b") as Texture2D;
	        }
			mat.SetColor("_Color",new Color(lit.r, lit.g, lit.b, 0.5f));
			mat.SetColor("_Emission",	new Color(0.1f,0.1f,0.1f,1));
		
            base.gameObject.renderer.material = mat;

	        GameObject go = (GameObject)GameObject.Instantiate(GameObject.Find("Shop/Halo"));
			lit.a = 0.75f;
			unlit.a=0.75f;
	        go.light.color = lit;  

	        go.transform.position = new Vector3(hpos.x,hpos.y,9.0f);
	        go.transform.parent = base.transform;
	        go.light.intensity = 8.0f;
	        go.light.range = radius * Globals.g_Scale;
        }
		// The offset is set just before position_Lamp.
		offset = 0.2f;
		position_Lamp();
				
		// Translite lamps are turned, moved by the wood size and parented under the translite
		// lamps group after normal positioning.
		if( onTranslite)
		{
			base.transform.Rotate(new Vector3(270,180,0));
		    base.transform.Translate(new Vector3(0 ,Globals.tr_wood_size,0.5f));
			base.transform.parent = GameObject.Find("TABLE/TRANSLITE/Lamps").transform;
		}
		
		base.gameObject.layer = Utils.assign_layer(string.Empty,true,true,false);

		FP_Lamp fp = base.gameObject.AddComponent<FP_Lamp>();
		fp.blink_state	 = state;
		fp.blink_interval = interval;
		fp.blink_pattern = pattern;
		fp.lit = lit;
		fp.unlit = unlit;
		
		base.gameObject.tag = "Lamp";
		// On machine type 4, translite lamps are destroyed after being fully set up.
		if( Globals.machine_type == 4 && onTranslite)
		   Destroy(base.gameObject);
	}
}
/// <summary>
/// Builds a lane guide from a model template, using the crystal and sm flags to choose how the
/// color and texture are applied.
/// </summary>
public class LaneGuide : pos_element
{
    public Color  color;
	public bool   sm;
	public  bool crystal;
	public string texture = string.Empty;
    public LaneGuide()
    { }
    public void read(StreamReader reader)
    {
        string str = reader.ReadLine();
        while (!str.Contains("tag end"))
        {
            if (str.Contains("wstring name="))
            {
                name = m_importerParams.Parse(elem_params.get_string(str, "wstring name="));
            }
            if (str.Contains("vector2d position= ["))
            {
                pos = elem_params.get_position(str, "vector2d position= [");
            }
            if (str.Contains("		string model="))
            {
                modl_str = elem_params.get_string(str, "		string model=");
            }
            if (str.Contains("		string surface="))
            {
                surface = elem_params.get_string(str, "		string surface=");
            }
            if (str.Contains("		string texture="))
            {
                texture = elem_params.get_string(str, "		string texture=");
            }
            if (str.Contains("int crystal="))
            {
                crystal = elem_params.get_boolean(str, "int crystal=");
            }
            if (str.Contains("color color=0x00"))
            {
                color = elem_params.get_color(str, "color color=0x00");
            }
            if (str.Contains("int rotation="))
            {
                rotation = elem_params.get_int(str, "int rotation=");
            }
            if (str.Contains("int offset="))
            {
                offset = elem_params.get_int(str, "int offset=");
            }
            if (str.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(str, "int reflects_off_playfield=");
            }
            str = reader.ReadLine();
        }

        // If the template is missing, modl stays unset, the null check below logs it, and no mesh
        // or material is added.
        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + modl_str));
        }

        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
        }
        else
        {
            MeshFilter mf = base.gameObject.AddComponent<MeshFilter>();
            mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
            base.gameObject.AddComponent<MeshRenderer>();

            base.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
			
            LudoShapes.AffectLudoShapes(base.gameObject,modl_str);
            position(modl.transform.localPosition.y);

            // Model objects turn by rotation + 180 about Y and 180 about Z. The same turn is used
            // by the leaf target and rubber code.
            base.gameObject.transform.Rotate(new Vector3(0, rotation + 180, 180));

            Material mat = null;

            if (crystal)
            {
                // Crystal guides pass 0.8 where non-crystal guides pass 1.
                Global.Materials.AffectMaterial(base.gameObject.renderer, color, base.name, 0.8f, false, texture, string.Empty, 2, surftop, 0.0f, -1);
            }
            else
            {
                // sm moves the texture name from the first texture argument to the second.
                Global.Materials.AffectMaterial(base.gameObject.renderer, color, base.name, 1, sm, (sm ? string.Empty : texture), (sm ? texture : string.Empty), 2, surftop, 0.0f, -1);
            }

            Destroy(modl);
        }
    }
}
/// <summary>
/// Builds a leaf target from a model template, moves the template's animated child onto itself, and
/// wires an optional hit sound.
/// </summary>
public class LeafTarget : pos_element
{
  public String texture;
  public Color  color;
  public bool   render;
  public GameObject ani;
  public int switchN;
  public SkinnedMeshRenderer skmr;
  public AudioSource srchit;
  public String sndhitstr = string.Empty;

  public LeafTarget()
  {}
  
	public void read(StreamReader reader)
	{
		String str = reader.ReadLine();
		while( !str.Contains("tag end"))
		{
			if( str.Contains("wstring name="))
			{
			   	name = m_importerParams.Parse(elem_params.get_string(str,"wstring name="));
			}
			if( str.Contains("vector2d position= ["))
			{
			   pos = elem_params.get_position(str, "vector2d position= [");
			}
			
			if( str.Contains("string model="))
			{
			   modl_str = elem_params.get_string(str, "		string model=");
			}	
			if( str.Contains("string surface="))
			{
			   surface = elem_params.get_string(str, "		string surface=");
			}	
			if( str.Contains("string texture="))
			{
			   texture = elem_params.get_string(str, "		string texture=");
			}	
			if( str.Contains("color color=0x00"))
			{
			   color = elem_params.get_color(str,"		color color=0x00");
			}
	
			if( str.Contains("int rotation="))
			{
			   rotation = elem_params.get_int(str, "int rotation=");
			}
			if(str.Contains("int reflects_off_playfield="))
			{
              reflected = elem_params.get_boolean(str, "int reflects_off_playfield=");
			}

            if (str.Contains("string sound_when_hit=")) {
                sndhitstr = elem_params.get_string(str, "string sound_when_hit=");
            }

            str = reader.ReadLine();
        }

        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + modl_str));
        }
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log,modl_str + " est null",10);
        }
        else
        {
            MeshFilter mf = base.gameObject.AddComponent<MeshFilter>();	
			MeshRenderer mr = base.gameObject.AddComponent<MeshRenderer>();
            mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
     
					 
			// The template's first child is moved under this object before the template is
			// destroyed, so it survives and can be found by path below. A template without
			// children would fail at GetChild(0).
			if(modl.transform.GetChild(0).parent != null)
				 modl.transform.GetChild(0).parent = base.transform;

            base.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
			
			Material mat = Global.Materials.AffectMaterial(base.gameObject.renderer,color,base.name,1,false,texture,string.Empty,2,surftop,0.1f, -1);
			// The animated child can only be found if this object sits at
			// TABLE/LeafTargets/<name>, and its name still has the template's form at this point.
			ani = GameObject.Find("TABLE/LeafTargets/"+base.name+"/"+modl_str+"_animated");
			
			if( ani != null)
			{
				ani.layer = Utils.assign_layer(surface, true, false, reflected);
				skmr = (SkinnedMeshRenderer)ani.renderer;
				skmr.material = mat;
				LudoShapes.AffectLudoShapes(ani,modl_str);
				ani.transform.localPosition = new Vector3(0,0,0);
				// The animated child is renamed after the lookup, so later lookups must use name +
				// "_animated".
				ani.name = name+"_animated";
			}
			// The offset is raised by 0.1 before positioning.
			offset+=0.1f;
            position(modl.transform.localPosition.y);

            Destroy(modl);
            base.gameObject.transform.Rotate(new Vector3(0,rotation+180,180));

            // If no SOUNDS object has that name, Find returns null, the GetComponent call throws,
            // and the catch logs a warning; srchit then stays null, so FP_LeafTarget gets no hit
            // sound.
            try 
			{
                if (sndhitstr != string.Empty)
                {
                    srchit = (AudioSource)GameObject.Find("SOUNDS/" + sndhitstr).GetComponent("AudioSource");
                }
            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning,"Sound '" + sndhitstr + "' not found for object '" + base.gameObject.name,5);
            }

            FP_LeafTarget fp = base.gameObject.AddComponent<FP_LeafTarget>();
            fp.WhenHit = srchit;
        }
    }
}
/// <summary>
/// Collects the light names listed in a light-list block and parents itself under LIGHTLISTS.
/// </summary>
public class LightList : MonoBehaviour
{
    public List<String> lights;
	public LightList()
	{
		lights = new List<string>();
	}
   
    public void read( StreamReader reader)
	{
		String str = reader.ReadLine();
		while( !str.Contains("tag end"))
		{
		    // The "string name=" line sets the object name. Every other line except the list
		    // header and empty lines is stored as one light name.
		    if( str.Contains("string name="))
		   	   name = str.Replace("string name=",string.Empty).Trim();
		    else
			   if( !str.Contains("stringlist items") && str != string.Empty)
			   {
					 // An empty character array makes TrimStart and TrimEnd strip whitespace.
					 str = str.TrimStart(new char[0]);
					 str = str.TrimEnd(new char[0]);
					 lights.Add(str);
			   }
		
			str = reader.ReadLine();		   
		}
		gameObject.transform.parent = GameObject.Find("LIGHTLISTS").transform;
	}
}

/// <summary>
/// Reads the sequencer settings and hands them to an FP_LightSequencer. The defaults below are used
/// for any key that does not appear.
/// </summary>
public class LightSequencer : pos_element
{
    public GameObject mask;
    private string light_list;
    private int update_interval = 10;
    private int flasher_blink = 1;
    private int blink_interval = 60;
    private bool include_translite_light = true;
    public bool onTranslite;
   
    private void Start()
    { }

    public void read( StreamReader reader)
	{
		String str = reader.ReadLine();
		while( !str.Contains("tag end"))
		{
			if(str.Contains("wstring name="))
			{
			   name = m_importerParams.Parse(elem_params.get_string(str,"wstring name="));
			}
			if(str.Contains("vector2d virtual_center= ["))
			{
			   // The sequencer's position comes from its virtual center.
			   pos = elem_params.get_position(str, "vector2d virtual_center= [");
			}
		
			if(str.Contains("string light_list="))
			{
				light_list = elem_params.get_string(str, "		string light_list=");
			}
	
			if(str.Contains("int update_interval="))
			{
				update_interval = elem_params.get_int(str, "int update_interval=");
			}							
		
			if(str.Contains("int flasher_blink="))
			{
				flasher_blink = elem_params.get_int(str, "int flasher_blink=");
			}	
		
			if(str.Contains("int blink_interval="))
			{
				blink_interval = elem_params.get_int(str, "int blink_interval=");
			}							
		
			if(str.Contains("int include_translite_light="))
			{
				include_translite_light = elem_params.get_boolean(str, "int include_translite_light=");
			}							
		
			if(str.Contains("int object_appers_on="))
			{
				onTranslite = elem_params.get_boolean2(str, "int object_appers_on=");
			}											
			str = reader.ReadLine();
		}
		position(0);
		
		// Translite sequencers are parented first and then moved along z by the wood size.
		if( onTranslite)
		{
			base.transform.parent = GameObject.Find("TABLE/TRANSLITE/LightSequencers").transform;
		    base.transform.Translate(new Vector3(0 , 0, Globals.tr_wood_size));
		}
        FP_LightSequencer fl = base.gameObject.AddComponent<FP_LightSequencer>();

        fl.light_list = light_list;
        fl.update_interval = update_interval;
        fl.flasher_blink = flasher_blink;
        fl.blink_interval = blink_interval;
        fl.include_translite_light = include_translite_light;
	}
}
/// <summary>
/// Builds a rubber from a model template and gives every collider on it a rubber physics material
/// with bounciness from the parsed elasticity.
/// </summary>
public class ModelRubber : pos_element
{
    public int  elast; 
	public float elasticity;
	public Color color;
	public string texture = string.Empty;
    public ModelRubber()
    { }
	public void read(StreamReader reader)
	{ 
		String str = reader.ReadLine();
		while( !str.Contains("tag end"))
		{    
			if( str.Contains("wstring name="))
			{
		   		name = m_importerParams.Parse(elem_params.get_string(str,"wstring name="));
			}
			if( str.Contains("vector2d position= ["))
			{
			   pos = elem_params.get_position(str, "vector2d position= [");
			}
			if( str.Contains("string model="))
			{
			   modl_str = elem_params.get_string(str, "string model=");
			}
			if( str.Contains("string surface="))
			{
			   surface = elem_params.get_string(str, "string surface=");
			}	
			if( str.Contains("string texture="))
			{
			   texture = elem_params.get_string(str, "string texture=");
			}	
			if( str.Contains("color color=0x00"))
			{
			   color = elem_params.get_color(str, "color color=0x00");
			}
			if( str.Contains("int rotation="))
			{
			   rotation = elem_params.get_int(str, "int rotation=");
			}		
			if( str.Contains("int offset="))
			{
			   offset = elem_params.get_int(str, "int offset=");
			}	
			if(str.Contains("int reflects_off_playfield="))
			{
				reflected = elem_params.get_boolean(str, "int reflects_off_playfield=");
			}
			if( str.Contains("int elasticity="))
			{   
				// The raw integer elasticity is converted by Utils.set_elasticity, and only the
				// converted value is used for bounciness.
				elast = elem_params.get_int(str, "int elasticity=");
				elasticity = Utils.set_elasticity( elast);
			}
		
			str = reader.ReadLine();
		}
	
		if(GameObject.Find("MODELS/"+modl_str)!=null)
		{
		   modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/"+modl_str));
		}
		if( modl == null)
		{
		   Utils.U3DP_Debug(Utils.DebugType.Log,modl_str + " est null",10);
		}
		else
		{
		   MeshFilter mf = base.gameObject.AddComponent<MeshFilter>();
		   mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
		   base.gameObject.AddComponent<MeshRenderer>();
  
           base.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);

           LudoShapes.AffectLudoShapes(base.gameObject,modl_str);
           Collider[] colliders; 
	        // Colliders are gathered after AffectLudoShapes, so it covers any colliders that call
	        // added to this object or its children.
	        colliders = base.gameObject.GetComponentsInChildren<Collider>();
	        foreach(Collider col in colliders)
	        {     
               // Each collider gets its own instance of the Rubber material, so setting bounciness
               // does not change the loaded asset or other rubbers.
               col.material = (PhysicMaterial)UnityEngine.Object.Instantiate(Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial);
  	           col.material.bounciness=elasticity;
	        } 		
		
		   position(modl.transform.localPosition.y);
  
           base.gameObject.transform.Rotate(new Vector3(0,rotation+180,180));
	   
  		   Material mat = Global.Materials.AffectMaterial(base.gameObject.renderer,color,base.name,1,false,texture,string.Empty,2,surftop,0.5f, -1);
		  	   
           Destroy(modl);			
        }
	}
}
