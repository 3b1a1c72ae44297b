/*
 * Central audio helpers: a lazily built table of named default clips, nine music channels hosted
 * on the TRANSLITE object, and one-shot sound playback. TryFindAudioClip looks up every clip,
 * first under the scene object SOUNDS and then in the DefaultSounds resources folder.
 * SetDefaultSound and all the Play methods go through it. PlayMusic or StopMusic creates the music
 * channels on first use, and later calls reuse them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Global
{
	public static class Sound
	{



		// One set of default sounds for each Translite.
		static Dictionary<string,AudioClip> s_defaultSounds = null;

		/// <summary>
		/// Returns false when no clip is found, leaving the table unchanged. Otherwise it returns
		/// whether name was already registered, so a first registration also returns false.
		/// </summary>
		public static bool SetDefaultSound(string name, string soundName)
		{
			if(s_defaultSounds == null)
			{
				s_defaultSounds = new Dictionary<string,AudioClip>();
			}
			bool alreadyExists = s_defaultSounds.ContainsKey(name);

			AudioClip clip = TryFindAudioClip(soundName);

			if(clip == null)
			{
				return false;
			}

			if(alreadyExists == false)
			{
				s_defaultSounds.Add(name,clip);
			}
			else
			{
				// The replaced clip is destroyed once no entry uses it, so any source still holding it loses its audio.
				// If the same clip is set again, it is kept.
				AudioClip oldClip = s_defaultSounds[name];
				s_defaultSounds[name] = clip;
				if(oldClip != clip && !s_defaultSounds.ContainsValue(oldClip))
				{
					UnityEngine.Object.Destroy(oldClip);
				}
			}
			
			return alreadyExists;
		}

		/// <summary>
		/// Returns null both before any default has been set and for unknown names.
		/// </summary>
		public static AudioClip GetDefaultSound(string name)
		{
			if(s_defaultSounds == null)
			{
				return null;
			}

			if(s_defaultSounds.ContainsKey(name))
			{
				return s_defaultSounds[name];
			}
			return null;

		}

		/// <summary>
		/// Several names share the solenoid clip, which is why SetDefaultSound checks ContainsValue
		/// before destroying a replaced clip.
		/// </summary>
		public static void InitDefaultSounds () 
		{
			SetDefaultSound("BallVsRubber","rubber");
			SetDefaultSound("BallVsMetal","metalhit");
			SetDefaultSound("BallVsPlastic","collide9");
			SetDefaultSound("BallVsPlayfield","glass_hit");
			SetDefaultSound("BallRolling","ballrolling");
			SetDefaultSound("SolenoidOn","solenoid");
			SetDefaultSound("BumperOn","bumper2");
			SetDefaultSound("DiverterOn","diverter");
			SetDefaultSound("SlingshotOn","slingshot2");
			SetDefaultSound("SpindiskOn","solenoid");
			SetDefaultSound("AutoPlungerOn","solenoid");
			SetDefaultSound("FlipperOn","flipperup");
			SetDefaultSound("FlipperOff","flipperdown");
			SetDefaultSound("DropTargetResetOn","solenoid");
			SetDefaultSound("KickerOn","solenoid");
			SetDefaultSound("KickerIn","scoopenter");
			SetDefaultSound("KickerOut","scoopexit");
			SetDefaultSound("KnockerOn","knocker");
			SetDefaultSound("PopUpOn","popup");
			SetDefaultSound("PoweredGateOn","solenoid");
			SetDefaultSound("PoweredGateOff","solenoid2");
			SetDefaultSound("EMReelSpin","reelclick");
			SetDefaultSound("SubwaySolenoidRelease","solenoid");
		}


		/// <summary>
		/// A scene object SOUNDS/&lt;name&gt; is used when its clip has a positive length. A
		/// zero-length clip only produces a warning, and the resource DefaultSounds/&lt;name&gt; is
		/// loaded instead, which gives null when it does not exist.
		/// </summary>
		public static AudioClip TryFindAudioClip(string clipName)
		{
			GameObject gObj = GameObject.Find("SOUNDS/"+clipName);
			if((gObj != null) && (gObj.audio != null) && (gObj.audio.clip != null))
			{
				if(gObj.audio.clip.length > 0)
				{
					return gObj.audio.clip;
				}
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Need to reload Sound: "+clipName,5);
			}

			return Resources.Load("DefaultSounds/" + clipName) as AudioClip;
		}

		public static AudioSource AddAudioSourceToObject(GameObject o)
		{
			AudioSource source = o.AddComponent<AudioSource>();
			source.spread = 360;
			source.minDistance = 1500;
			source.maxDistance = 5000;
			return source;
		}

		static List<MusicPlayer> g_musicChanels;



		static void CheckMusicsInitialization()
		{
			if(g_musicChanels == null)
			{
				// All nine MusicPlayer components go on the one TRANSLITE object, so valid channel
				// numbers are 0 to 8.
				g_musicChanels = new List<MusicPlayer>(9);
				for(int i =0;i<9;i++)
					g_musicChanels.Add(GameObject.Find("TRANSLITE").AddComponent<MusicPlayer>());

			}
		}

		public static void PlayMusic(int chanel, string musicName,bool repeat = true, float volume = 1f, int startDelay = 0)
		{
			CheckMusicsInitialization();
			AudioClip clip = TryFindAudioClip(musicName);
			if(clip != null)
			{
				g_musicChanels[chanel].SetClip(clip);
				g_musicChanels[chanel].SetVolume(volume);
				g_musicChanels[chanel].SetLoop(repeat);
				// startDelay is in milliseconds, so 1500 becomes a 1.5 second delay. A missing
				// clip leaves the channel untouched.
				g_musicChanels[chanel].PlayDelayed(startDelay * 0.001f); 
			}
		}

		public static void EffectMusic(int chanel,MusicEffect effect, float volume = 1f, int time = 0)
		{
			// Unlike PlayMusic and StopMusic, this does not create the channels, so one of those
			// must have run first.
			g_musicChanels[chanel].SetEffect(effect, volume, time);
		}

		public static void StopMusic(int chanel = 0)
		{
			CheckMusicsInitialization();
			try
			{
				// An out-of-range channel throws here, and the exception is ignored.
				g_musicChanels[chanel].Stop();
			}
			catch{}
		}


		public static void PlaySound(string soundName, float volume = 1f)
		{
			// Plays a one-shot at the TRANSLITE position through PlayClipAtPoint, without using
			// any music channel.
			PlaySoundAt(soundName,GameObject.Find("TRANSLITE").transform.position,volume);
		}

		public static void PlaySoundAt(string soundName, Vector3 position, float volume = 1f)
		{
			AudioClip clip = TryFindAudioClip(soundName);
			if(clip != null)
			{
				AudioSource.PlayClipAtPoint(clip,position,volume);
			}
		}
	}

}
