/*
 * Parses a diverter block, clones the named model from MODELS and mounts the clone as a child that
 * swings on a motorised hinge. The diverter's own object gets a kinematic Rigidbody, which anchors
 * the hinge. An FP_Diverter component is added last and is given the solenoid sound. If the model
 * is missing, only a warning is logged and nothing is built.
 */
using System;
using System.IO;
using UnityEngine;

public class Diverter : pos_element
{
    public delegate void Callback();

    public Color color;

    public bool render;

    public bool sm;

    public int start_angle;

    public int swing;

    public SkinnedMeshRenderer skmr;

    public string texture = string.Empty;
    private string sound_str = string.Empty;
    private AudioSource solenoid_sound;

    public event Diverter.Callback Hit;

    public event Diverter.Callback UnHit;

    public Diverter()
    {
    }

    /// <summary>
    /// Reads lines until one containing "tag end". Each line is checked against every key, and a
    /// later match overwrites an earlier one.
    /// </summary>
    public void read(StreamReader reader)
    {
        string sd;
        while (true)
        {
            sd = reader.ReadLine();
            if (sd.Contains("tag end"))
                break;

            if (sd.Contains("wstring name="))
                base.name = m_importerParams.Parse(elem_params.get_string(sd, "wstring name="));

            if (sd.Contains("vector2d position= ["))
                pos = elem_params.get_position(sd, "vector2d position= [");

            if (sd.Contains("string model="))
                modl_str = elem_params.get_string(sd, "\t\tstring model=");

            if (sd.Contains("string surface="))
                surface = elem_params.get_string(sd, "\t\tstring surface=");

            if (sd.Contains("string texture="))
                this.texture = elem_params.get_string(sd, "\t\tstring texture=");

            if (sd.Contains("int reflects_off_playfield="))
                reflected = elem_params.get_boolean(sd, "int reflects_off_playfield=");

            if (sd.Contains("color color=0x00"))
                color = elem_params.get_color(sd, "\t\tcolor color=0x00");

            if (sd.Contains("int start_angle="))
                start_angle = elem_params.get_int(sd, "int start_angle=");

            if (sd.Contains("int swing="))
                swing = elem_params.get_int(sd, "int swing=");

            if (sd.Contains("int sphere_mapping="))
                sm = elem_params.get_boolean(sd, "int sphere_mapping=");

            if (sd.Contains("string solenoid_sound="))
                sound_str = elem_params.get_string(sd, "string solenoid_sound=");
        }

        GameObject gameObject1 = null;
        // The model is looked up by name under MODELS and cloned, and the original stays where it
        // is.
        if (GameObject.Find("MODELS/" + modl_str) != null)
            gameObject1 = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("MODELS/" + modl_str));
        if (gameObject1 == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Diverter model not found:" + modl_str, 5);
        }
        else
        {
            gameObject1.name = base.name;
            gameObject1.layer = Utils.assign_layer(surface, true, false, reflected);
            gameObject1.renderer.enabled = true;
            gameObject1.transform.parent = base.transform;
            LudoShapes.AffectLudoShapes(gameObject1, modl_str);
            // offset is raised by 0.1 before position(0f) is called.
            offset += 0.1f;
            position(0f);
            // The yaw is start_angle plus 180, with a half turn about z, so a start_angle of 45
            // gives a yaw of 225.
            gameObject1.transform.Rotate(new Vector3(0f, (float)(start_angle + 180), 180f));
            Material material = Global.Materials.AffectMaterial(gameObject1.renderer, color, base.name, 1f, false, this.texture, string.Empty, 0, surftop, 0f, -1);
            // This body is on the parent object and is kinematic without gravity, so physics does
            // not move it. It stays as the fixed anchor that the clone's hinge connects to.
            Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.mass = 3f;
            HingeJoint sol_joint = gameObject1.AddComponent<HingeJoint>();
            sol_joint.connectedBody = rigidbody;
            // Unity adds a Rigidbody to the clone together with the HingeJoint, and this line sets
            // that body's angular drag.
            sol_joint.rigidbody.angularDrag = 0.005f;
            sol_joint.axis = new Vector3(0f, 1f, 0f);
            sol_joint.useMotor = true;
            sol_joint.useLimits = true;
            JointLimits jointLimit = new JointLimits();
            JointMotor jointMotor = new JointMotor();
            // Only min is set, so max keeps the struct default of 0. A swing of 30 lets the
            // diverter turn between -30 and 0 degrees about the hinge's y axis.
            jointLimit.min = (float)(-swing);
            // The motor force is the product of the diverter and general force multipliers, and
            // the target velocity stays at the struct default.
            jointMotor.force = Global.Physics.g_DiverterForceMultiplier * Global.Physics.g_GeneralForceMultiplier;
            sol_joint.limits = jointLimit;
            sol_joint.motor = jointMotor;
            if (sound_str != string.Empty)
            {
                // Find returns null for a sound name that is not under SOUNDS, and the sound is
                // then left unset.
                GameObject soundObject = GameObject.Find("SOUNDS/" + sound_str);
                if (soundObject != null)
                    solenoid_sound = (AudioSource)soundObject.GetComponent("AudioSource");
            }
            // The controller is added after the joint is set up. Its solenoid sound stays null
            // when no sound was named or none was found.
            FP_Diverter controller = base.gameObject.AddComponent<FP_Diverter>();
            controller.Solenoid_sound = solenoid_sound;
        }
    }
}
