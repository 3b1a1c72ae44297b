using UnityEngine;

public class BxNudge : BxBehaviour {

	public enum Type {
		Ball, TableKinematics, TablePhysics
	};

	/// <summary>
	/// The tilt threshold is compared against the offset from s_center, so it depends on the
	/// calibration done by Recenter.
	/// </summary>
	public static float s_tiltThreshold = 0.5f;
	public static bool s_debug = false;
	public static Vector2 s_center = Vector2.zero;

	public GameObject arrow;
	private Type m_type = Type.TableKinematics;
	
	
	private float m_lastX, m_lastY;
	
	
	//the gameobject has to have a kinematic rigidbody.
	//The simulation is analogous to a mass-spring-damper system
	private float c_stiffness = 5.0f; //100 is like a steel spring of the cab's size
	/// <summary>
	/// With this much damping relative to the stiffness, the offset returns to rest without
	/// oscillating.
	/// </summary>
	private float c_damping = 2000f; //1500 is like rubber
	// critical damping = 2*sqrt(c_stiffness * mass)
	
	//internal state
	private Vector3 initPos;
	private Vector3 pos;
	private Vector3 speed;
	private Vector3 acc;
	private Vector3 lastD = new Vector3(0f, 0f, 0f);
	
	void 	Start() {
		switch (m_type) {
			case Type.Ball:
				initPos = gameObject.transform.position;
				pos = initPos;
				break;
			case Type.TableKinematics:
				RecursiveSetRB(gameObject);
				initPos = gameObject.transform.position;
				pos = initPos;
				break;
			case Type.TablePhysics:
				RecursiveSetRB(gameObject);
				if (gameObject.rigidbody == null) {
					gameObject.AddComponent<Rigidbody>();
				}
				InitPhysics();
				break;
		}
		
		//add arrow
		if ((bool) arrow) {
			arrow.name = "Arrow";
			arrow.transform.parent = gameObject.transform;
			arrow.transform.localScale *= 200f;
			arrow.transform.position = GameObject.Find("Playfield").renderer.bounds.center;
			arrow.transform.Translate(0,100,0);
		}
	}
	
	// find all MeshColliders and tag their rigidbodies
	void RecursiveSetRB( GameObject o )
	{
		
		//look through all children first
		for (int i=0; i<o.transform.childCount; i++)
		{
			RecursiveSetRB( o.transform.GetChild(i).gameObject );
		}
		
		// add rigidbody if this is a collider
		MeshCollider mc = o.GetComponent<MeshCollider>();
		if ( mc == null )
			return;
		
		// Only the physics mode gives mesh colliders kinematic rigidbodies; the other modes just
		// walk the hierarchy.
		if (m_type != Type.TablePhysics) {
			return;
		}
		
		if ( mc.rigidbody == null )
		{
			mc.gameObject.AddComponent<Rigidbody>();
			mc.rigidbody.isKinematic = true;
			mc.rigidbody.useGravity = false;
			mc.rigidbody.mass = 1f;
			mc.rigidbody.centerOfMass = mc.bounds.center;
		}
	}
	
	private void InitPhysics() {
		
		rigidbody.isKinematic = true;
		
		BoxCollider b = gameObject.AddComponent<BoxCollider>();
		b.isTrigger = true;
		
		gameObject.rigidbody.mass = 10000f;
		gameObject.rigidbody.useGravity = false;
		
		
		
		// The centre of mass is placed a quarter of the cabinet height above the bounds centre.
		Bounds cabb = Utils.RecursiveBoundsCompute(GameObject.Find("TABLE/Cabinet"));
		Vector3 center = cabb.center + new Vector3(0f, cabb.size.y*0.25f, 0f);
		
		GameObject centerOfMass = new GameObject("Cab Center Of Mass");
		centerOfMass.transform.position = center;
		centerOfMass.transform.parent = gameObject.transform;
		gameObject.rigidbody.centerOfMass = center;
		// Kinematic is turned off only after mass and centre of mass are set, so the body starts
		// simulating with its final properties.
		gameObject.rigidbody.isKinematic = false;
		
		
		
		ConfigurableJoint cj = (ConfigurableJoint) gameObject.AddComponent("ConfigurableJoint");
		cj.anchor = center;
		
		//constrain
		cj.yMotion = ConfigurableJointMotion.Locked;
		cj.angularXMotion = ConfigurableJointMotion.Locked;
		cj.angularYMotion = ConfigurableJointMotion.Locked;
		cj.angularZMotion = ConfigurableJointMotion.Locked;
		
		JointDrive slide = cj.xDrive;
		slide.mode = JointDriveMode.Position;
		slide.positionSpring = 50000f;
		slide.positionDamper = 50f;
		cj.xDrive = slide;
		
		slide = cj.zDrive;
		slide.mode = JointDriveMode.Position;
		slide.positionSpring = 50000f;
		slide.positionDamper = 50f;
		cj.zDrive = slide;
		
		BxBasicFlip[] flippers = gameObject.GetComponentsInChildren<BxBasicFlip>();
		foreach (BxBasicFlip flip in flippers) {
			// Flipper hinges are attached to the moving table so they travel with it instead of
			// staying pinned in world space.
			flip.m_flip.gameObject.hingeJoint.connectedBody = gameObject.rigidbody;
		}
	}
	
	void Update() {
		// Dividing by timeScale keeps the nudge response tied to real time when the game is slowed
		// down or sped up.
		if (Time.timeScale > 0f) DoPhysics(Time.deltaTime/Time.timeScale);
	}

	void OnGUI() {
		if (s_debug == false) return;
		GUI.color = Color.blue;
		Rect rt = new Rect(10f, Screen.height - 110f, 100f, 100f); 
		GUI.Box(rt, "Nudge");
		GUI.color = Color.yellow;
		Vector2 pos = new Vector2(-(BxInputManager.g_InputManager.GetValue("NudgeX")-s_center.x)*rt.width*0.5f, 
		                          (BxInputManager.g_InputManager.GetValue("NudgeY")-s_center.y)*rt.height*0.5f)
			+ new Vector2(rt.width*0.5f+rt.x, rt.height*0.5f+rt.y);
		GUI.Box(new Rect(pos.x - 5.0f, pos.y-5.0f, 10.0f, 10.0f), "+");
		GUI.color = Color.white;
	}

	public static void Recenter() {
		// The current stick reading becomes the new zero, so a controller at rest reads 0 for x
		// and y.
		s_center.Set(BxInputManager.g_InputManager.GetValue("NudgeX"), BxInputManager.g_InputManager.GetValue("NudgeY"));
	}
	
	//Effect a bump by
	//	"how much do I want to move" * c_stiffness
	//plus damping
	//	damping = speed * c_damping
	
	private void DoPhysics(float dt) {
		// NudgeX() ranges .1 to 2.18 roughly and NudgeY() ranges 4.2 to 2.2.  This
		//is a func of how controller is calibrated, hardware and software.  It
		//is called tilting as its mimicking VPinMAME stuff.
		
		if (BxInputManager.g_InputManager == null) return;
		
		float x = BxInputManager.g_InputManager.GetValue("NudgeX") - s_center.x;
		float y = BxInputManager.g_InputManager.GetValue("NudgeY") - s_center.y;
		
		// Tilt is raised only on the frame where either axis crosses up to the threshold, not for
		// as long as it stays beyond it.
		if ((Mathf.Abs(m_lastX) < s_tiltThreshold && Mathf.Abs(x) >= s_tiltThreshold) || 
		    (Mathf.Abs(m_lastY) < s_tiltThreshold && Mathf.Abs(y) >= s_tiltThreshold))
			BxTableManager.s_TableManager.GenerateAction("Tilt",true); //tilt now on
		
		// It is cleared only when an axis crosses back down. An exact value of s_tiltThreshold as
		// the previous reading matches neither test.
		if ((Mathf.Abs(m_lastX) > s_tiltThreshold && Mathf.Abs(x) <= s_tiltThreshold) || 
		    (Mathf.Abs(m_lastY) > s_tiltThreshold && Mathf.Abs(y) <= s_tiltThreshold))
			BxTableManager.s_TableManager.GenerateAction("Tilt",false);  //tilt now off
		
		
		
		
		
		
		//everything is bump/nudge/tilt
		
		
		if (m_type == Type.Ball || m_type == Type.TableKinematics) {
			// The Z (Y input) axis is scaled 40 against 16 for X, so pushes along the table move
			// it 2.5 times as strongly.
			Vector3 D = new Vector3(x*16f, 0f, y*40f) * 0.9f;
			D.x *= Global.Physics.g_NudgeForceMultiplierX*Global.Physics.g_GeneralForceMultiplier;
			D.z *= Global.Physics.g_NudgeForceMultiplierY*Global.Physics.g_GeneralForceMultiplier;

			if ((bool) arrow) {
				//arrow points to the direction of the force applied on table, not the direction of the resultant motion
				arrow.transform.LookAt(arrow.transform.position+D);
				arrow.transform.localScale = new Vector3(1f, 1f, 1f)*D.magnitude*20f;
			}
			//Simulate by positioning. (like a torque motor?)
			Vector3 currD = pos - initPos;
			D -= currD * c_stiffness;
			// Damping scales with the frame-to-frame change in offset. The dt factors cancel,
			// leaving (change)*c_damping/60.
			D -= (currD - lastD) * dt * (c_damping / (dt * 60f));
			lastD = currD; //estimate
			acc += D * dt * dt;
			speed += D * dt;
			// Speed is a distance per frame and is added to pos directly, without multiplying by
			// dt.
			pos += speed;
			
			foreach (GameObject ball in GameObject.FindGameObjectsWithTag("Ball")) {
				BxBall bxBall = (BxBall) ball.GetComponent("BxBall");
				// Balls with no BxBall or a kinematic body have no contacts to push through, so
				// they get the table speed directly.
				if (bxBall == null || ball.rigidbody.isKinematic) {
					//probably in plunger
					float factor = 20000f * dt;
					ball.rigidbody.AddForce(speed * factor);
					continue;
				}
				
				foreach (Collider collider in bxBall.m_contacts.Keys) {
					foreach (ContactPoint contact in bxBall.m_contacts[collider]) {
						//decompose D to a normal and antinormal part, and scale each properly
						Vector3 normalD = contact.normal * Vector3.Dot(D, contact.normal);
						
						//get the two vectors that make a plane centered at P with normal at 'old.normal'
						Vector3 v2 = Vector3.Cross(Vector3.up, contact.normal).normalized;
						Vector3 v3 = (Vector3.Cross(v2, contact.normal)).normalized;
						
						//scale D, depending on the v2 and v3 basis vectors, with friction
						Vector3 antiNormalD = ((v2 * Vector3.Dot(D, v2)) + (v3 * Vector3.Dot(D, v3)));
						
						//friction
						Vector3 baseD = normalD + antiNormalD * MixFriction(contact.otherCollider, contact.thisCollider); 
						
						float factor = 1200f * dt;
						ball.rigidbody.AddForce(baseD * factor);
					}
				}
			}
			

			//WARNING: leave this assymetric for a juggling effect
			foreach (Rigidbody rb in GameObject.Find("TABLE").GetComponentsInChildren<Rigidbody>()) {
				// Balls are skipped because they already received force through their contacts
				// above.
				if (rb.gameObject.tag == "Ball") continue;
				float factor = 1000f * dt;
				rb.AddForce(speed * factor);
			}
		}
		
		
		if (m_type == Type.TableKinematics) {
			
			// Displacement is measured from the transform here rather than from pos, and lastD is
			// overwritten again in this mode.
			Vector3 currD = gameObject.transform.position - initPos; //estimate
			
			Vector3 nudgeForce = new Vector3(x * 16, 0f, y * 40f) * 0.9f;
			nudgeForce.x *= Global.Physics.g_NudgeForceMultiplierX*Global.Physics.g_GeneralForceMultiplier;
			nudgeForce.z *= Global.Physics.g_NudgeForceMultiplierY*Global.Physics.g_GeneralForceMultiplier;
			
			//Simulate by positioning. (like a torque motor?)
			nudgeForce -= currD * c_stiffness;
			nudgeForce -= (currD - lastD) * dt * (c_damping / (dt * 60f));
			
			lastD = currD;
			
			acc += nudgeForce * dt * dt;
			speed += nudgeForce * dt;
			gameObject.transform.position += speed;
		}

		if (m_type == Type.TablePhysics) {
			//Apply some force to table
	      		Vector3 baseD = new Vector3(x*160f, 0f, y*400f) * 30000f;
			baseD.x *= Global.Physics.g_NudgeForceMultiplierX*Global.Physics.g_GeneralForceMultiplier;
			baseD.z *= Global.Physics.g_NudgeForceMultiplierY*Global.Physics.g_GeneralForceMultiplier;
			gameObject.rigidbody.AddForce(baseD);

		}
		
		m_lastX = x;
		m_lastY = y;
	}
	
	private float MixFriction(Collider a, Collider b) {
		// Precedence is Maximum, then Minimum, then Multiply, then Average. If either collider
		// asks for a mode, that mode is used, and the higher-precedence mode wins a mismatch.
		if (a.material.frictionCombine == PhysicMaterialCombine.Maximum ||
		    b.material.frictionCombine == PhysicMaterialCombine.Maximum) {
			return a.material.dynamicFriction > b.material.dynamicFriction ? a.material.dynamicFriction :
				b.material.dynamicFriction;
		} else if (a.material.frictionCombine == PhysicMaterialCombine.Minimum ||
		           b.material.frictionCombine == PhysicMaterialCombine.Minimum) {
			return a.material.dynamicFriction < b.material.dynamicFriction ? a.material.dynamicFriction :
				b.material.dynamicFriction;
		} else if (a.material.frictionCombine == PhysicMaterialCombine.Multiply ||
		           b.material.frictionCombine == PhysicMaterialCombine.Multiply) {
			return a.material.dynamicFriction * b.material.dynamicFriction;
		} else {
			return (a.material.dynamicFriction + b.material.dynamicFriction) * 0.5f;
		}
	}
	
	private float MixBounciness(Collider a, Collider b) {
		if (a.material.bounceCombine == PhysicMaterialCombine.Maximum ||
		    b.material.bounceCombine == PhysicMaterialCombine.Maximum) {
			return a.material.bounciness > b.material.bounciness ? a.material.bounciness :
				b.material.bounciness;
		} else if (a.material.bounceCombine == PhysicMaterialCombine.Minimum ||
		           b.material.bounceCombine == PhysicMaterialCombine.Minimum) {
			return a.material.bounciness < b.material.bounciness ? a.material.bounciness :
				b.material.bounciness;
		} else if (a.material.bounceCombine == PhysicMaterialCombine.Multiply ||
		           b.material.bounceCombine == PhysicMaterialCombine.Multiply) {
			return a.material.bounciness * b.material.bounciness;
		} else {
			return (a.material.bounciness + b.material.bounciness) * 0.5f;
		}
	}
	
}
