// Stand-in for the engine's GUI styles, skins and contents (GUIStyle, GUIStyleState, GUISkin, GUIContent, RectOffset); nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	public partial class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public partial class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Clone()
		{
			return new GUIStyleState { background = background, textColor = textColor };
		}
	}

	public partial class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onHover = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();
		public GUIStyleState onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public Vector2 contentOffset;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			name = other.name;
			normal = other.normal.Clone();
			hover = other.hover.Clone();
			active = other.active.Clone();
			focused = other.focused.Clone();
			onNormal = other.onNormal.Clone();
			onHover = other.onHover.Clone();
			onActive = other.onActive.Clone();
			onFocused = other.onFocused.Clone();
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
			fontSize = other.fontSize;
			contentOffset = other.contentOffset;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
		}

		// A named style of the current skin, as the engine looks it up.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		// Plain estimate: characters times 0.6 of the font size (13 when 0) per line, 16 px a line (or
		// 1.25 times the font size), plus the padding; an image adds its own size.
		internal Vector2 CalcSize(GUIContent content)
		{
			float charH = fontSize > 0 ? fontSize : 13;
			float lineH = fontSize > 0 ? fontSize * 1.25f : 16;
			string text = content != null && content.text != null ? content.text : string.Empty;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = Math.Max(longest, l.Length);
			float w = longest * charH * 0.6f;
			float h = text.Length > 0 ? lines.Length * lineH : 0;
			Texture img = content != null ? content.image : null;
			if (img != null)
			{
				w += img.width;
				h = Math.Max(h, img.height);
			}
			h = Math.Max(h, lineH);
			return new Vector2(w + padding.horizontal, h + padding.vertical);
		}
	}

	public partial class GUIContent
	{
		public string text = string.Empty;
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public partial class GUISkin
	{
		public GUIStyle box = Named("box", 4, 4, 4, 4);
		public GUIStyle label = Named("label", 2, 2, 2, 2);
		public GUIStyle textField = Named("textfield", 3, 3, 2, 2);
		public GUIStyle textArea = Named("textarea", 3, 3, 2, 2);
		public GUIStyle button = Named("button", 6, 6, 2, 2);
		public GUIStyle toggle = Named("toggle", 15, 0, 2, 2);
		public GUIStyle window = Named("window", 8, 8, 20, 8);
		public GUIStyle horizontalSlider = Named("horizontalslider", 0, 0, 2, 2);
		public GUIStyle horizontalSliderThumb = Named("horizontalsliderthumb", 0, 0, 0, 0);
		public GUIStyle verticalSlider = Named("verticalslider", 2, 2, 0, 0);
		public GUIStyle verticalSliderThumb = Named("verticalsliderthumb", 0, 0, 0, 0);
		public GUIStyle horizontalScrollbar = Named("horizontalscrollbar", 0, 0, 2, 2);
		public GUIStyle verticalScrollbar = Named("verticalscrollbar", 2, 2, 0, 0);
		public GUIStyle scrollView = Named("scrollview", 0, 0, 0, 0);
		public GUIStyle[] customStyles = new GUIStyle[0];

		static GUIStyle Named(string name, int l, int r, int t, int b)
		{
			GUIStyle s = new GUIStyle();
			s.name = name;
			s.padding = new RectOffset(l, r, t, b);
			s.normal.textColor = Color.white;
			return s;
		}

		GUIStyle[] BuiltIn()
		{
			return new GUIStyle[] { box, label, textField, textArea, button, toggle, window, horizontalSlider,
				horizontalSliderThumb, verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView };
		}

		// The style of that name (case ignored), built-in or custom; null when the skin has none.
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in BuiltIn())
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
					return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
						return s;
			return null;
		}

		// As FindStyle, but a missing style is warned about and answered with an empty style.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null)
				return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			// A missing style gives a new empty style on every call in this stub, where Unity
			// returns the shared GUIStyle.none.
			return new GUIStyle();
		}
	}
}
