/*
 * Builds a toy from its element block. The named template under MODELS is cloned, its mesh is
 * copied onto this object, and a layer, material, Plastic physics material and rotation are
 * applied. An animated part found inside the clone is moved here before the clone is destroyed,
 * and an FP_Toy receives the update interval. When no template is found the method returns right
 * after printing, leaving this object without a mesh or an FP_Toy.
 */
using System;
using System.IO;
using UnityEngine;

public class Toy : pos_element
{
    public string texture;
    public Color color;
    public int type_;
    public int strength;
    public int update_interval;

    public bool render;
    public SkinnedMeshRenderer skmr;
    public string pf = string.Empty;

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
            if (buffer.Contains("color color=0x00"))
                color = elem_params.get_color(buffer, "		color color=0x00");
            if (buffer.Contains("int rotation="))
                rotation = elem_params.get_int(buffer, "int rotation=");
            if (buffer.Contains("int offset="))
                offset = elem_params.get_int(buffer, "int offset=");
            if (buffer.Contains("int update_interval="))
                update_interval = elem_params.get_int(buffer, "int update_interval=");
			if (buffer.Contains("string playfield="))
				pf = elem_params.get_string(buffer, "string playfield=");
        }
        if (GameObject.Find("MODELS/" + modl_str) != null)
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        if (modl == null)
        {
            print(modl_str + " est null");
            return;
        }
        modl.name = this.name;
        gameObject.layer = Utils.assign_layer(pf, true, false, reflected);
        MeshFilter mf = gameObject.AddComponent<MeshFilter>();
        MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
        mr.enabled = true;
        mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
        LudoShapes.AffectLudoShapes(gameObject, modl_str);
        // Each collider under this object becomes solid and gets its own instantiated copy of the
        // Plastic physics material rather than the shared asset.
        Collider[] cols = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
        {
            c.isTrigger = false;
            c.material = Instantiate(Resources.Load("PhysicMaterials/Plastic") as PhysicMaterial) as PhysicMaterial;
        }
        modl.transform.parent = transform;
		// The integer argument built from transform.position.y uses Y before position() runs
		// below; for example Y 0.42 gives 4.
		Material m = Global.Materials.AffectMaterial(mr, color, name, 1, false, texture, string.Empty, 2, Mathf.RoundToInt(transform.position.y * 10), 0.6f, -1);
        // position
        position(modl.transform.localPosition.y);
        // This path matches only when this object sits under TABLE/Toys with the parsed name,
        // because the clone was renamed the same and parented here. Reparenting the animated part
        // before Destroy keeps it from being removed along with the clone.
        GameObject gsk = GameObject.Find("TABLE/Toys/" + this.name + "/" + this.name + "/" + modl_str + "_animated");
        if (gsk != null)
        {
            skmr = (SkinnedMeshRenderer)gsk.GetComponent("SkinnedMeshRenderer");
            skmr.material = m;
            gsk.layer = Utils.assign_layer(pf, true, false, reflected);
            gsk.transform.parent = gameObject.transform;
            gsk.transform.localPosition = Vector3.zero;
        }
        gameObject.transform.Rotate(new Vector3(0, rotation + 180, 180));
        GameObject.Destroy(modl);
        FP_Toy fp = gameObject.AddComponent<FP_Toy>();
        fp.update_interval = update_interval;
    }
}
