/*
 * Drives a flipper through the motor of its child hinge joint. Start copies strength, type and
 * sounds from the imported flipper data and loads three named curves. SetState records a fresh
 * motor force and target velocity on every button change and restarts the elapsed timer. While
 * m_complexForceComputation is on, FixedUpdate reshapes that force every physics step by the
 * current normalized angle and, while released, by the time since release. The running target
 * velocity tv is shared: SetState zeroes it and FixedUpdate integrates the signed force into it.
 */
using UnityEngine;

public class BxBasicFlip : BxSolenoid
{
	// Values of m_type: a left flipper swings counterclockwise seen from above, so its imported swing is negative (type 0).
	public enum FlipType { Left, Right }

	public FP_Flipper fpImport;

    public Transform	m_flip; /* = null */
    public float	m_strength = 5;
	public int m_type;
	public bool m_complexForceComputation = true;

	 /// <summary>
	 /// Real seconds since the last SetState; FixedUpdate evaluates the release curve at this
	 /// value.
	 /// </summary>
	 private float		m_elapsed; /* = 0f */

     private float m_fullPowerReachTime = .1f;
     private float m_returnfullPowerReachTime = .8f;

     /// <summary>
     /// m_savedForce is the motor force SetState chose and is the base FixedUpdate scales each
     /// step; tv is the integrated target velocity; signed_force is the last step's force with its
     /// direction applied.
     /// </summary>
     float m_savedForce;
     float m_savedTargetVelocity;
     float tv;
     float signed_force;

     Fourier m_ft;
     Fourier m_fd;

     public Function m_ft_func;
     public Function m_ftd_func;
     public Function m_fd_func;

	public BxBasicFlip() : base()
	{
	}


	// STEP ---------------------------------------------------------
	/** Called after Awake and only if the object is active.
	 *  If active status changes between Awake and Start, Start is not called.
	 */
	// --------------------------------------------------------------
	public override void	Start()
	{
		base.Start();

		fpImport = (FP_Flipper)gameObject.GetComponent("FP_Flipper");
		if(fpImport == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate Flipper script for " + name, 1);
		}

		m_strength = fpImport.Strength;
		
		m_type = fpImport.type;
		
		if(fpImport.Up != null)
		{
			m_soundOn = fpImport.Up.clip;
		}
		else
		{
			m_soundOn = Global.Sound.GetDefaultSound("FlipperOn");
		}
		
		if(fpImport.Down != null)
		{
			m_soundOff = fpImport.Down.clip;
		}
		else
		{
			m_soundOff = Global.Sound.GetDefaultSound("FlipperOff");
		}
		
		// Registers with the table manager, so the scene's table manager must already exist when
		// Start runs.
		BxTableManager.s_TableManager.RegisterFlipperBehaviour(this);

        InitCurves();
        m_soundActivationOnSwapOnly = false;
	}

    void Awake()
    {
        // The moving part is the child with the same name as this object; the rigidbody, hinge
        // joint and mesh collider configured below all belong to it.
        m_flip = transform.FindChild(gameObject.name);
        if (!m_flip)
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find the correct child of " + gameObject.name, 5);

        m_flip.rigidbody.mass = 20;
        m_flip.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        m_flip.GetComponent<MeshCollider>().smoothSphereCollisions = true;
        // Attaches the contact handler that adds extra rebound when a body hits the moving part.
        m_flip.gameObject.AddComponent<BxComplexFlip>();
        m_flip.rigidbody.useConeFriction = true;
    }


    private float ComputeCurrentNormalizedAngle()
	{
        // Maps the hinge angle into 0..1, with the min limit giving 1 and the max limit giving 0;
        // e.g. limits -30..30 and angle 15 give 1 - 45/60 = 0.25.
        return 1f - (m_flip.gameObject.hingeJoint.angle - m_flip.gameObject.hingeJoint.limits.min) / (m_flip.gameObject.hingeJoint.limits.max - m_flip.gameObject.hingeJoint.limits.min);
    }

    void FixedUpdate()
    {
        if (!m_complexForceComputation) return;

        // Dividing by Time.timeScale counts real rather than game seconds, so the release curve
        // runs at the same real speed in slow motion.
        m_elapsed += Time.fixedDeltaTime / Time.timeScale;

        // JointMotor is a struct, so this is a copy that must be assigned back to the hinge joint
        // before the changes take effect.
        JointMotor motor = m_flip.gameObject.hingeJoint.motor;

        motor.force = m_savedForce;

        float delta = m_strength;
        float x = ComputeCurrentNormalizedAngle();
        // The stroke curve scales the strength by how far the flipper has travelled.
        delta *= m_fd_func.GetValue(x, null);

        if (!m_state)
        {
            // The release curve scales the force only while the button is up.
            delta *= m_ftd_func.GetValue(m_elapsed, null);
        }

        // Sign is positive for type 0 pressed, and it flips for the other type and again on
        // release, then the result is halved; e.g. type 1, released, saved force 100 and delta 2
        // gives 100*2*-1*-1*0.5 = 100.
        signed_force = m_savedForce * delta;

        signed_force *= (m_type == 0 ? 1 : -1);
        signed_force *= (m_state ? 1 : -1);
        signed_force *= .5f;
    
        // Target velocity accumulates rather than being set, ramping from the zero SetState
        // leaves; the motor force takes the magnitude, so direction lives only in tv.
        tv += (signed_force) * Time.fixedDeltaTime / Time.timeScale;
        motor.targetVelocity = tv;
        motor.force = Mathf.Abs(signed_force);

        m_flip.gameObject.hingeJoint.motor = motor;
    }





	public override	void	SetState(bool b)
	{
        // Volume depends on where the flipper is: a press is louder the nearer r is to 0, and a
        // release is louder the nearer r is to 1.
        float r = ComputeCurrentNormalizedAngle();
		float volume = 1;
		if(m_flip != null)
        {
            volume = !b ? r : (1-r);
        }
		// For example, a press at r = 0.2 gives 0.5 + 0.5*0.8 = 0.9. Any r above 0.85 gives 0.02,
		// whether pressed or released.
		volume = r > 0.85f ? 0.02f : 0.5f + 0.5f * volume;
		if(b && m_audioOn != null)
		{
			m_audioOn.volume = volume;
		}
		if(!b && m_audioOff != null)
		{	
			m_audioOff.volume = volume;
		}

		// m_state, which is read below, is whatever it holds after this base call.
		base.SetState(b);

                if (m_flip == null)
                {

                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Flip unset!!!! " + gameObject.name, 5);
            return;
                }

                // Resets the timer and tv so that FixedUpdate's release curve and velocity ramp
                // start from zero for this press or release.
                m_elapsed = 0.0f;
                m_flip.rigidbody.mass = Global.Physics.g_FlipperWeight;

				JointMotor motor = m_flip.gameObject.hingeJoint.motor;
				m_flip.rigidbody.centerOfMass = new Vector3(0, 0, 0);
				motor.targetVelocity = Global.Physics.g_FlipperSpeedTargetMultiplier;
				motor.targetVelocity *= m_type == 0 ? 1 : -1;
                
				// A press scales by strength and a release by -0.75, so the return is driven the
				// opposite way; e.g. multiplier 10, type 1 and strength 5, pressed, gives -50.
				motor.targetVelocity *= m_state ? m_strength : (-.75f);
				m_savedTargetVelocity = motor.targetVelocity;
				motor.force = m_strength * Global.Physics.g_GeneralForceMultiplier	* Global.Physics.g_FlipperForceMultiplier;
				tv = 0.0f;
				// FixedUpdate works from this force, not from the value it last wrote to the
				// motor.
				m_savedForce = motor.force;

				m_flip.gameObject.hingeJoint.motor = motor;
	}


	private void InitCurves()
	{
		// Curves are looked up by name from FunctionManager.
		m_ft_func  = FunctionManager.GetFunction("Flipper Force/Time");
		m_ftd_func = FunctionManager.GetFunction("Flipper Down Force/Time");
		m_fd_func  = FunctionManager.GetFunction("Flipper Force/Stroke");
	}
}
