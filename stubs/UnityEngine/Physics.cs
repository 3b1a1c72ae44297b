// Stand-in for the engine (UnityEngine.dll): rigidbodies, colliders, joints, physic materials, contacts and the Physics settings; nothing is simulated.

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
	public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }
	public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }
	public enum JointDriveMode { None = 0, Position = 1, Velocity = 2, PositionAndVelocity = 3 }

	/// <summary>
	/// Holds the body's values. Forces change the velocity at once (there is no simulation step to
	/// wait for); nothing moves the transform.
	/// </summary>
	public partial class Rigidbody
	{
		Vector3 m_velocity;
		Vector3 m_angularVelocity;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public bool useConeFriction = false;
		public CollisionDetectionMode collisionDetectionMode = CollisionDetectionMode.Discrete;
		public Vector3 centerOfMass;
		public float maxAngularVelocity = 7f;

		/// <summary>A copy starts at rest, as in the engine.</summary>
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_velocity = Vector3.zero;
			m_angularVelocity = Vector3.zero;
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>
		/// Impulse adds F/mass, VelocityChange adds F, Force adds F/mass over one fixed step and
		/// Acceleration adds F over one fixed step. Kinematic bodies ignore forces, as in the engine.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
			case ForceMode.Impulse: m_velocity += force / m; break;
			case ForceMode.VelocityChange: m_velocity += force; break;
			case ForceMode.Acceleration: m_velocity += force * Time.fixedDeltaTime; break;
			default: m_velocity += force / m * Time.fixedDeltaTime; break;
			}
		}

		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }

		/// <summary>
		/// Only the linear part is applied: without an inertia tensor the torque part has nothing to
		/// act on here.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
	}

	/// <summary>
	/// Base of the collider shapes. bounds is the world box of the shape, from its local box and the
	/// transform.
	/// </summary>
	public partial class Collider
	{
		PhysicMaterial m_sharedMaterial;
		PhysicMaterial m_ownMaterial;

		public bool enabled = true;
		public bool isTrigger = false;

		/// <summary>A copy shares the material; its own instance is made on its first read of material.</summary>
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_ownMaterial = null;
		}

		public PhysicMaterial sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }

		/// <summary>
		/// As in the engine, the first read makes a copy of the shared material (named "... (Instance)")
		/// that belongs to this collider alone.
		/// </summary>
		public PhysicMaterial material
		{
			get
			{
				if (m_ownMaterial == null || m_ownMaterial != m_sharedMaterial)
				{
					PhysicMaterial inst = new PhysicMaterial();
					if (m_sharedMaterial != null)
						inst.CopyFrom(m_sharedMaterial);
					inst.name = (m_sharedMaterial != null ? m_sharedMaterial.name : "Default") + " (Instance)";
					inst.m_owner = this;
					m_sharedMaterial = m_ownMaterial = inst;
				}
				return m_ownMaterial;
			}
			set
			{
				// Another collider's own instance is shared, not taken: the next read here makes a copy.
				Collider owner = value != null ? value.m_owner : null;
				m_sharedMaterial = value;
				if (owner != null && owner != this && ReferenceEquals(owner.m_ownMaterial, value))
					m_ownMaterial = null;
				else
				{
					m_ownMaterial = value;
					if (value != null)
						value.m_owner = this;
				}
			}
		}

		/// <summary>
		/// The Rigidbody on this object or the nearest one on a parent.
		/// </summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!GetLocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				Vector3 c = local.center;
				Vector3 e = local.extents;
				Bounds world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
					world.Encapsulate(transform.TransformPoint(c + corner));
				}
				return world;
			}
		}

		internal virtual bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds(Vector3.zero, Vector3.zero);
			return false;
		}

		/// <summary>
		/// The mesh of the MeshFilter on this object, which the engine fits a new collider to.
		/// </summary>
		internal Mesh FilterMesh()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			return mf != null ? mf.sharedMesh : null;
		}
	}

	/// <summary>
	/// A new box fits the object's mesh, as when the engine adds one; set values win.
	/// </summary>
	public partial class BoxCollider
	{
		bool m_fitted;
		Vector3 m_center;
		Vector3 m_size = Vector3.one;

		void Fit()
		{
			if (m_fitted)
				return;
			m_fitted = true;
			Mesh mesh = FilterMesh();
			if (mesh != null)
			{
				m_center = mesh.bounds.center;
				m_size = mesh.bounds.size;
			}
		}

		public Vector3 center { get { Fit(); return m_center; } set { Fit(); m_center = value; } }
		public Vector3 size { get { Fit(); return m_size; } set { Fit(); m_size = value; } }

		internal override bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds(center, size);
			return true;
		}
	}

	/// <summary>
	/// A new sphere fits the object's mesh, as when the engine adds one; set values win.
	/// </summary>
	public partial class SphereCollider
	{
		bool m_fitted;
		Vector3 m_center;
		float m_radius = 0.5f;

		void Fit()
		{
			if (m_fitted)
				return;
			m_fitted = true;
			Mesh mesh = FilterMesh();
			if (mesh != null)
			{
				Vector3 s = mesh.bounds.size;
				m_center = mesh.bounds.center;
				m_radius = Mathf.Max(s.x, Mathf.Max(s.y, s.z)) * 0.5f;
			}
		}

		public Vector3 center { get { Fit(); return m_center; } set { Fit(); m_center = value; } }
		public float radius { get { Fit(); return m_radius; } set { Fit(); m_radius = value; } }

		internal override bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds(center, Vector3.one * (radius * 2f));
			return true;
		}
	}

	public partial class CapsuleCollider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The capsule's axis: 0 = x, 1 = y, 2 = z.</summary>
		public int direction = 1;

		internal override bool GetLocalBounds(out Bounds local)
		{
			float half = Mathf.Max(height * 0.5f, radius);
			Vector3 ext = new Vector3(radius, radius, radius);
			if (direction == 0) ext.x = half;
			else if (direction == 1) ext.y = half;
			else ext.z = half;
			local = new Bounds(center, ext * 2f);
			return true;
		}
	}

	/// <summary>
	/// A new mesh collider takes the object's MeshFilter mesh, as when the engine adds one.
	/// </summary>
	public partial class MeshCollider
	{
		bool m_meshSet;
		Mesh m_sharedMesh;

		public Mesh sharedMesh
		{
			get
			{
				if (!m_meshSet)
				{
					m_meshSet = true;
					m_sharedMesh = FilterMesh();
				}
				return m_sharedMesh;
			}
			set
			{
				m_meshSet = true;
				m_sharedMesh = value;
			}
		}

		/// <summary>The engine's older name for sharedMesh.</summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }

		public bool convex = false;
		public bool smoothSphereCollisions = false;

		internal override bool GetLocalBounds(out Bounds local)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				local = new Bounds(Vector3.zero, Vector3.zero);
				return false;
			}
			local = mesh.bounds;
			return true;
		}
	}

	public partial class PhysicMaterial
	{
		public float bounciness = 0f;
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average;
		public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;
		internal Collider m_owner;	// the collider whose own instance this is

		internal void CopyFrom(PhysicMaterial other)
		{
			bounciness = other.bounciness;
			dynamicFriction = other.dynamicFriction;
			staticFriction = other.staticFriction;
			frictionCombine = other.frictionCombine;
			bounceCombine = other.bounceCombine;
		}
	}

	public struct JointMotor
	{
		public float targetVelocity;
		public float force;
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
	}

	public struct JointLimits
	{
		public float min;
		public float max;
	}

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring;
		public float positionDamper;
		public float maximumForce;
	}

	[RequireComponent(typeof(Rigidbody))]
	public partial class Joint
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
	}

	/// <summary>
	/// Holds motor, spring and limits. Nothing drives the body, so the hinge stays at its rest angle.
	/// </summary>
	public partial class HingeJoint
	{
		public bool useMotor;
		public JointMotor motor;
		public bool useSpring;
		public JointSpring spring;
		public bool useLimits;
		public JointLimits limits;

		public float angle { get { return 0f; } }
	}

	public partial class ConfigurableJoint
	{
		public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
		public JointDrive xDrive = new JointDrive { mode = JointDriveMode.Position, maximumForce = float.MaxValue };
		public JointDrive zDrive = new JointDrive { mode = JointDriveMode.Position, maximumForce = float.MaxValue };
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal Collider m_thisCollider;
		internal Collider m_otherCollider;

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public Collider thisCollider { get { return m_thisCollider; } }
		public Collider otherCollider { get { return m_otherCollider; } }
	}

	/// <summary>
	/// A contact as its receiver sees it: collider, rigidbody and gameObject are the other side's.
	/// </summary>
	public partial class Collision
	{
		internal Collider m_collider;
		internal Rigidbody m_rigidbody;
		internal Vector3 m_relativeVelocity;
		internal ContactPoint[] m_contacts = new ContactPoint[0];

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_rigidbody; } }
		public GameObject gameObject { get { return m_rigidbody != null ? m_rigidbody.gameObject : (m_collider != null ? m_collider.gameObject : null); } }
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct RaycastHit
	{
		internal float m_distance;
		internal Collider m_collider;

		public float distance { get { return m_distance; } }
		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
	}

	/// <summary>
	/// The global settings, held. Nothing is simulated, so casts hit nothing.
	/// </summary>
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static float bounceThreshold = 2f;
		public static float minPenetrationForPenalty = 0.01f;

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			return new RaycastHit[0];
		}
	}

	/// <summary>
	/// The host's `touch PATH` command: the contact messages the engine sends when the ball meets
	/// the object at PATH, enter, stay once, then exit.
	/// </summary>
	public static class HostContact
	{
		public static string Touch(string path)
		{
			GameObject ball = null;
			foreach (GameObject o in GameObject.FindGameObjectsWithTag("Ball"))
			{
				if (o.activeInHierarchy)
				{
					ball = o;
					break;
				}
			}
			if (ball == null)
				return "error: no active object tagged Ball";
			Collider ballCol = ball.GetComponent<Collider>() ?? ball.GetComponentInChildren<Collider>();
			if (ballCol == null)
				return "error: the ball has no collider";

			GameObject target = GameObject.Find(path);
			if (target == null)
				return "error: no object at " + path;
			Collider targetCol = target.GetComponent<Collider>() ?? target.GetComponentInChildren<Collider>();
			if (targetCol == null)
				return "error: " + path + " has no collider";

			int count = 0;
			if (targetCol.isTrigger)
			{
				foreach (string phase in new[] { "Enter", "Stay", "Exit" })
				{
					count += Send(targetCol, "OnTrigger" + phase, ballCol);
					count += Send(ballCol, "OnTrigger" + phase, targetCol);
				}
				return "trigger " + Describe(ballCol) + " / " + Describe(targetCol) + ": " + count + " messages";
			}

			Collision toTarget = MakeCollision(targetCol, ballCol);
			Collision toBall = MakeCollision(ballCol, targetCol);
			foreach (string phase in new[] { "Enter", "Stay", "Exit" })
			{
				count += Send(targetCol, "OnCollision" + phase, toTarget);
				count += Send(ballCol, "OnCollision" + phase, toBall);
			}
			return "collision " + Describe(ballCol) + " / " + Describe(targetCol) + ": " + count + " messages";
		}

		static string Describe(Collider c)
		{
			return c.gameObject.name + "(" + c.GetType().Name + ")";
		}

		/// <summary>
		/// The contact as the receiver's collider sees it: a point halfway between the two shapes,
		/// the normal pointing from the other shape to the receiver, and the other body's velocity
		/// relative to the receiver's.
		/// </summary>
		static Collision MakeCollision(Collider receiver, Collider other)
		{
			Vector3 a = receiver.bounds.center;
			Vector3 b = other.bounds.center;
			Vector3 n = a - b;
			n = n.sqrMagnitude > 0f ? n.normalized : Vector3.up;
			Rigidbody rbThis = receiver.attachedRigidbody;
			Rigidbody rbOther = other.attachedRigidbody;
			Vector3 vThis = rbThis != null ? rbThis.velocity : Vector3.zero;
			Vector3 vOther = rbOther != null ? rbOther.velocity : Vector3.zero;
			ContactPoint cp = new ContactPoint { m_point = (a + b) * 0.5f, m_normal = n, m_thisCollider = receiver, m_otherCollider = other };
			return new Collision { m_collider = other, m_rigidbody = rbOther, m_relativeVelocity = vOther - vThis, m_contacts = new[] { cp } };
		}

		/// <summary>
		/// Sends to the behaviours on the collider's object and, when its rigidbody is on a parent,
		/// on that object too. Returns how many behaviours had the message.
		/// </summary>
		static int Send(Collider receiver, string message, object arg)
		{
			int n = Host.SendTo(receiver.gameObject, message, arg);
			Rigidbody rb = receiver.attachedRigidbody;
			if (rb != null && rb.gameObject != receiver.gameObject)
				n += Host.SendTo(rb.gameObject, message, arg);
			return n;
		}
	}
}
