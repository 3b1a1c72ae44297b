// Stand-in for the engine's automatic GUI layout (GUILayout, GUILayoutUtility, GUILayoutOption): plain, deterministic rects, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUILayoutOption
	{
		internal enum Kind { Width, Height, ExpandWidth, ExpandHeight }

		internal readonly Kind m_kind;
		internal readonly float m_value;

		internal GUILayoutOption(Kind kind, float value)
		{
			m_kind = kind;
			m_value = value;
		}

		// The value of the last option of that kind, or null.
		internal static float? Find(GUILayoutOption[] options, Kind kind)
		{
			float? found = null;
			if (options != null)
				foreach (GUILayoutOption o in options)
					if (o != null && o.m_kind == kind)
						found = o.m_value;
			return found;
		}
	}

	// One layout group: controls are stacked from its origin (in the current clip space) along one
	// axis, 2 px apart; width/height are what is available (roots: the area, window or scroll view).
	internal sealed class GUILayoutGroup
	{
		internal enum Root { None, Screen, Area, Window, Scroll }

		internal Rect m_rect;
		internal bool m_horizontal;
		internal Root m_root;
		internal float m_cursor;
		internal float m_cross;
		internal float? m_fixedWidth;
		internal float? m_fixedHeight;
		internal Rect m_scrollRect;

		internal float RemainingWidth { get { return Math.Max(0, m_horizontal ? m_rect.width - m_cursor : m_rect.width); } }
		internal float RemainingHeight { get { return Math.Max(0, m_horizontal ? m_rect.height : m_rect.height - m_cursor); } }
		internal Vector2 Next { get { return m_horizontal ? new Vector2(m_rect.x + m_cursor, m_rect.y) : new Vector2(m_rect.x, m_rect.y + m_cursor); } }

		// Space taken so far (without the trailing spacing).
		internal Vector2 Used
		{
			get
			{
				float along = Math.Max(0, m_cursor - GUILayoutState.c_spacing);
				return m_horizontal ? new Vector2(along, m_cross) : new Vector2(m_cross, along);
			}
		}

		internal Rect Place(float w, float h)
		{
			Vector2 p = Next;
			Rect r = new Rect(p.x, p.y, w, h);
			m_cursor += (m_horizontal ? w : h) + GUILayoutState.c_spacing;
			m_cross = Math.Max(m_cross, m_horizontal ? h : w);
			GUILayoutState.s_lastRect = r;
			return r;
		}
	}

	internal static class GUILayoutState
	{
		/// <summary>
		/// A fixed gap and a minimum height apply to every layout control, whatever its style;
		/// Unity derives both from each style's margins, padding and fixed sizes.
		/// </summary>
		internal const float c_spacing = 2;
		internal const float c_lineHeight = 20;

		static readonly List<GUILayoutGroup> s_stack = new List<GUILayoutGroup>();
		internal static Rect s_lastRect = new Rect(0, 0, 1, 1);

		internal static GUILayoutGroup Top
		{
			get
			{
				if (s_stack.Count == 0)
					Reset();
				return s_stack[s_stack.Count - 1];
			}
		}

		// Before each behaviour's OnGUI: one vertical group over the whole screen.
		internal static void Reset()
		{
			s_stack.Clear();
			GUILayoutGroup g = new GUILayoutGroup();
			g.m_rect = new Rect(0, 0, Screen.width, Screen.height);
			g.m_root = GUILayoutGroup.Root.Screen;
			s_stack.Add(g);
			s_lastRect = new Rect(0, 0, 1, 1);
		}

		static GUILayoutGroup Push(Rect rect, bool horizontal, GUILayoutGroup.Root root)
		{
			if (s_stack.Count == 0)
				Reset();
			GUILayoutGroup g = new GUILayoutGroup();
			g.m_rect = rect;
			g.m_horizontal = horizontal;
			g.m_root = root;
			s_stack.Add(g);
			return g;
		}

		// Pops down to (and with) the nearest group of that root kind; false if there is none.
		static GUILayoutGroup PopTo(GUILayoutGroup.Root root)
		{
			for (int i = s_stack.Count - 1; i >= 1; i--)
			{
				if (s_stack[i].m_root == root)
				{
					GUILayoutGroup g = s_stack[i];
					s_stack.RemoveRange(i, s_stack.Count - i);
					return g;
				}
			}
			return null;
		}

		// The rect of a control in the current group: Width/Height options, else the whole available
		// width in a vertical group (or with ExpandWidth(true)), else its content size.
		internal static Rect GetRect(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 natural = (style != null ? style : GUI.skin.label).CalcSize(content);
			return GetRect(natural.x, Math.Max(natural.y, c_lineHeight), options);
		}

		/// <summary>
		/// Rects are placed at once in every pass, whereas Unity measures controls in the Layout
		/// event and hands out the final rects only in later events.
		/// </summary>
		internal static Rect GetRect(float naturalWidth, float naturalHeight, GUILayoutOption[] options)
		{
			GUILayoutGroup top = Top;
			float? w = GUILayoutOption.Find(options, GUILayoutOption.Kind.Width);
			float? h = GUILayoutOption.Find(options, GUILayoutOption.Kind.Height);
			float? ew = GUILayoutOption.Find(options, GUILayoutOption.Kind.ExpandWidth);
			float? eh = GUILayoutOption.Find(options, GUILayoutOption.Kind.ExpandHeight);
			float width;
			if (w.HasValue)
				width = w.Value;
			else if (ew.HasValue ? ew.Value != 0 : !top.m_horizontal)
				width = top.RemainingWidth;
			else
				width = Math.Min(naturalWidth, top.RemainingWidth);
			float height = h.HasValue ? h.Value : (eh.HasValue && eh.Value != 0 ? Math.Max(top.RemainingHeight, naturalHeight) : naturalHeight);
			return top.Place(width, height);
		}

		internal static void BeginGroup(bool horizontal, GUILayoutOption[] options)
		{
			GUILayoutGroup parent = Top;
			Vector2 p = parent.Next;
			float? w = GUILayoutOption.Find(options, GUILayoutOption.Kind.Width);
			float? h = GUILayoutOption.Find(options, GUILayoutOption.Kind.Height);
			GUILayoutGroup g = Push(new Rect(p.x, p.y, w.HasValue ? w.Value : parent.RemainingWidth, h.HasValue ? h.Value : parent.RemainingHeight),
				horizontal, GUILayoutGroup.Root.None);
			g.m_fixedWidth = w;
			g.m_fixedHeight = h;
		}

		internal static void EndGroup(bool horizontal)
		{
			// A mismatched End (wrong kind, or an area/window/scroll view on top) is ignored.
			GUILayoutGroup g = Top;
			// Unity reports an error for a mismatched End instead of skipping it.
			if (g.m_root != GUILayoutGroup.Root.None || g.m_horizontal != horizontal)
				return;
			s_stack.RemoveAt(s_stack.Count - 1);
			GUILayoutGroup parent = Top;
			Vector2 used = g.Used;
			float w = g.m_fixedWidth.HasValue ? g.m_fixedWidth.Value : (parent.m_horizontal ? used.x : Math.Max(used.x, parent.RemainingWidth));
			float h = g.m_fixedHeight.HasValue ? g.m_fixedHeight.Value : used.y;
			parent.Place(w, h);
		}

		internal static void BeginArea(Rect screenRect)
		{
			GUIClip.Push(new Vector2(screenRect.x, screenRect.y));
			Push(new Rect(0, 0, screenRect.width, screenRect.height), false, GUILayoutGroup.Root.Area);
		}

		internal static void EndArea()
		{
			if (PopTo(GUILayoutGroup.Root.Area) != null)
				GUIClip.Pop();
		}

		internal static void BeginScroll(Vector2 scrollPosition, GUILayoutOption[] options)
		{
			GUILayoutGroup parent = Top;
			float? w = GUILayoutOption.Find(options, GUILayoutOption.Kind.Width);
			float? h = GUILayoutOption.Find(options, GUILayoutOption.Kind.Height);
			float height = h.HasValue ? h.Value : parent.RemainingHeight;
			if (height <= 0)
				height = 100;
			Rect outer = parent.Place(w.HasValue ? w.Value : parent.RemainingWidth, height);
			GUIClip.Push(new Vector2(outer.x - scrollPosition.x, outer.y - scrollPosition.y));
			GUILayoutGroup g = Push(new Rect(0, 0, outer.width, outer.height), false, GUILayoutGroup.Root.Scroll);
			g.m_scrollRect = outer;
		}

		internal static void EndScroll()
		{
			GUILayoutGroup g = PopTo(GUILayoutGroup.Root.Scroll);
			if (g == null)
				return;
			GUIClip.Pop();
			s_lastRect = g.m_scrollRect;
		}

		// Windows lay out in their own root; EndWindow drops whatever the function left open and
		// answers the size it used.
		internal static int BeginWindow(Rect inner)
		{
			Push(inner, false, GUILayoutGroup.Root.Window);
			return s_stack.Count - 1;
		}

		internal static Vector2 EndWindow(int depth)
		{
			if (depth < 1 || depth >= s_stack.Count)
				return new Vector2(0, 0);
			Vector2 used = s_stack[depth].Used;
			s_stack.RemoveRange(depth, s_stack.Count - depth);
			return used;
		}
	}

	public partial class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1 : 0); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1 : 0); }

		static Rect At(GUIContent content, GUIStyle style, GUIStyle fallback, GUILayoutOption[] options)
		{
			return GUILayoutState.GetRect(content, style != null ? style : fallback, options);
		}

		public static void Label(string text, params GUILayoutOption[] options) { DoLabel(GUI.Content(text), null, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { DoLabel(GUI.Content(text), style, options); }

		static void DoLabel(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			GUI.DoLabel(At(content, style, GUI.skin.label, options), content, style);
		}

		public static void Box(string text, params GUILayoutOption[] options) { DoBox(GUI.Content(text), null, options); }

		static void DoBox(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			GUI.DoBox(At(content, style, GUI.skin.box, options), content, style);
		}

		public static bool Button(string text, params GUILayoutOption[] options) { return DoButton(GUI.Content(text), null, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return DoButton(GUI.Content(text), style, options); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return DoButton(GUI.Content(image), null, options); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return DoButton(content, null, options); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return DoButton(content, style, options); }

		static bool DoButton(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			return GUI.DoButton(At(content, style, GUI.skin.button, options), content, style);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return DoToggle(value, GUI.Content(text), null, options); }

		static bool DoToggle(bool value, GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			return GUI.DoToggle(At(content, style, GUI.skin.toggle, options), value, content, style);
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return DoText("TextField", text, -1, options); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return DoText("TextField", text, maxLength, options); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return DoText("TextArea", text, -1, options); }

		static string DoText(string kind, string text, int maxLength, GUILayoutOption[] options)
		{
			At(GUI.Content(text), null, kind == "TextArea" ? GUI.skin.textArea : GUI.skin.textField, options);
			return GUI.DoText(kind, text, maxLength);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUILayoutState.GetRect(100, GUILayoutState.c_lineHeight, options);
			return GUI.DoSlider("HorizontalSlider", value, leftValue, rightValue);
		}

		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options)
		{
			GUILayoutState.GetRect(GUILayoutState.c_lineHeight, 100, options);
			return GUI.DoSlider("VerticalSlider", value, topValue, bottomValue);
		}

		/// <summary>
		/// The style is ignored here, unlike Unity, which draws the cells with it.
		/// </summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return DoGrid(selected, GUIRecord.Contents(texts), xCount, options); }
		public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) { return DoGrid(selected, GUIRecord.Contents(images), xCount, options); }

		static int DoGrid(int selected, GUIContent[] cells, int xCount, GUILayoutOption[] options)
		{
			int rows = xCount > 0 ? (cells.Length + xCount - 1) / xCount : 1;
			GUILayoutState.GetRect(100 * Math.Max(1, xCount), GUILayoutState.c_lineHeight * Math.Max(1, rows), options);
			return GUI.DoGrid("SelectionGrid", selected, cells);
		}

		/// <summary>
		/// Takes no room in this stub; in Unity a flexible space takes up the spare room of its
		/// group and pushes later controls to the far end.
		/// </summary>
		public static void FlexibleSpace() { }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutState.BeginGroup(true, options); }
		/// <summary>
		/// The style is ignored, so the group has no background and no padding, unlike Unity, which
		/// draws the style behind the group and insets its contents.
		/// </summary>
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUILayoutState.BeginGroup(true, options); }
		public static void EndHorizontal() { GUILayoutState.EndGroup(true); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutState.BeginGroup(false, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUILayoutState.BeginGroup(false, options); }
		public static void EndVertical() { GUILayoutState.EndGroup(false); }

		public static void BeginArea(Rect screenRect) { GUILayoutState.BeginArea(screenRect); }
		/// <summary>
		/// The style is ignored here, as in BeginHorizontal.
		/// </summary>
		public static void BeginArea(Rect screenRect, GUIStyle style) { GUILayoutState.BeginArea(screenRect); }
		public static void EndArea() { GUILayoutState.EndArea(); }

		// The scroll position is given back unchanged: nothing scrolls here.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			GUILayoutState.BeginScroll(scrollPosition, options);
			return scrollPosition;
		}

		public static void EndScrollView() { GUILayoutState.EndScroll(); }

		/// <summary>
		/// The options are ignored here, unlike Unity, which applies them to the window's size; the
		/// window only grows past screenRect to fit what its function laid out.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return GUI.DoWindow(id, screenRect, func, GUI.Content(text), null, true);
		}
	}

	public partial class GUILayoutUtility
	{
		// The rect of the last control or group laid out (in every pass, not only Repaint).
		public static Rect GetLastRect()
		{
			return GUILayoutState.s_lastRect;
		}
	}
}
