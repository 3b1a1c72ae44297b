/*
 * Parses one auto-plunger's settings from the reader and then builds its scene object, so every
 * parsed field must be set before the build steps run. It loads a fixed mesh model, rotates it
 * and, if asked, creates a separate v-cut object with a mask. It then raises the object by the
 * model's height, applies its material and layer, and adds a trigger collider. Last, it attaches
 * an FP_AutoPlunger component that receives the parsed strength.
 */
using UnityEngine;
using System;

/// <summary>
/// Members used here but not declared, such as pos, rotation, surface, reflected, offset and
/// position(), come from the pos_element base.
/// </summary>
public class AutoPlunger : pos_element
{
        public string texture;
        public string vcut_texture;
        Color color;
        Color color_vcut;
        public int strength;
        public int vcut_length;
        /// <summary>
        /// Defaults to false, so the vcut and mask objects are only created when the source
        /// contains an include_v_cut entry read as true.
        /// </summary>
        bool use_vcut;
        GameObject vcut;
        GameObject mask;
        /// <summary>
        /// Combined with pos inside Utils.create_vcut to place the v-cut relative to the plunger.
        /// </summary>
        Vector3 vpos;

        /// <summary>
        /// Must be called while the reader sits at the start of this element's block; it consumes
        /// lines up to and including the first one containing "tag end".
        /// </summary>
        public void read (System.IO.StreamReader reader)
        {
                string line;
                // Each key is checked with its own if, not else-if, so one line can set several
                // fields, and keys that never appear keep their defaults (0, null, false or a
                // default Color).
                while ((line = reader.ReadLine()).Contains("tag end") == false)
                {
                        if (line.Contains("wstring name=")==true) {
                                name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
                        }
                        if (line.Contains ("vector2d position= [")==true) {
                                pos = elem_params.get_position(line, "vector2d position= [");
                        }
                        if (line.Contains("string texture=")==true) {
                                texture = elem_params.get_string(line, "\t\tstring texture=");
                        }
                        if (line.Contains("color color=0x00")==true) {
                                color = elem_params.get_color(line, "color color=0x00");
                        }
                        if (line.Contains("int rotation=")==true) {
                                rotation = elem_params.get_int(line, "int rotation=");
                        }
                        if (line.Contains("int strength=")==true) {
                                strength = elem_params.get_int(line, "int strength=");
                        }
                        if (line.Contains("string playfield=")==true) {
                                surface = elem_params.get_string(line, "string playfield=");
                        }
                        if (line.Contains("int reflects_off_playfield=")==true) {
                                reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");
                        }
                        if (line.Contains ("int include_v_cut=")==true) {
                                use_vcut = elem_params.get_boolean(line, "int include_v_cut=");
                        }
                        if (line.Contains ("int v_cut_lenght=")==true) {
                                vcut_length = elem_params.get_int(line, "int v_cut_lenght=");
                        }
                        if (line.Contains("string v_cut_texture=")) {
                                vcut_texture = elem_params.get_string(line, "string v_cut_texture=");
                        }
                        if (line.Contains ("color v_cut_color=0x00") == true) {
                                color_vcut = elem_params.get_color(line, "\t\tcolor v_cut_color=0x00");
                        }
                        if (line.Contains("vector2d v_cut_position= [")==true) {
                                vpos = elem_params.get_position(line, "vector2d v_cut_position= [");
                        }
                }

                msModel sc_model = gameObject.AddComponent<msModel> ();
                // creation returns a float used as the model's vertical offset; it is negated both
                // for the v-cut translation and for position().
                float new_pos = sc_model.creation (Application.dataPath + "/../libs/fpModels.fpl.grab/autoplunger-assembly.fpm.grab/autoplunger-assembly.ms3d", name, gameObject);

                MeshFilter meshF = gameObject.AddComponent<MeshFilter> ();
                MeshRenderer meshR = gameObject.AddComponent<MeshRenderer> ();
                
                meshF.mesh = sc_model.mesh;
                // The mesh has already been handed to the MeshFilter, so removing the msModel
                // helper leaves the rendered mesh in place.
                Destroy (sc_model);
                meshR.enabled = true;
                        
                // Flips the model 180 degrees about X, then turns it by the parsed rotation about
                // Y.
                gameObject.transform.Rotate(new Vector3(180,rotation,0));
                
                if (use_vcut == true) {
                        vcut = new GameObject("vcut");
                        mask = new GameObject("mask");
                        Utils.create_vcut(vcut,gameObject, mask, vcut_texture, color_vcut, pos, vpos, vcut_length);
                        vcut.transform.Translate(new Vector3(0, -new_pos, 0));
                }
                offset = 0.1f;
                position(-new_pos);
                // One argument comes from the height after position(): y = 0.37 gives 3.7, which
                // rounds to 4.
                Global.Materials.AffectMaterial(meshR, color, name, 1, false, texture, "", 2, Mathf.RoundToInt(transform.position.y*10), 0, -1);
                gameObject.layer = Utils.assign_layer(surface, false, false, reflected);
                //Collider
                BoxCollider col = gameObject.AddComponent<BoxCollider> ();
                col.isTrigger = true;

                FP_AutoPlunger fp_space = gameObject.AddComponent<FP_AutoPlunger>();
                fp_space.strength = strength;
        }
}
