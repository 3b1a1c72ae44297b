using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Solenoid simulator for a kicking ball to another element of the playfield
/// </summary>
public class BxKicker : BxSolenoid
{
    /// <summary>
    /// Internal structure for the animation path of a ball exiting a kicker
    /// </summary>
    protected class ReleaseAnimation
    {
        public GameObject b;
        public float t;
    }
    
    // scripts that model the behavior of a kicker
    public FP_Kicker fpImport;

    // model of the kicker 3D object
    protected GameObject m_modl;
    // animation of the kicking element
    protected Animation m_anim;
    // type of kicker
    public Int32 m_type;
    // kicking strength
    public float m_strength =  4.0f;
    // duration to eject the ball
    public float m_releaseTime = 0.25f;
    // List of balls exiting the kicker and the corresponding path
    protected List<ReleaseAnimation> m_balls = new List<ReleaseAnimation>();

    public override void Start()
    {
        // retrieve the model of the kicker
        base.Start();

        m_modl = gameObject;
        // load the anim of the kicker
        if (m_modl != null) 
        {
            // Assumes the kicker has at least one child; GetChild(0) throws otherwise.
            m_anim = m_modl.transform.GetChild(0).animation;
        }

        // Retrieve the needed behavior scripts of the component
        fpImport = (FP_Kicker)gameObject.GetComponent("FP_Kicker");
        if (fpImport == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate Kicker script for " + gameObject.name, 1);
        }

        // Update the internal parameters of the kicker
        m_strength = fpImport.Strength + 1;
        m_type = fpImport.KickerType;

        // Load the sound to start the kicking movement
        m_soundOn = null;
        m_soundOn = fpImport.SolenoidSound != null ? fpImport.SolenoidSound.clip : null;

        if (m_soundOn == null)
            m_soundOn = Global.Sound.GetDefaultSound("KickerOn");
        m_soundOff = Global.Sound.GetDefaultSound("KickerOff");
    }
    
    protected void Update()
    {
        // animate the balls
        List<ReleaseAnimation> cleanup = new List<ReleaseAnimation>();
        for (Int32 i = 0; i < m_balls.Count; ++i)
        {
            ReleaseAnimation b = m_balls[i];

            // local time animation
            float t = Time.timeScale > 0.0f ? b.t + Time.deltaTime * m_strength / (m_releaseTime * Time.timeScale) : b.t;
            switch (m_type)
            {
                case 0: // Horizontal kicker
                    // First half moves the ball from one ball scale above the kicker down to half
                    // a scale below it, with physics and collisions off.
                    if (t < 0.5f)
                    {
                        Vector3 p0 = gameObject.transform.position
                            + m_modl.transform.rotation * new Vector3(0, 1, 0) * b.b.transform.localScale.x;
                        Vector3 p1 = gameObject.transform.position
                            + m_modl.transform.rotation * new Vector3(0, -1, 0) * b.b.transform.localScale.x * 0.5f;

                        b.b.rigidbody.isKinematic = true;
                        b.b.collider.enabled = false;
                        b.b.transform.position = p0 + (p1 - p0) * (t / 0.5f);
                    }
                    else if (t < 1.0f)
                    {
                        Vector3 p0 = gameObject.transform.position
                            + m_modl.transform.rotation * new Vector3(0, -1, 0) * b.b.transform.localScale.x * 0.5f;
                        Vector3 p1 = p0 + m_modl.transform.rotation * new Vector3(0, 0, 1) * 30.0f;

                        b.b.rigidbody.isKinematic = true;
                        b.b.collider.enabled = false;
                        b.b.transform.position = p0 + (p1 - p0) * ((t - 0.5f) / 0.5f);
                    }
                    else if(t > 1.0f)
                    {
                        Vector3 p0 = gameObject.transform.position
                            + m_modl.transform.rotation * new Vector3(0, -1, 0) * b.b.transform.localScale.x * 0.5f;
                        Vector3 p1 = p0 + m_modl.transform.rotation * new Vector3(0, 0, 1) * 30.0f;

                        // Switch from kinematic to classic object mode to simulate force impulsion
                        b.b.rigidbody.isKinematic = true; 
                        b.b.rigidbody.rotation = m_modl.transform.rotation;
                        b.b.rigidbody.position = p1;
                        b.b.rigidbody.isKinematic = false;
                        b.b.collider.enabled = true;
                        b.b.rigidbody.velocity = Vector3.zero;
                        // Impulse is applied in the ball's local frame after aligning its rotation
                        // with the kicker, so it points along the kicker's forward axis.
                        b.b.rigidbody.AddRelativeForce(new Vector3(0, 0, 1).normalized 
                            * Global.Physics.g_OrientedKickerForceMultiplier * Global.Physics.g_GeneralForceMultiplier
                            * (m_strength - 1) * b.b.rigidbody.mass);       
                        cleanup.Add(b);
                    }
                    break;
                case 1: // Cup type, nothing to animate: the ball is kicked out along the kicker's forward axis at once
                    b.b.rigidbody.rotation = m_modl.transform.rotation;
                    b.b.rigidbody.isKinematic = false;
                    b.b.collider.enabled = true;
                    b.b.rigidbody.velocity = Vector3.zero;
                    b.b.rigidbody.AddRelativeForce(new Vector3(0, 0, 1)
                        * Global.Physics.g_OrientedKickerForceMultiplier * Global.Physics.g_GeneralForceMultiplier
                        * (m_strength - 1) * b.b.rigidbody.mass);
                    cleanup.Add(b);
                    break;
                case 2: // Vertical kicker (pop up eject)
                    if (t < 1.0f)
                    {
                        Vector3 p0 = gameObject.transform.position 
                            + m_modl.transform.rotation * new Vector3(0, 1, 0) * b.b.transform.localScale.x;
                        Vector3 p1 = gameObject.transform.position 
                            + m_modl.transform.rotation * new Vector3(0, -1, 0) * b.b.transform.localScale.x * 0.5f;

                        b.b.rigidbody.isKinematic = true;
                        b.b.collider.enabled = false;
                        b.b.transform.position = p0 + (p1 - p0) * t;
                    }
                    else if(t > 1.0f)
                    {
                        Vector3 p1 = gameObject.transform.position
                            + m_modl.transform.rotation * new Vector3(0, -1, 0) * b.b.transform.localScale.x * 0.5f;
                        // Switch from kinematic to classic object mode to simulate force impulsion
                        b.b.rigidbody.isKinematic = true;
                        b.b.rigidbody.rotation = m_modl.transform.rotation;
                        b.b.rigidbody.position = p1;
                        b.b.rigidbody.isKinematic = false;
                        b.b.rigidbody.velocity = Vector3.zero;
                        b.b.rigidbody.angularVelocity = Vector3.zero;
                        b.b.collider.enabled = true;
                        // The vertical kick uses (m_strength + 3) and zeroes angular velocity so
                        // any leftover spin does not skew the eject.
                        b.b.rigidbody.AddRelativeForce(new Vector3(0, -1f, 0f).normalized 
                            * Global.Physics.g_VerticalKickerForceMultiplier * Global.Physics.g_GeneralForceMultiplier
                            * (m_strength + 3) * b.b.rigidbody.mass);      
                        cleanup.Add(b);
                    }
                    break;
                default:
                    break;
            }
            // Update time signal to animate the next time
            b.t = t;
        }

        // Remove ended animations
        for (Int32 i = cleanup.Count - 1; i >= 0; --i )
        {
            // Removal waits until after the loop so the list is not changed while it is being
            // walked.
            m_balls.Remove(cleanup[i]);
        }
    }

    /// <summary>
    /// Override late update to avoid putting balls into the kicker
    /// </summary>
    void LateUpdate()
    {

    }

    /// <summary>
    /// Create a new ball and position it above the kicker
    /// </summary>
    /// <returns></returns> New ball created
    public GameObject CreateBall()
    {
        GameObject b = Utils.CreateBall();
        b.transform.position = gameObject.transform.position;
        return b;
    }


    /// <summary>
    /// Kicking function that can be called as a callback on switch K - Dirty
    /// </summary>
    /// <param name="b"></param> the ball to kick
    public void EjectBall(GameObject b = null)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Eject ball", 10);
        // Rewind the animation of the kicker to let time to capture a ball
        if (m_anim != null) m_anim.Rewind("anim");

        // With no ball given, a new one is created at the kicker, so each call with null adds a
        // ball.
        if (b == null) b = CreateBall();
        // Check if ball is already added and register to the list of ball to animate
        bool alreadyPresent = false;
        foreach (ReleaseAnimation ba in m_balls)
        {
            if (ba.b == b)
                alreadyPresent = true;
        }
        // A ball already being ejected keeps its current progress instead of being restarted.
        if (!alreadyPresent)
        {
            ReleaseAnimation ba = new ReleaseAnimation();
            // Turning the collider off right away keeps the ball from hitting the kicker before
            // Update takes it over.
            b.collider.enabled = false;
            ba.b = b;
            ba.t = 0.0f;
            m_balls.Add(ba);
        }

        // Start the animation if present
        if(m_anim != null)
            m_anim.Play("anim");
    }
        

}
