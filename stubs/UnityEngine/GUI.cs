// Stand-in for the engine's immediate-mode GUI (GUI, GUIUtility, Event): nothing is drawn, each control is recorded (see GUIHost.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12,
		// The engine's old lower-case names.
		mouseDown = 0,
		mouseUp = 1,
		mouseDrag = 3,
	}

	[Flags]
	public enum EventModifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2,
	}

	public partial class Event
	{
		internal EventType m_type;
		internal KeyCode m_keyCode;
		internal EventModifiers m_modifiers;
		internal Vector2 m_screenMouse;

		internal Event() { }

		// Null outside OnGUI, as in the engine.
		public static Event current { get; set; }

		public EventType type { get { return m_type; } set { m_type = value; } }
		public KeyCode keyCode { get { return m_keyCode; } set { m_keyCode = value; } }
		public EventModifiers modifiers { get { return m_modifiers; } set { m_modifiers = value; } }

		// The mouse in the current GUI space: through the inverse of GUI.matrix, then relative to the
		// current group/area/scroll view/window.
		public Vector2 mousePosition
		{
			get { return GUIClip.Clip(m_screenMouse); }
		}

		public void Use()
		{
			m_type = EventType.Used;
		}
	}

	// The engine's clip stack: each group, area, scroll view and window moves the origin.
	internal static class GUIClip
	{
		static readonly List<Vector2> s_offsets = new List<Vector2>();

		internal static Vector2 Offset
		{
			get { return s_offsets.Count > 0 ? s_offsets[s_offsets.Count - 1] : new Vector2(0, 0); }
		}

		internal static void Push(Vector2 localOrigin)
		{
			Vector2 o = Offset;
			s_offsets.Add(new Vector2(o.x + localOrigin.x, o.y + localOrigin.y));
		}

		internal static void Pop()
		{
			if (s_offsets.Count > 0)
				s_offsets.RemoveAt(s_offsets.Count - 1);
		}

		internal static void Reset()
		{
			s_offsets.Clear();
		}

		internal static Vector2 Unclip(Vector2 p)
		{
			Vector2 o = Offset;
			return new Vector2(p.x + o.x, p.y + o.y);
		}

		// Screen point to the current GUI space.
		internal static Vector2 Clip(Vector2 screen)
		{
			Vector3 p = GUI.matrix.inverse.MultiplyPoint(new Vector3(screen.x, screen.y, 0));
			Vector2 o = Offset;
			return new Vector2(p.x - o.x, p.y - o.y);
		}
	}

	public partial class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin s_skin;
		static GUISkin s_defaultSkin;
		static Matrix4x4 s_matrix = Matrix4x4.identity;

		internal static GUISkin DefaultSkin
		{
			get
			{
				if (s_defaultSkin == null)
				{
					s_defaultSkin = new GUISkin();
					s_defaultSkin.name = "GameSkin";
				}
				return s_defaultSkin;
			}
		}

		// Null sets the default skin, as in the engine.
		public static GUISkin skin
		{
			get { return s_skin != null ? s_skin : DefaultSkin; }
			set { s_skin = value; }
		}

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static bool changed;

		public static Matrix4x4 matrix
		{
			get { return s_matrix; }
			set { s_matrix = value; }
		}

		// What the engine resets before each behaviour's OnGUI.
		internal static void ResetGlobalState()
		{
			s_skin = null;
			color = Color.white;
			backgroundColor = Color.white;
			contentColor = Color.white;
			enabled = true;
			changed = false;
			s_matrix = Matrix4x4.identity;
			GUIClip.Reset();
		}

		internal static GUIContent Content(string text) { return new GUIContent(text); }
		internal static GUIContent Content(Texture image) { return new GUIContent(image); }

		// ---- Plain controls (text and images)

		public static void Label(Rect position, string text) { DoLabel(position, Content(text), null); }
		public static void Label(Rect position, string text, GUIStyle style) { DoLabel(position, Content(text), style); }

		internal static void DoLabel(Rect position, GUIContent content, GUIStyle style)
		{
			GUIRecord.Add("Label", GUIRecord.Text(content));
		}

		public static void Box(Rect position, string text) { DoBox(position, Content(text), null); }
		public static void Box(Rect position, string text, GUIStyle style) { DoBox(position, Content(text), style); }

		internal static void DoBox(Rect position, GUIContent content, GUIStyle style)
		{
			GUIRecord.Add("Box", GUIRecord.Text(content));
		}

		/// <summary>
		/// The scale mode is ignored here; Unity uses it to fit the image into position.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { DoTexture(image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DoTexture(image); }

		static void DoTexture(Texture image)
		{
			// The engine only draws textures when repainting.
			if (Event.current != null && Event.current.type == EventType.Repaint)
				GUIRecord.Add("Texture", GUIRecord.Name(image));
		}

		// ---- Buttons and toggles: a pending `click` with their text makes them act once.

		public static bool Button(Rect position, string text) { return DoButton(position, Content(text), null); }

		/// <summary>
		/// Position and style are not used here: only a pending click counts, with no test of where
		/// the mouse is, unlike Unity, where a button reacts to the mouse inside its rect.
		/// </summary>
		internal static bool DoButton(Rect position, GUIContent content, GUIStyle style)
		{
			GUIRecord.Add("Button", GUIRecord.Text(content));
			if (!GUIRecord.TakeClick(GUIRecord.Keys(content)))
				return false;
			changed = true;
			return true;
		}


		internal static bool DoToggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			GUIRecord line = GUIRecord.Add("Toggle", GUIRecord.Text(content));
			string set;
			bool b;
			if (GUIRecord.TakeClick(GUIRecord.Keys(content)))
			{
				value = !value;
				changed = true;
			}
			else if (line.TakeSet(out set))
			{
				if (bool.TryParse(set, out b))
				{
					value = b;
					changed = true;
				}
				else
					GUIRecord.BadValue(set, line);
			}
			line.m_value = value ? "on" : "off";
			return value;
		}

		// ---- Text

		public static string TextField(Rect position, string text) { return DoText("TextField", text, -1); }
		public static string TextArea(Rect position, string text) { return DoText("TextArea", text, -1); }

		internal static string DoText(string kind, string text, int maxLength)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			GUIRecord line = GUIRecord.Add(kind, string.Empty);
			string set;
			if (line.TakeSet(out set))
			{
				text = maxLength >= 0 && set.Length > maxLength ? set.Substring(0, maxLength) : set;
				changed = true;
			}
			line.m_value = GUIRecord.Quote(text);
			return text;
		}

		// ---- Sliders (a set value is clamped to the range)


		internal static float DoSlider(string kind, float value, float start, float end)
		{
			GUIRecord line = GUIRecord.Add(kind, string.Empty);
			string set;
			float f;
			if (line.TakeSet(out set))
			{
				if (float.TryParse(set, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f))
				{
					value = Math.Min(Math.Max(f, Math.Min(start, end)), Math.Max(start, end));
					changed = true;
				}
				else
					GUIRecord.BadValue(set, line);
			}
			line.m_value = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + " (" +
				start.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + ".." +
				end.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + ")";
			return value;
		}

		// ---- Grids: a `click` with a cell's text selects that cell.

		public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount) { return DoGrid("SelectionGrid", selected, GUIRecord.Contents(images)); }

		internal static int DoGrid(string kind, int selected, GUIContent[] cells)
		{
			string[] texts = new string[cells.Length];
			for (int i = 0; i < cells.Length; i++)
				texts[i] = GUIRecord.Text(cells[i]);
			GUIRecord line = GUIRecord.Add(kind, "[" + string.Join(" | ", texts) + "]");
			int cell;
			string set;
			if (GUIRecord.TakeClick(cells, out cell))
			{
				selected = cell;
				changed = true;
			}
			else if (line.TakeSet(out set))
			{
				if (int.TryParse(set, out cell) && cell >= 0 && cell < cells.Length)
				{
					selected = cell;
					changed = true;
				}
				else
					GUIRecord.BadValue(set, line);
			}
			line.m_value = selected.ToString();
			return selected;
		}

		// ---- Windows: the function runs at once, inside the window's area.

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, Content(text), null, false); }

		/// <summary>
		/// Unity calls window functions after the behaviour's OnGUI has run and draws windows above
		/// other controls. Here func runs inside this call, so its controls are recorded between
		/// the caller's own controls.
		/// </summary>
		internal static Rect DoWindow(int id, Rect clientRect, WindowFunction func, GUIContent title, GUIStyle style, bool layout)
		{
			GUIRecord.Add("Window", GUIRecord.Text(title));
			if (func == null)
				return clientRect;
			GUIStyle st = style != null ? style : skin.window;
			Rect content = new Rect(clientRect.x, clientRect.y, clientRect.width, clientRect.height);
			GUIClip.Push(new Vector2(clientRect.x, clientRect.y));
			int depth = GUILayoutState.BeginWindow(new Rect(st.padding.left, st.padding.top,
				clientRect.width - st.padding.horizontal, clientRect.height - st.padding.vertical));
			Vector2 used;
			try
			{
				func(id);
			}
			finally
			{
				used = GUILayoutState.EndWindow(depth);
				GUIClip.Pop();
			}
			if (layout)
			{
				// A layout window grows to hold what its function laid out.
				content.width = Math.Max(content.width, used.x + st.padding.horizontal);
				content.height = Math.Max(content.height, used.y + st.padding.vertical);
			}
			return content;
		}

		/// <summary>
		/// Empty in this stub, so no window can be dragged and GUI.Window gives clientRect back
		/// unmoved, unlike Unity, where dragging moves the window.
		/// </summary>
		public static void DragWindow(Rect position) { }
		/// <summary>
		/// Does nothing here; Unity raises the window above the others.
		/// </summary>
		public static void BringWindowToFront(int windowID) { }
	}

	public partial class GUIUtility
	{
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			Vector2 p = GUIClip.Unclip(guiPoint);
			Vector3 s = GUI.matrix.MultiplyPoint(new Vector3(p.x, p.y, 0));
			return new Vector2(s.x, s.y);
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Matrix4x4 mat = GUI.matrix;
			GUI.matrix = Matrix4x4.identity;
			Vector2 point = GUIClip.Unclip(pivotPoint);
			Matrix4x4 newMat = Matrix4x4.TRS(new Vector3(point.x, point.y, 0), Quaternion.Euler(0, 0, angle), Vector3.one) *
				Matrix4x4.TRS(new Vector3(-point.x, -point.y, 0), Quaternion.identity, Vector3.one);
			GUI.matrix = newMat * mat;
		}

	}
}
