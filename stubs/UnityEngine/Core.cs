// Stand-in for the engine (UnityEngine.dll): objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Mirrors the engine's object model: each game object keeps its components in a list with its
	/// Transform first, and lookups such as Find and FindObjectsOfType scan the registry in
	/// Host.s_objects, skipping destroyed or inactive objects.
	/// </summary>
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;
		/// <summary>
		/// Only the one-type constructor exists here, so m_Type1 and m_Type2 stay null. Unity also
		/// offers constructors for two and three required types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>Compares engine objects by reference (Object overrides ==).</summary>
	internal sealed class RefComparer : IEqualityComparer<object>
	{
		public static readonly RefComparer s_instance = new RefComparer();
		public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
		public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
	}

	public partial class Object
	{
		static int s_nextId;
		internal int m_instanceId = ++s_nextId;
		internal bool m_destroyed;
		string m_name = string.Empty;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public HideFlags hideFlags { get; set; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (other as Object);
		}

		public override int GetHashCode() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Host.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here and anything is destroyed. In Unity it must be
		/// true to destroy an asset.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component)
				go = ((Component)target).gameObject;
			if (!ReferenceEquals(go, null))
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			else
				target.m_dontDestroyOnLoad = true;
		}
		internal bool m_dontDestroyOnLoad;

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>The live objects of that type on active game objects, in creation order.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (!ReferenceEquals(comp, null))
				go = comp.gameObject;
			if (ReferenceEquals(go, null))
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_instanceId = ++s_nextId;
				copy.m_dontDestroyOnLoad = false;
				CopyArrays(copy);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.s_instance);
			List<Component> newComps = new List<Component>();
			GameObject clone = CloneTree(go, null, map, newComps);
			clone.name = go.name + "(Clone)";
			clone.transform.m_localPosition = go.transform.position;
			clone.transform.m_localRotation = go.transform.rotation;
			foreach (KeyValuePair<object, object> kv in map)
			{
				Component src = kv.Key as Component;
				if (src != null && !(src is Transform))
					CopyFields(src, (Component)kv.Value, map);
			}
			Host.RegisterClone(clone);
			if (!ReferenceEquals(comp, null))
				return (Object)map[comp];
			return clone;
		}

		static void CopyArrays(object copy)
		{
			for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Array a = f.GetValue(copy) as Array;
					if (a != null)
						f.SetValue(copy, a.Clone());
				}
			}
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> newComps)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.m_tag = src.m_tag;
			dst.m_layer = src.m_layer;
			dst.m_activeSelf = src.m_activeSelf;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.m_localPosition = st.m_localPosition;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			if (parent != null)
			{
				dt.m_parent = parent;
				parent.m_children.Add(dt);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component n;
				if (c.GetType().Assembly == typeof(Object).Assembly)
				{
					n = (Component)c.MemberwiseClone();
					n.m_instanceId = ++s_nextId;
					CopyArrays(n);
				}
				else
					n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.ResetCloneState(dst);
				if (n is Behaviour)
					((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				dst.m_components.Add(n);
				map[c] = n;
				newComps.Add(n);
			}
			foreach (Transform child in st.m_children)
			{
				if (!child.gameObject.m_destroyed)
					CloneTree(child.gameObject, dt, map, newComps);
			}
			return dst;
		}

		/// <summary>
		/// Copies the fields the engine serializes (public or [SerializeField], not [NonSerialized])
		/// of a script, re-pointing references into the copied hierarchy to their copies.
		/// </summary>
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized)
						continue;
					if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
						continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null)
				return null;
			object m;
			if (v is Object)
				return map.TryGetValue(v, out m) ? m : v;
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < c.Length; i++)
						c.SetValue(Remap(c.GetValue(i), map), i);
				}
				return c;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList c = (IList)Activator.CreateInstance(vt);
				foreach (object e in src)
					c.Add(Remap(e, map));
				return c;
			}
			// Any other value, including an instance of a [Serializable] class, is shared by
			// reference between the original and the copy. Unity copies such serialized class
			// fields by value.
			return v;
		}
	}

	public sealed partial class GameObject
	{
		internal Transform m_transform;
		internal List<Component> m_components = new List<Component>();
		internal string m_tag = "Untagged";
		internal int m_layer;
		internal bool m_activeSelf = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (register)
				Host.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public int layer { get { return m_layer; } set { m_layer = value; } }

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted as a tag here, and null gives "Untagged". Unity throws when
			// the tag is not defined in the project.
			set { m_tag = value ?? "Untagged"; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Host.ActivationChanged(this, was);
		}

		// ---- Finding ----

		/// <summary>
		/// Finds an active object by name, or by a path of names separated by "/" (matched from the
		/// end of the hierarchy; a leading "/" anchors the path at a root).
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			string last = parts[parts.Length - 1];
			foreach (GameObject go in Host.s_objects)
			{
				if (go.m_destroyed || go.name != last || !go.activeInHierarchy)
					continue;
				Transform t = go.m_transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_parent;
					ok = t != null && t.m_gameObject.name == parts[i];
				}
				if (ok && rooted && t.m_parent != null)
					ok = false;
				if (ok)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.s_objects)
			{
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy)
					found.Add(go);
			}
			return found.ToArray();
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type t = Host.ResolveType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: script '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform))
				return m_transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type r in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (r != null && GetComponent(r) == null)
						AddComponent(r);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.ResetCloneState(this);
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Host.s_behaviours.Add(mb);
				if (activeInHierarchy)
					Host.Wake(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>The first component whose class, or a base class, has that name.</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (c.m_destroyed)
					continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
						return c;
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					found.Add(c);
			}
			return found.ToArray();
		}

		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (Transform t in Host.Subtree(m_transform))
			{
				GameObject go = t.m_gameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		// ---- Messages ----

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (Host.SendTo(this, methodName, value) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Primitives ----

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			Mesh mesh = Mesh.Primitive(type);
			mesh.name = type.ToString();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			// A primitive comes with the engine's default material.
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
			switch (type)
			{
				case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
			}
			return go;
		}

		// ---- Shortcuts of the 4.x engine ----

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }
	}

	public partial class Component
	{
		internal GameObject m_gameObject;

		/// <summary>Sets the owner of a new or copied component and clears its engine state.</summary>
		internal virtual void ResetCloneState(GameObject owner)
		{
			m_gameObject = owner;
			m_destroyed = false;
			m_dontDestroyOnLoad = false;
		}

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.m_transform; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(false); }

		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Light light { get { return m_gameObject.light; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public HingeJoint hingeJoint { get { return m_gameObject.hingeJoint; } }
	}

	public partial class Behaviour
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !m_destroyed && mb.m_awoken && m_gameObject.activeInHierarchy)
					Host.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public partial class MonoBehaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		internal override void ResetCloneState(GameObject owner)
		{
			base.ResetCloneState(owner);
			m_awoken = false;
			m_started = false;
		}

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Host.StartCoroutine(this, e, methodName);
		}

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }
	}
}
