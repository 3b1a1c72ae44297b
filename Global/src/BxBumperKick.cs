/*
 * Bumper solenoid that acts when switched on: it plays the ring animation forward and schedules it
 * to reverse, pushes the object last recorded by the BxBasicSwitch on this object away from the
 * bumper, and optionally flashes the cap lamp. Start finds the ring beside this object under the
 * parent and reads strength, flash flag and solenoid sound from the FP_Bumper on the parent,
 * falling back to default sounds.
 */
using UnityEngine;

public class BxBumperKick : BxSolenoid
{
    public FP_Bumper fpImport;

	public static bool s_AutoKickBumperMode = false;
	protected GameObject	m_modl;
    protected Animation m_anim;
    public float m_strength = 4;
	
	//
	private float				m_manualAnimationState; // [0-1]
	private float				m_manualAnimationDownTime = .1f;
	private float				m_manualAnimationUpTime = .1f;
	public	float				m_manualAnimationTravel = 40;
	private bool				m_animate;

	private GameObject m_ring;
	private Vector3 m_ringInitPos;

    public bool m_flashWhenHit = false;

	protected BxBasicSwitch m_switch;
	
	// ------------------------------------------------------
	public BxBumperKick() : base()
	{
	}

	/// Called only if active
    public override void	Start()
	{
		base.Start();

		m_modl = gameObject;
		if(m_modl != null)
		{
			// The ring is found by name under the parent, not under this object.
			m_ring = m_modl.transform.parent.FindChild("ring").gameObject;
			m_ringInitPos = m_ring.transform.position;

			if(m_ring != null)
				m_anim = m_ring.transform.FindChild("ring_animated").animation;
		}

		 // The bumper data sits on the parent object.
		 fpImport = (FP_Bumper)gameObject.transform.parent.GetComponent("FP_Bumper"); // bumper

        if (fpImport == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_Bumper script for " + gameObject.name, 1);
        }

        m_strength = fpImport.strength;
        m_flashWhenHit = fpImport.flash_when_hit;

		m_soundOn = null;
		if(fpImport.Solenoid_Sound != null)
		{
			m_soundOn = fpImport.Solenoid_Sound.clip;
		}

		// An imported clip of zero length counts as missing.
		if(m_soundOn == null || m_soundOn.length == 0)
		{
			m_soundOn = Global.Sound.GetDefaultSound("BumperOn");
		}

		m_soundOff = Global.Sound.GetDefaultSound("BumperOff");
		
		m_switch = (BxBasicSwitch)gameObject.GetComponent(typeof(BxBasicSwitch));
	}
	
	//------------------------------------------------------
	void	Update()
	{
	}
	
	void	StartManualAnimation()
	{
		m_ring.transform.position = m_ringInitPos;
        m_manualAnimationState = 0;
		m_animate = true;
	}

	protected void	Kick(GameObject c)
	{
		// get rigidbody
		Rigidbody rb = c.rigidbody;
		if (rb == null)	return;

		Vector3 r = c.transform.position - transform.position;

		Vector3 f;
		
        // The force points from the bumper centre to the object, scaled by strength and two global
        // multipliers; e.g. an object 3 units along x, strength 4 and both multipliers 1 gives
        // (4,0,0).
        f = r.normalized * m_strength;
        f *= Global.Physics.g_BumperKickForceMultiplier * Global.Physics.g_GeneralForceMultiplier;
        
        // The vertical component is negated, so an object above the centre is pushed downward
        // rather than up.
        f.y = -f.y;
		
        c.rigidbody.AddForce(f);
	}

    public override void SetState(bool b)
    {
        base.SetState(b);

        if (b)       // kick only when on
        {
            if(m_anim != null)
            {
                // Plays forward: ClampForever holds the last frame, while a positive speed and
                // time 0 restart the animation.
                m_anim["anim"].wrapMode = WrapMode.ClampForever;
                if (m_anim["anim"].speed < 0) m_anim["anim"].speed *= -1.0f;
                m_anim["anim"].time = 0;
                m_anim.CrossFade("anim");
                // In game time the delay is 0.125 times timeScale, which is always 0.125 real
                // seconds.
                Invoke("RewindAnim", 0.25f * Time.timeScale * 0.5f);
            }

		    // Kicks whatever object the switch last recorded; the switch sets m_Collided to null
		    // when contact ends.
		    if (m_switch != null && m_switch.m_Collided != null)
		    {
			    Kick(m_switch.m_Collided);
		    }

            if (m_flashWhenHit) {
                try
                {
                    // The lamp is the BxBumperLamp on the "cap" object under the parent. A missing
                    // cap or lamp throws, and the flash is then skipped.
                    BxBumperLamp bumperLamp = transform.parent.FindChild("cap").gameObject.GetComponent<BxBumperLamp>();
                    bumperLamp.AutoLight();
                }
                catch { /* Do nothing ... */ }
            }
        }

        else
        {
        }
    }

    void RewindAnim()
    {
        if (m_anim != null)
        {
            // Plays in reverse, once, from the last frame back to the start.
            m_anim["anim"].wrapMode = WrapMode.Once;
            if (m_anim["anim"].speed > 0) m_anim["anim"].speed *= -1.0f;
            m_anim["anim"].time = m_anim["anim"].length;
            m_anim.CrossFade("anim");
        }
    }
}
