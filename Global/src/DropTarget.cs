/*
 * Parses a drop target block and builds the target from a named model, cloning it side by side for
 * a bank. The target's own object takes the model's mesh and material and adopts a matching
 * "_animated" object from the scene if one exists. It is then positioned, rotated and layered, and
 * the model clone is destroyed. The bank copies are made before the FP_DropTarget controller is
 * added, so only the first target gets the controller and its hit and reset sounds.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class DropTarget : pos_element
{
    public int bank_count;

    public int bank_spacing;

    public string texture;

    public Color color;

    /// <summary>
    /// Holds the skinned "_animated" object found in the scene for this target, or null when none
    /// exists.
    /// </summary>
    public GameObject ani;

    private string when_hit_str = string.Empty;

    private string when_reset_str = string.Empty;

    private SkinnedMeshRenderer skmr;

    private AudioSource When_Hit;

    private AudioSource When_Reset;

    public DropTarget()
    {
    }

    public void read(StreamReader reader)
    {
        string s;
        while (true)
        {
            s = reader.ReadLine();
            if (s.Contains("tag end"))
            {
                break;
            }
            if (s.Contains("wstring name="))
            {
                base.name = m_importerParams.Parse(elem_params.get_string(s, "wstring name="));
            }
            if (s.Contains("vector2d position= ["))
            {
                pos = elem_params.get_position(s, "vector2d position= [");
            }
            if (s.Contains("string model="))
            {
                modl_str = elem_params.get_string(s, "\t\tstring model=");
            }
            if (s.Contains("string surface="))
            {
                surface = elem_params.get_string(s, "\t\tstring surface=");
            }
            if (s.Contains("string texture="))
            {
                texture = elem_params.get_string(s, "\t\tstring texture=");
            }
            // After reflects_off_playfield, the rest of the block is read ahead. Either explicit
            // bank_count and bank_spacing lines follow, or those values sit in raw data records
            // before "int locked=".
            if (s.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(s, "int reflects_off_playfield=");
                // The line read here, and any line read below, is still checked against the keys
                // after this block in the same pass, but not against the keys above it.
                s = reader.ReadLine();
                if (s.Contains("int bank_count="))
                {
                    bank_count = elem_params.get_int(s, "int bank_count=");
                    s = reader.ReadLine();
                    if (s.Contains("int bank_spacing="))
                    {
                        bank_spacing = elem_params.get_int(s, "int bank_spacing=");
                    }
                }
                else
                {
                    // Lines consumed by this scan are not checked for any other key. Each "rawdata
                    // unknown.len=" record of length 4 has its value on the next line: the first
                    // such record sets bank_count, and later ones set bank_spacing.
                    int num = 0;
                    int found = 0;
                    for (; !s.Contains("int locked="); s = reader.ReadLine())
                    {
                        if (s.Contains("rawdata unknown.len="))
                        {
                            num = elem_params.get_int(s, "rawdata unknown.len=");
                            if (num == 4)
                            {
                                s = reader.ReadLine();
                                if (found == 0)
                                {
                                    // Two hex digits are parsed starting at index 3, so a line
                                    // with "03" there gives 3.
                                    bank_count = int.Parse(s.Substring(3, 2), NumberStyles.HexNumber);
                                }
                                else
                                {
                                    bank_spacing = int.Parse(s.Substring(3, 2), NumberStyles.HexNumber);
                                }
                                found++;
                            }
                        }
                    }
                }
            }
            if (s.Contains("color color=0x00"))
            {
                color = elem_params.get_color(s, "\t\tcolor color=0x00");
            }
            if (s.Contains("int rotation="))
            {
                rotation = elem_params.get_int(s, "int rotation=");
            }
            if (s.Contains("int offset="))
            {
                offset = elem_params.get_int(s, "int offset=");
            }
            if (s.Contains("string when_hit_sound="))
            {
                when_hit_str = elem_params.get_string(s, "string when_hit_sound=");
            }
            if (s.Contains("string when_reset_sound="))
            {
                when_reset_str = elem_params.get_string(s, "string when_reset_sound=");
            }
        }
        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("MODELS/" + modl_str));
        }
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
        }
        else
        {
            modl.name = base.name;
            MeshFilter meshFilter = base.gameObject.AddComponent<MeshFilter>();
            MeshRenderer renderer = base.gameObject.AddComponent<MeshRenderer>();
            // The clone's mesh goes onto this object, so this object renders the target itself,
            // and the clone is destroyed further down.
            meshFilter.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
            modl.transform.parent = base.transform;
            Material material = Global.Materials.AffectMaterial(renderer, color, base.name, 1f, false, this.texture, string.Empty, 2, surftop, 0f, -1);
            float targetWidth = 0f;
            // The animated object is expected at TABLE/DropTargets/name/name/model_animated.
            ani = GameObject.Find(string.Concat("TABLE/DropTargets/", base.name, "/", base.name, "/", modl_str, "_animated"));
            if (ani != null)
            {
                ani.name = base.name + "_animated";
                ani.transform.parent = base.transform;
                skmr = (SkinnedMeshRenderer)ani.GetComponent("SkinnedMeshRenderer");
                skmr.material = material;
                // This width along x is added to bank_spacing when the copies below are spaced,
                // and it stays 0 without an animated object.
                targetWidth = skmr.sharedMesh.bounds.size.x;
                // The animated object is shifted down by the clone's local height, and position
                // below is given that same height.
                ani.transform.Translate(new Vector3(0f, -modl.transform.localPosition.y, 0f));
            }
            position(modl.transform.localPosition.y);
            LudoShapes.AffectLudoShapes(base.gameObject, modl_str);
            base.gameObject.transform.Rotate(new Vector3(0f, (float)(rotation + 180), 180f));
            UnityEngine.Object.DestroyImmediate(modl);
            string baseName = base.name;
            base.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
            if (ani != null)
            {
                ani.layer = base.gameObject.layer;
            }
            // The first target is renamed with "-1", so the copies continue the series from "-2".
            base.gameObject.name += "-1";
            if (bank_count > 1)
            {
                for (int j = 2; j < bank_count + 1; j++)
                {
                    GameObject copy = (GameObject)UnityEngine.Object.Instantiate(base.gameObject);
                    copy.name = baseName + "-" + string.Concat(j);
                    // Translate works in local space, so the copies line up along this target's
                    // own negative x. With bank_spacing 10 and a width of 25, copy 2 sits at -35
                    // and copy 3 at -70. A bank_count of 0 or 1 makes no copies.
                    copy.transform.Translate(new Vector3(-((float)(bank_spacing * (j - 1)) + targetWidth * (float)(j - 1)), 0f, 0f));
                    copy.transform.parent = base.gameObject.transform.parent;
                }
            }
            // Each sound is looked up only when its name is set and an object of that name exists
            // under SOUNDS; otherwise it stays null.
            if (when_hit_str != string.Empty && GameObject.Find("SOUNDS/" + when_hit_str) != null)
            {
                When_Hit = (AudioSource)GameObject.Find("SOUNDS/" + when_hit_str).GetComponent("AudioSource");
            }
            if (when_reset_str != string.Empty && GameObject.Find("SOUNDS/" + when_reset_str) != null)
            {
                When_Reset = (AudioSource)GameObject.Find("SOUNDS/" + when_reset_str).GetComponent("AudioSource");
            }
            FP_DropTarget controller = base.gameObject.AddComponent<FP_DropTarget>();
            controller.When_Hit_Sound = When_Hit;
            controller.When_Reset_Sound = When_Reset;
        }
    }
}
