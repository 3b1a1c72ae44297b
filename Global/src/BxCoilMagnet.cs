/*
 * Magnet solenoid that, while on, pulls rigidbodies inside its sphere trigger toward its centre on
 * each trigger step. Start reads a scaled strength and a grab-centre flag from the imported
 * magnet, and takes the radius from the sphere collider. When grab-centre is set and the body is
 * close, the body is snapped onto the magnet's axis and stopped. Otherwise its velocity is pushed
 * toward the centre by a distance-dependent amount and damped.
 */
using UnityEngine;

public class BxCoilMagnet : BxSolenoid
{
	public FP_CoilMagnet fpImport;

    public float m_strength = 4;
    public float m_radius   = 100;
	public bool m_grabcenter = false;

	public BxCoilMagnet() : base()
	{
	}

	public override void	Start()
	{
		base.Start();

		fpImport = (FP_CoilMagnet)gameObject.GetComponent("FP_CoilMagnet"); // coil_magnet

		if(fpImport == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_CoilMagnet script for " + gameObject.name, 1);
		}

		// Imported strength is divided by 100.
		m_strength = fpImport.strength * 0.01f;
		
		m_grabcenter = fpImport.grabcenter;

		SphereCollider collider = (SphereCollider)gameObject.GetComponent("SphereCollider");

		if(collider == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate SphereCollider for Magnet  " + gameObject.name, 1);
		}
		m_radius = collider.radius;
		
		m_soundOn = Global.Sound.GetDefaultSound("CoilMagnetOn");
		m_soundOff = Global.Sound.GetDefaultSound("CoilMagnetOff");
	}

	// OnTriggerStay
	void	OnTriggerStay(Collider other)
	{
		if(!m_state || other.attachedRigidbody == null)
		{
			return;
		}

		Vector3 r = other.transform.position - transform.position;
		float d = r.magnitude;
		// Bodies beyond the radius or within 1 unit are left alone; the lower bound also keeps d
		// away from zero in the divisions below.
		if(d > m_radius || d < 1)
		{
			return;
		}

		if(m_grabcenter && d < 20)
		{
			other.attachedRigidbody.isKinematic = true;
			// Parenting to the magnet lets localPosition zero x and z while keeping the body's
			// local height; the body is then moved under the object named TABLE.
			other.attachedRigidbody.gameObject.transform.parent = gameObject.transform;
			other.attachedRigidbody.gameObject.transform.localPosition = new Vector3(0, other.attachedRigidbody.gameObject.transform.localPosition.y ,0);
			other.attachedRigidbody.gameObject.transform.parent = GameObject.Find("TABLE").transform;
			other.attachedRigidbody.isKinematic = false;
			other.attachedRigidbody.velocity = new Vector3(0,0,0);
		}
		else
		{
		    float normalized_distance = d / (1.5f * m_radius);
		    // Normalized distance is d over 1.5 radii; e.g. radius 100 and d 75 give 0.5, so force
		    // = strength * e^-0.4 / (0.25*56), about strength * 0.048.
		    float force = m_strength * Mathf.Exp(-0.2f / normalized_distance) / (normalized_distance * normalized_distance * 56.0f);

            // At a 0.02 s physics step and time scale 1, this multiplies the force by 0.05.
            force *= Time.timeScale / Time.fixedDeltaTime * 0.001f;
            force *= Global.Physics.g_CoilMagnetForceMultiplier * Global.Physics.g_GeneralForceMultiplier;

		    // r/d is the unit offset away from the magnet, so subtracting it moves the velocity
		    // toward the centre; the next line then sheds 1.5% of the velocity on each step.
		    other.attachedRigidbody.velocity -= r * force / d ;
		    other.attachedRigidbody.velocity *= 0.985f ;
		}
	}
}
