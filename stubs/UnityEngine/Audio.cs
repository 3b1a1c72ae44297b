// Stand-in for the engine (UnityEngine.dll): audio sources, clips and the listener; nothing sounds, but playback time runs.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Holds its values and keeps the play position on the engine clock: isPlaying turns false when a
	/// clip that does not loop reaches its end, as the engine's does. Audio runs in real time, so the
	/// clock is Time.realtimeSinceStartup, not scaled time.
	/// </summary>
	public partial class AudioSource
	{
		AudioClip m_clip;
		float m_pitch = 1f;
		bool m_playing;
		bool m_paused;
		// Clock time at which the clip position was m_startPos (later than now while a delay runs).
		float m_startClock;
		float m_startPos;

		public float volume = 1f;
		public bool loop = false;
		public bool playOnAwake = true;
		public float spread = 0f;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		/// <summary>A copy does not carry on its original's playback.</summary>
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_playing = false;
			m_paused = false;
			m_startPos = 0f;
		}

		static float Clock { get { return Time.realtimeSinceStartup; } }

		float ClipLength { get { return m_clip != null ? m_clip.length : 0f; } }

		/// <summary>
		/// How far into the clip playback is, not wrapped for loops.
		/// </summary>
		float Position()
		{
			if (!m_playing || m_paused)
				return m_startPos;
			float elapsed = Clock - m_startClock;
			return elapsed <= 0f ? m_startPos : m_startPos + elapsed * m_pitch;
		}

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float pitch
		{
			get { return m_pitch; }
			set
			{
				// Rebase so the time already played keeps its old rate.
				if (m_playing && !m_paused && Clock > m_startClock)
				{
					m_startPos = Position();
					m_startClock = Clock;
				}
				m_pitch = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused)
					return false;
				if (loop)
					return true;
				return Position() < ClipLength || Clock < m_startClock;
			}
		}

		/// <summary>
		/// Resumes a paused clip where it was paused, as the engine's does; otherwise restarts it.
		/// </summary>
		public void Play()
		{
			if (m_playing && m_paused)
			{
				m_paused = false;
				m_startClock = Clock;
				return;
			}
			PlayDelayed(0f);
		}

		/// <summary>
		/// Restarts the clip from its beginning after the delay in seconds. Without a clip nothing
		/// plays.
		/// </summary>
		public void PlayDelayed(float delay)
		{
			m_paused = false;
			m_startPos = 0f;
			m_playing = m_clip != null;
			m_startClock = Clock + Mathf.Max(0f, delay);
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_startPos = 0f;
		}

		public void Pause()
		{
			if (!m_playing || m_paused)
				return;
			m_startPos = Position();
			m_paused = true;
		}

		/// <summary>
		/// One-shots play beside the source's own clip and leave its state alone.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }

		/// <summary>
		/// As the engine does: a "One shot audio" object at the point, playing the clip, destroyed when
		/// the clip ends.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}
	}

	public partial class AudioListener
	{
		public static float volume = 1f;
	}

	/// <summary>
	/// A clip's sound data is not kept; its format and length are read from the file's header.
	/// </summary>
	public partial class AudioClip
	{
		internal int m_samples;
		internal int m_frequency;
		internal int m_channels;

		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }

		/// <summary>
		/// Reads the clip's format from a WAV (RIFF fmt/data chunks) or Ogg Vorbis (identification
		/// header and last page's granule position) file. Other formats, and files that cannot be
		/// read, give a clip of length 0. The clip is named after the file.
		/// </summary>
		internal static AudioClip LoadFile(string path)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(path);
			try
			{
				byte[] data = File.ReadAllBytes(path);
				if (!clip.ReadWav(data))
					clip.ReadOgg(data);
			}
			catch (Exception e)
			{
				Debug.LogWarning("AudioClip: cannot read " + path + ": " + e.Message);
			}
			return clip;
		}

		bool ReadWav(byte[] d)
		{
			if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
				return false;
			int blockAlign = 0;
			int pos = 12;
			while (pos + 8 <= d.Length)
			{
				string id = Encoding.ASCII.GetString(d, pos, 4);
				int size = BitConverter.ToInt32(d, pos + 4);
				int body = pos + 8;
				if (id == "fmt " && body + 16 <= d.Length)
				{
					m_channels = BitConverter.ToInt16(d, body + 2);
					m_frequency = BitConverter.ToInt32(d, body + 4);
					blockAlign = BitConverter.ToInt16(d, body + 12);
				}
				else if (id == "data")
				{
					// A truncated file holds fewer bytes than the chunk says.
					int bytes = Math.Min(size, d.Length - body);
					if (size < 0) bytes = d.Length - body;
					if (blockAlign > 0)
						m_samples = bytes / blockAlign;
					return true;
				}
				if (size < 0)
					break;
				pos = body + size + (size & 1);
			}
			return true;
		}

		bool ReadOgg(byte[] d)
		{
			if (d.Length < 58 || Encoding.ASCII.GetString(d, 0, 4) != "OggS")
				return false;
			// First page: one segment holding the Vorbis identification header.
			int segments = d[26];
			int packet = 27 + segments;
			if (packet + 16 > d.Length || d[packet] != 1 || Encoding.ASCII.GetString(d, packet + 1, 6) != "vorbis")
				return false;
			m_channels = d[packet + 11];
			m_frequency = BitConverter.ToInt32(d, packet + 12);
			// The last page's granule position is the stream's sample count.
			for (int p = d.Length - 27; p >= 0; p--)
			{
				if (d[p] == 'O' && d[p + 1] == 'g' && d[p + 2] == 'g' && d[p + 3] == 'S' && d[p + 4] == 0)
				{
					long granule = BitConverter.ToInt64(d, p + 6);
					if (granule >= 0)
					{
						m_samples = (int)Math.Min(granule, int.MaxValue);
						break;
					}
				}
			}
			return true;
		}
	}
}
