/*
 * Parses one bulb's settings and then builds it from a template object found under "MODELS/" by
 * model name, taking the template's mesh and any mask child before destroying the clone. Unless
 * the importer parameters contain "NoLight", it adds a copy of "Shop/Halo" as its light, turning
 * it into a spot light when a positive "Spot" value is given. The material depends on the crystal
 * flag and on whether a mask was found. Last, it optionally moves the bulb onto the translite,
 * rotates it, hands its blink settings and colours to an FP_Lamp, and tags it "Lamp". On machine
 * type 4 the model renderer is disabled and translite bulbs are destroyed.
 */
using System.IO;
using System.Linq;
using UnityEngine;

public class Bulb : pos_element
{
        /// <summary>
        /// Glow radius in table units; a parsed 0 becomes 32, and the light range is this times
        /// Globals.g_Scale.
        /// </summary>
        public int radius;
        /// <summary>
        /// state, interval and pattern are stored only to be copied into FP_Lamp at the end of
        /// read.
        /// </summary>
        public int state;
        public Color unlit;
        public Color lit;
        public string lens = "";
        public bool onTranslite;
        public bool render;
        public bool crystal;
        Material mat;
        public MeshRenderer mr;
        public int interval;
        public string pattern;
        public GameObject mask;
        public MeshFilter mf;

        /// <summary>
        /// Consumes lines up to the first one containing "tag end"; keys that are absent keep their
        /// defaults. The build steps below depend on modl_str, render, crystal and radius from this
        /// loop.
        /// </summary>
        public void read (System.IO.StreamReader reader)
        {
                string line;
                while ((line = reader.ReadLine()).Contains("tag end") == false)
                {
                        if (line.Contains("wstring name=")==true) {
                                // Unlike the other keys, name is taken by stripping the key text
                                // and trimming, not through elem_params.
                                name = m_importerParams.Parse(line.Replace("wstring name=", "").Trim());
                        }
                        if (line.Contains ("vector2d position= [")==true) {
                                pos = elem_params.get_position(line, "vector2d position= [");
                        }
                        if (line.Contains("string model=")==true) {
                                modl_str = elem_params.get_string(line, "\t\tstring model=");
                        }
                        if (line.Contains("string surface=")==true) {
                                surface = elem_params.get_string(line, "\t\tstring surface=");
                        }
                        if (line.Contains("string lens_texture=")==true) {
                                lens = elem_params.get_string(line, "\t\tstring lens_texture=");
                        }
                        if (line.Contains("int render_model=")==true) {
                                render = elem_params.get_boolean(line, "int render_model=");
                        }
                        if (line.Contains("int reflects_off_playfield=")==true) {
                                reflected = elem_params.get_boolean(line, "int reflects_off_playfield=");
                        }
                        if (line.Contains("string blink_pattern=")==true) {
                                pattern = elem_params.get_string(line+" ", "string blink_pattern=");
                        }
                        if (line.Contains("int object_appers_on=")==true) {
                                onTranslite = elem_params.get_boolean2(line, "int object_appers_on=");
                        }

                        if (line.Contains("int glow_radius=")==true) {
                                radius = elem_params.get_int (line, "int glow_radius=");
                                // A lamp declared with glow_radius=0 ends up at 32, so with
                                // g_Scale 0.5 its light range is 16.
                                if(radius==0)
                                    radius = 32; //needed for lamps with 0 radius defined
                        }
                        if (line.Contains ("int state=")==true) {
                                state = elem_params.get_int(line, "int state=");
                        }
                        if (line.Contains ("int blink_interval=")==true) {
                                interval = elem_params.get_int(line, "int blink_interval=");
                        }
                        if (line.Contains ("int crystal=")==true) {
                                crystal = elem_params.get_boolean(line, "int crystal=");
                        }
                        if (line.Contains ("color lit_color=0x00")==true) {
                                lit = elem_params.get_color(line, "color lit_color=0x00");
                        }
                        if (line.Contains ("color unlit_color=0x00")==true) {
                                unlit = elem_params.get_color(line, "color unlit_color=0x00");
                        }
                        if (line.Contains ("int rotation=")==true) {
                                rotation = elem_params.get_int(line, "int rotation=");
                        }
                }

                // Find returns null when no object exists at that path; in that case modl is not
                // assigned here, and if it is null the model, light, mask, material and layer
                // steps are skipped, although FP_Lamp is still added.
                if (GameObject.Find ("MODELS/" + modl_str)!=null) {
                        modl =  (GameObject) UnityEngine.Object.Instantiate(GameObject.Find ("MODELS/" + modl_str));
                }

                if (modl == null)
                {
                        Utils.U3DP_Debug(Utils.DebugType.Log, "model bulb:" + modl_str + " introuvable", 10);
                } else {
                        // With an empty model name no MeshFilter or MeshRenderer is added, and mr
                        // stays unset; the material step below is guarded by the same test.
                        if (modl_str != "")
                        {
                                modl.name = modl_str;
                                // The clone is renamed and parented here because the mask lookup
                                // below builds its path from the bulb's name and modl_str.
                                modl.transform.parent = gameObject.transform;
                                mf = gameObject.AddComponent<MeshFilter>();
                                mf.mesh = ((MeshFilter)modl.GetComponent("MeshFilter")).mesh;
                                mr = gameObject.AddComponent<MeshRenderer>();
                                mf.mesh.name = modl_str;
                                // The mesh still exists when render_model is off; only the
                                // renderer is hidden.
                                if ( (render == false) || (Globals.machine_type == 4) )
                                        mr.enabled = false;
                                else
                                        mr.enabled = true;
                        }

                        offset += 0.1f;
                        // LIGHT
                        if (!m_importerParams.Contains("NoLight")) {
                                GameObject go_bulb_light =  (GameObject) UnityEngine.Object.Instantiate(GameObject.Find ("Shop/Halo"));
                                go_bulb_light.light.color = lit;
                                go_bulb_light.transform.parent = gameObject.transform;
                                go_bulb_light.transform.position = transform.position;
                                float scale = Globals.g_Scale;
                                go_bulb_light.light.range = radius * scale;
                                go_bulb_light.light.intensity = 8.0f;
                                // The default of -1 keeps the Halo copy's own type; a positive
                                // value makes it a spot light moved 7 units along local z and
                                // turned 180 degrees about Y.
                                float spotAngle = m_importerParams.GetFloat("Spot", -1);
                                if (spotAngle > 0)
                                {
                                        go_bulb_light.light.type = LightType.Spot;
                                        go_bulb_light.light.spotAngle = spotAngle;
                                        Vector3 pos = go_bulb_light.transform.localPosition;
                                        pos.z += 7;
                                        go_bulb_light.transform.localPosition = pos;
                                        go_bulb_light.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
                                }
                        }
                        // end LIGHT

                        mask = GameObject.Find ("TABLE/Bulbs/" + gameObject.name + "/" + modl_str + "/mask");
                        // Found only if the bulb object sits directly under TABLE/Bulbs and the
                        // template clone has a child named "mask".
                        if (mask != null) {
                                // With a mask the height offset is the negated local y of the
                                // model; without one it is used as is.
                                position(-modl.transform.localPosition.y);
                                MeshFilter m = (MeshFilter)mask.GetComponent("MeshFilter");
                                m.mesh.name = modl_str + "_mask";
                                mask.transform.parent = gameObject.transform;
                                mask.renderer.enabled = render; // If the Model only shows up when is lit, we need to keep render
                                // Clearing crystal sends a masked bulb down the lens-texture
                                // material path below.
                                crystal = false;
                        } else
                                position(modl.transform.localPosition.y);

                        if (modl_str != "") {
                                // Crystal bulbs get alpha 0.8 and a sphere-map material; others
                                // get alpha 1, with 1 passed when a mask exists and 0.9 otherwise.
                                if (crystal) {
                                        lit.a = 0.8f;
                                        unlit.a = 0.8f;
                                        Global.Materials.AffectMaterial(mr, lit, name, 0.8f, true, "", "libraries/fpSphereMaps.fpl.grab/[Chrome-Gold]",2 , 0, 20, -1);
                                } else {
                                        lit.a = 1;
                                        unlit.a = 1;
                                        if (mask!= null) {
                                                Global.Materials.AffectMaterial(mr, lit, name, 1, false, lens, "", 2, 0, 20, -1);
                                        } else {
                                                Global.Materials.AffectMaterial(mr, lit, name, 0.9f, false, lens, "", 2, 0, 20, -1);
                                        }
                                }
                        }

                        // The mask was reparented to this object above, so it is not destroyed
                        // along with the clone.
                        Destroy(modl);
                        gameObject.layer = Utils.assign_layer(surface, true, true, reflected);
                }
                // Translite bulbs are moved under TABLE/TRANSLITE/Bulbs and shifted along z by the
                // translite wood size.
                if (onTranslite == true) {
                        transform.parent =  GameObject.Find("TABLE/TRANSLITE/Bulbs").transform;
                        transform.Translate (new Vector3(0,0,Globals.tr_wood_size));
                }
                // Turns the bulb by rotation + 180 degrees about Y and flips it 180 degrees about
                // Z.
                transform.Rotate(new Vector3(0,rotation+180,180));
                FP_Lamp fp_light = gameObject.AddComponent<FP_Lamp>();
                fp_light.blink_state = state;
                fp_light.blink_interval = interval;
                fp_light.blink_pattern = pattern;
                // lit and unlit carry the alpha set above only when a model was found and named;
                // otherwise they keep their parsed alpha.
                fp_light.lit = lit;
                fp_light.unlit = unlit;
                gameObject.tag = "Lamp";


                // Destroy is deferred until the end of the frame, so the components added above
                // exist briefly before the translite bulb is removed.
                if (Globals.machine_type == 4)
                    if (onTranslite == true)
                            Destroy(gameObject);
        }
}
