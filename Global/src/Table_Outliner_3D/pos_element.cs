/*
 * Two importers that each consume text lines up to a tag end line, store recognized key values in
 * inherited fields and their own fields, and then build scene objects from a model looked up under
 * MODELS/ by name. TriggerOpto makes a trigger cube beam and places two copies of the model at its
 * ends as collector and emitter, then lifts and rotates the whole group and attaches an FP_Trigger
 * with an optional hit sound from SOUNDS/. VariTarget copies the model's mesh onto its own object,
 * lifts it by its collider height, flips and rotates it, and attaches FP_VariTarget with tension
 * and switch count.
 */
using System;
using UnityEngine;
using System.IO;
namespace Table_Outliner_3D {
    public class TriggerOpto : pos_element {
        public string texture_collector;
        public string texture_emitter = string.Empty;
        public bool render = true;
        public Color color;
        public GameObject beam;
        public GameObject collector;
        public GameObject emitter;
        /// <summary>
        /// Flips the roll of the collector and emitter and the direction of the beam's vertical
        /// offset.
        /// </summary>
        public bool invert = false;
        /// <summary>
        /// Beam length along local x; it also sets how far apart the collector and emitter stand.
        /// </summary>
        public int beam_width;
        /// <summary>
        /// Cross-section of the beam cube in y and z.
        /// </summary>
        public float beam_height = 2.5f;
        public string sndhitstr = string.Empty;
        public string pf = string.Empty;
        /// <summary>
        /// Hit sound handed to FP_Trigger; stays null when no sound is named or found.
        /// </summary>
        public AudioSource srchit;

        public void read(StreamReader reader) {

            string myline = reader.ReadLine();
            // Only a substring of each line is matched, so keys may come in any order; the tag end
            // line itself is consumed and not parsed.
            while(!myline.Contains("tag end")) {
                if(myline.Contains("wstring name="))
                    this.name = m_importerParams.Parse(elem_params.get_string(myline, "wstring name="));
                if(myline.Contains("vector2d position= [")) {
                    pos = elem_params.get_position(myline, "vector2d position= [");
                }
                if(myline.Contains("string model="))
                    modl_str = elem_params.get_string(myline, "\t\tstring model=");

                if(myline.Contains("string surface="))
                    surface = elem_params.get_string(myline, "\t\tstring surface=");

                if(myline.Contains("string texture_collector=")) {
                    texture_collector = elem_params.get_string(myline, "\t\tstring texture_collector=");
                }
                if(myline.Contains("string texture_emitter=")) {
                    texture_emitter = elem_params.get_string(myline, "\t\tstring texture_emitter=");
                }
                if(myline.Contains("int invert=")) {
                    invert = elem_params.get_boolean(myline, "int invert=");
                }
                if(myline.Contains("int reflects_off_playfield=")) {
                    reflected = elem_params.get_boolean(myline, "int reflects_off_playfield=");
                }
                if(myline.Contains("color color=0x00")) {
                    color = elem_params.get_color(myline, "\t\tcolor color=0x00");
                }
                if(myline.Contains("int rotation=")) {
                    rotation = elem_params.get_int(myline, "int rotation=");
                }
                if(myline.Contains("int beam_width=")) {
                    beam_width = elem_params.get_int(myline, "int beam_width=");
                }
                if(myline.Contains("string sound_when_hit=")) {
                    sndhitstr = elem_params.get_string(myline, "string sound_when_hit=");
                }
                myline = reader.ReadLine();
            }

            /* >>>>>>>>>>>>>>>>>>> Fin de la lecture <<<<<<<<<<<<<<<<<<<<<<*/
            if(modl_str == string.Empty | GameObject.Find("MODELS/" + modl_str) == null) {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Opto model not found:" + modl_str, 5);
                return;
            }

            /* Création des GameObjects */
            beam = GameObject.CreatePrimitive(PrimitiveType.Cube);
            MeshFilter mfbeam = (MeshFilter)beam.GetComponent("MeshFilter");

            base.gameObject.name = this.name;
            beam.name = "beam";
            base.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
            /* Paramètres Détection */
            beam.transform.localScale = new Vector3((float)beam_width, beam_height, beam_height);
            beam.transform.parent = base.gameObject.transform;

            MeshRenderer mrbeam = (MeshRenderer)beam.GetComponent("MeshRenderer");
            BoxCollider boxbeam = (BoxCollider)beam.GetComponent("BoxCollider");
            // As a trigger the box reports overlaps without physically blocking other colliders.
            boxbeam.isTrigger = true;

            // The beam is visible only when Globals.render_beam is set; its collider works either
            // way.
            if(Globals.render_beam)
                mrbeam.enabled = true;
            else
                mrbeam.enabled = false;

            Global.Materials.AffectMaterial(mrbeam, Color.red, this.name, 0.4f, false, string.Empty, string.Empty, 2, surftop, 0f, -1);

            // The beam gets its layer from assign_layer with a different flag set than the models.
            beam.layer = Utils.assign_layer(string.Empty, false, true, false);

            /* Transformations communes */
            position(0);

            /* Paramètres Collecteur */

            collector = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + modl_str));
            collector.transform.parent = base.transform;

            MeshFilter mfcollector = (MeshFilter)collector.GetComponent("MeshFilter");
            MeshRenderer mrcollector = (MeshRenderer)collector.GetComponent("MeshRenderer");

            mrcollector.enabled = true;

            collector.name = "collector";
            Global.Materials.AffectMaterial(mrcollector, color, this.name + "_collector", 1, false, this.texture_collector, string.Empty, 2, surftop, 0.5f, -1);
            collector.layer = Utils.assign_layer(surface, true, false, reflected);

            // The collector sits past the beam's end by half the model's depth. Example:
            // beam_width 40 and a model 6 deep give x = 23, and the emitter gets -23.
            collector.transform.localPosition = new Vector3((float)beam_width / 2 + (mfcollector.mesh.bounds.size.z / 2), 0, 0);

            // Collector and emitter are turned 90 and -90 degrees so they face each other across
            // the beam; the roll is 180 unless invert is set.
            collector.transform.Rotate(new Vector3(0, 90, invert ? 0 : 180));


            /* Paramètres Emetteur */

            emitter = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + modl_str));
            emitter.transform.parent = base.transform;

            MeshFilter mfemitter = (MeshFilter)emitter.GetComponent("MeshFilter");
            MeshRenderer mremitter = (MeshRenderer)emitter.GetComponent("MeshRenderer");

            mremitter.enabled = true;

            emitter.name = "emitter";
            Global.Materials.AffectMaterial(mremitter, color, this.name + "_emitter", 1, false, this.texture_emitter, string.Empty, 2, surftop, 0.5f, -1);
            emitter.layer = Utils.assign_layer(surface, true, false, reflected);

            // Uses the collector's bounds, which come from the same model.
            emitter.transform.localPosition = new Vector3(-(float)beam_width / 2 - (mfcollector.mesh.bounds.size.z / 2), 0, 0);

            emitter.transform.Rotate(new Vector3(0, -90, invert ? 0 : 180));

            /* **************** */

            beam.transform.Translate(new Vector3(0f, invert ? -mfcollector.mesh.bounds.size.y / 3 + beam_height / 2 : mfcollector.mesh.bounds.size.y / 3 - (beam_height / 2), 0));
            // The whole group is raised by half the model height and turned by rotation degrees
            // around y, after the children already have their local placement.
            base.transform.Translate(new Vector3(0, mfcollector.mesh.bounds.size.y / 2, 0));
            base.transform.Rotate(new Vector3(0, rotation, 0));

            // The sound is optional: a missing SOUNDS entry only logs a warning and leaves srchit
            // null.
            if(sndhitstr != string.Empty) {
                GameObject matching_sound = GameObject.Find("SOUNDS/" + sndhitstr);
                if(matching_sound != null)
                    srchit = matching_sound.GetComponent<AudioSource>();
                else
                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Could not find sound : " + sndhitstr + " for GameObject : " + this.gameObject.name, 5);
            }

            // FP_Trigger goes on the beam, whose trigger collider is the detecting part.
            FP_Trigger p = beam.AddComponent<FP_Trigger>();
            p.WhenHit = srchit;
        }

    }
    public class VariTarget : pos_element {
        public Color color;
        public string texture;
        public bool sm;
        /// <summary>
        /// tension and switch_count are copied to FP_VariTarget after the object is built.
        /// </summary>
        public int tension;
        public int switch_count;
        public string sndhitstr = string.Empty;
        public AudioSource srchit;

        public void read(StreamReader reader) {

            string myline = reader.ReadLine();
            while(!myline.Contains("tag end")) {
                if(myline.Contains("wstring name="))
                    this.name = m_importerParams.Parse(elem_params.get_string(myline, "wstring name="));
                if(myline.Contains("vector2d position= [")) {
                    pos = elem_params.get_position(myline, "vector2d position= [");
                }
                if(myline.Contains("string model="))
                    modl_str = elem_params.get_string(myline, "\t\tstring model=");
                if(myline.Contains("string surface="))
                    surface = elem_params.get_string(myline, "\t\tstring surface=");
                if(myline.Contains("string texture=")) {
                    texture = elem_params.get_string(myline, "\t\tstring texture=");
                }

                if(myline.Contains("color color=0x00")) {
                    color = elem_params.get_color(myline, "\t\tcolor color=0x00");
                }
                if(myline.Contains("int sphere_mapping=")) {
                    sm = elem_params.get_boolean(myline, "int sphere_mapping=");
                }
                if(myline.Contains("int rotation=")) {
                    rotation = elem_params.get_int(myline, "int rotation=");
                }
                if(myline.Contains("int switch_count=")) {
                    switch_count = elem_params.get_int(myline, "int switch_count=");
                }
                if(myline.Contains("int tension=")) {
                    tension = elem_params.get_int(myline, "int tension=");
                }
                if(myline.Contains("int reflects_off_playfield=")) {
                    reflected = elem_params.get_boolean(myline, "int reflects_off_playfield=");
                }
                myline = reader.ReadLine();
            }

            // The model is instantiated only if found; the check below tests modl, and its else
            // branch logs when modl is null.
            if(GameObject.Find("MODELS/" + this.modl_str) != null) {
                this.modl = (GameObject)GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
            }

            if(this.modl != null) {
                MeshFilter mf = this.gameObject.AddComponent<MeshFilter>();
                MeshRenderer mr = this.gameObject.AddComponent<MeshRenderer>();
                // The target shows the model's mesh on its own object; the model instance is
                // destroyed further down.
                mf.mesh = ((MeshFilter)this.modl.GetComponent("MeshFilter")).mesh;
                this.gameObject.layer = Utils.assign_layer(surface, true, false, reflected);
                /* Affecte LudoShapes en priorité avec correspondance intitulé des modèles 3ds */
                LudoShapes.AffectLudoShapes(this.gameObject, this.modl_str);
                // Offsets by the model's local y, negated.
                this.position(-this.modl.transform.localPosition.y);
                /* Attention ! il faut obligatoirement calculer la taille du collider avant la rotation (ajouter +180 sur l'axe x si on veut transformer cube en cylindre) */
                try {
                    // If no Collider is present, bc is null and reading its bounds throws; the
                    // catch logs an error and the lift is skipped.
                    Collider bc = this.gameObject.GetComponent<Collider>();
                    // Raises the object by the collider's full height along its local y.
                    this.gameObject.transform.Translate(new Vector3(0, bc.bounds.size.y, 0));
                } catch {
                    Utils.U3DP_Debug(Utils.DebugType.Error, this.name + " needs a box collider as first collision shape", 0);
                }
                // Destroy is deferred to the end of the frame, and the mesh was already copied.
                UnityEngine.Object.Destroy(this.modl);
                // Example: rotation 90 gives 270 degrees around y and a 180 degree roll around z,
                // turning the model upside down.
                this.gameObject.transform.Rotate(new Vector3(0, rotation + 180, 180));
                // sm moves the texture from the plain slot into the sphere-map slot.
                Global.Materials.AffectMaterial(this.gameObject.renderer, this.color, this.name, 1, sm, sm ? string.Empty : texture, sm ? texture : string.Empty, 2, surftop, 0.2f, -1);
                FP_VariTarget fp = this.gameObject.AddComponent<FP_VariTarget>();
                fp.Tension = this.tension;
                fp.SwitchCount = this.switch_count;
            } else {
                Utils.U3DP_Debug(Utils.DebugType.Log, this.modl_str + " est null", 10);
            }
        }

    }
}
