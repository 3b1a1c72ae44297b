/*
 * Wraps one hidden AudioSource per component and animates its volume over real time. SetEffect
 * either applies an immediate change or starts a linear fade. Update advances the fade each frame
 * while audio is playing, then pauses or stops the source when a fade-out effect finishes.
 */
using UnityEngine;



public class MusicPlayer : MonoBehaviour 
{
	AudioSource m_audio;
	float m_startingVolume = 1.0f;
	float m_targetVolume = 1.0f;
	float m_initialPitch;
	float m_animationTime = 1.0f;
	MusicEffect m_currentEffect;
	float m_animationElapsed = 0.0f;
	bool m_fading = false;

	void Awake () 
	{
		m_audio = Global.Sound.AddAudioSourceToObject(gameObject);
		m_audio.hideFlags = HideFlags.HideAndDontSave;
	}

	public void SetClip (AudioClip clip) 
	{
		m_audio.clip = clip;
	}

	public void SetVolume (float volume)
	{
		m_audio.volume = volume;
	}

	public void SetLoop (bool loop = true) 
	{
		m_audio.loop = loop;
	}

	public void Play () 
	{
		m_audio.Stop();
		m_audio.Play();
	}

	public void Stop () 
	{
		m_audio.Stop();
	}

	public void PlayDelayed(float delay)
	{
		m_audio.PlayDelayed(delay);
	}

	public void SetEffect (MusicEffect effect, float volume = 1.0f, int time = 0)
	{
		m_currentEffect = effect;
		m_startingVolume = m_audio.volume;

		switch (effect)
		{
		case MusicEffect.SetVolume:
			SetVolume(volume);
			break;
		case MusicEffect.FadeVolume:
			StartFadingVolume(m_audio.volume,volume,time);
			break;
		case MusicEffect.PlayAndFadeIn:
			StartFadingVolume(0f,volume,time);
			m_audio.Play();
			break;
		case MusicEffect.FadeOutAndPause:
			StartFadingVolume(m_audio.volume,volume,time);
			break;
		case MusicEffect.FadeOutAndStop:
			StartFadingVolume(m_audio.volume,volume,time);
			break;
		case MusicEffect.Pause:
			m_audio.Pause();
			break;
		case MusicEffect.ResumePlaying:
			if(!m_audio.isPlaying)
			{
				m_audio.Play();
			}
			SetVolume(volume);
			break;
		case MusicEffect.SetFrequency:
			// For SetFrequency, the time argument is a percentage pitch: 150 gives pitch 1.5.
			m_audio.pitch = time * 0.01f;
			SetVolume(volume);
			break;
		}
	}

	void StartFadingVolume (float start, float target, float time)
	{
		// time is in milliseconds, so 2000 makes a two-second fade.
		m_animationTime = time*0.001f;
		m_animationElapsed = 0;

		m_startingVolume = start;
		m_targetVolume = target;

		m_fading = true;
	}

	void Update () 
	{
		// While the source is paused or stopped the fade does not advance, so it picks up where it
		// left off.
		if(!m_fading || !m_audio.isPlaying) 
		{
			return;
		}

		// Dividing by timeScale makes fades run in real time. While timeScale is 0 the fade waits.
		m_animationElapsed += (Time.timeScale > 0f) ? Time.deltaTime / Time.timeScale : 0f;

		// Linear interpolation: fading from 1 to 0 over 2 s gives 0.75 after 0.5 s. Past the end,
		// the value is set to the target below, and a zero duration finishes on the first playing
		// frame.
		float value = m_startingVolume + (m_targetVolume-m_startingVolume) * m_animationElapsed/m_animationTime;

		if(m_animationElapsed >= m_animationTime)
		{
			m_fading = false;
			value = m_targetVolume;
			if(m_currentEffect == MusicEffect.FadeOutAndPause)
			{
				m_audio.Pause();
			}
			else if(m_currentEffect == MusicEffect.FadeOutAndStop)
			{
				m_audio.Stop();
			}
			m_currentEffect = MusicEffect.None;
		}







		SetVolume(value);
	}
}
