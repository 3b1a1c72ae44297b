using UnityEngine;

public class BxTriggerSwitch : BxBasicSwitch
{

	private Animation m_anim = null;
	private	AudioSource m_soundOn = null;
	private FP_Trigger fpImport = null;
	private float m_animInitSpeed = 1.0f;
	private float m_ballSpeed = 50.0f;

	// Use this for initialization
	public override void Start () {
		base.Start ();

		// The clip named "anim" is required; its base speed is kept so the ball speed can scale it
		// later.
		m_anim = animation;
		// anim not on the parent object, let's look into the child object
		if(m_anim == null && transform.childCount > 0)
		{
			m_anim = transform.GetChild(0).animation;
		}
		if(m_anim == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning,"No animation found for trigger " + gameObject.name,5);
		}
		else
		{
			m_animInitSpeed = m_anim["anim"].speed;
		}

		// If the FP_Trigger is missing, a new AudioSource with the default hit sound is still
		// added.
		fpImport = (FP_Trigger)gameObject.GetComponent ("FP_Trigger");
		if (fpImport == null) {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_Trigger script for " + gameObject.name, 1);
		} 
		else if(fpImport.WhenHit != null)
		{
			m_soundOn = fpImport.WhenHit;
		}

		// no sound playback configured in the editor, let's add one in the object.
		if(m_soundOn == null){
			m_soundOn = gameObject.AddComponent<AudioSource>();

		}
		
		// empty sound
		if(m_soundOn.clip == null)
		{
			m_soundOn.clip = Global.Sound.GetDefaultSound("TriggerSwitchHit");
		}

	}
	public override void OnCollisionEnter (Collision other)
	{

		base.OnCollisionEnter (other);
		// Only colliders with a rigidbody (the ball) play the sound.
		if (other.rigidbody != null) {
			if (m_soundOn != null && m_soundOn.clip != null) {
				m_soundOn.Play ();
			}
		}
	}
	public override void OnTriggerEnter (Collider other)
	{
		base.OnTriggerEnter (other);
		if (other.rigidbody != null) {
			// Kept for the next SetState animation; it stays at the last ball's speed (50 at
			// start).
			m_ballSpeed = other.rigidbody.velocity.magnitude;
			if (m_soundOn != null && m_soundOn.clip != null) {
				m_soundOn.Play ();
			}
			Utils.U3DP_Debug (Utils.DebugType.Log,"ball speed:" + m_ballSpeed + " mm/s",10);
		}
	}
	
	/// <summary>
	/// Sets the state.
	/// Play back animation when true.
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public override void SetState(bool b)
	{
		base.SetState (b);
		if (b == true &&
		    m_anim != null) {
			Utils.U3DP_Debug (Utils.DebugType.Log, "launching anim for switch " + m_slot + "(" + this.name + ")", 10);
			// Animation speed scales with ball speed, e.g. base speed 1 and 200 mm/s gives 2x.
			m_anim["anim"].speed = m_animInitSpeed * m_ballSpeed / 100.0f;
			StartCoroutine(AnimUtils.PlayAnimAndPlayBack (m_anim, 1.0f, "anim"));
		}
	}
}
