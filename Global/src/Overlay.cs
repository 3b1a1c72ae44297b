/*
 * Builds a flat overlay of the parsed width and height, either on the translite or on the table,
 * and gives it an animated image list or a DMD material. Placement on the table depends on
 * get_surf_or_wall, which sets surftop as a side effect and so must run before the height is read.
 * The two DMD shaders are static, so all overlays share them, loaded the first time one is needed.
 */
using System.IO;
using UnityEngine;
using Table_Outliner_3D;

public class Overlay : pos_element {
	public string imgliststr = string.Empty;
	public string surface = string.Empty;
	public Color color;
	public int w, h;
	public int interval;
	public bool onTranslite;
	public int rot;
	public Vector3 pos;
	public ImageList imagelist;
	public float surftop;

	public static Shader s_colorShader;
	public static Shader s_monochromeShader = null;

	public virtual void read(StreamReader reader) {
		string line = reader.ReadLine();
		while(!line.Contains("tag end")) {
			if(line.Contains("wstring name=")) {
				name = m_importerParams.Parse(line.Replace("wstring name=", string.Empty).Trim());
			}
			if(line.Contains("vector2d position= [")) {
				pos = elem_params.get_position(line, "vector2d position= [");
			}
			// Only values 1 and 2 set the target; any other value leaves onTranslite at its
			// previous value.
			if(line.Contains("int object_appers_on=1")) {
				onTranslite = false;
			}
			if(line.Contains("int object_appers_on=2")) {
				onTranslite = true;
			}      
			if(line.Contains("int width=")) {
				w = elem_params.get_int(line, "int width=");
			}
			if(line.Contains("int height=")) {
				h = elem_params.get_int(line, "int height=");
			}
			if(line.Contains("int rotation=")) {
				rot = elem_params.get_int(line, "int rotation=");
			}
			if(line.Contains("color color=0x00")) {
				color = elem_params.get_color(line, "color color=0x00");
			}
			if(line.Contains("string image_list=")) {
				imgliststr = line.Replace("string image_list=", string.Empty).Trim();
			}
			if(line.Contains("int update_interval=")) {
				interval = elem_params.get_int(line, "int update_interval=");
			}        
			if(line.Contains("string surface=")) {
				surface = elem_params.get_string(line, "		string surface=");
			}

			line = reader.ReadLine();
		}

		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer render = gameObject.AddComponent<MeshRenderer>();
		filter.mesh = Utils.create_plane(w, h, false);

		if(onTranslite) {
			transform.parent = GameObject.Find("TABLE/TRANSLITE/Overlays").transform;
			transform.Rotate(270, rot + 180, 0);
			// The plane is centred from its parsed corner: pos (100, 200) with w 40 and h 20 gives
			// x -80 and z 190, plus the wood size on the translite.
			transform.position = new Vector3(-pos.x + w / 2f, 1, pos.y - h / 2f + Globals.tr_wood_size);
			if(m_importerParams.Contains("DMD")) {
				gameObject.layer = Utils.assign_layer(surface, true, true, true);
			} else {
				gameObject.layer = Utils.assign_layer(surface, true, false, true);
			}
		} else {
			gameObject.layer = Utils.assign_layer(surface, true, false, false);
			transform.parent = GameObject.Find("TABLE/Overlays").transform;
			transform.Rotate(new Vector3(-90, rot + 180, 0));
			// The call in this condition fills surftop from the matching surface or wall before
			// the position uses it; without a match the overlay sits at height 0.2.
			if(this.get_surf_or_wall(this.surface) != null) {
				transform.position = new Vector3(-pos.x + w / 2f, surftop + 0.2f, pos.y - h / 2f);
			} else {
				transform.position = new Vector3(-pos.x + w / 2f, .2f, pos.y - h / 2f);
			}
		}

		if(imgliststr != string.Empty) {
			imagelist = gameObject.AddComponent<ImageList>();
			GameObject obj = GameObject.Find("IMAGELISTS/" + imgliststr);
			// Playback starts only when the named list exists and has images; otherwise the empty
			// ImageList stays attached and no material is set here.
			if(obj != null && (ImageList)obj.GetComponent("ImageList") != null && ((ImageList)obj.GetComponent("ImageList")).images != null) {
				render.material = new Material(Resources.Load("Shaders/Managed_TexBackTrans") as Shader);
				render.material.color = color;
				render.material.renderQueue = 4000;
				imagelist.images = ((ImageList)obj.GetComponent("ImageList")).images;
				// Milliseconds become seconds scaled by the time scale: 500 at time scale 1 gives
				// 0.5.
				imagelist.interval = (interval / 1000f) * Time.timeScale;
				imagelist.play();
			}
		} else if(m_importerParams.Contains("DMD") || name == "DMD") {
			if(s_colorShader == null) {
				s_colorShader = Resources.Load("Shaders/DMDColor") as Shader;
			}

			if(s_monochromeShader == null) {
				s_monochromeShader = Resources.Load("Shaders/DMD") as Shader;
			}

			// The DMD setting selects the colour shader only when it reads "color" in any letter
			// case; any other or missing value gives the monochrome shader.
			render.material = new Material(m_importerParams.Get("DMD", string.Empty).ToLower() == "color" ? s_colorShader : s_monochromeShader);
			render.material.color = color;
			render.material.renderQueue = 4000;
		}

		// Destroy takes effect after the current frame, so the setup above still runs before the
		// object goes.
		if(Globals.machine_type == 4 && onTranslite) {
			Object.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Surfaces are searched before walls. surftop becomes the found object's z plus its top height
	/// and is left unchanged when surface is empty or neither lookup finds it.
	/// </summary>
	public GameObject get_surf_or_wall(string s) {
		GameObject surf = null;
		if(this.surface != string.Empty)        {
			surf = GameObject.Find("TABLE/Surfaces/" + this.surface);
			if(surf != null)
			{
				surftop = surf.transform.position.z + ((Surface)surf.GetComponent("Surface")).topheight;
			}
			else
			{
				if(surf == null)
				{
					surf = GameObject.Find("TABLE/Walls/" + this.surface);
				}

				if(surf != null)
				{
					surftop = surf.transform.position.z + ((Wall)surf.GetComponent("Wall")).topheight;
				}
			}
		}
		return surf;
	}
}
