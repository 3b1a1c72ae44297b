/*
 * Reads one peg block from the table file line by line until a "tag end" line, setting fields from
 * whichever keys each line contains. It then clones the named template under MODELS and copies its
 * mesh onto this object with a new renderer. Layer, height, rotation and material are applied, and
 * the clone is destroyed. A named hit sound's AudioSource is looked up under SOUNDS and passed,
 * with the ornamental flag, to an FP_Peg component added last. If no template is found, only a log
 * line is written.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Builds a peg from its element block, with an optional hit sound handed to the gameplay marker.
/// </summary>
public class Peg : pos_element
{
	public string texture = string.Empty;
	public string sndhitstr = string.Empty;
	public Color color;
	public bool sm;
	public bool crystal;
	public bool ornemental;
	public AudioSource srchit;

	public void read(StreamReader reader)	{
		string line = reader.ReadLine();
		while(!line.Contains("tag end")) {
			if(line.Contains("wstring name=")) {
				this.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
			}

			if(line.Contains("vector2d position= [")) {
				this.pos = elem_params.get_position(line, "vector2d position= [");
			}

			// The model, surface and texture keys match only with two leading tabs, so lines
			// indented differently leave these fields unchanged.
			if(line.Contains("		string model=")) {
				this.modl_str = elem_params.get_string(line, "		string model=");
			}

			if(line.Contains("		string surface=")) {
				this.surface = elem_params.get_string(line, "		string surface=");
			}

			if(line.Contains("		string texture=")) {
				this.texture = elem_params.get_string(line, "		string texture=");
			}

			if(line.Contains("int sphere_mapping=")) {
				this.sm = elem_params.get_boolean(line, "int sphere_mapping=");
			}

			if(line.Contains("int crystal=")) {
				this.crystal = elem_params.get_boolean(line, "int crystal=");
			}

			if(line.Contains("int reflects_off_playfield=")) {
				this.reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");
			}
			if(line.Contains("int mask_as_ornamental=")) {
				this.ornemental = elem_params.get_boolean(line, "int mask_as_ornamental=");
			}

			if(line.Contains("color color=0x00")) {
				this.color = elem_params.get_color(line, "color color=0x00");
			}

			if(line.Contains("int rotation=")) {
				this.rotation = elem_params.get_int(line, "int rotation=");
			}

			if(line.Contains("int offset=")) {
				this.offset = elem_params.get_int(line, "int offset=");
			}

			if(line.Contains("string sound_when_hit=")) {
				this.sndhitstr = elem_params.get_string(line, "string sound_when_hit=");
			}

			line = reader.ReadLine();
		}

		// The template is found by name twice: once to test it and once to clone it.
		if(GameObject.Find("MODELS/" + this.modl_str) != null) {
			this.modl = (GameObject) GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
		}

		if(this.modl == null) {
			Utils.U3DP_Debug(Utils.DebugType.Log, this.modl_str + " est null", 10);
		} else {
			gameObject.name = this.name;
			gameObject.layer = Utils.assign_layer(surface, true, false, this.reflected);
			MeshFilter filter = gameObject.AddComponent<MeshFilter>();
			filter.mesh = ((MeshFilter) modl.GetComponent("MeshFilter")).mesh;
			MeshRenderer render = gameObject.AddComponent<MeshRenderer>();
			render.enabled = true;
			this.transform.parent = this.transform;
			this.position(this.modl.transform.localPosition.y);
			// The y rotation is the file's rotation plus 180, so a rotation of 90 turns the peg by
			// 270; the 180 on z flips the model over.
			this.transform.Rotate(new Vector3(0, this.rotation + 180, 180));
			// Crystal pegs are drawn at 0.8 instead of 1 for that material argument.
			Global.Materials.AffectMaterial(render, color, this.name, crystal ? 0.8f : 1, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, this.surftop, 0.5f, -1);
			// The clone's mesh and local height have already been read, so it is no longer needed.
			UnityEngine.Object.Destroy(this.modl);

			if(sndhitstr != string.Empty) {
				// A named sound that is not under SOUNDS makes Find return null and leaves
				// srchit unset.
				GameObject sndhit = GameObject.Find("SOUNDS/" + sndhitstr);
				if(sndhit != null) {
					srchit = (AudioSource)sndhit.GetComponent("AudioSource");
				}
			}

			// Unlike ornaments, the marker is added only when the model was found.
			FP_Peg marking = this.gameObject.AddComponent<FP_Peg>();
			marking.MarkAsOrnemental = ornemental;
			// WhenHit stays null when no sound was named or none was found.
			marking.WhenHit = srchit;
		}        
	}
}
