/*
 * A singleton MonoBehaviour that lays out debug windows each OnGUI pass by carving them off a
 * shrinking rectangle. CreateWindow registers a window, and a Dock or Maximize call places it in
 * exactly one placement list, because each of those calls first clears it from every list. OnGUI
 * picks the base rectangle from the plain screen, a fake full-screen display under the mouse, or a
 * cab calibration mapping. It then docks top, bottom, left and right windows in that order, gives
 * the leftover space to a maximized window, and draws message callbacks last. GetSingleton returns
 * null until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DirectOutput;
using System.Linq;

// BxWindowsManager is a singleton supporting a basic window machanism usefull for debug UIs :
// Windows can be : 
// - Maximized : taking all the place
// - Docked : at any border (up, down, left, right) to fill remaining area
// if there is no statys, the window do not take screen space and can be displayed everywhere
public class BxWindowsManager : MonoBehaviour
{

	/// <summary>
	/// Every created window, keyed by the value of the static ID counter at creation; OnGUI never
	/// reads this map, so only HideAll reaches it.
	/// </summary>
	protected Dictionary<int,BxWindow> m_windows = new Dictionary<int,BxWindow>();
	/// <summary>
	/// Each dock map stores a window's docked size: a value of 0 or more is in pixels, and a
	/// negative value is a percentage of m_fullArea.
	/// </summary>
	private Dictionary<BxWindow,int> m_dockUp = new Dictionary<BxWindow, int>();
	private Dictionary<BxWindow,int> m_dockDown = new Dictionary<BxWindow,int>();
	private Dictionary<BxWindow,int> m_dockLeft = new Dictionary<BxWindow,int>();
	private Dictionary<BxWindow,int> m_dockRight = new Dictionary<BxWindow,int>();
	/// <summary>
	/// Only the last window in this list whose state is Normal gets drawn.
	/// </summary>
	private List<BxWindow> m_maximized = new List<BxWindow>();

	/// <summary>
	/// Reset at the start of each OnGUI pass and set by DrawWindow when the mouse is inside any
	/// drawn window.
	/// </summary>
	public static bool s_interacting = false;
	public static int ID;

	/// <summary>
	/// When this is null in cab mode, OnGUI reuses m_lastCabRect.
	/// </summary>
	public static CabCalib s_cc = null;

	private BxWindow.DrawWindowContent m_messageFunctions = null;
	private Rect m_lastCabRect = new Rect();

	/// <summary>
	/// The screen minus 10-pixel margins. It is what percentage dock sizes are measured against,
	/// even when the layout rectangle comes from a display or cab map.
	/// </summary>
	public Rect m_fullArea = new Rect();

	protected static BxWindowsManager s_singleton = null;
	protected static BxWindowsManager GetSingleton()
	{
		return s_singleton;
	}
	/// <summary>
	/// A new window gets a fresh ID key but is not drawn until it is docked or maximized.
	/// </summary>
	public static BxWindow CreateWindow(string title,BxWindow.DrawWindowContent callback,int flags = (int)BxWindow.Flags.Background|(int)BxWindow.Flags.Margins|(int)BxWindow.Flags.Paddings|(int)BxWindow.Flags.DrawTitle)
	{
		if(title == null || title == string.Empty)
			title = "New Window";
		BxWindow ret = new BxWindow(title,callback);
		GetSingleton().m_windows.Add(ID++,ret);
		ret.m_flags = flags;
		return ret;
	}

	public static void Maximize(BxWindow w)
	{
		// UnRefWindow runs first, so re-docking a window moves it instead of making Add throw on a
		// duplicate key.
		GetSingleton().UnRefWindow(w);
		GetSingleton().m_maximized.Add(w);
	}
	public static void DockUp(BxWindow w,int height)
	{
		GetSingleton().UnRefWindow(w);
		GetSingleton().m_dockUp.Add(w,height);
	}
	public static void DockDown(BxWindow w,int height)
	{
		GetSingleton().UnRefWindow(w);
		GetSingleton().m_dockDown.Add(w,height);
	}
	public static void DockLeft(BxWindow w,int width)
	{
		GetSingleton().UnRefWindow(w);
		GetSingleton().m_dockLeft.Add(w,width);
	}
	public static void DockRight(BxWindow w,int width)
	{
		GetSingleton().UnRefWindow(w);
		GetSingleton().m_dockRight.Add(w,width);
	}

	/// <summary>
	/// Callbacks are chained on one multicast delegate, and all of them receive the same message
	/// rectangle.
	/// </summary>
	public static void AddMessageWindowCallback(BxWindow.DrawWindowContent cb)
	{
		GetSingleton().m_messageFunctions += cb;
	}
	public static void DeleteMessageWindowCallback(BxWindow.DrawWindowContent cb)
	{
		GetSingleton().m_messageFunctions -= cb;
	}

	private void Awake()
	{
		if(s_singleton == null)
			s_singleton = this;
	}
	private void Update()
	{
	}

	private void UnRefWindow(BxWindow w)
	{
		m_dockUp.Remove(w);
		m_dockDown.Remove(w);
		m_dockLeft.Remove(w);
		m_dockRight.Remove(w);
		m_maximized.Remove(w);
	}
	/// <summary>
	/// The window stays in m_windows, so HideAll still reaches it.
	/// </summary>
	public static void RemoveWindow(BxWindow w)
	{
		GetSingleton().UnRefWindow(w);
	}

	public static void HideAll()
	{
		foreach(BxWindow w in GetSingleton().m_windows.Values)
		{
			w.Hide();
		}
	}

	private void OnGUI()
	{
		// Cab mode rotates GUI.matrix, so it is saved here and restored at the end of the pass.
		Matrix4x4 save = GUI.matrix;

		// margin
		RectOffset margins = new RectOffset(10,10,10,10);
		Rect full = new Rect(margins.left,margins.top,Screen.width - margins.left - margins.right,Screen.height - margins.top - margins.bottom);

		m_fullArea = full;

		if(ScreenManager.GetSingleton() && ScreenManager.GetSingleton().m_lastMode == ScreenManager.DisplayMode.FakeFullScreenAll)
		{
			Rect r = ScreenManager.GetSingleton().GetDisplayGeometryFromScreen(Event.current.mousePosition);
			r.x += margins.left;
			r.y += margins.top;
			// Setting r.x keeps the width, so xMax has already moved right by the left margin;
			// subtracting both margins leaves it inset by the right margin only.
			r.xMax -= margins.left + margins.right;
			r.yMax -= margins.top + margins.bottom;
			full = r;
		}

		// Cab calib mode
		if(PlayerOptions.g_cabMode)
		{
			if(s_cc != null)
			{
				foreach(VirtualWindowToScreenMapping map in s_cc.maps.Values)
				{
					if(map.m_renderRect.Contains(Event.current.mousePosition))
					{
						full = map.m_renderRect;
						// The rect is rotated by a quarter turn per orientation step around its
						// top-left corner. The map corners A and B are then brought into that
						// rotated space, and the box spanning them, less the margins, becomes the
						// layout area.
						GUIUtility.RotateAroundPivot(map.m_orientation*90, new Vector2(full.x,full.y));
						Vector3 a = GUI.matrix.inverse.MultiplyPoint(new Vector3(map.m_A.x,map.m_A.y,0));
						Vector3 b = GUI.matrix.inverse.MultiplyPoint(new Vector3(map.m_B.x,map.m_B.y,0));
						full.Set(
							Mathf.Min(a.x,b.x) + margins.left,Mathf.Min(a.y,b.y) + margins.top,
							Mathf.Abs(b.x - a.x) - margins.left - margins.right,Mathf.Abs(a.y - b.y) - margins.top - margins.bottom);
						m_lastCabRect = full;
						break;
					}
				}
			}
			else
			{
				full = m_lastCabRect;
			}
		}


		// r0 shrinks as each docked window takes its strip; full is kept for the message area.
		Rect r0 = full;

		s_interacting = false;
		// dock up
		foreach(KeyValuePair<BxWindow,int> p in m_dockUp)
		{
			if(p.Key.m_state != BxWindow.State.Normal)
				continue;
			// For example, -25 with an m_fullArea height of 700 gives a height of 175.
			float height = (p.Value >= 0)?p.Value:(m_fullArea.height * (-p.Value)/100);
			p.Key.m_area = new Rect(r0.x,r0.y,r0.width,height);
			r0.yMin += height;
			// With the Margins flag, a margin-wide gap is left between this window and the next
			// one.
			if((p.Key.m_flags & (int)BxWindow.Flags.Margins) > 0)
				r0.yMin += margins.bottom;
			DrawWindow(p.Key);
		}
		// dock down
		foreach(KeyValuePair<BxWindow,int> p in m_dockDown)
		{
			if(p.Key.m_state != BxWindow.State.Normal)
				continue;
			float height = (p.Value >= 0)?p.Value:(m_fullArea.height * (-p.Value)/100);
			// Bottom docks are placed after top docks, so they stack upward from whatever remains
			// below.
			p.Key.m_area = new Rect(r0.x,r0.yMax - height,r0.width,height);
			r0.yMax -= height;
			if((p.Key.m_flags & (int)BxWindow.Flags.Margins) > 0)
				r0.yMax -= margins.top;
			DrawWindow(p.Key);
		}
		// dock left
		foreach(KeyValuePair<BxWindow,int> p in m_dockLeft)
		{
			if(p.Key.m_state != BxWindow.State.Normal)
				continue;
			float width = (p.Value >= 0)?p.Value:(m_fullArea.width * (-p.Value)/100);
			// Left and right docks span only the height left over after the top and bottom docks.
			p.Key.m_area = new Rect(r0.x,r0.y,width,r0.height);
			r0.xMin += width;
			if((p.Key.m_flags & (int)BxWindow.Flags.Margins) > 0)
				r0.xMin += margins.right;
			DrawWindow(p.Key);
		}
		// dock right
		foreach(KeyValuePair<BxWindow,int> p in m_dockRight)
		{
			if(p.Key.m_state != BxWindow.State.Normal)
				continue;
			float width = (p.Value >= 0)?p.Value:(m_fullArea.width * (-p.Value)/100);
			p.Key.m_area = new Rect(r0.xMax - width,r0.y,width,r0.height);
			r0.xMax -= width;
			if((p.Key.m_flags & (int)BxWindow.Flags.Margins) > 0)
				r0.xMax -= margins.left;
			DrawWindow(p.Key);
		}
		// maximized
		BxWindow maximizedWindow = null;
		foreach(BxWindow win in m_maximized)
		{
			if(win.m_state != BxWindow.State.Normal)
				continue;
			// A maximized window fills whatever the docks left.
			win.m_area = r0;
			maximizedWindow = win;
		}

		if(maximizedWindow != null)
			DrawWindow(maximizedWindow);


		// Message windows callback
		if(m_messageFunctions != null)
		{
			GUISkin skin = GUI.skin;
			// A 500x150 strip centred horizontally on the bottom of the base rectangle, ignoring
			// docked windows.
			Rect messageArea = new Rect(full.center.x - 250,full.yMax - 150,500,150);
			m_messageFunctions(messageArea);
			// The callbacks may change the skin, so it is restored before the rest of the GUI is
			// drawn.
			GUI.skin = skin;
		}

		GUI.matrix = save;
	}

	private void DrawWindow(BxWindow w)
	{
		if(w.m_area.Contains(Event.current.mousePosition))
			s_interacting = true;
		if((w.m_flags & (int)BxWindow.Flags.Background) > 0)
		{
			if((w.m_flags & (int)BxWindow.Flags.DrawTitle) > 0)
				GUI.Box(w.m_area,w.m_title,GUI.skin.window);
			else
				GUI.Box(w.m_area,string.Empty);
		}
		Rect r = w.m_area;
		// With Paddings, the callback area is inset by the window style's padding, so content
		// stays clear of the box border and title.
		if((w.m_flags & (int)BxWindow.Flags.Paddings) > 0)
		{
			r.x += GUI.skin.window.padding.left;
			r.y += GUI.skin.window.padding.top;
			r.width -= GUI.skin.window.padding.left + GUI.skin.window.padding.right;
			r.height -= GUI.skin.window.padding.top + GUI.skin.window.padding.bottom;
		}
		w.m_callback(r);
	}
}
