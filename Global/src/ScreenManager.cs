/*
 * Manages which display mode the application runs in: windowed or one of three full-screen
 * variants. Start registers the static instance and forces windowed mode. It then loads the saved
 * mode from the options XML, which also applies V-Sync and anti-aliasing early, and stores it in
 * m_toSet. SetWaitingDisplayMode later applies that pending mode, either after a short Invoke
 * delay or when BxTableManager.g_FinishedCB fires. SetDisplayMode keeps m_window and m_lastMode up
 * to date and hands the real reshaping to the virtual ShapeWindow. The geometry methods here
 * return the full Screen rect and are meant for subclasses to override.
 */
using UnityEngine;
using System;


public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// The saved option is an integer cast straight to this enum, so the order of members fixes
    /// what a stored index means: 0 Window, 1 FakeFullScreenMono, 2 FakeFullScreenAll, 3
    /// RealFullScreenMono.
    /// </summary>
    public enum DisplayMode
    {
        Window,
        FakeFullScreenMono,
        FakeFullScreenAll,
        RealFullScreenMono
    };

	/// <summary>
	/// Set in Start, so it stays null until the first Start runs, and the instance whose Start runs
	/// last wins.
	/// </summary>
	private static ScreenManager s_singleton = null;
	public static ScreenManager GetSingleton()
	{
		return s_singleton;
	}
	
	/// <summary>
	/// Geometry of the window as seen while in Window mode, refreshed only when a switch leaves
	/// Window mode.
	/// </summary>
	public Rect m_window;
	/// <summary>
	/// Mode most recently handed to ShapeWindow; SetDisplayMode compares against it to skip
	/// switches that change nothing.
	/// </summary>
	public DisplayMode m_lastMode;
	/// <summary>
	/// Pending mode read by SetWaitingDisplayMode; filled from the saved options in Start or from
	/// m_lastMode in RefreshDisplay.
	/// </summary>
	private DisplayMode m_toSet;

    // Use this for initialization
    public virtual void Start()
    {
		s_singleton = this;
        Init();
        // Forcing windowed first makes the following m_lastMode of Window true, so GetWindowRect
        // captures a windowed rect.
        Screen.fullScreen = false;
		m_lastMode = DisplayMode.Window;
		m_window = GetWindowRect();
        m_toSet = ReadSavedDisplayMode();
        // The table manager's finish callback applies the pending mode as well; for
        // RealFullScreenMono it is the only thing that does.
        BxTableManager.g_FinishedCB += new Globals.EventVoid(SetWaitingDisplayMode);
        if (m_toSet != DisplayMode.RealFullScreenMono)
        {
            // Schedules the mode switch about four frames from now, divided by timeScale so it
            // stays four frames at any game speed; Invoke counts scaled time. A timeScale of zero
            // gives no delay.
            Invoke("SetWaitingDisplayMode", (Time.timeScale > 0f) ? Time.deltaTime * 4f / Time.timeScale : 0f);
        }
    }

    /// <summary>
    /// Passes force so ShapeWindow runs with refresh even when the pending mode equals m_lastMode,
    /// as with Window right after Start.
    /// </summary>
    public void SetWaitingDisplayMode()
    {
        SetDisplayMode(m_toSet, true);
    }

    /// <summary>
    /// Scans every element of the options file; apart from the display-mode index it applies V-Sync
    /// and anti-aliasing settings on the spot as side effects. Returns Window when no index was
    /// read or parsing failed.
    /// </summary>
    DisplayMode ReadSavedDisplayMode()
    {
        DisplayMode m = DisplayMode.Window;
        int idx = -1;

        using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create("file://" + Global.Paths.s_OptionsFilePath))
        {
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (reader.Name == "combo")
                    {
                        string name = reader.GetAttribute("name");
                        if (name == "displayModeCB")
                        {
                            try
                            {
                                // ReadElementString returns the element text and moves past its
                                // end tag; a non-numeric value leaves idx at -1.
                                idx = int.Parse(reader.ReadElementString());
                            }
                            catch
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing DisplayMode", 5);
                            }
                        }
                    }
                    else if (reader.Name == "checkbox")
                    {
                        string name = reader.GetAttribute("name");
                        if (name == "CBVSync")
                        {
                            try
                            {
                                // Only the exact text "true" counts, so "True" turns V-Sync off
                                // (vSyncCount 0).
                                bool val = reader.ReadElementString().Equals("true");
                                QualitySettings.vSyncCount = (val ? 1 : 0);
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Early V-Sync set to " + QualitySettings.vSyncCount, 5);
                            }
                            catch
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing/Setting early V-Sync", 5);
                            }
                        }
                        else if (name == "AAoff")
                        {
                            try
                            {
                                bool AAoff = reader.ReadElementString().Equals("true");
                                // Each AA checkbox acts only when true, so if several are true the
                                // last one in file order wins, and if none is true antiAliasing is
                                // left as it was.
                                if (AAoff)
                                {
                                    QualitySettings.antiAliasing = 0;
                                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Early antiAliasing set to " + 0, 5);
                                }
                            }
                            catch 
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing/Setting early antiAliasing", 5);
                            }
                        }
                        else if (name == "AA2x")
                        {
                            try
                            {
                                bool AA2x = reader.ReadElementString().Equals("true");
                                if (AA2x)
                                {
                                    QualitySettings.antiAliasing = 2;
                                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Early antiAliasing set to " + 2, 5);
                                }
                            }
                            catch 
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing/Setting early antiAliasing", 5);
                            }
                        }
                        else if (name == "AA4x")
                        {
                            try
                            {
                                bool AA4x = reader.ReadElementString().Equals("true");
                                if (AA4x)
                                {
                                    QualitySettings.antiAliasing = 4;
                                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Early antiAliasing set to " + 4, 5);
                                }
                            }
                            catch 
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing/Setting early antiAliasing", 5);
                            }
                        }
                        else if (name == "AA8x")
                        {
                            try
                            {
                                bool AA8x = reader.ReadElementString().Equals("true");
                                if (AA8x)
                                {
                                    QualitySettings.antiAliasing = 8;
                                    Utils.U3DP_Debug(Utils.DebugType.Warning, "Early antiAliasing set to " + 8, 5);
                                }
                            }
                            catch
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Warning, "Error parsing/Setting early antiAliasing", 5);
                            }
                        }
                    }
                }
            }

            reader.Close();
        }

        // The cast does no range check, so an index such as 7 is passed on unchanged as a
        // DisplayMode value.
        if (idx > -1)
        {
            m = (DisplayMode)idx;
            Utils.U3DP_Debug(Utils.DebugType.Log, "Display mode: " + m.ToString(), 10);
        }
        return m;
    }

    /// <summary>
    /// Hook run at the start of Start, before any geometry is read; empty here.
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// Like the other base geometry methods, this returns the screen at the origin, e.g.
    /// (0,0,1920,1080) for a 1920x1080 window; any position argument is ignored.
    /// </summary>
    public virtual Rect ComputeEnclosing()
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }
    public virtual Rect GetWindowRect()
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }

    public virtual Rect GetTargetRect()
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }

    public virtual Rect GetDisplayGeometry(Vector2 p)
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }
    public virtual Rect GetDisplayGeometryFromScreen(Vector2 p)
    {
        return new Rect(0, 0, Screen.width, Screen.height);
    }

    /// <summary>
    /// Does nothing in this base; SetDisplayMode passes its force flag as refresh and leaves iter
    /// at 5.
    /// </summary>
    public virtual void ShapeWindow(DisplayMode mode = DisplayMode.Window, int iter = 5, bool refresh = false)
    {
    }


    /// <summary>
    /// Saving m_window only when leaving Window mode keeps the last windowed geometry for later,
    /// since full-screen rects would overwrite it.
    /// </summary>
    public void SetDisplayMode(DisplayMode mode, bool force = false)
    {
        if (!force && mode == m_lastMode)
        {
            return;
        }

        if (m_lastMode == DisplayMode.Window)
            m_window = GetWindowRect();
        ShapeWindow(mode, refresh: force);
        m_lastMode = mode;
    }

    /// <summary>
    /// Re-applies the current mode through the same forced, four-frame delayed path that Start
    /// uses.
    /// </summary>
    public void RefreshDisplay()
    {
        m_toSet = m_lastMode;
        Invoke("SetWaitingDisplayMode", (Time.timeScale > 0f) ? Time.deltaTime * 4f / Time.timeScale : 0f);
    }


    /// <summary>
    /// Returns to Window mode when disabled; without force this is skipped if already windowed.
    /// </summary>
    void OnDisable()
    {
        SetDisplayMode(DisplayMode.Window);
    }
}
