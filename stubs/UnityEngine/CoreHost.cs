// Stand-in for the engine (UnityEngine.dll): the frame loop (messages, coroutines, Invoke, Destroy, level loading), Time, and the host side for the start program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public sealed partial class WaitForSeconds
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed partial class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeTime;
		internal int m_yieldFrame;
		internal bool m_done;

		internal Coroutine() { }
	}

	public partial class AsyncOperation
	{
		/// <summary>
		/// In this stub isDone starts true, so a coroutine that yields an AsyncOperation resumes at
		/// its next Update pass; in Unity it becomes true only when the operation has finished.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}

	public static class Time
	{
		/// <summary>
		/// Each frame the clock moves by this fixed sixtieth of a second, whatever the wall clock
		/// did; in Unity, deltaTime follows measured frame time. At timeScale 1 and the default
		/// 0.02 fixed step, this gives about five FixedUpdate calls every six frames.
		/// </summary>
		internal const float k_frameStep = 1f / 60f;
		internal static float s_time, s_fixedTime, s_deltaTime, s_timeSinceLevelLoad, s_realtime;
		internal static int s_frameCount;
		internal static bool s_inFixed;
		static float s_timeScale = 1f;
		static float s_fixedDeltaTime = 0.02f;
		static float s_maximumDeltaTime = 1f / 3f;

		public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixed ? s_fixedDeltaTime : s_deltaTime; } }
		public static float timeSinceLevelLoad { get { return s_timeSinceLevelLoad; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Mathf.Max(0f, value); }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = Mathf.Max(0.0001f, value); }
		}

		public static float maximumDeltaTime
		{
			get { return s_maximumDeltaTime; }
			set { s_maximumDeltaTime = Mathf.Max(value, s_fixedDeltaTime); }
		}

		internal static void Reset()
		{
			s_time = s_fixedTime = s_deltaTime = s_timeSinceLevelLoad = s_realtime = 0f;
			s_frameCount = 0;
			s_inFixed = false;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			s_maximumDeltaTime = 1f / 3f;
		}

		/// <summary>A new frame: the clock moves by one fixed frame step, scaled.</summary>
		internal static void Advance()
		{
			s_frameCount++;
			// realtimeSinceStartup grows by the same fixed step here and is not scaled, unlike
			// Unity, where it follows the wall clock.
			s_realtime += k_frameStep;
			s_deltaTime = Mathf.Min(k_frameStep, s_maximumDeltaTime) * s_timeScale;
			s_time += s_deltaTime;
			s_timeSinceLevelLoad += s_deltaTime;
		}
	}

	/// <summary>
	/// The engine's side for the start program and tests: levels, the frame loop, keys, the mouse
	/// and the object tree.
	/// </summary>
	public static class Host
	{
		sealed class Level
		{
			public string m_name;
			public Action m_build;
		}

		sealed class PendingDestroy
		{
			public Object m_obj;
			public float m_due;
		}

		sealed class InvokeCall
		{
			public MonoBehaviour m_owner;
			public string m_name;
			public float m_due;
			public float m_rate;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly SortedDictionary<int, Level> s_levels = new SortedDictionary<int, Level>();
		static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<int, bool>> s_loads = new List<KeyValuePair<int, bool>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static bool s_quitRequested;
		static bool s_quit;
		internal static string s_loadedLevelName = string.Empty;

		/// <summary>The arguments given to Start.</summary>
		public static string[] CommandLine { get; private set; } = new string[0];

		// ---- Host API ----

		/// <summary>Registers the code that creates the objects of a level.</summary>
		public static void RegisterLevel(int index, string name, Action build)
		{
			s_levels[index] = new Level { m_name = name, m_build = build };
		}

		/// <summary>Sets the data folder and command line, resets the clock and loads level 0.</summary>
		public static void Start(string appFolder, string[] args)
		{
			Application.s_dataPath = appFolder.TrimEnd('/', '\\') + "/Player_Data";
			CommandLine = args ?? new string[0];
			Time.Reset();
			s_quit = s_quitRequested = false;
			DoLoad(0, false, false);
		}

		/// <summary>Runs one frame; false once the application has quit.</summary>
		public static bool Step()
		{
			if (s_quit)
				return false;
			Time.Advance();
			Input.BeginFrame();
			RunStarts();
			float fdt = Time.fixedDeltaTime;
			while (Time.s_fixedTime + fdt <= Time.s_time)
			{
				Time.s_fixedTime += fdt;
				Time.s_inFixed = true;
				try
				{
					Broadcast("FixedUpdate");
					RunCoroutines(2);
				}
				finally
				{
					Time.s_inFixed = false;
				}
			}
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(1);
			Broadcast("LateUpdate");
			try
			{
				HostGUI.DoOnGUI();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			RunCoroutines(3);
			EndFrame();
			return !s_quit;
		}

		/// <summary>A key pressed or released: seen by Input on the next frame, and by OnGUI.</summary>
		public static void Key(KeyCode key, bool down)
		{
			Input.Queue(key, down);
			HostGUI.QueueKey(key, down);
		}

		/// <summary>
		/// The pointer moved to (x, y) in screen pixels from the bottom left, then, when button is 0 or more,
		/// that button pressed or released: seen by Input on the next frame, and by OnGUI in that frame.
		/// </summary>
		public static void Mouse(float x, float y, int button, bool down)
		{
			Input.MoveMouse(new Vector3(x, y, 0f));
			if (button >= 0)
				Input.Queue(KeyCode.Mouse0 + button, down);
			HostGUI.QueueMouse(new Vector2(x, y), button, down);
		}

		/// <summary>
		/// The hierarchy below the object at path (or of every root), one line an object, indented
		/// by depth: name [components], "(inactive)" when the object itself is inactive.
		/// </summary>
		public static string Tree(string path)
		{
			StringBuilder sb = new StringBuilder();
			if (string.IsNullOrEmpty(path))
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && go.m_transform.m_parent == null)
						TreeLines(sb, go.m_transform, 0);
				}
			}
			else
			{
				GameObject go = FindAny(path);
				if (go == null)
					return "no object at " + path;
				TreeLines(sb, go.m_transform, 0);
			}
			return sb.ToString().TrimEnd('\n');
		}

		static void TreeLines(StringBuilder sb, Transform t, int depth)
		{
			sb.Append(' ', depth * 2).Append(t.m_gameObject.name).Append(" [");
			bool first = true;
			foreach (Component c in t.m_gameObject.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				if (!first)
					sb.Append(", ");
				sb.Append(c.GetType().Name);
				first = false;
			}
			sb.Append(']');
			// A camera's view is what the code computes with it: its world position, angles and viewport.
			Camera cam = t.m_gameObject.GetComponent<Camera>();
			if (cam != null)
			{
				Rect r = cam.pixelRect;
				sb.Append(" at ").Append(Vec(t.position)).Append(" angles ").Append(Vec(t.eulerAngles));
				sb.Append(" rect ").Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r.x, r.y, r.width, r.height));
			}
			if (!t.m_gameObject.m_activeSelf)
				sb.Append(" (inactive)");
			sb.Append('\n');
			foreach (Transform c in t.m_children)
				TreeLines(sb, c, depth + 1);
		}

		static string Vec(Vector3 v)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
		}

		/// <summary>The object at a "/" path from a root, active or not.</summary>
		static GameObject FindAny(string path)
		{
			GameObject found = GameObject.Find(path);
			if (found != null)
				return found;
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || go.m_transform.m_parent != null || go.name != parts[0])
					continue;
				Transform t = parts.Length > 1 ? go.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.m_transform;
				if (t != null)
					return t.m_gameObject;
			}
			return null;
		}

		/// <summary>The enabled, started behaviours on active objects, in creation order.</summary>
		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in s_behaviours)
			{
				if (!b.m_destroyed && b.m_started && b.m_enabled && b.m_gameObject.activeInHierarchy)
					list.Add(b);
			}
			return list;
		}

		/// <summary>Calls a message on a behaviour; false when it has no such method.</summary>
		internal static bool Call(MonoBehaviour b, string message) { return Call(b, message, null, false); }

		internal static bool Call(MonoBehaviour b, string message, object arg) { return Call(b, message, arg, true); }

		static bool Call(MonoBehaviour b, string message, object arg, bool hasArg)
		{
			if (ReferenceEquals(b, null) || b.m_destroyed)
				return false;
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null)
				return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				if (hasArg && (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)))
					args = new object[] { arg };
				else
					args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try
			{
				object r = m.Invoke(b, args);
				IEnumerator e = r as IEnumerator;
				if (e != null && b.m_gameObject.activeInHierarchy)
					StartCoroutine(b, e, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		/// <summary>A method taking no argument or one, by name, public or not, declared on the type or a base.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_methods.TryGetValue(type, out byName))
				s_methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						if (found == null || m.GetParameters().Length < found.GetParameters().Length)
							found = m;
					}
				}
			}
			byName[name] = found;
			return found;
		}

		/// <summary>The component type named so, in any loaded assembly (full name first, then class name).</summary>
		internal static Type ResolveType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found))
				return found;
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly a in asms)
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					found = t;
					break;
				}
			}
			if (found == null)
			{
				foreach (Assembly a in asms)
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
						{
							found = t;
							break;
						}
					}
					if (found != null)
						break;
				}
			}
			if (found != null)
				s_types[name] = found;
			return found;
		}

		// ---- Objects ----

		internal static void Register(GameObject go) { s_objects.Add(go); }

		/// <summary>Registers a copied hierarchy, then wakes its behaviours as the engine does after Instantiate.</summary>
		internal static void RegisterClone(GameObject root)
		{
			List<Transform> all = Subtree(root.m_transform);
			foreach (Transform t in all)
			{
				s_objects.Add(t.m_gameObject);
				foreach (Component c in t.m_gameObject.m_components)
				{
					if (c is MonoBehaviour)
						s_behaviours.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform t in all)
			{
				if (!t.m_gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.m_gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_awoken)
						Wake(mb);
				}
			}
		}

		/// <summary>The transform and all below it, depth first.</summary>
		internal static List<Transform> Subtree(Transform root)
		{
			List<Transform> list = new List<Transform>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(Transform t, List<Transform> list)
		{
			list.Add(t);
			foreach (Transform c in t.m_children)
				AddSubtree(c, list);
		}

		/// <summary>Awake, then OnEnable when enabled, on an active object.</summary>
		internal static void Wake(MonoBehaviour mb)
		{
			mb.m_awoken = true;
			Call(mb, "Awake");
			if (!mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
				Call(mb, "OnEnable");
		}

		/// <summary>Sends Awake/OnEnable or OnDisable below an object whose activeInHierarchy may have changed.</summary>
		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive)
				return;
			List<GameObject> touched = new List<GameObject>();
			CollectActive(go.m_transform, touched, true);
			foreach (GameObject o in touched)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed)
						continue;
					if (now)
					{
						if (!mb.m_awoken)
							Wake(mb);
						else if (mb.m_enabled)
							Call(mb, "OnEnable");
					}
					else
					{
						if (mb.m_awoken && mb.m_enabled)
							Call(mb, "OnDisable");
						StopCoroutines(mb, null);
					}
				}
			}
		}

		// The object and those below it whose own flags are set (those that follow the root's state).
		static void CollectActive(Transform t, List<GameObject> list, bool root)
		{
			if (!root && !t.m_gameObject.m_activeSelf)
				return;
			list.Add(t.m_gameObject);
			foreach (Transform c in t.m_children)
				CollectActive(c, list, false);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroys.Add(new PendingDestroy { m_obj = obj, m_due = Time.s_time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
				DestroyGameObject(go);
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(comp);
			}
			else
				obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = Subtree(go.m_transform);
			List<GameObject> active = new List<GameObject>();
			if (go.activeInHierarchy)
				CollectActive(go.m_transform, active, true);
			foreach (GameObject o in active)
			{
				foreach (Component c in o.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && mb.m_awoken && mb.m_enabled)
						Call(mb, "OnDisable");
				}
			}
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && mb.m_awoken)
						Call(mb, "OnDestroy");
				}
			}
			Transform p = go.m_transform.m_parent;
			if (p != null)
				p.m_children.Remove(go.m_transform);
			foreach (Transform t in all)
			{
				GameObject o = t.m_gameObject;
				o.m_destroyed = true;
				foreach (Component c in o.m_components)
				{
					c.m_destroyed = true;
					if (c is MonoBehaviour)
						s_behaviours.Remove((MonoBehaviour)c);
				}
				s_objects.Remove(o);
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_awoken)
			{
				if (mb.m_enabled && mb.m_gameObject.activeInHierarchy)
					Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
			if (mb != null)
				s_behaviours.Remove(mb);
		}

		/// <summary>Sends a message to every behaviour of one object; returns how many had it.</summary>
		internal static int SendTo(GameObject go, string message, object arg)
		{
			int n = 0;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Call(mb, message, arg, arg != null))
					n++;
			}
			return n;
		}

		// ---- The frame ----

		static bool Runs(MonoBehaviour b)
		{
			return !b.m_destroyed && b.m_started && b.m_enabled && b.m_gameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_awoken && !b.m_started && b.m_enabled && b.m_gameObject.activeInHierarchy)
				{
					b.m_started = true;
					Call(b, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (Runs(b))
					Call(b, message);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_name = name };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (co.m_owner == owner && (name == null || co.m_name == name))
					co.m_done = true;
			}
		}

		// Runs the coroutine until its next yield, entering nested routines at once.
		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_done = true;
					return;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
						co.m_done = true;
					continue;
				}
				object cur = top.Current;
				IEnumerator nested = cur as IEnumerator;
				if (nested != null)
				{
					co.m_stack.Push(nested);
					continue;
				}
				co.m_wait = cur;
				co.m_yieldFrame = Time.s_frameCount;
				WaitForSeconds w = cur as WaitForSeconds;
				if (w != null)
					co.m_resumeTime = Time.s_time + w.m_Seconds;
				return;
			}
		}

		// pass 1: after Update; 2: after each FixedUpdate; 3: at the end of the frame.
		static void RunCoroutines(int pass)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
				{
					co.m_done = true;
					continue;
				}
				object w = co.m_wait;
				bool go;
				if (w is WaitForFixedUpdate)
					go = pass == 2;
				else if (w is WaitForEndOfFrame)
					go = pass == 3;
				else if (pass != 1 || co.m_yieldFrame >= Time.s_frameCount)
					go = false;
				else if (w is WaitForSeconds)
					go = Time.s_time >= co.m_resumeTime;
				else if (w is Coroutine)
					go = ((Coroutine)w).m_done;
				else if (w is WWW)
					go = ((WWW)w).isDone;
				else if (w is AsyncOperation)
					go = ((AsyncOperation)w).isDone;
				else
					go = true;
				if (go)
					Advance(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			if (FindMethod(owner.GetType(), name) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			s_invokes.Add(new InvokeCall { m_owner = owner, m_name = name, m_due = Time.s_time + time, m_rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			s_invokes.RemoveAll(c => c.m_owner == owner && (name == null || c.m_name == name));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_invokes.Exists(c => c.m_owner == owner && (name == null || c.m_name == name));
		}

		// Calls the due Invoke timers; a repeating one is called as many times as its rate fits.
		static void RunInvokes()
		{
			foreach (InvokeCall c in s_invokes.ToArray())
			{
				int guard = 0;
				while (s_invokes.Contains(c) && c.m_due <= Time.s_time)
				{
					if (c.m_owner.m_destroyed)
					{
						s_invokes.Remove(c);
						break;
					}
					if (c.m_rate > 0f)
						c.m_due += c.m_rate;
					else if (c.m_rate == 0f)
						c.m_due = Time.s_time + 1e-6f;
					else
						s_invokes.Remove(c);
					Call(c.m_owner, c.m_name);
					if (++guard >= 1000 || c.m_rate == 0f)
						break;
				}
			}
		}

		static void EndFrame()
		{
			// Objects that OnDisable/OnDestroy destroy in turn go in this same pass, as in the engine.
			for (bool again = true; again; )
			{
				again = false;
				foreach (PendingDestroy d in s_destroys.ToArray())
				{
					if (d.m_due <= Time.s_time)
					{
						s_destroys.Remove(d);
						DestroyNow(d.m_obj);
						again = true;
					}
				}
			}
			while (s_loads.Count > 0)
			{
				KeyValuePair<int, bool> l = s_loads[0];
				s_loads.RemoveAt(0);
				DoLoad(l.Key, l.Value, true);
			}
			if (s_quitRequested && !s_quit)
			{
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!b.m_destroyed && b.m_awoken)
						Call(b, "OnApplicationQuit");
				}
				PlayerPrefs.Save();
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && go.m_transform.m_parent == null)
						DestroyNow(go);
				}
				s_quit = true;
			}
		}

		// ---- Levels ----

		internal static int LevelIndex(string name)
		{
			foreach (KeyValuePair<int, Level> l in s_levels)
			{
				if (l.Value.m_name == name)
					return l.Key;
			}
			return -1;
		}

		/// <summary>Asks for a level to be loaded at the end of the frame.</summary>
		internal static bool QueueLoad(int index, string label, bool additive)
		{
			if (!s_levels.ContainsKey(index))
			{
				Debug.LogError("Level '" + label + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_loads.Add(new KeyValuePair<int, bool>(index, additive));
			return true;
		}

		static void DoLoad(int index, bool additive, bool notify)
		{
			Level level;
			if (!s_levels.TryGetValue(index, out level))
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
						DestroyNow(go);
				}
				s_loadedLevelName = level.m_name;
				Time.s_timeSinceLevelLoad = 0f;
			}
			try
			{
				if (level.m_build != null)
					level.m_build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (notify)
			{
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!b.m_destroyed && b.m_awoken && b.m_enabled && b.m_gameObject.activeInHierarchy)
						Call(b, "OnLevelWasLoaded", index);
				}
			}
		}

		internal static void RequestQuit() { s_quitRequested = true; }
	}
}
