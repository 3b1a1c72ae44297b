/*
 * Builds a flipper from a text block. After the key lines up to "tag end" are read, the named
 * model is cloned from MODELS and kept as a child. The clone gets a separate rubber material per
 * collider, is turned to its start angle, and is hinged to a kinematic Rigidbody on this object. A
 * motor whose force scales with strength drives the hinge within a limit taken from swing. Up and
 * down sounds are looked up under SOUNDS. An FP_Flipper component gets the sounds, the strength
 * and a type read from the hinge limits. When the model is missing, the physics setup is skipped
 * but FP_Flipper is still added.
 */
using UnityEngine;
using System.IO;

public class Flipper : pos_element
{
    public string texture;
    public Color color;
    public float start_angle;
    public int strength;
    public int swing;
    public int switchN;
    public float elasticity;

    public string upstr = string.Empty;
    public string downstr = string.Empty;

    public AudioSource fup;
    public AudioSource fdown;

    public Flipper() : base() { }

    public void read(StreamReader reader)
    {
        for (string l = reader.ReadLine(); !l.Contains("tag end"); l = reader.ReadLine())
        {
            if (l.Contains("wstring name="))
            {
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

            if (l.Contains("string texture="))
            {
                texture = elem_params.get_string(l, "\t\tstring texture=");
            }

            if (l.Contains("string flipper_up_sound="))
            {
                upstr = elem_params.get_string(l, "string flipper_up_sound=");
            }

            if (l.Contains("string flipper_down_sound="))
            {
                downstr = elem_params.get_string(l, "string flipper_down_sound=");
            }

            if (l.Contains("int elasticity="))
            {
                // Utils.set_elasticity converts the integer, and the result later becomes the
                // bounciness of every collider's material.
                elasticity = Utils.set_elasticity(elem_params.get_int(l, "int elasticity="));
            }

            if (l.Contains("color color=0x00"))
            {
                color = elem_params.get_color(l, "\t\tcolor color=0x00");
            }

            if (l.Contains("int start_angle="))
            {
                start_angle = elem_params.get_int(l, "int start_angle=");
            }

            if (l.Contains("int strength="))
            {
                strength = elem_params.get_int(l, "int strength=");
            }

            if (l.Contains("int swing="))
            {
                swing = elem_params.get_int(l, "int swing=");
            }

            if (l.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(l, "int reflects_off_playfield=");
            }
        }

        // load mesh, add collider
        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        }
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "model " + modl_str + " can not be found", 10);
        }
        else
        {
            modl.name = name;
            modl.layer = Utils.assign_layer(surface, true, false, reflected);

            MeshFilter mf = (MeshFilter)modl.GetComponent("MeshFilter");
            MeshRenderer mr = (MeshRenderer)modl.GetComponent("MeshRenderer");
            mr.enabled = true;

            LudoShapes.AffectLudoShapes(modl, modl_str);

            Collider[] mc = modl.GetComponentsInChildren<Collider>();
            foreach (Collider coll in mc)
            {
                // Each collider gets its own copy of the Rubber material, so setting bounciness
                // leaves the loaded asset unchanged.
                coll.material = Instantiate(Resources.Load("PhysicMaterials/Rubber") as PhysicMaterial) as PhysicMaterial;
                coll.material.bounciness = elasticity;
            }

            modl.transform.Rotate(new Vector3(0, start_angle + 180, 180));
            modl.transform.parent = transform;

            position(0);
            // handle textures + colors of Flipper
            Global.Materials.AffectMaterial(mr, color, name, 1f, false, texture, string.Empty, 2, Mathf.RoundToInt(transform.position.y * 10), 0, -1);

            // This Rigidbody is kinematic, so physics never moves it and it acts as the fixed
            // anchor for the model's hinge.
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
            rb.mass = 3f;

            // Adding a HingeJoint also adds a Rigidbody to the model, and hinge.rigidbody refers
            // to it below. The high drag damps linear drift, while the low angular drag leaves the
            // swing free.
            HingeJoint hinge = modl.AddComponent<HingeJoint>();
            hinge.connectedBody = rb;
            hinge.rigidbody.drag = 100f;
            hinge.rigidbody.angularDrag = 0.005f;
            hinge.axis = new Vector3(0, 1, 0);
            hinge.useMotor = true;
            hinge.useLimits = true;

            JointLimits limit = new JointLimits();
            JointMotor motor = new JointMotor();
            // Only min is set, and max keeps the struct default of 0. So swing 45 gives a range of
            // -45 to 0 degrees.
            limit.min = -swing;
            // For example, strength 100 with both multipliers at 1 gives a force of 100. The
            // motor's target velocity keeps its default.
            motor.force = strength * Global.Physics.g_FlipperForceMultiplier * Global.Physics.g_GeneralForceMultiplier;
            hinge.limits = limit;
            hinge.motor = motor;
            hinge.rigidbody.centerOfMass = new Vector3(0, 0, 0);
            hinge.rigidbody.maxAngularVelocity = float.PositiveInfinity;
            hinge.rigidbody.useGravity = false;
        }

        if (upstr != string.Empty && GameObject.Find("SOUNDS/" + upstr) != null)
        {
            // A sound name not found under SOUNDS leaves the sound unset.
            fup = (AudioSource)GameObject.Find("SOUNDS/" + upstr).GetComponent("AudioSource");
        }

        // Same lookup as the up sound. An empty or unknown name leaves fdown null for FP_Flipper.
        if (downstr != string.Empty && GameObject.Find("SOUNDS/" + downstr) != null)
        {
            fdown = (AudioSource)GameObject.Find("SOUNDS/" + downstr).GetComponent("AudioSource");
        }

        //add plugin stuff
        FP_Flipper f = gameObject.AddComponent<FP_Flipper>();
        f.Up = fup;
        f.Down = fdown;
        f.Strength = strength;
        // Type 0 when min exceeds max, otherwise 1; this reads the hinge and is skipped when the
        // model was missing.
        if (modl != null)
            f.type = modl.GetComponent<HingeJoint>().limits.min > modl.GetComponent<HingeJoint>().limits.max ? 0 : 1;
    }
}
