using UnityEngine;

/// <summary>
/// Manual plunger, added by BxTableManager.AddPlungerBehaviour to the plunger built by Plunger. The
/// "Plunger" action (0 to 1) pulls the rod back by up to m_posTravel; when the pull eases faster
/// than the spring, or when "BallLaunch" is let go, the spring throws the rod forward past its
/// rest position by at most m_negTravel and it comes back to rest. Both actions are bound to the
/// same key by default, so a key press pulls and its release launches.
/// </summary>
public class BxPlunger : BxBehaviour
{
	public float m_posTravel = 60f;
	public float m_negTravel = 20f;

	/// <summary>
	/// The rod: the child that carries the plunger's spring joint.
	/// </summary>
	protected Transform m_rod = null;
	protected Vector3 m_restPosition;
	/// <summary>
	/// Unit vector, in this object's space, pointing back toward the player (world +Z, the
	/// opposite of the launch direction).
	/// </summary>
	protected Vector3 m_pullDirection;
	/// <summary>
	/// The spring of the joint's z drive over the rod's mass, and its damping over the mass.
	/// </summary>
	protected float m_stiffness = 1f;
	protected float m_damping = 0f;

	/// <summary>
	/// Distance pulled back (positive) or thrown past rest (negative), and its speed toward the
	/// player.
	/// </summary>
	protected float m_pos = 0f;
	protected float m_speed = 0f;
	/// <summary>
	/// Set when BallLaunch is let go: the rod flies until the Plunger action has gone back to zero,
	/// so a launch button fires a plunger held by an analog device.
	/// </summary>
	protected bool m_released = false;

	public virtual void Start()
	{
		ConfigurableJoint joint = GetComponentInChildren<ConfigurableJoint>();
		if (joint == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "No plunger joint found under " + name, 1);
			enabled = false;
			return;
		}
		m_rod = joint.transform;
		m_restPosition = m_rod.localPosition;
		m_pullDirection = transform.InverseTransformDirection(Vector3.forward).normalized;

		float mass = (joint.rigidbody != null && joint.rigidbody.mass > 0f) ? joint.rigidbody.mass : 1f;
		m_stiffness = Mathf.Max(joint.zDrive.positionSpring, 1f) / mass;
		m_damping = joint.zDrive.positionDamper / mass;
		// The rod is moved here along the joint's free axis, so the solver must not move it too;
		// as a kinematic body it still pushes the ball.
		if (joint.rigidbody != null)
		{
			joint.rigidbody.isKinematic = true;
		}

		if (BxInputManager.g_InputManager != null)
		{
			BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += OnActionStateChanged;
		}
	}

	void OnDestroy()
	{
		if (BxInputManager.g_InputManager != null)
		{
			BxInputManager.g_InputManager.m_ActionStateChangedCallbacks -= OnActionStateChanged;
		}
	}

	protected virtual void OnActionStateChanged(string actionName, bool state)
	{
		if (actionName == "BallLaunch" && !state && m_pos > 0f)
		{
			m_released = true;
		}
	}

	public virtual void FixedUpdate()
	{
		float pull = 0f;
		if (BxInputManager.g_InputManager != null && BxInputManager.g_InputManager.m_inputActions.ContainsKey("Plunger"))
		{
			pull = Mathf.Clamp01(BxInputManager.g_InputManager.GetValue("Plunger"));
		}
		if (pull <= 0f)
		{
			m_released = false;
		}
		float target = m_released ? 0f : pull * m_posTravel;
		float dt = Time.fixedDeltaTime;

		if (target >= m_pos && m_pos >= 0f)
		{
			// Held: the rod follows the hand back.
			m_pos = target;
			m_speed = 0f;
		}
		else
		{
			// Free: the spring drives the rod toward rest (explicit Euler on the speed first, so it
			// stays stable at the fixed step).
			m_speed += (-m_stiffness * m_pos - m_damping * m_speed) * dt;
			float next = m_pos + m_speed * dt;
			if (next < -m_negTravel)
			{
				// The rod's stop catches it at the end of its forward travel.
				next = -m_negTravel;
				m_speed = 0f;
			}
			else if (m_pos < 0f && next >= 0f)
			{
				// Coming back, it settles at rest.
				next = 0f;
				m_speed = 0f;
			}
			else if (m_pos > 0f && target > 0f && next < target)
			{
				// Eased but still held: the hand stops the rod.
				next = target;
				m_speed = 0f;
			}
			m_pos = next;
		}

		m_rod.localPosition = m_restPosition + m_pullDirection * m_pos;
	}
}
