using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Windows flavour of the screen manager: it publishes the player window's handle, which
/// DirectJoyWrapper waits for before initialising the joysticks, and applies the display modes.
/// </summary>
public class ScreenManagerWindows : ScreenManager
{
	public static bool m_UnityHandleSet = false;
	public static HandleRef unityWindowHandle;

	public override void Init()
	{
		// The engine stand-in opens no window, so there is no real handle to find: the process's
		// main window handle is used when it has one, else the fixed placeholder 1, which only has to
		// be non-zero for the joystick library.
		IntPtr h = IntPtr.Zero;
		try
		{
			h = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
		}
		catch
		{
		}
		if (h == IntPtr.Zero)
		{
			h = new IntPtr(1);
		}
		unityWindowHandle = new HandleRef(this, h);
		m_UnityHandleSet = true;
		Utils.U3DP_Debug(Utils.DebugType.Log, "Player window handle set", 10);
	}

	/// <summary>
	/// Only the real full-screen mode switches the engine to full screen; the windowed and fake
	/// full-screen modes stay windowed.
	/// </summary>
	public override void ShapeWindow(DisplayMode mode = DisplayMode.Window, int iter = 5, bool refresh = false)
	{
		Screen.fullScreen = (mode == DisplayMode.RealFullScreenMono);
	}
}
