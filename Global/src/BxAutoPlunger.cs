using System;
using UnityEngine;

/// <summary>
/// Thrower type solenoid for bigger pin
/// </summary>
public class BxAutoPlunger : BxSolenoid
{
    /// <summary>
    /// Supplies the launch strength used by Kick.
    /// </summary>
    protected FP_AutoPlunger m_autoplung;

    /// <summary>
    /// The ball currently touching the plunger, or null; a kick only happens while this is set.
    /// </summary>
    protected Rigidbody ball;

	// Init
    public override void Start()
    {
        // base.Start turns the plunger off before the component lookup, so that first
        // SetState(false) cannot kick.
        base.Start();
        m_autoplung = (FP_AutoPlunger) gameObject.GetComponent("FP_AutoPlunger");
		m_soundOn = Global.Sound.GetDefaultSound("AutoPlungerOn");
		m_soundOff = Global.Sound.GetDefaultSound("AutoPlungerOff");
    }

	/// <summary>
    /// Detects Ball Contact
    /// </summary>
    public virtual void OnCollisionEnter(Collision other)
	{
        // A ball is recognised only by "ball" appearing in its object name, in any case.
        if (other.gameObject.name.ToLower().Contains("ball"))
            ball = other.rigidbody;
	}

	/// <summary>
    /// Detects Ball Contact
    /// </summary>
    public virtual void OnCollisionExit(Collision other)
	{
		// Leaving contact clears the ball, so turning on with no ball touching does nothing.
		if (other.gameObject.name.ToLower().Contains("ball"))
            ball = null;
	}

	/// <summary>
    /// Detects Ball Contact
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name.ToLower().Contains("ball"))
			ball = other.rigidbody;
	}

	/// <summary>
    /// Detects Ball Contact
    /// </summary>
    public virtual void OnTriggerExit(Collider other)
	{
		if (other.gameObject.name.ToLower().Contains("ball"))
			ball = null;
	}

    /// <summary>
    /// Kick the ball
    /// </summary>
    private void Kick()
    {
        /* Note:
         * isKinematic is set true so that we can offset the rotation before updating phyiscal properties */
		ball.isKinematic = true;
        // Aligns the ball with the plunger while it is kinematic, so the rotation is not fought by
        // the physics step.
        ball.gameObject.transform.rotation = this.gameObject.transform.rotation;
        ball.isKinematic = false;
		
		// The impulse is along world -Z, scaled by the plunger strength and both global force
		// multipliers.
		ball.AddForce(new Vector3(0, 0, -m_autoplung.strength * Global.Physics.g_AutoPlungerForceMultiplier * Global.Physics.g_GeneralForceMultiplier), ForceMode.Impulse);
    }

    /// <summary>
    /// Set State. Make sure a kickback is kicked when kickback is on
    /// </summary>
    /// <param name="b">new state</param>
    public override void SetState(bool b)
    {
        // Set the state first so linked objects are notified even when there is no ball to kick.
        base.SetState(b);
        // Uses the requested b, not the inverted stored state, so an inverted plunger still kicks
        // when turned on.
        if (b && ball != null)
        {
            Kick();
            Utils.U3DP_Debug(Utils.DebugType.Log, "Kicking kickback", 10);
        }
    }
}
