/*
 * Gives each pinball ball its physics limits, collision and rolling sounds, and air-ball kicks.
 * Update clamps speed and FixedUpdate damps sudden acceleration; both record peaks in static
 * fields that all balls share. Start fills a static table from material name to hit sound once for
 * all balls, then gives each ball its own pool of audio sources and a looping rolling source. The
 * collision callbacks share two dictionaries keyed by collider: the last contact time, which
 * spaces out hit sounds, and the latest contact point per collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BxBall : MonoBehaviour
{
	/// <summary>
	/// Size of each ball's pool of hit sources; if every source is busy, a new hit makes no sound.
	/// </summary>
	private const int	MAX_AUDIO			= 10;
	
	private AudioSource[]	audio			= new AudioSource[MAX_AUDIO];
	private AudioSource	rolling			= null;
	
	public	AudioClip		m_playFieldHit	= null;
	
	private Dictionary<Collider, float>							m_collisionTime		= new Dictionary<Collider, float>();
	public Dictionary<Collider, List<ContactPoint>> 			m_contacts			= new Dictionary<Collider, List<ContactPoint>>();
	
	private	static bool											m_soundsInitialized = false;
	private	static Dictionary<string, AudioClip>				s_materialCollisionSounds = new Dictionary<string, AudioClip>();
	
	private static AudioClip rollingClip = null;
	
	public static PhysicMaterial g_ballPhysicMaterial = null;
	
	/// <summary>
	/// Static, so these hold the highest speed and acceleration seen across all balls.
	/// </summary>
	public static float s_maxSpeed = 0;
	public static float s_maxAccel = 0;
	
	void Update()
	{
		// Detect speed limit
		float speed = rigidbody.velocity.magnitude;
		
		// A negative limit turns clamping off; otherwise direction is kept and only the magnitude
		// is cut to the limit.
		if (Global.Physics.g_BallSpeedLimit >= 0 && speed > Global.Physics.g_BallSpeedLimit)
		{
			rigidbody.velocity = rigidbody.velocity.normalized * Global.Physics.g_BallSpeedLimit;
		}
	
		speed = rigidbody.velocity.magnitude;
		
		if (speed > s_maxSpeed)
		{
			s_maxSpeed = speed;
		}
	}
	
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;

		// lastVelocity starts at zero, so the first step measures from rest. Example: dt = 0.02
		// and a velocity change of 1 give a = 50.
		Vector3 DeltaV = rigidbody.velocity - lastVelocity;
		Vector3 Accel = DeltaV / dt;
		
		float a = Accel.magnitude;
	
		if (Global.Physics.g_BallAccelLimit >= 0 && a > Global.Physics.g_BallAccelLimit)
		{
			// Pushes against the velocity change; DeltaV / a has length dt, so the push is limit ×
			// dt.
			rigidbody.AddForce (- DeltaV * Global.Physics.g_BallAccelLimit / a, ForceMode.Acceleration);
		}

		Accel = (rigidbody.velocity - lastVelocity) / dt;
		a = Accel.magnitude;
		
		if (a > s_maxAccel)
		{
			s_maxAccel = a;
		}
		
		lastVelocity = rigidbody.velocity;
	}
	
	Vector3 lastVelocity = new Vector3(0, 0, 0);
	
	Color savedColor;
	
	void Start()
	{
		// The material sound table, rolling clip and playfield clip are loaded by whichever ball
		// starts first.
		if (!m_soundsInitialized)
		{
			Collider[] tableCols = GameObject.Find("TABLE").GetComponentsInChildren<Collider>();
			
			foreach (Collider col in tableCols)
			{
				string t_name = CleanPhysicMaterialName(col.material.name);
				string matNameToSoundName = string.Empty;
				
				switch(t_name)
				{
				case "Rubber":
					matNameToSoundName = "BallVsRubber";
					break;
				case "Metal":
					matNameToSoundName = "BallVsMetal";
					break;
				case "Plastic":
					matNameToSoundName = "BallVsPlastic";
					break;
					
				default:
					break;
				}
							
				// Names outside the three known materials are stored too, so each cleaned name is
				// looked up only once.
				if (!s_materialCollisionSounds.ContainsKey(t_name))
				{
					AudioClip  sound = Global.Sound.GetDefaultSound(matNameToSoundName);
					
					Utils.U3DP_Debug(Utils.DebugType.Log, "Loaded " + matNameToSoundName + " for material " + t_name + ":" + (sound == null ? "NOT FOUND!" : sound.name), MAX_AUDIO);
					s_materialCollisionSounds.Add(t_name, sound);
				}
			}
			
			rollingClip = Global.Sound.GetDefaultSound("BallRolling");
			m_playFieldHit	=Global.Sound.GetDefaultSound("BallVsPlayfield");
			
			m_soundsInitialized = true;
			
			savedColor = this.renderer.material.color;
		}
		
		// Each ball gets its own sources, so many balls can play hits at once.
		for (int i = 0; i < MAX_AUDIO; ++i)
		{
			audio[i] = Global.Sound.AddAudioSourceToObject(this.gameObject);
		}
		
		rolling = Global.Sound.AddAudioSourceToObject(this.gameObject);
		
		rolling.clip = rollingClip;
		rolling.loop = true;
		// Starts silent; OnCollisionStay sets the volume from speed.
		rolling.volume = 0;
		
		this.rigidbody.useConeFriction = true;
		
		if (g_ballPhysicMaterial == null)
		{
		    g_ballPhysicMaterial = GameObject.Find("Shop/ball").collider.material;
		}
		
		this.collider.sharedMaterial = g_ballPhysicMaterial;
	}
	
	private string CleanPhysicMaterialName(string name)
	{
		// Example: "Rubber (Instance)" becomes "Rubber " after Replace, then "Rubber" after Trim,
		// matching the table keys.
		return name.Replace("(Clone)", string.Empty).Replace("(Instance)", string.Empty).Trim();
	}
	
	void OnCollisionEnter(Collision other)
	{	
		if (!rolling.isPlaying)
			rolling.Play();
		
		string t_materialName = CleanPhysicMaterialName(other.collider.material.name);
		
		if (t_materialName.Equals("Rubber"))
			ComputeAirBall(other);
		
		
		// A first contact with a collider has no recorded time, so this default lets its sound
		// play.
		float timeFromlastCollision = 100;
		float currentTime = Time.timeSinceLevelLoad;
		
		if (m_collisionTime.ContainsKey(other.collider))
		{
            timeFromlastCollision = currentTime - m_collisionTime[other.collider];
		}
        else
		{
            m_collisionTime.Add(other.collider, Time.timeSinceLevelLoad);
		}
		
        // Time.timeSinceLevelLoad is scaled, so dividing by timeScale measures real seconds.
        // Example: at timeScale 0.5, a 0.02 s gap is 0.04 s real and is skipped.
        if (timeFromlastCollision / Time.timeScale < 50e-3f)
        {
            return;
		}

		m_collisionTime[other.collider] = currentTime;
					  
		AudioClip clip = null;
		
		if (s_materialCollisionSounds.ContainsKey(t_materialName))
			clip	= s_materialCollisionSounds[t_materialName];
		
		// A collider with this name always uses the playfield sound, whatever its material.
		if (other.collider.name.Equals("Phpf"))
			clip = m_playFieldHit;
		
		AudioSource h	= GetFreeSource();
		
		if (h == null)
			return;
           
        h.clip	= clip;
        // Example: a relative speed of 50 gives volume 0.5.
        h.volume	= other.relativeVelocity.magnitude * 0.01f;
		
		if (clip != null)
			h.Play();
	}
	
	void OnCollisionStay(Collision other)
	{
		foreach (ContactPoint c in other.contacts)
		{
			if (!m_contacts.ContainsKey(c.otherCollider))
			{
				m_contacts.Add (c.otherCollider, new List<ContactPoint>());
			}
			else
			{
				// Only the latest contact is kept for each collider. Several contacts with one
				// collider in a single call leave only the last one.
				m_contacts[c.otherCollider].Clear();
			}
			
			m_contacts[c.otherCollider].Add(c);
		}
		
		if (!m_collisionTime.ContainsKey(other.collider))
            m_collisionTime.Add(other.collider, Time.timeSinceLevelLoad);
		
        // Refreshed every frame of contact, so a hit sound after the ball leaves and touches again
        // within 50 ms is skipped.
        m_collisionTime[other.collider]	= Time.timeSinceLevelLoad;
               
        float ballSpeed	= this.rigidbody.velocity.magnitude;

	    if (rolling.isPlaying)
	    {
            rolling.volume	= ballSpeed * 0.1f;
            float t_pitch	= ballSpeed * 0.02f;
			
            // Pitch is kept in [0.5, 1]. Example: a speed of 10 gives volume 1 and a raw pitch of
            // 0.2, raised to 0.5.
            t_pitch	= t_pitch > 1 ? 1 : t_pitch;
            t_pitch	= t_pitch < 0.5f ? 0.5f : t_pitch;
            rolling.pitch	= t_pitch;
	    }
	}
	
	void OnCollisionExit(Collision other)
	{
		try
		{
			m_contacts.Remove(other.collider);
		}
		catch { }
	}
	
	/// <summary>
	/// Returns the first idle hit source, or null if all ten are playing.
	/// </summary>
	AudioSource GetFreeSource()
	{
		foreach (AudioSource a in audio)
		{
			if (!a.isPlaying)
			{
				return a;
			}
		}

		return null;
	}
	
	void ComputeAirBall(Collision c)
	{
		if (!Global.Physics.g_AirBall)
			return;
		
		// Local up of the playfield in world space, so the kick follows the table tilt.
		Vector3 upVect = GameObject.Find("TABLE/Playfield").transform.TransformDirection(0,1,0);
		
		float magnitude = 0;
		
		Vector3 pos = Vector3.zero;
		Vector3 normal = Vector3.zero;
		
		foreach (ContactPoint cp in c.contacts)
		{
			// Sums the relative velocity along each contact normal; this drives the force looked
			// up in g_FunAirBall.
			magnitude += Vector3.Dot(c.relativeVelocity, cp.normal);
			pos += cp.point;
			normal += cp.normal;
		}
		
		// Average contact point, where both forces are applied.
		pos /= c.contacts.Length;
		normal = normal.normalized;
		
		float mg = Global.Physics.g_FunAirBall.GetValue(magnitude, null);
		
		rigidbody.AddForceAtPosition(upVect * mg, pos);
		Debug.DrawLine(pos, pos + upVect * mg * 0.01f, Color.cyan, 2*Time.timeScale);
		
		rigidbody.AddForceAtPosition(- normal * mg * Global.Physics.g_FunAirBall.m_p[2], pos);
		Debug.DrawLine(pos, pos - normal * mg * 0.01f, Color.cyan, 2 * Time.timeScale);
	}
}
