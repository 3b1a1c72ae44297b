/*
 * Builds the plunger from a text block: the cloned model is kept as a child, flipped with this
 * object, and given an optional v-cut. A cabinet case mesh is then loaded from a file chosen by
 * machine_type and placed relative to the table end. Physics ties the model to a kinematic
 * Rigidbody on this object through a ConfigurableJoint that only lets it slide along Z. A spring
 * whose stiffness scales with strength pulls it back, and strength is also handed to the
 * FP_Plunger added last.
 */
using System.IO;
using UnityEngine;

public class Plunger : pos_element {
	public string texture, vcut_texture;
	public int strength;
	public int vcut_length;
	Color color;
	Color FPcolor;
	Color color_vcut;
	bool use_vcut;
	GameObject vcut=null;
	GameObject mask=null;
	Vector3 vpos;

public void read(StreamReader reader)
{
	string line=	reader.ReadLine();
	// As in the other readers, parsing stops only at a line containing "tag end", and every key is
	// checked on every line.
	while(!line.Contains("tag end")){
       	if(line.Contains("wstring name="))
            {
                this.name = m_importerParams.Parse(elem_params.get_string(line, "wstring name="));
            }
            if(line.Contains("vector2d position= ["))
            {
                this.pos =elem_params.get_position(line, "vector2d position= [");
            }
            if(line.Contains("string model="))
            {
                this.modl_str = elem_params.get_string(line, "		string model=");
            }
	   if(line.Contains("string texture="))
	    {
	        this.texture = elem_params.get_string(line, "		string texture=");                 
	    }

	   if(line.Contains("color plunger_color=0x00"))
	    {
	        this.color = elem_params.get_color(line, "		color plunger_color=0x00");
	    }
	   
		if(line.Contains("color face_plate_color=0x00"))
	    {
	        this.FPcolor = elem_params.get_color(line, "		color face_plate_color=0x00");
	    }
	   if(line.Contains("int strength="))
	    {
	        this.strength = elem_params.get_int(line, "int strength=");
	    }
	   if(line.Contains("int include_v_cut="))
		{
			this.use_vcut= elem_params.get_boolean(line, "int include_v_cut=");
		}
		if(line.Contains("int v_cut_lenght="))
		{
			this.vcut_length= elem_params.get_int(line, "int v_cut_lenght=");
		}
		if(line.Contains("string v_cut_texture="))
		{
			this.vcut_texture= elem_params.get_string(line, "string v_cut_texture=");
		}
		
		if(line.Contains("color v_cut_color=0x00"))
	    {
	        this.color_vcut = elem_params.get_color(line, "		color v_cut_color=0x00");
	    }
		if(line.Contains("vector2d v_cut_position= ["))
	    {
	        this.vpos =elem_params.get_position(line, "vector2d v_cut_position= [");
	    }
	
      line=reader.ReadLine();
    }
 
    if(GameObject.Find("MODELS/" + this.modl_str) != null)
    {
        this.modl = (GameObject) GameObject.Instantiate(GameObject.Find("MODELS/" + this.modl_str));
    }

if(this.modl == null)
 {
   Utils.U3DP_Debug(Utils.DebugType.Log, modl_str + " est null", 10);
 }
else
{
	modl.name= name;
	MeshFilter filter = (MeshFilter)modl.GetComponent("MeshFilter");
	MeshRenderer render = (MeshRenderer)modl.GetComponent("MeshRenderer");
	render.enabled= true;
	SetPivot Pivot = new SetPivot(filter.mesh, 0, 1, 0, false);
		
	// The model is zeroed in world space before being parented. Unlike elements whose clone is
	// destroyed after lending its mesh, here it stays as the moving part.
	modl.transform.position= Vector3.zero;
	modl.transform.parent = this.transform;
	gameObject.transform.Rotate(new Vector3(180, 0, 0));

	// create v-cut
	if(use_vcut)
		{
			vcut = new GameObject("vcut");
			mask = new GameObject("mask");
			Utils.create_vcut(vcut, this.gameObject, mask, vcut_texture, this.color_vcut, this.pos, this.vpos, this.vcut_length);
		}

	float dist2camera = 0;

	string plungercase_model="";		
	// Types 0 and 3 share one case at distance 75, types 2 and 4 another at 65, and type 1 uses
	// its own at 78. Any other value leaves the path empty and the distance 0.
	switch(Globals.machine_type)
	{ 
		case 0:
			plungercase_model= "plunger-case-em2.fpm.grab/plunger-case-em2.ms3d";	
			dist2camera= 75;										
		break;
		case 1:								
			plungercase_model= "plungercase.fpm.grab/plungercase.ms3d";	
			dist2camera= 78;									
		break;
		case 2:				
			plungercase_model= "plunger-case-em1.fpm.grab/plunger-case-em1.ms3d";	
			dist2camera= 65;									
		break;
		case 3:				
			plungercase_model= "plunger-case-em2.fpm.grab/plunger-case-em2.ms3d";	
			dist2camera= 75;									
		break;
		case 4:				
			plungercase_model= "plunger-case-em1.fpm.grab/plunger-case-em1.ms3d";	
			dist2camera= 65;									
		break;
	}

	GameObject model = new GameObject("plungercase");
	msModel model_aux = this.gameObject.AddComponent<msModel>();
	model_aux.creation(Application.dataPath + "/../libs/MODELS/" + plungercase_model, "plungercase", model);
	
	MeshFilter plungercase_filter = model.AddComponent<MeshFilter>();		
	plungercase_filter.mesh = model_aux.mesh;
	
	// The msModel component only serves to load the mesh and is removed once its mesh is assigned
	// to the case.
	UnityEngine.Object.Destroy (model_aux);
	model.AddComponent<MeshRenderer>();			
	model.renderer.material = Resources.Load("Materials/MetalCab") as Material;	
	model.transform.parent = this.gameObject.transform;
	// With table height 2000, pos.y 1900 and type 1, the case sits 18 units down at local z -(100)
	// - 78 = -178.
	model.transform.localPosition = new Vector3(0, -18, -(Globals.table_height - pos.y) - dist2camera);
	model.transform.Rotate(new Vector3(0, 180, 180));
	
	this.offset= 0.1f;
	this.position(0);
	Global.Materials.AffectMaterial(render, color, this.name, 1f, false, texture, string.Empty, 2, Mathf.RoundToInt(this.transform.position.y * 10), 0, -1);	
	// This kinematic body is not moved by physics and serves as the fixed anchor of the joint.
	Rigidbody new_rigidBody = this.gameObject.AddComponent<Rigidbody>();
	new_rigidBody.useGravity= false;	
	new_rigidBody.isKinematic= true;
	new_rigidBody.mass= 1f;

	// create plunger's touchbox
	BoxCollider new_boxCollider = modl.AddComponent<BoxCollider>();
	ConfigurableJoint new_joint = modl.AddComponent<ConfigurableJoint>();	
	new_joint.connectedBody= new_rigidBody;
	// Adding the joint also adds a Rigidbody to the model, since Unity joints require one; that
	// body is given mass 30.
	new_joint.rigidbody.mass= 30f;

	new_joint.xMotion=  ConfigurableJointMotion.Locked;
	new_joint.yMotion =  ConfigurableJointMotion.Locked;
	new_joint.zMotion =  ConfigurableJointMotion.Free;
	new_joint.angularXMotion=  ConfigurableJointMotion.Locked;
	new_joint.angularYMotion =  ConfigurableJointMotion.Locked;
	new_joint.angularZMotion =  ConfigurableJointMotion.Locked;

	JointDrive drive;	    
	drive= new JointDrive();
  	drive.mode = JointDriveMode.Position; // Position
  	// Stiffness is strength times both global multipliers, so 50 with multipliers 2 and 1 gives
  	// 100; the damper and the force cap are fixed.
  	drive.positionSpring 	= strength * Global.Physics.g_PlungerForceMultiplier * Global.Physics.g_GeneralForceMultiplier;
	drive.positionDamper 	= .75f;
	drive.maximumForce 		= 100000;
	new_joint.zDrive = drive;

	modl.layer= Utils.assign_layer(surface, true, false, this.reflected );

	FP_Plunger fp= this.gameObject.AddComponent<FP_Plunger>();		
	fp.strength= this.strength;
}
}
}
