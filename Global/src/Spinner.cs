/*
 * Builds a spinner from one element block of the reader. Key lines up to "tag end" fill the name,
 * placement, model, texture, colour, rotation, reflection and damping fields, and a clone of the
 * named template under MODELS becomes the visible part. The clone is parented under this object
 * and joined by a sprung hinge to a kinematic rigidbody on this object, so the parent stays fixed
 * while the clone can swing.
 */
using System;
using System.IO;
using UnityEngine;

public class Spinner : pos_element
{
    public int damp;
    public float damping;
    public Color color;
    public string texture = string.Empty;
    public void read(StreamReader reader)
    {
        string buffer;
        // Each line is tested against every key in turn, lines matching none are ignored, and only
        // a line containing "tag end" stops the loop.
        while (!(buffer = reader.ReadLine()).Contains("tag end"))
        {
            if (buffer.Contains("wstring name="))
                name = m_importerParams.Parse(elem_params.get_string(buffer, "wstring name="));
            if (buffer.Contains("vector2d position= ["))
                pos = elem_params.get_position(buffer, "vector2d position= [");
            if (buffer.Contains("string model="))
                modl_str = elem_params.get_string(buffer, "string model=");
            if (buffer.Contains("string surface="))
                surface = elem_params.get_string(buffer, "string surface=");
            if (buffer.Contains("string texture="))
                texture = elem_params.get_string(buffer, "string texture=");
            if (buffer.Contains("color color=0x00"))
                color = elem_params.get_color(buffer, "color color=0x00");
            if (buffer.Contains("int rotation="))
                rotation = elem_params.get_int(buffer, "int rotation=");
            if (buffer.Contains("int reflects_off_playfield="))
                reflected = elem_params.get_boolean(buffer, "int reflects_off_playfield=");
            if (buffer.Contains("int damping="))
            {
                damp = elem_params.get_int(buffer, "int damping=");
                // The raw integer stays in damp, and the converted value in damping later becomes
                // the hinge spring's damper.
                damping = Utils.set_spinner_damping(damp);
            }
        }
        if (GameObject.Find("MODELS/" + modl_str) != null)
            modl = (GameObject)Instantiate(GameObject.Find("MODELS/" + modl_str));
        if (modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null");
        }
        else
        {
            modl.name = this.name;
            MeshFilter mf = (MeshFilter)modl.GetComponent("MeshFilter");
            modl.layer = Utils.assign_layer(surface, true, false, reflected);
            modl.transform.parent = this.gameObject.transform;
            LudoShapes.AffectLudoShapes(modl, modl_str);
            // position
            position(-modl.transform.localPosition.y + 4);
            // Example: rotation 90 gives a Y turn of 270 degrees, and the 180 on Z flips the clone
            // over.
            modl.transform.Rotate(new Vector3(0, rotation + 180, 180));
            Global.Materials.AffectMaterial(modl.renderer, color, name, 1, false, texture, string.Empty, 2, surftop, 0.6f, -1);
            modl.renderer.enabled = true;
            // This rigidbody must exist before the hinge so that connectedBody can point to it.
            // Unity joints also require a Rigidbody on their own object, which is why
            // modl.rigidbody is available for the mass below.
            gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.mass = 10;
            HingeJoint j = modl.AddComponent<HingeJoint>();
            j.connectedBody = rigidbody;
            j.anchor = Vector3.zero;
			j.useSpring = true;
			JointSpring spring = new JointSpring();
			spring.spring = 5;
			spring.damper = damping;
			j.spring = spring;
			modl.rigidbody.mass = 2;
        }
    }
}
