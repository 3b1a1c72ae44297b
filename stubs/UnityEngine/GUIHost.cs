// Stand-in for the engine's GUI event loop: runs OnGUI each frame for the keys, the mouse and the drawing, and records what it drew for the start's `screen`, `click` and `set` commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	// One control drawn in a pass (a line of `screen`), and the recorder of the current pass.
	internal sealed class GUIRecord
	{
		internal string m_kind;
		internal string m_text;
		internal string m_value;
		internal bool m_disabled;
		internal Color m_background;
		// Which control it is from frame to frame: the behaviour whose OnGUI drew it, its kind and how
		// many controls of that kind that OnGUI drew before it.
		internal object m_owner;
		internal int m_ordinal;

		sealed class PendingSet
		{
			internal object m_owner;
			internal string m_kind;
			internal int m_ordinal;
			internal string m_value;
		}

		static List<GUIRecord> s_pass = new List<GUIRecord>();
		internal static List<GUIRecord> s_last = new List<GUIRecord>();
		static object s_owner;
		static readonly Dictionary<string, int> s_ordinals = new Dictionary<string, int>();
		internal static readonly List<string> s_clicks = new List<string>();
		static readonly List<PendingSet> s_sets = new List<PendingSet>();

		static readonly string[] s_inputKinds = { "Toggle", "TextField", "TextArea", "HorizontalSlider", "VerticalSlider", "SelectionGrid" };

		internal bool IsInput { get { return Array.IndexOf(s_inputKinds, m_kind) >= 0; } }

		internal static void BeginPass()
		{
			s_pass = new List<GUIRecord>();
		}

		internal static void EndRepaint()
		{
			s_last = s_pass;
		}

		internal static void BeginBehaviour(object owner)
		{
			s_owner = owner;
			s_ordinals.Clear();
		}

		internal static GUIRecord Add(string kind, string text)
		{
			int n;
			s_ordinals.TryGetValue(kind, out n);
			s_ordinals[kind] = n + 1;
			GUIRecord r = new GUIRecord { m_kind = kind, m_text = text, m_disabled = !GUI.enabled, m_background = GUI.backgroundColor, m_owner = s_owner, m_ordinal = n };
			s_pass.Add(r);
			return r;
		}

		internal static void QueueSet(GUIRecord line, string value)
		{
			s_sets.Add(new PendingSet { m_owner = line.m_owner, m_kind = line.m_kind, m_ordinal = line.m_ordinal, m_value = value });
		}

		// The value of a pending `set` for this control, once; none while the GUI is disabled.
		internal bool TakeSet(out string value)
		{
			value = null;
			if (m_disabled)
				return false;
			for (int i = 0; i < s_sets.Count; i++)
			{
				PendingSet p = s_sets[i];
				if (ReferenceEquals(p.m_owner, m_owner) && p.m_kind == m_kind && p.m_ordinal == m_ordinal)
				{
					s_sets.RemoveAt(i);
					value = p.m_value;
					return true;
				}
			}
			return false;
		}

		// True once for the first pending `click` whose text is one of keys (compared trimmed).
		internal static bool TakeClick(string[] keys)
		{
			if (!GUI.enabled)
				return false;
			for (int i = 0; i < s_clicks.Count; i++)
			{
				foreach (string k in keys)
				{
					if (k != null && k.Trim() == s_clicks[i])
					{
						s_clicks.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}

		internal static void BadValue(string value, GUIRecord line)
		{
			Console.WriteLine("set: " + Quote(value) + " is no value for a " + line.m_kind);
		}

		internal static bool TakeClick(GUIContent[] cells, out int index)
		{
			for (index = 0; index < cells.Length; index++)
				if (TakeClick(Keys(cells[index])))
					return true;
			index = -1;
			return false;
		}

		internal static string[] Keys(GUIContent c)
		{
			if (c == null)
				return new string[0];
			return new string[] { c.text, c.image != null ? c.image.name : null };
		}

		internal static string Name(Texture t)
		{
			return t == null ? "(null)" : "[" + t.name + "]";
		}

		// The text of a content as listed: its text, its image's name in brackets, or both.
		internal static string Text(GUIContent c)
		{
			if (c == null)
				return string.Empty;
			string t = string.IsNullOrEmpty(c.text) ? string.Empty : Quote(c.text);
			if (c.image == null)
				return t;
			return t.Length > 0 ? t + " " + Name(c.image) : Name(c.image);
		}

		internal static string Quote(string s)
		{
			return "\"" + (s ?? string.Empty).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\"", "\\\"") + "\"";
		}

		internal static GUIContent[] Contents(string[] texts)
		{
			GUIContent[] c = new GUIContent[texts.Length];
			for (int i = 0; i < texts.Length; i++)
				c[i] = new GUIContent(texts[i]);
			return c;
		}

		internal static GUIContent[] Contents(Texture[] images)
		{
			GUIContent[] c = new GUIContent[images.Length];
			for (int i = 0; i < images.Length; i++)
				c[i] = new GUIContent(images[i]);
			return c;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(m_kind);
			if (!string.IsNullOrEmpty(m_text))
				sb.Append(' ').Append(m_text);
			if (m_value != null)
				sb.Append(" = ").Append(m_value);
			if (m_disabled)
				sb.Append(" (disabled)");
			if (m_background != Color.white)
				sb.Append(" (background ").Append(m_background).Append(')');
			return sb.ToString();
		}
	}

	public static class HostGUI
	{
		// The queued events; each carries the pointer as given (y up) until Pass turns it into the GUI's.
		static readonly List<Event> s_events = new List<Event>();
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<int> s_buttons = new HashSet<int>();
		static Vector2 s_mouse;
		static readonly Dictionary<Type, bool> s_hasOnGUI = new Dictionary<Type, bool>();

		// Once a frame: one pass per queued event (KeyDown/KeyUp, MouseDown/MouseDrag/MouseUp), then Layout,
		// then Repaint; each pass calls OnGUI on every live behaviour that has one, with the GUI state reset
		// before each.
		public static void DoOnGUI()
		{
			List<Event> events = new List<Event>(s_events);
			s_events.Clear();
			try
			{
				foreach (Event q in events)
				{
					if (q.m_type == EventType.KeyDown)
						s_held.Add(q.m_keyCode);
					else if (q.m_type == EventType.KeyUp)
						s_held.Remove(q.m_keyCode);
					Pass(q.m_type, q.m_keyCode, q.m_screenMouse);
				}
				Pass(EventType.Layout, KeyCode.None, s_mouse);
				Pass(EventType.Repaint, KeyCode.None, s_mouse);
				GUIRecord.EndRepaint();
			}
			finally
			{
				Event.current = null;
				GUI.ResetGlobalState();
				GUILayoutState.Reset();
			}
		}

		// mouse: the pointer in screen pixels from the bottom left; the GUI's y runs down from the top.
		static void Pass(EventType type, KeyCode key, Vector2 mouse)
		{
			GUIRecord.BeginPass();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in Host.LiveBehaviours())
				if (b != null && HasOnGUI(b.GetType()))
					behaviours.Add(b);
			foreach (MonoBehaviour b in behaviours)
			{
				// Each behaviour gets its own event, so a Use() in one does not hide it from the next.
				Event e = new Event();
				e.m_type = type;
				e.m_keyCode = key;
				e.m_modifiers = Modifiers();
				e.m_screenMouse = new Vector2(mouse.x, UnityEngine.Screen.height - mouse.y);
				Event.current = e;
				GUI.ResetGlobalState();
				GUILayoutState.Reset();
				GUIRecord.BeginBehaviour(b);
				Host.Call(b, "OnGUI");
			}
		}

		static EventModifiers Modifiers()
		{
			EventModifiers m = EventModifiers.None;
			if (s_held.Contains(KeyCode.LeftShift) || s_held.Contains(KeyCode.RightShift))
				m |= EventModifiers.Shift;
			if (s_held.Contains(KeyCode.LeftControl) || s_held.Contains(KeyCode.RightControl))
				m |= EventModifiers.Control;
			if (s_held.Contains(KeyCode.LeftAlt) || s_held.Contains(KeyCode.RightAlt))
				m |= EventModifiers.Alt;
			return m;
		}

		static bool HasOnGUI(Type t)
		{
			bool has;
			if (s_hasOnGUI.TryGetValue(t, out has))
				return has;
			for (Type x = t; x != null && !has; x = x.BaseType)
				has = x.GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null;
			s_hasOnGUI[t] = has;
			return has;
		}

		public static void QueueKey(KeyCode key, bool down)
		{
			s_events.Add(new Event { m_type = down ? EventType.KeyDown : EventType.KeyUp, m_keyCode = key, m_screenMouse = s_mouse });
		}

		// A move with a button held is a MouseDrag; a button pressed or released a MouseDown or MouseUp, at the
		// pointer's new place.
		public static void QueueMouse(Vector2 position, int button, bool down)
		{
			if (position != s_mouse && s_buttons.Count > 0)
				s_events.Add(new Event { m_type = EventType.MouseDrag, m_screenMouse = position });
			s_mouse = position;
			if (button >= 0 && (down ? s_buttons.Add(button) : s_buttons.Remove(button)))
				s_events.Add(new Event { m_type = down ? EventType.MouseDown : EventType.MouseUp, m_screenMouse = position });
		}

		// What OnGUI drew in the last frame's Repaint pass, one control a line, every line numbered
		// from 1 (`set N` addresses line N; only toggles, text fields/areas, sliders and selection
		// grids take a value): kind, text (texture names in brackets), "= value" for input
		// controls, "(disabled)" when drawn with GUI.enabled false, "(background RGBA(..))" when drawn with
		// a GUI.backgroundColor other than white.
		public static string Screen()
		{
			if (GUIRecord.s_last.Count == 0)
				return "(nothing drawn)";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < GUIRecord.s_last.Count; i++)
			{
				if (i > 0)
					sb.Append('\n');
				sb.Append(i + 1).Append(". ").Append(GUIRecord.s_last[i]);
			}
			return sb.ToString();
		}

		// The next enabled Button, Toggle (flips) or SelectionGrid cell (selects it) drawn with that
		// text or texture name acts as clicked once, in the first pass that draws it; until then the
		// click stays pending.
		public static void Click(string text)
		{
			GUIRecord.s_clicks.Add((text ?? string.Empty).Trim());
		}

		// The input control listed as line n by the last Screen() returns value once, the next time
		// its behaviour draws it (text as is, slider with invariant float syntax, toggle true/false,
		// grid an index).
		public static void Set(int n, string value)
		{
			if (n < 1 || n > GUIRecord.s_last.Count)
			{
				Console.WriteLine("set: no line " + n + " on the screen");
				return;
			}
			GUIRecord line = GUIRecord.s_last[n - 1];
			if (!line.IsInput)
			{
				Console.WriteLine("set: line " + n + " is a " + line.m_kind + ", not an input control");
				return;
			}
			GUIRecord.QueueSet(line, value ?? string.Empty);
		}
	}
}
