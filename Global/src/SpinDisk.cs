/*
 * Reads a spin disk element up to its tag end line, clones the named model from the MODELS group
 * and turns it into a hinged disk. The holder object gets a kinematic Rigidbody without gravity,
 * and the model is joined to it by a HingeJoint about the up axis with motor and spring enabled.
 * Motor power and the converted damping go to an FP_SpinDisk component. If the model is not found,
 * only a log line is written and nothing else is built.
 */
using System.IO;
using UnityEngine;

public class SpinDisk : pos_element
{
    public Color color;
    public int damp;
    public float damping;
    public int motor_power;

    public string texture;

    public SpinDisk()
    {
        texture = string.Empty;
    }
    
    public void read(StreamReader reader)
    {
        for (string str = reader.ReadLine(); !str.Contains("tag end"); str = reader.ReadLine())
        {
            if (str.Contains("wstring name="))
                this.name = m_importerParams.Parse(elem_params.get_string(str, "wstring name="));
            
            if (str.Contains("vector2d position= ["))
                this.pos = elem_params.get_position(str, "vector2d position= [");
            
            if (str.Contains("string model="))
                this.modl_str = elem_params.get_string(str, "string model=");
            
            if (str.Contains("string surface="))
                this.surface = elem_params.get_string(str, "string surface=");
            
            if (str.Contains("string texture="))
                this.texture = elem_params.get_string(str, "string texture=");
            
            if (str.Contains("color color=0x00"))
                this.color = elem_params.get_color(str, "color color=0x00");
            
            if (str.Contains("int rotation="))
                this.rotation = elem_params.get_int(str, "int rotation=");
            
            if (str.Contains("int reflects_off_playfield="))
                this.reflected = elem_params.get_boolean(str, "int reflects_off_playfield=");
            
            if (str.Contains("int damping="))
            {
                // Keeps the raw damping and the value from Utils.set_spindisk_damping; only the
                // converted one reaches FP_SpinDisk.
                this.damp = elem_params.get_int(str, "int damping=");
                this.damping = Utils.set_spindisk_damping(this.damp);
            }
            
            if (str.Contains("int motor_power="))
                this.motor_power = elem_params.get_int(str, "int motor_power=");
            
            if (str.Contains("string surface="))
                this.surface = elem_params.get_string(str, "string surface=");
        }
        
        // The model is found by path under MODELS and cloned, so each disk works on its own copy;
        // the lookup runs twice.
        if (GameObject.Find("MODELS/" + this.modl_str) != null)
            this.modl = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("MODELS/" + this.modl_str));

        if (this.modl == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, this.modl_str + " est null", 10);
        }
        else
        {
            MeshFilter component = (MeshFilter)this.modl.GetComponent("MeshFilter");
            // A file rotation of 90 gives 270 degrees about y, combined with a 180 degree flip
            // about z.
            this.modl.transform.Rotate(new Vector3(0.0f, (float)this.rotation + 180f, 180f));
            this.modl.layer = Utils.assign_layer(this.surface, true, false, this.reflected);
            this.modl.transform.parent = this.gameObject.transform;
            this.modl.name = this.name;
            LudoShapes.AffectLudoShapes(this.modl, this.modl_str);
            // The argument doubles the model's local y, negates it and adds 0.5; for example,
            // local y -1 gives 2.5.
            this.position((float)((double)-this.modl.transform.localPosition.y * 2.0 + 0.5));
            Global.Materials.AffectMaterial(this.modl.renderer, this.color, this.name, 1f, false, this.texture, string.Empty, 2, this.surftop, 0.0f, -1);
            this.modl.renderer.enabled = true;
            // The holder is kinematic and ignores gravity, so the hinge's connected body stays
            // where it is while the model turns against it.
            this.gameObject.AddComponent<Rigidbody>();
            this.rigidbody.useGravity = false;
            this.rigidbody.isKinematic = true;
            this.rigidbody.mass = 10f;
            // Unity joints require a Rigidbody, so adding the HingeJoint also adds one to the
            // model, which is why modl.rigidbody can be used a few lines below.
            HingeJoint hingeJoint = this.modl.AddComponent<HingeJoint>();
            hingeJoint.connectedBody = this.rigidbody;
            hingeJoint.axis = Vector3.up;
            hingeJoint.anchor = Vector3.zero;
            hingeJoint.useMotor = true;
            hingeJoint.useSpring = true;
            this.modl.rigidbody.mass = 10f;
            FP_SpinDisk fp = this.gameObject.AddComponent<FP_SpinDisk>();
            fp.Damping = this.damping;
            fp.MotorPower = this.motor_power;
        }
    }
}
