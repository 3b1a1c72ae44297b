// Stand-in for the engine (UnityEngine.dll): legacy animations and curves; states hold their values (time does not run), curves evaluate for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Animation keeps its states in a list searched by name: AddClip creates or refills a state,
	/// Play and Stop only change its enabled flag, weight and time, and AnimationCurve keeps its
	/// keys sorted by time and blends the two keys around the time asked.
	/// </summary>
	public enum WrapMode { Once = 1, Loop = 2, Default = 0, PingPong = 4, ClampForever = 8, Clamp = 1 }

	public partial class Animation
	{
		List<AnimationState> m_states = new List<AnimationState>();

		// A copied component gets its own states.
		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_states = m_states.ConvertAll(s => s.Copy());
		}

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in m_states) if (s.name == name) return s; return null; }
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("Animation.AddClip: the clip is null."); return; }
			AnimationState s = this[newName];
			if (s == null) { s = new AnimationState(); m_states.Add(s); }
			s.Set(clip, newName, this);
		}
		// Plays the state, stopping the others of its layer.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in m_states)
				if (o != s && o.layer == s.layer) o.enabled = false;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		/// <summary>
		/// Unlike Unity, which fades the state in over 0.3 seconds by default, this switches at
		/// once, exactly as Play does.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		// Nothing is posed: sampling has no effect.
		public void Sample() { }
	}

	public partial class AnimationState
	{
		WrapMode m_wrapMode;

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		internal void Set(AnimationClip clip, string name, Animation owner)
		{
			this.clip = clip;
			this.name = name;
			m_wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public int layer { get; set; }
		public float length { get { return clip == null ? 0 : clip.length; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
	}

	public partial class AnimationClip
	{
		// One curve a (path, type, property).
		readonly Dictionary<string, AnimationCurve> m_curves = new Dictionary<string, AnimationCurve>();

		public AnimationClip() { name = ""; }

		public WrapMode wrapMode { get; set; }
		// The time of the last key over all curves.
		public float length
		{
			get
			{
				float l = 0;
				foreach (AnimationCurve c in m_curves.Values)
				{
					Keyframe[] k = c.keys;
					if (k.Length > 0) l = Math.Max(l, k[k.Length - 1].time);
				}
				return l;
			}
		}

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			string key = relativePath + "|" + (type == null ? "" : type.Name) + "|" + propertyName;
			if (curve == null) m_curves.Remove(key);
			else m_curves[key] = curve;
		}
	}

	public partial class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
			Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
		}
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set { m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); }
		}
		// Cubic Hermite between the keys around time, with the keys' tangents; outside the keys the
		// end values hold (the default wrap modes).
		public float Evaluate(float time)
		{
			int n = m_keys.Length;
			if (n == 0) return 0;
			if (n == 1) return m_keys[0].value;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time > m_keys[i + 1].time) i++;
			Keyframe a = m_keys[i], b = m_keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return time < b.time ? a.value : b.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));
		}
	}
}
