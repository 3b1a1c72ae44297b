/*
 * Builds a scene object from one model element by copying the mesh of a named object under MODELS.
 * read collects tags until tag end into base-class fields such as pos, modl_str, surface, rotation
 * and offset. It then clones the model, takes its mesh, positions the object, applies a material,
 * layer and shapes, rotates it and destroys the clone. A missing model is logged, and read returns
 * with only the parsed values set.
 */
using UnityEngine;
using System.IO;

public class RampModel : pos_element
{
	public Color color;
    public bool sm;
    public int transparency;
    public string texture = string.Empty;
    public string pf = string.Empty; 	 // playfield ou lequel figure l'objet
    public bool disable_culling;		// indique que le model est de type plan donc doit apparaitre des 2 cotes
	
	public void read(StreamReader reader)
	{
		string line = reader.ReadLine();
		
		while(!line.Contains("tag end"))
		{			
			if(line.Contains("wstring name="))
			{
                base.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
			}
			
			if(line.Contains("vector2d position= ["))
			{
				pos = elem_params.get_position(line, "vector2d position= [");
			}
			
			if(line.Contains("string model="))
			{
				modl_str = elem_params.get_string(line, "string model=");
			}
			
			if(line.Contains("string surface="))
			{
				surface = elem_params.get_string(line, "\t\tstring surface=");
			}
			
			// Needs two leading tabs, so a texture line indented otherwise is not matched.
			if(line.Contains("\t\tstring texture="))
			{
				texture = elem_params.get_string(line, "\t\tstring texture=");
			}	
			
			if(line.Contains("int sphere_mapping="))
			{
				sm = elem_params.get_boolean(line, "int sphere_mapping=");
			}	

			if(line.Contains("int disable_culling="))
			{
				disable_culling = elem_params.get_boolean(line, "int disable_culling=");
			}
	
			if (line.Contains("int reflects_off_playfield="))
			{
				reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");				
			}
			
			if(line.Contains("color color=0x00"))
			{
				color = elem_params.get_color(line, "color color=0x00");
			}

            if (line.Contains("float rotation="))
            {
                // The cast truncates, so a rotation of 45.9 becomes 45 degrees.
                rotation = (int)elem_params.get_float(line, "float rotation=");
            }

            if (line.Contains("int offset="))
            {
                offset = elem_params.get_int(line, "int offset=");
            }

            if (line.Contains("int transparency="))
            {
                transparency = elem_params.get_int(line, "int transparency=");
            }

            if (line.Contains("string playfield="))
            {		// Si on trouve une balise pour playfield si multiple ou associé différemment
                pf = elem_params.get_string(line, "string playfield=");
            }		

			line = reader.ReadLine();

		}
		
		// GameObject.Find returns null for a missing prefab, so the prefab is only cloned when it
		// exists and the null check below can log anything.
		GameObject prefab = GameObject.Find("MODELS/" + modl_str);
		modl = prefab == null ? null : (GameObject) Instantiate(prefab);
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est introuvable", 10);
            return;
        }
        modl.transform.parent = transform;
        modl.name = base.name;

		MeshFilter _filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer _renderer = gameObject.AddComponent<MeshRenderer>();

        _filter.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
		_renderer.enabled = true;
		
		// position gets the clone's local y, read after the clone was parented to this object.
		position(modl.transform.localPosition.y);

        // Transparency 0 sends opacity 1 and other values send transparency / 6 (3 gives 0.5);
        // only a value of 6 sends -1 instead of 3000 as the last argument.
        Global.Materials.AffectMaterial(_renderer, color, name, transparency == 0 ? 1 : transparency / 6f, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, surftop, 0.5f, transparency == 6 ? -1 : 3000);

        gameObject.layer = Utils.assign_layer(pf, true, false, reflected);
       
		LudoShapes.AffectLudoShapes(gameObject, modl_str);

		// A rotation of 90 gives 270 around y plus a half turn around z; the clone goes only after
		// its mesh and local height have been read.
		transform.Rotate(new Vector3(0f, rotation + 180f, 180f));
		Destroy(modl);
	}
}
