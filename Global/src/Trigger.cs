/*
 * Builds a trigger from its element block. Key lines up to "tag end" set the model, placement,
 * material, visibility and sound fields, then this object takes the template's mesh directly
 * instead of cloning the template. If the template has children, a copy of its "_animated" child
 * is placed under this object and shares the material and visibility. A sound named in the block
 * is looked up under SOUNDS and passed to an added FP_Trigger as WhenHit.
 */
using System;
using System.IO;
using UnityEngine;

public class Trigger : pos_element
{
    public Color color;
    public bool render;
    public bool sits_on_pf;
    public GameObject ani;
    public SkinnedMeshRenderer skmr;
    public string pf = string.Empty;
    public bool sm;
    public string texture = string.Empty;

    public AudioSource srchit;
    public string sndhitstr = string.Empty;

    public void read(StreamReader reader)
    {
        string buffer;
        while (!(buffer = reader.ReadLine()).Contains("tag end"))
        {
            if (buffer.Contains("wstring name="))
                name = m_importerParams.Parse(elem_params.get_string(buffer, "wstring name="));
            if (buffer.Contains("vector2d position= ["))
                pos = elem_params.get_position(buffer, "vector2d position= [");
            if (buffer.Contains("string model="))
                modl_str = elem_params.get_string(buffer, "		string model=");
            if (buffer.Contains("string surface="))
                surface = elem_params.get_string(buffer, "		string surface=");
            if (buffer.Contains("string texture="))
                texture = elem_params.get_string(buffer, "		string texture=");
            if (buffer.Contains("int reflects_off_playfield="))
                reflected = elem_params.get_boolean(buffer, "int reflects_off_playfield=");
			if (buffer.Contains("string playfield="))
				pf = elem_params.get_string(buffer, "string playfield=");
            if (buffer.Contains("color color=0x00"))
                color = elem_params.get_color(buffer, "		color color=0x00");
            if (buffer.Contains("int rotation="))
                rotation = elem_params.get_int(buffer, "int rotation=");
            if (buffer.Contains("int sphere_mapping="))
                sm = elem_params.get_boolean(buffer, "int sphere_mapping=");
            if (buffer.Contains("int render_model="))
                render = elem_params.get_boolean(buffer, "int render_model=");
            if (buffer.Contains("int sits_on_playfield="))
                sits_on_pf = elem_params.get_boolean(buffer, "int sits_on_playfield=");
			if (buffer.Contains("string sound_when_hit="))
				sndhitstr = elem_params.get_string(buffer, "string sound_when_hit=");
        }
        GameObject g_obj = GameObject.Find("MODELS/" + modl_str);
        MeshFilter _mf = (MeshFilter)g_obj.GetComponent("MeshFilter");
        // Only the child named after the model plus "_animated" is copied, and only when the
        // template has at least one child.
        if (g_obj.transform.childCount > 0)
        {
            ani = (GameObject)Instantiate(g_obj.transform.FindChild(modl_str + "_animated").gameObject);
            ani.transform.parent = gameObject.transform;
        }
        gameObject.name = this.name;
        gameObject.layer = Utils.assign_layer(pf, true, false, reflected);
        MeshFilter mf = gameObject.AddComponent<MeshFilter>();
        mf.mesh = _mf.mesh;
        MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
        // render_model controls visibility only; the mesh, material and FP_Trigger are set up
        // either way.
        mr.enabled = render;
        LudoShapes.AffectLudoShapes(gameObject, modl_str);
        // The flip is on X and rotation is used unshifted, so 45 gives (180, 45, 0).
        gameObject.transform.Rotate(new Vector3(180, (float)rotation, 0));
        // offset is raised by 0.1 before position() uses it. A trigger sitting on the playfield
        // passes the template's local Y, and any other passes 0.
        offset += 0.1f;
        position(sits_on_pf ? g_obj.transform.localPosition.y : 0);
		// Sphere mapping moves the texture name into the second texture slot, leaving the first
		// empty.
		Material m = Global.Materials.AffectMaterial(mr, color, name, 1, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, Mathf.RoundToInt(transform.position.y * 10), 0f, -1);
        if (ani != null)
        {
            skmr = (SkinnedMeshRenderer)ani.GetComponent("SkinnedMeshRenderer");
            skmr.material = m;
            skmr.renderer.enabled = render;
        }
		// An empty name skips the lookup. A name not found under SOUNDS logs a warning and leaves
		// srchit null, so WhenHit is null.
		if (sndhitstr != string.Empty)
		{
			GameObject sc = GameObject.Find("SOUNDS/" + sndhitstr);
			if (sc != null)
			{
				srchit = sc.GetComponent<AudioSource>();
			}
			else
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning, "Could not find sound : " + sndhitstr + " for GameObject : " + gameObject.name, 5);
			}
		}
		
		FP_Trigger fp = gameObject.AddComponent<FP_Trigger>( );
		fp.WhenHit = srchit;
    }
}
