/*
 * Base for solenoid-driven parts: plays an on or off sound when its state is set. It uses two
 * separate audio sources so the two clips can overlap. Subclasses may replace the default clips
 * after calling Start.
 */
using UnityEngine;

public class BxSolenoid : BxActivable {

	public bool m_disableSound = false;		// Allow to disable on demand sound for this solenoid

	public AudioClip 	m_soundOn;
	public AudioClip 	m_soundOff;

	public AudioSource	m_audioOn;
	public AudioSource	m_audioOff;

	public bool m_soundActivationOnSwapOnly = true;

	// Use this for initialization
	public override void Start () {
		base.Start();

		m_audioOn = Global.Sound.AddAudioSourceToObject(this.gameObject);
		m_audioOff = Global.Sound.AddAudioSourceToObject(this.gameObject);
		m_soundOn = Global.Sound.GetDefaultSound("SolenoidOn");
		m_soundOff = Global.Sound.GetDefaultSound("SolenoidOff");


	}

	public override void SetState( bool b ) {

		// Compared before base.SetState runs, so it records whether this call changes the state.
		bool changed = (b != m_state);

		base.SetState(b);

		if ( m_state == true )
		{
			// Reduces to: play on every call when swap-only is off, otherwise only on a change.
			if( !m_soundActivationOnSwapOnly ||  (m_soundActivationOnSwapOnly && changed) )
			{
				if( !m_disableSound && m_soundOn != null ) {
					m_audioOn.clip = m_soundOn;
					m_audioOn.Play();
				}
			}

		}
		else
		{
			if( !m_soundActivationOnSwapOnly ||  (m_soundActivationOnSwapOnly && changed) )
			{
				if( !m_disableSound && m_soundOff != null) {
					m_audioOff.clip = m_soundOff;
					m_audioOff.Play();
				}
			}
		}


	}



}
