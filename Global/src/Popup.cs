/*
 * Builds a pop-up from a text block: a clone of the named model lends its mesh. Its animated
 * child, if found, gets the same material and is moved under this object before the clone is
 * destroyed. A solenoid AudioSource found under SOUNDS is passed to the FP_Popup added last, and
 * stays null when absent.
 */
using System.IO;
using UnityEngine;

public class Popup : pos_element {
	public string texture = string.Empty;
	public string solsoundstr = string.Empty;
	public Color color;
	public bool sm;
	public bool crystal;
	public AudioSource Solenoidsound;
	public GameObject ani;

	public void read(StreamReader reader)
	{
		string line=reader.ReadLine();
		while(!line.Contains("tag end")) {
			if(line.Contains("wstring name=")) {
				this.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
			}
			if(line.Contains("vector2d position= [")) {
				this.pos = elem_params.get_position(line, "vector2d position= [");
			}
			if(line.Contains("		string model=")) {
				this.modl_str = elem_params.get_string(line, "		string model=");
			}
			if(line.Contains("		string surface=")) {
				this.surface=elem_params.get_string(line, "		string surface=");
			}
			if(line.Contains("		string texture=")) {
				this.texture= elem_params.get_string(line, "		string texture=");                 
			}
			if(line.Contains("int sphere_mapping=")) {
				this.sm= elem_params.get_boolean(line, "int sphere_mapping=");
			}

			if(line.Contains("int crystal=")) {
				this.crystal= elem_params.get_boolean(line, "int crystal=");
			}

			if(line.Contains("color color=0x00")) {
				this.color =elem_params.get_color(line, "color color=0x00");
			}
			if(line.Contains("int rotation=")) {
				this.rotation= elem_params.get_int(line, "int rotation=");
			}
			if(line.Contains("int reflects_off_playfield=")) {
				this.reflected= elem_params.get_boolean(line, "int reflects_off_playfield=");
			}
			if(line.Contains("string solenoid=")) {
				this.solsoundstr= elem_params.get_string(line, "string solenoid=");
			}
			line=reader.ReadLine();
		}

		if(GameObject.Find("MODELS/" + this.modl_str) != null) {
			this.modl = (GameObject) GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
		}

		if(this.modl == null) {
			Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
		} else {
			MeshFilter filter = this.gameObject.AddComponent<MeshFilter>();
			filter.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
			MeshRenderer render = gameObject.AddComponent<MeshRenderer>();
			this.gameObject.layer = Utils.assign_layer(surface, true, false, this.reflected);

			SetPivot Pivot = new SetPivot(filter.mesh, 0, 1, 0, false);
			modl.transform.parent = this.transform;
			position(0);	
			// Crystal pop-ups get 0.8 instead of 1 for this argument, and with sphere mapping the
			// texture moves to the next argument.
			Material mat= Global.Materials.AffectMaterial(gameObject.renderer, color, this.name, crystal ? 0.8f : 1f, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, this.surftop, 0, -1);
			// The path needs this object at TABLE/Popups/<name> with the clone, named with Unity's
			// "(Clone)" suffix, still under it. The lookup must therefore run after parenting and
			// before the destroy.
			ani = GameObject.Find("TABLE/Popups/" + this.name + "/" + modl_str + "(Clone)/" + modl_str + "_animated");
			if(ani!= null)
			{
				SkinnedMeshRenderer ani_render= (SkinnedMeshRenderer)ani.GetComponent("SkinnedMeshRenderer");
				ani_render.material= mat;
				ani.name= this.name+ "_animated";
				if(ani_render.sharedMesh!= null)
				{
					// Lifts the animated mesh by its half height less 0.5, so extents.y 2 gives a
					// move of 1.5.
					ani_render.gameObject.transform.Translate(0, ani_render.sharedMesh.bounds.extents.y - .5f, 0);
				}
				ani.transform.parent= this.gameObject.transform;
				ani.layer= Utils.assign_layer(surface, true, false, this.reflected);
			}
			this.transform.Rotate(new Vector3(0, this.rotation + 180, 180));
			// The borrowed mesh and the reparented animated part outlive the clone.
			UnityEngine.Object.Destroy(this.modl);

			// An empty sound name skips the lookup, leaving Solenoidsound as it was.
			if(solsoundstr != string.Empty) {
				GameObject solsound = GameObject.Find("SOUNDS/" + solsoundstr);
				if(solsound != null) {
					this.Solenoidsound = (AudioSource)solsound.GetComponent("AudioSource");
				}
			}

			FP_Popup fp= this.gameObject.AddComponent<FP_Popup>();
			fp.SolenoidSound= this.Solenoidsound;
		}
	}
}
