/*
 * Builds a gate from a text block. The key lines up to "tag end" set its fields, then the named
 * model is cloned from MODELS and kept as a child that swings on a hinge about its x axis. The
 * clone is layered by playfield, placed at half its local height, turned and textured. With sphere
 * mapping on, the texture goes to AffectMaterial's second texture slot instead of the first. The
 * hinge connects to a kinematic Rigidbody on this object, and the one_way flag decides whether the
 * limits allow one direction or both.
 */
using UnityEngine;
using System;
using System.IO;


public class Gate : pos_element
{
    public Color color;
    public bool sm;
    public GameObject pivot;
    public string texture = string.Empty;
    public string pf = string.Empty;
    public bool oneway;
    public Gate() : base() { }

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

            // Unlike the other keys here, model, surface and texture match only with their two
            // leading tabs.
            if (l.Contains("\t\tstring model="))
            {
                modl_str = elem_params.get_string(l, "\t\tstring model=");
            }

            if (l.Contains("\t\tstring surface="))
            {
                surface = elem_params.get_string(l, "\t\tstring surface=");
            }

            if (l.Contains("\t\tstring texture="))
            {
                texture = elem_params.get_string(l, "\t\tstring texture=");
            }

            if (l.Contains("int sphere_mapping="))
            {
                sm = elem_params.get_boolean(l, "int sphere_mapping=");
            }
            
            if (l.Contains("int one_way="))
            {
                oneway = elem_params.get_boolean(l, "int one_way=");
            }

            if (l.Contains("int reflects_off_playfield="))
            {
                reflected = elem_params.get_boolean(l, "int reflects_off_playfield=");
            }

            if (l.Contains("string playfield="))
            {
                pf = elem_params.get_string(l, "string playfield=");
            }

            if (l.Contains("color color=0x00"))
            {
                color = elem_params.get_color(l, "color color=0x00");
            }

            if (l.Contains("int rotation="))
            {
                rotation = elem_params.get_int(l, "int rotation=");
            }

            if (l.Contains("int offset="))
            {
                offset = elem_params.get_int(l, "int offset=");
            }
        }

        if (GameObject.Find("MODELS/" + modl_str) != null)
        {
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        }

        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
        }
        else
        {
            modl.name = name;
            modl.layer = Utils.assign_layer(pf, true, false, reflected);

            MeshFilter mf = (MeshFilter)modl.GetComponent("MeshFilter");
            MeshRenderer mr = (MeshRenderer)modl.GetComponent("MeshRenderer");
            mr.enabled = true;

            // Parenting comes before the position and rotation steps, so the clone moves and turns
            // with this object.
            modl.transform.parent = transform;

            LudoShapes.AffectLudoShapes(modl, modl_str);

            // position is given half of the model's local height.
            position(modl.transform.localPosition.y / 2);
            //rotation
            transform.Rotate(new Vector3(180, rotation, 0));

            // handle textures + colors of Gates
            Global.Materials.AffectMaterial(mr, color, name, 1f, sm, sm == true ? string.Empty : texture, sm == true ? texture : string.Empty, 2, surftop, 0, -1);

            // The hinge turns about the model's x axis. The anchor sits at minus the model's local
            // height as read after parenting, so a local y of 0.5 puts it at (0, -0.5, 0).
            HingeJoint hinge = modl.AddComponent<HingeJoint>();
            hinge.connectedBody = null;
            hinge.axis = new Vector3(1, 0, 0);
            hinge.anchor = new Vector3(0, -modl.transform.localPosition.y, 0);

            // This body is kinematic, so physics never moves the anchor. It is created after the
            // hinge, which is why connectedBody starts null and is set just below.
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
            rb.mass = 0.2f;

            hinge.connectedBody = rb;

            // hinge.rigidbody is the Rigidbody added to the model with the HingeJoint. At 0.5 it
            // is heavier than the 0.2 anchor.
            hinge.rigidbody.mass = 0.5f;

            hinge.useLimits = true;
            JointLimits limit = new JointLimits();
            // With one way, min 0 and max 130 leave only one direction; both ways allows ±130
            // degrees.
            if (oneway)
            {
                limit.max = 130;
                limit.min = 0;

            }
            else
            {
                limit.max = 130;
                limit.min = -130;
            }
            hinge.limits = limit;
        }
    }
}
