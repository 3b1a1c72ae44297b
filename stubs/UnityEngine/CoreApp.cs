// Stand-in for the engine (UnityEngine.dll): Application, Input, Screen, PlayerPrefs, Resources, Debug, WWW and asset bundles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	/// <summary>The engine's key codes, with the engine's names and numbers.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		DoubleQuote = 34,
		Hash = 35,
		Dollar = 36,
		Ampersand = 38,
		Quote = 39,
		LeftParen = 40,
		RightParen = 41,
		Asterisk = 42,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		Colon = 58,
		Semicolon = 59,
		Less = 60,
		Equals = 61,
		Greater = 62,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Caret = 94,
		Underscore = 95,
		BackQuote = 96,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		KeypadEquals = 272,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		F13 = 294,
		F14 = 295,
		F15 = 296,
		Numlock = 300,
		CapsLock = 301,
		ScrollLock = 302,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightCommand = 309,
		RightApple = 309,
		LeftCommand = 310,
		LeftApple = 310,
		LeftWindows = 311,
		RightWindows = 312,
		AltGr = 313,
		Help = 315,
		Print = 316,
		SysReq = 317,
		Break = 318,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349,
		Joystick1Button0 = 350,
		Joystick1Button1 = 351,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353,
		Joystick1Button4 = 354,
		Joystick1Button5 = 355,
		Joystick1Button6 = 356,
		Joystick1Button7 = 357,
		Joystick1Button8 = 358,
		Joystick1Button9 = 359,
		Joystick1Button10 = 360,
		Joystick1Button11 = 361,
		Joystick1Button12 = 362,
		Joystick1Button13 = 363,
		Joystick1Button14 = 364,
		Joystick1Button15 = 365,
		Joystick1Button16 = 366,
		Joystick1Button17 = 367,
		Joystick1Button18 = 368,
		Joystick1Button19 = 369,
		Joystick2Button0 = 370,
		Joystick2Button1 = 371,
		Joystick2Button2 = 372,
		Joystick2Button3 = 373,
		Joystick2Button4 = 374,
		Joystick2Button5 = 375,
		Joystick2Button6 = 376,
		Joystick2Button7 = 377,
		Joystick2Button8 = 378,
		Joystick2Button9 = 379,
		Joystick2Button10 = 380,
		Joystick2Button11 = 381,
		Joystick2Button12 = 382,
		Joystick2Button13 = 383,
		Joystick2Button14 = 384,
		Joystick2Button15 = 385,
		Joystick2Button16 = 386,
		Joystick2Button17 = 387,
		Joystick2Button18 = 388,
		Joystick2Button19 = 389,
		Joystick3Button0 = 390,
		Joystick3Button1 = 391,
		Joystick3Button2 = 392,
		Joystick3Button3 = 393,
		Joystick3Button4 = 394,
		Joystick3Button5 = 395,
		Joystick3Button6 = 396,
		Joystick3Button7 = 397,
		Joystick3Button8 = 398,
		Joystick3Button9 = 399,
		Joystick3Button10 = 400,
		Joystick3Button11 = 401,
		Joystick3Button12 = 402,
		Joystick3Button13 = 403,
		Joystick3Button14 = 404,
		Joystick3Button15 = 405,
		Joystick3Button16 = 406,
		Joystick3Button17 = 407,
		Joystick3Button18 = 408,
		Joystick3Button19 = 409,
		Joystick4Button0 = 410,
		Joystick4Button1 = 411,
		Joystick4Button2 = 412,
		Joystick4Button3 = 413,
		Joystick4Button4 = 414,
		Joystick4Button5 = 415,
		Joystick4Button6 = 416,
		Joystick4Button7 = 417,
		Joystick4Button8 = 418,
		Joystick4Button9 = 419,
		Joystick4Button10 = 420,
		Joystick4Button11 = 421,
		Joystick4Button12 = 422,
		Joystick4Button13 = 423,
		Joystick4Button14 = 424,
		Joystick4Button15 = 425,
		Joystick4Button16 = 426,
		Joystick4Button17 = 427,
		Joystick4Button18 = 428,
		Joystick4Button19 = 429,	}

	public sealed class Application
	{
		internal static string s_dataPath = Path.GetFullPath("Player_Data");

		public static string dataPath { get { return s_dataPath; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static string loadedLevelName { get { return Host.s_loadedLevelName; } }

		/// <summary>Quits at the end of the frame, after OnApplicationQuit.</summary>
		public static void Quit() { Host.RequestQuit(); }

		// A level is loaded at the end of the frame.
		public static void LoadLevel(int index) { Host.QueueLoad(index, index.ToString(), false); }
		public static void LoadLevelAdditive(string name) { Host.QueueLoad(Host.LevelIndex(name), name, true); }
	}

	/// <summary>The keyboard, the mouse buttons (as Mouse0..Mouse6) and the pointer, fed by the host between frames.</summary>
	public sealed class Input
	{
		static readonly List<KeyValuePair<KeyCode, bool>> s_queue = new List<KeyValuePair<KeyCode, bool>>();
		internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static Vector3 s_mouse, s_mouseNext, s_mouseDelta;

		internal static void Queue(KeyCode key, bool down) { s_queue.Add(new KeyValuePair<KeyCode, bool>(key, down)); }

		internal static void MoveMouse(Vector3 position) { s_mouseNext = position; }

		internal static void BeginFrame()
		{
			s_mouseDelta = s_mouseNext - s_mouse;
			s_mouse = s_mouseNext;
			s_down.Clear();
			s_up.Clear();
			foreach (KeyValuePair<KeyCode, bool> k in s_queue)
			{
				if (k.Value)
				{
					if (s_held.Add(k.Key))
						s_down.Add(k.Key);
				}
				else if (s_held.Remove(k.Key))
					s_up.Add(k.Key);
			}
			s_queue.Clear();
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// <summary>
		/// "Mouse X"/"Mouse Y" as the default input settings have them: the pointer's movement over this frame
		/// times their sensitivity, 0.1; the other axes (joystick) have no device here and stay at 0.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse X")
				return s_mouseDelta.x * 0.1f;
			return axisName == "Mouse Y" ? s_mouseDelta.y * 0.1f : 0f;
		}

		/// <summary>The pointer in screen pixels, from the bottom left corner.</summary>
		public static Vector3 mousePosition { get { return s_mouse; } }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	/// <summary>A window of 1024x768 that is never shown.</summary>
	public sealed class Screen
	{
		static int s_width = 1024, s_height = 768;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get; set; }

		public static Resolution[] resolutions
		{
			get
			{
				int[,] modes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1920, 1080 } };
				Resolution[] r = new Resolution[modes.GetLength(0)];
				for (int i = 0; i < r.Length; i++)
					r[i] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = 60 };
				return r;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}

	public sealed class SystemInfo
	{
		/// <summary>Nothing is rendered, so there are no image effects.</summary>
		public static bool supportsImageEffects { get { return false; } }
	}

	/// <summary>Preferences kept in &lt;app&gt;/PlayerPrefs.xml: read at first use, written by Save and on quit.</summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs;

		static string FilePath { get { return Path.Combine(Path.GetDirectoryName(Application.dataPath), "PlayerPrefs.xml"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_prefs == null)
				{
					s_prefs = new Dictionary<string, object>();
					try
					{
						if (File.Exists(FilePath))
						{
							XmlDocument doc = new XmlDocument();
							doc.Load(FilePath);
							foreach (XmlElement e in doc.DocumentElement.SelectNodes("pref"))
							{
								string type = e.GetAttribute("type"), key = e.GetAttribute("name"), v = e.InnerText;
								if (type == "int")
									s_prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
								else if (type == "float")
									s_prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
								else
									s_prefs[key] = v;
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
					}
				}
				return s_prefs;
			}
		}

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? string.Empty; }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void Save()
		{
			if (s_prefs == null)
				return;
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("PlayerPrefs");
				doc.AppendChild(root);
				foreach (KeyValuePair<string, object> kv in s_prefs)
				{
					XmlElement e = doc.CreateElement("pref");
					e.SetAttribute("name", kv.Key);
					e.SetAttribute("type", kv.Value is int ? "int" : kv.Value is float ? "float" : "string");
					e.InnerText = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
					root.AppendChild(e);
				}
				doc.Save(FilePath);
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message);
			}
		}
	}

	/// <summary>
	/// Loads from Player_Data/Resources: images as Texture2D, .txt/.xml/.bytes as TextAsset, .wav/.ogg
	/// as AudioClip. The engine's own asset kinds, which it can't parse, are blank placeholders given
	/// by their extension: .mat a Material (Diffuse), .shader the Shader its header names (else its file),
	/// .physicMaterial a PhysicMaterial, .cubemap a 1x1 Cubemap, .guiskin a GUISkin whose custom
	/// styles are the file's lines (one name a line), .prefab a template object outside the scene
	/// (Instantiate copies it) whose lines are "tag NAME" or a component type to add. Lines starting
	/// with # are comments. Each object is named after its file. Names match without regard to case;
	/// a path with no such file gives null. The same path gives the same object each time.
	/// </summary>
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		static readonly string[] s_exts = { ".png", ".jpg", ".jpeg", ".txt", ".xml", ".bytes", ".wav", ".ogg",
			".mat", ".shader", ".physicMaterial", ".cubemap", ".guiskin", ".prefab" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string key = path.Replace('\\', '/').ToLowerInvariant();
			Object o;
			if (!s_loaded.TryGetValue(key, out o) || o == null)
			{
				o = LoadFile(key);
				s_loaded[key] = o;
			}
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static Object LoadFile(string key)
		{
			string dir = Path.Combine(Application.dataPath, "Resources");
			string[] parts = key.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = FindEntry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
				if (dir == null)
					return null;
			}
			if (!Directory.Exists(dir))
				return null;
			string[] files = Directory.GetFiles(dir);
			foreach (string ext in s_exts)
			{
				string f = FindEntry(files, parts[parts.Length - 1] + ext);
				if (f == null)
					continue;
				Object o;
				if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
					o = Texture2D.LoadImageFile(f);
				else if (ext == ".wav" || ext == ".ogg")
					o = AudioClip.LoadFile(f);
				else if (ext == ".bytes")
					o = new TextAsset(File.ReadAllBytes(f));
				else if (ext == ".mat")
					o = new Material(Shader.Find("Diffuse"));
				else if (ext == ".shader")
					return Shader.Find(ShaderName(f));
				else if (ext == ".physicMaterial")
					o = new PhysicMaterial();
				else if (ext == ".cubemap")
					o = new Cubemap(1, TextureFormat.ARGB32, false);
				else if (ext == ".guiskin")
					o = LoadSkin(f);
				else if (ext == ".prefab")
					o = LoadPrefab(f);
				else
					o = new TextAsset(File.ReadAllText(f));
				if (o != null)
					o.name = Path.GetFileNameWithoutExtension(f);
				return o;
			}
			return null;
		}

		// A shader asset is named by its ShaderLab header, `Shader "NAME" {`; a placeholder without one by its file.
		static string ShaderName(string file)
		{
			foreach (string l in Lines(file))
			{
				if (l.StartsWith("Shader \"") && l.IndexOf('"', 8) > 8)
					return l.Substring(8, l.IndexOf('"', 8) - 8);
			}
			return Path.GetFileNameWithoutExtension(file);
		}

		static List<string> Lines(string file)
		{
			List<string> lines = new List<string>();
			foreach (string l in File.ReadAllLines(file))
			{
				if (l.Trim().Length > 0 && !l.Trim().StartsWith("#"))
					lines.Add(l.Trim());
			}
			return lines;
		}

		static GUISkin LoadSkin(string file)
		{
			GUISkin skin = new GUISkin();
			List<GUIStyle> styles = new List<GUIStyle>();
			foreach (string l in Lines(file))
			{
				GUIStyle s = new GUIStyle();
				s.name = l;
				styles.Add(s);
			}
			skin.customStyles = styles.ToArray();
			return skin;
		}

		// An asset, not a scene object: unregistered, so nothing finds or updates it; its copies are.
		// Its components are engine ones (a script's Awake would run on the template).
		static GameObject LoadPrefab(string file)
		{
			GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file), false);
			foreach (string l in Lines(file))
			{
				if (l.StartsWith("tag "))
					go.tag = l.Substring(4).Trim();
				else
					go.AddComponent(l);
			}
			return go;
		}

		static string FindEntry(string[] entries, string name)
		{
			foreach (string e in entries)
			{
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
					return e;
			}
			return null;
		}
	}

	/// <summary>Logs to stdout (Log) and stderr (warnings, errors, exceptions); nothing is drawn.</summary>
	public sealed class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	/// <summary>
	/// Reads file:// URLs at once (isDone is false on its first look only). Other URLs and missing files set
	/// error. Asset bundles (.upt) are the engine's own format and cannot be read: assetBundle
	/// stays null and error says so.
	/// </summary>
	public sealed partial class WWW
	{
		string m_path;
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			if (url == null || !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				m_error = "Unsupported URL (only file:// is read here): " + url;
				return;
			}
			m_path = url.Substring(7);
			if (m_path.Length > 2 && m_path[0] == '/' && m_path[2] == ':')
				m_path = m_path.Substring(1);
			try
			{
				m_bytes = File.ReadAllBytes(m_path);
			}
			catch (Exception e)
			{
				m_error = "Couldn't open file " + m_path + ": " + e.Message;
				m_bytes = null;
				return;
			}
			if (m_path.EndsWith(".upt", StringComparison.OrdinalIgnoreCase))
				m_error = "The asset bundle " + m_path + " is in the engine's own format, which this stand-in cannot read";
		}

		public void Dispose() { }

		// The engine reads in the background: the first look at isDone finds the read under way (a
		// loop that yields shows its progress for a frame), every later look finds it done.
		bool m_looked;
		public bool isDone { get { bool done = m_looked; m_looked = true; return done; } }
		public float progress { get { return m_looked ? 1f : 0f; } }
		public string error { get { return m_error; } }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public AssetBundle assetBundle { get { return null; } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_bytes == null || tex == null)
				return;
			if (!tex.LoadImage(m_bytes) && m_error == null)
				m_error = "Cannot decode the image " + m_path;
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (m_bytes == null)
				return null;
			return AudioClip.LoadFile(m_path);
		}
	}

	public partial class AssetBundle
	{
		public Object[] LoadAll() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
