/*
 * Builds a flasher lamp from a text block. read consumes lines until one containing "tag end" and
 * fills fields from every line holding a known key. It then clones the named model from MODELS,
 * moves its mesh onto this object and destroys the clone. A halo light from Shop/Halo is added
 * whether or not the model was found. An FP_Flasher component receives the blink state, the
 * interval and both colors. When Globals.machine_type is 4, the renderer starts disabled and
 * flashers attached to the translite are removed.
 */
using UnityEngine;
using System;
using System.IO;

public class Flasher : pos_element
{
    public int state;
    public int interval;

    public Color unlit;
    public Color lit;
    private Material mat;
    public MeshRenderer mr;

    public string lens = string.Empty;
    public string pf = string.Empty;

    /// <summary>
    /// Set from "int attached_to_translite = ", with spaces around '='. When true, the flasher is
    /// reparented under the translite, and on machine type 4 it is destroyed.
    /// </summary>
    private bool onTranslite = false;

    public Flasher() : base() { }

    public void read(StreamReader reader)
    {
        // The block must end with a line containing "tag end". Each check below is a separate if,
        // so a line matching several keys sets each of them, and a key seen twice keeps its last
        // value.
        for (string l = reader.ReadLine(); !l.Contains("tag end"); l = reader.ReadLine())
        {
            if (l.Contains("wstring name="))
            {
                // The name goes through Parse, which keeps only the text before any '?' and stores
                // the parameters after it.
                name = m_importerParams.Parse(elem_params.get_string(l, "wstring name="));
            }

            if (l.Contains("vector2d position= ["))
            {
                pos = elem_params.get_position(l, "vector2d position= [");
            }

            if (l.Contains("string model="))
            {
                modl_str = elem_params.get_string(l, "\t\tstring model=");
            }

            if (l.Contains("string surface="))
            {
                surface = elem_params.get_string(l, "\t\tstring surface=");
            }

            if (l.Contains("string lens_texture="))
            {
                lens = elem_params.get_string(l, "\t\tstring lens_texture=");
            }

            if (l.Contains("int state="))
            {
                state = elem_params.get_int(l, "int state=");
            }

            if (l.Contains("int blink_interval="))
            {
                interval = elem_params.get_int(l, "int blink_interval=");
            }

            if (l.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(l, "int reflects_off_playfield=");
            }

            if (l.Contains("string playfield="))
            {
                pf = elem_params.get_string(l, "string playfield=");
            }

            if (l.Contains("int lit_color="))
            {
                lit = elem_params.get_color_flasher(l);
            }

            if (l.Contains("int unlit_color="))
            {
                unlit = elem_params.get_color_flasher(l);
            }

            if (l.Contains("int rotation="))
            {
                rotation = elem_params.get_int(l, "int rotation=");
            }

            if (l.Contains("int attached_to_translite = "))
            {
                onTranslite = elem_params.get_boolean(l, "int attached_to_translite = ");
            }
        }

        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        }
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "model flasher:" + modl_str + " introuvable", 10);
        }
        else
        {
            MeshFilter mf = (MeshFilter)modl.GetComponent("MeshFilter");

            gameObject.transform.parent = transform;

            // This object gets its own MeshFilter only when the clone has one, and it takes the
            // clone's mesh so the mesh outlives the clone destroyed below.
            if (mf != null)
            {
                mf = gameObject.AddComponent<MeshFilter>();
                mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
            }

            mr = gameObject.AddComponent<MeshRenderer>();
            if (mr != null)
            {
                if(Globals.machine_type != 4)
                {
                    mr.enabled = true;
                }
                else
                {
                    mr.enabled = false;
                }
            }

            // position is given the model's own local height.
            position(modl.transform.localPosition.y);

            if (onTranslite)
            {
                gameObject.transform.parent = GameObject.Find("TABLE/TRANSLITE/Flashers").transform;
                // After reparenting, the flasher moves along its local z axis by the translite
                // wood size.
                transform.Translate(new Vector3(0, 0, Globals.tr_wood_size));
            }

            // Both colors get alpha 0.8 before the material and FP_Flasher take them. The material
            // is built from the unlit color, so the flasher is first drawn unlit.
            lit.a = 0.8f;
            unlit.a = 0.8f;

            // affect material
            Global.Materials.AffectMaterial(mr, unlit, name, 0.8f, false, string.Empty, string.Empty, 2, surftop, 20, -1);

            // hack: no clue how a flasher is rendered real time reflective
            gameObject.layer = Utils.assign_layer(pf, true, true, reflected);

            Destroy(modl);
        }

        GameObject halo;
        // Shop/Halo must exist in the scene. The halo is parented before the rotation below, so it
        // turns with the flasher.
        halo = (GameObject)Instantiate(GameObject.Find("Shop/Halo"));
        halo.transform.parent = transform;
        halo.transform.position = transform.position;

        transform.Rotate(new Vector3(0, rotation + 180, 180));

        // Intensity starts at 0, so the halo is dark. Range scales with Globals.g_Scale; for
        // example, 500 × 0.01 gives 5.
        halo.GetComponent<Light>().intensity = 0;
        halo.GetComponent<Light>().range = 500 * Globals.g_Scale;
        halo.GetComponent<Light>().renderMode = LightRenderMode.Auto;

        FP_Flasher f = gameObject.AddComponent<FP_Flasher>();
        f.blink_state = state;
        f.blink_interval = interval;
        f.lit = lit;
        f.unlit = unlit;

        // On machine type 4, a translite flasher is destroyed after FP_Flasher was added. Unity's
        // Destroy takes effect at the end of the frame.
        if (Globals.machine_type == 4)
        {
            if(onTranslite == true)
                Destroy(gameObject);
        }
    }
}
