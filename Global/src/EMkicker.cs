/*
 * Parses a kicker block, clones its model under this object and can build a v-cut piece beside it.
 * The clone is placed half its rendered height below this object and gets the material. It also
 * gets an FP_EMkicker controller with the strength and solenoid sound, and this controller sits on
 * the clone rather than on this object. If the model is missing, only a log line is written and
 * nothing is built.
 */
using System;
using System.IO;
using UnityEngine;

public class EMkicker : pos_element
{
    public string texture;

    public int strength;
    /// <summary>
    /// Parsed from the "color color=0x00" line and applied to the model's material.
    /// </summary>
    private Color color;

    public int vcut_length;

    public string vcut_texture;

    private Color color_vcut;

    private bool use_vcut;

    private GameObject vcut;

    private GameObject mask;

    /// <summary>
    /// The v-cut position is read in the same 2D format as pos and is passed with it to
    /// create_vcut.
    /// </summary>
    private Vector3 vpos;

    private AudioSource sound;

    private string sound_str = string.Empty;

    public EMkicker()
    {
    }

    /// <summary>
    /// Reads lines until one containing "tag end", checking every key on each line.
    /// </summary>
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
            if (s.Contains("string texture="))
            {
                texture = elem_params.get_string(s, "\t\tstring texture=");
            }
            if (s.Contains("string model="))
            {
                modl_str = elem_params.get_string(s, "\t\tstring model=");
            }
            if (s.Contains("color color=0x00"))
            {
                color = elem_params.get_color(s, "color color=0x00");
            }
            if (s.Contains("int rotation="))
            {
                rotation = elem_params.get_int(s, "int rotation=");
            }
            if (s.Contains("int strength="))
            {
                strength = elem_params.get_int(s, "int strength=");
            }
            if (s.Contains("string surface="))
            {
                surface = elem_params.get_string(s, "string surface=");
            }
            if (s.Contains("string solenoid="))
            {
                sound_str = elem_params.get_string(s, "string solenoid=");
            }
            if (s.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(s, "int reflects_off_playfield=");
            }
            if (s.Contains("int include_v_cut="))
            {
                use_vcut = elem_params.get_boolean(s, "int include_v_cut=");
            }
            if (s.Contains("int v_cut_lenght="))
            {
                vcut_length = elem_params.get_int(s, "int v_cut_lenght=");
            }
            if (s.Contains("string v_cut_texture="))
            {
                vcut_texture = elem_params.get_string(s, "string v_cut_texture=");
            }
            if (s.Contains("color v_cut_color=0x00"))
            {
                color_vcut = elem_params.get_color(s, "\t\tcolor v_cut_color=0x00");
            }
            if (s.Contains("vector2d v_cut_position= ["))
            {
                vpos = elem_params.get_position(s, "vector2d v_cut_position= [");
            }
        }
        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("MODELS/" + modl_str));
        }
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "model " + modl_str + " can not be found", 10);
        }
        else
        {
            modl.name = base.name;
            // The clone's layer passes true as the second flag of assign_layer, while this
            // object's own layer, set later, passes false.
            modl.layer = Utils.assign_layer(surface, true, false, reflected);
            MeshFilter component = (MeshFilter)modl.GetComponent("MeshFilter");
            MeshRenderer renderer = (MeshRenderer)modl.GetComponent("MeshRenderer");
            renderer.enabled = true;
            LudoShapes.AffectLudoShapes(modl, modl_str);
            // Flips the clone about x and turns it by rotation degrees about y.
            modl.transform.Rotate(new Vector3(180f, (float)rotation, 0f));
            modl.transform.parent = base.transform;
            if (use_vcut)
            {
                vcut = new GameObject("vcut");
                mask = new GameObject("mask");
                Utils.create_vcut(vcut, base.gameObject, mask, vcut_texture, color_vcut, pos, vpos, vcut_length);
                // The v-cut is lowered by half the model's rendered height plus 0.1, which matches
                // the offset given to position below.
                vcut.transform.Translate(new Vector3(0f, -modl.renderer.bounds.size.y / 2f - 0.1f, 0f));
            }
            // Bounds come from the renderer, so the height is in world units, and a model 4 units
            // tall gives position(-2).
            position(-modl.renderer.bounds.size.y / 2f);
            // The surface height passed here is this object's y after placement, times 10 and
            // rounded, so a y of 2.34 gives 23.
            Material material = Global.Materials.AffectMaterial(renderer, color, base.name, 1f, false, this.texture, string.Empty, 2, Mathf.RoundToInt(base.transform.position.y * 10f),0f,-1);
            base.gameObject.layer = Utils.assign_layer(surface, false, false, reflected);
            // The solenoid sound is looked up only when it is named and found under SOUNDS;
            // otherwise it stays null.
            if (sound_str != string.Empty && GameObject.Find("SOUNDS/" + sound_str) != null)
            {
                sound = (AudioSource)GameObject.Find("SOUNDS/" + sound_str).GetComponent("AudioSource");
            }
            FP_EMkicker controller = modl.AddComponent<FP_EMkicker>();
            controller.strength = strength;
            controller.Solenoid_Sound = sound;
        }
    }
}
