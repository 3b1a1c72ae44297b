/*
 * Keeps a list of recently used table files and lets the user pick one by mouse, by flipper and
 * start input actions, or through a file browser, then passes the chosen path to Callback. Start
 * reads the list from PlayerPrefs and loads each table's thumbnail and camera captures from a
 * captures folder beside it. It then builds two windows: the maximized launcher and a docked file
 * browser that starts hidden. The drawing code and the input handler share the selection in
 * m_selected. List edits, launches and the editor mode are written back to PlayerPrefs by
 * SaveLast. Input actions are hooked only after DirectJoyWrapper reports that it is initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MinimalLauncher : MonoBehaviour
{
    private const int NB_LAST             = 10;
    /// <summary>
    /// Height in pixels of each list row and each option button. UpdateScroll also uses it as the
    /// scroll step per row, so it must match the drawn row height.
    /// </summary>
    private const float c_itemHeight      = 40f;
    /// <summary>
    /// Shared by all instances and loaded only once, on the first Start.
    /// </summary>
    public static Texture2D s_folderScanIcon    = null;

    protected FileBrowser m_fb;
    private BxWindow m_minimalLauncherWindow;
    private BxWindow m_fbWindow;
    protected FileBrowser.FinishedCallback m_finishedCallback;
    protected BxTableManager m_dummyTableManager;
    /// <summary>
    /// Recent table paths without duplicates. The list order is the display order and is saved to
    /// PlayerPrefs joined by '|'.
    /// </summary>
    private List<string> m_last             = new List<string>();
    /// <summary>
    /// Path of the last launched table, or empty if it was never set or the file no longer exists.
    /// </summary>
    private string m_lastLaunched           = String.Empty;
    /// <summary>
    /// Path highlighted in the list. The thumbnail and the captures are looked up by this key, and
    /// StartCommand launches it.
    /// </summary>
    private string m_selected               = String.Empty;
    private string[] m_tableFilter          = { "*.upt", "*.fpt" };
    /// <summary>
    /// Found lazily in ReadLast. While it stays null, cab-mode captures and mappings are not used.
    /// </summary>
    private static CabCalib s_cc            = null;

    /// <summary>
    /// Both caches are keyed by table path and are filled only in ReadLast, so tables added later
    /// by browsing or scanning have no images.
    /// </summary>
    protected Dictionary<string, Texture2D> m_thumbs          = new Dictionary<string, Texture2D>();
    protected Dictionary<string, List<Texture2D>> m_captures  = new Dictionary<string, List<Texture2D>>();

    /*---------------- properties ----------------*/
    public FileBrowser.FinishedCallback Callback
    {
        get { return m_finishedCallback; }
        set { m_finishedCallback = value; }
    }
    /// <summary>
    /// Toggled by the ShowMainMenu action. When set, each row also shows the move and remove
    /// buttons.
    /// </summary>
    protected bool m_drawOptions;

    //------------------------------------------------------------
    void Start()
    {
        // ReadLast runs first so that m_lastLaunched is known when the browser's starting
        // directory is set below.
        ReadLast();

        if (s_folderScanIcon == null)
        {
            s_folderScanIcon = Resources.Load("BITMAP/folder_scan_icon") as Texture2D;
        }
        // Loadtable is the initial callback; DrawOptions replaces the callback each time one of
        // its buttons opens the browser.
        m_fb = new FileBrowser(new Rect(0, 0, 1, 1), "Browse to a table file", Loadtable);
        if (!String.IsNullOrEmpty(m_lastLaunched))
        {
            m_fb.CurrentDirectory = Path.GetDirectoryName(m_lastLaunched);
        }

        //  Prepare the module window of the main menu
        m_minimalLauncherWindow = new BxWindow("Minimal Launcher Window", DrawMinimalLauncher);
        BxWindowsManager.Maximize(m_minimalLauncherWindow);
        m_fbWindow = new BxWindow("FileBrowser", DrawFileBrowser);
        // The browser is docked at the bottom and hidden until a button in DrawOptions toggles it.
        BxWindowsManager.DockDown(m_fbWindow, -50);
        m_fbWindow.Hide();

        // Input setup is deferred: InitInputManager runs only when DirectJoyWrapper raises this
        // event.
        DirectJoyWrapper.s_initializedCB += InitInputManager;
    }

    private void InitInputManager()
    {
        // A table manager component is added to this object only to set up the input manager, and
        // then the bindings are loaded from input.xml in the config folder.
        m_dummyTableManager = gameObject.AddComponent<BxTableManager>();
        m_dummyTableManager.InitInputManager();
        BxInputManager.g_InputManager.Load(Global.Paths.ConfigPath() + "/input.xml", false);
        // Every input action state change is routed to InputActionCallBackFunction from here on.
        BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += InputActionCallBackFunction;
    }
    /// <summary>
    /// Removes the components and the two windows this launcher created on its game object.
    /// </summary>
    void OnDestroy()
    {
        if (m_dummyTableManager != null)
        {
            Destroy(m_dummyTableManager);
        }

        if (gameObject.GetComponent<BxInputManager>() != null)
        {
            Destroy(gameObject.GetComponent<BxInputManager>());
        }

        if (gameObject.GetComponent<BxInputEditor>() != null)
        {
            Destroy(gameObject.GetComponent<BxInputEditor>());
        }

        if (m_minimalLauncherWindow != null)
        {
            BxWindowsManager.RemoveWindow(m_minimalLauncherWindow);
        }

        if (m_fbWindow != null)
        {
            BxWindowsManager.RemoveWindow(m_fbWindow);
        }
        m_fb = null;
    }
    //------------------------------------------------------------
    void ReadLast()
    {
        // A stored path whose file is missing is dropped. The selection defaults to the last
        // launched table, or otherwise to the first valid list entry.
        m_lastLaunched = PlayerPrefs.GetString("Last Launched", String.Empty);
        if (!File.Exists(m_lastLaunched))
        {
            m_lastLaunched = String.Empty;
        }
        m_selected = m_lastLaunched;

        //  Read all pathes and extract the table names
        // Entries are separated by '|', and each entry may carry extra fields after '#'; only the
        // part before the first '#' is used. An empty preference gives one empty entry, which the
        // checks below skip.
        string[] fields = PlayerPrefs.GetString("Last Tables", String.Empty).Split('|');
        m_last.Clear();

        foreach (string vpath in fields)
        {
            string tablePath = String.Empty;
            string tableThumb = string.Empty;

            string[] infos = vpath.Split('#');

            if (infos.Length > 0)
            {
                tablePath = infos[0];

                // Missing files, empty entries and repeated paths are skipped, so m_last keeps
                // only existing, unique files.
                if (File.Exists(tablePath) && !String.IsNullOrEmpty(tablePath) && !m_last.Contains(tablePath))
                {
                    if (String.IsNullOrEmpty(m_selected))
                    {
                        m_selected = tablePath;
                    }

                    m_last.Add(tablePath);

                    //  Get the thumbnail if it exists
                    tableThumb = Path.GetDirectoryName(tablePath) + @"/captures/thumb.png";

                    if (File.Exists(tableThumb))
                    {
                        // The 4x4 size is a placeholder: LoadImageIntoTexture replaces the texture
                        // contents with the loaded image and its size.
                        Texture2D thumb = new Texture2D(4, 4, TextureFormat.ARGB32, false);

                        //  damned, Unity really can't deal with MAC \\! Gods know why they still exist and why Apple is making
                        //  this awfull conversion !
                        tableThumb = tableThumb.Replace(@"/", @"\");

                        WWW imageWWW = new WWW(@"file://" + tableThumb);
                        imageWWW.threadPriority = ThreadPriority.Low;
                        // Blocks the current frame until the file is read, so ReadLast returns
                        // with every texture already filled.
                        while (!imageWWW.isDone) { }
                        imageWWW.LoadImageIntoTexture(thumb);

                        // A load error is only logged; the texture is still stored under the table
                        // path.
                        if (!String.IsNullOrEmpty(imageWWW.error))
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Error, imageWWW.error, 1);
                        }
                        m_thumbs.Add(tablePath, thumb);
                    }

                    //  Get the captures
                    List<string> cams = new List<string>();

                    // Checked for each table. If the lookup throws, for example when no
                    // "WindowsManager" object exists, s_cc stays null and the next table tries
                    // again.
                    if (s_cc == null)
                    {
                        try
                        {
                            s_cc = GameObject.Find("WindowsManager").GetComponent<CabCalib>();
                        }
                        catch
                        {
                            s_cc = null;
                        }
                    }

                    // In cab mode there is one capture per mapped camera, named after that camera;
                    // otherwise there is a single "Camera" capture.
                    if (PlayerOptions.g_cabMode && s_cc != null)
                    {
                        foreach (KeyValuePair<string, VirtualWindowToScreenMapping> item in s_cc.maps)
                        {
                            if (item.Value.m_cam != null)
                            {
                                cams.Add(item.Value.m_cam.name);
                            }
                        }
                    }
                    else
                    {
                        cams.Add(@"Camera");
                    }

                    List<Texture2D> ct = new List<Texture2D>();
                    foreach (string it in cams)
                    {
                        string tableCapture = Path.GetDirectoryName(tablePath) + @"/captures/" + it + ".png";

                        // Only captures whose file exists are added, so ct can be shorter than
                        // cams.
                        if (File.Exists(tableCapture))
                        {
                            Texture2D capture = new Texture2D(4, 4, TextureFormat.RGB24, false);

                            //  damned, Unity really can't deal with MAC \\! Gods know why they still exist and why Apple is making
                            //  this awfull conversion !
                            tableCapture = tableCapture.Replace(@"/", @"\");

                            WWW imageWWW = new WWW(@"file://" + tableCapture);
                            imageWWW.threadPriority = ThreadPriority.Low;
                            while (!imageWWW.isDone) { }
                            imageWWW.LoadImageIntoTexture(capture);

                            if (!String.IsNullOrEmpty(imageWWW.error))
                            {
                                Utils.U3DP_Debug(Utils.DebugType.Error, imageWWW.error, 1);
                            }

                            ct.Add(capture);
                        }

                    }
                    // Only non-empty lists are stored, which lets DrawCaptures index the first
                    // capture without a check.
                    if (ct.Count > 0)
                    {
                        m_captures.Add(tablePath, ct);
                    }
                }
            }
        }

        //  Get the editors state (no mode/gfx mode)
        Globals.g_EditorMode = PlayerPrefs.GetInt("Editor mode", (int)Globals.EditorMode.E_EDITOR_MODE_OFF);
    }
    //------------------------------------------------------------
    void SaveLast()
    {
        // Joins the paths with '|', for example ["a.upt", "b.fpt"] becomes "a.upt|b.fpt". No '#'
        // fields are written.
        string tp = string.Empty;
        bool first = true;
        foreach (string f in m_last)
        {
            if (!first)
            {
                tp += @"|";
            }

            tp += f;
            first = false;
        }
        PlayerPrefs.SetString("Last Tables", tp);
        PlayerPrefs.SetString("Last Launched", m_lastLaunched);
        PlayerPrefs.SetInt("Editor mode", Globals.g_EditorMode);
    }

    /// <summary>
    /// Moves the selection one row up and scrolls to it. Index 3 goes to 2, and index 0 stays. If
    /// the selection is not in the list, IndexOf gives -1, pos is -2 and is clamped to 0, so the
    /// first entry is selected.
    /// </summary>
    void SelectPrevious()
    {
        if (m_last.Count == 0)
        {
            return;
        }
        int pos = m_last.IndexOf(m_selected) - 1;
        if (pos < 0)
        {
            pos = 0;
        }
        m_selected = m_last[pos];
        UpdateScroll();
    }

    /// <summary>
    /// Moves the selection one row down, stopping at the last entry. Does nothing if the selection
    /// is not in the list.
    /// </summary>
    void SelectNext()
    {
        int pos = m_last.IndexOf(m_selected);
        if (pos < 0)
        {
            return;
        }
        pos += 1;
        if (pos >= m_last.Count)
        {
            pos = m_last.Count - 1;
        }
        m_selected = m_last[pos];
        UpdateScroll();
    }
    //------------------------------------------------------------
    private void RemoveItem(string name)
    {
        // The entry's cached thumbnail and captures stay in the dictionaries.
        m_last.Remove(name);
        SaveLast();
    }

    private void MoveItemUp(string name)
    {
        int idx = m_last.FindIndex(delegate(string x)
        {
            return x == name;
        });
        // An index of 0 means the entry is already at the top; -1 means it was not found.
        if (idx <= 0)
        {
            return;
        }

        string tmp = m_last[idx];
        m_last[idx] = m_last[idx - 1];
        m_last[idx - 1] = tmp;
        SaveLast();
    }

    private void MoveItemDown(string name)
    {
        int idx = m_last.FindIndex(delegate(string x)
        {
            return x == name;
        });
        // Stops when the entry was not found or is already last.
        if (idx < 0 || idx >= m_last.Count - 1)
        {
            return;
        }

        string tmp = m_last[idx];
        m_last[idx] = m_last[idx + 1];
        m_last[idx + 1] = tmp;
        SaveLast();
    }

    //------------------------------------------------------------
    private void InputActionCallBackFunction(string actionName, bool state)
    {
        // Only presses are handled; releases arrive with state false and are ignored.
        if (state == false)
        {
            return;
        }

        switch (actionName)
        {
            //  left flipper
            case "LeftFlipCommand":
                SelectPrevious();
                break;

            //  right flipper
            case "RightFlipCommand":
                SelectNext();
                break;

            //  start button
            case "StartCommand":
                // Launches the selected path even if it is empty, because Loadtable does not check
                // its argument.
                Loadtable(m_selected);
                break;

            case "ShowMainMenu":
                m_drawOptions = !m_drawOptions;
                break;
        }
    }
    //------------------------------------------------------------
    void DrawMinimalLauncher(Rect area)
    {
        // The skin is swapped for the whole launcher and restored at the end.
        GUISkin old = GUI.skin;
        GUI.skin = Globals.DotSkin;

        // Captures fill the screen behind the launcher only while the file browser is hidden.
        if (m_fbWindow.m_state == BxWindow.State.Hidden)
        {
            DrawCaptures();
        }

        Rect r1 = new Rect();
        Rect r2 = new Rect();
        float gap = 10f;
        // Landscape layout: the thumbnail takes 30% of the width at a 4:3 ratio, centred
        // vertically, and the list fills the rest. For a 1000x600 area, r1 is 300x225 at y 187.5,
        // and r2 starts at x 310 with width 690.
        if (area.width > area.height)
        {
            float width = area.width * 0.3f;
            float height = width * 300f / 400f;

            r1.Set(area.x, area.y + (area.height - height) * 0.5f, width, height);
            r2.Set(r1.xMax + gap, area.y, area.width - width - gap, area.height);
        }
        else
        {
            // Portrait layout: the thumbnail is centred at the top and the list sits below it,
            // inset by 5% on each side.
            float width = area.width * 0.3f;
            float height = width * 300f / 400f;

            r1.Set(area.x + (area.width - width) * 0.5f, area.y, width, height);
            r2.Set(area.x, r1.yMax + gap, area.width, area.height - height - gap);
            r2.x += r2.width * 0.05f;
            r2.width *= 0.9f;
        }
        // Reserves a bottom strip one row high, plus the gap, for the options row.
        r2.height -= (c_itemHeight + gap);

        Rect options = area;
        options.yMin = options.yMax - c_itemHeight;

        DrawThumbNail(r1);
        DrawTablesList(r2);
        DrawOptions(options);

        GUI.skin = old;
    }

    void DrawCaptures()
    {
        if (String.IsNullOrEmpty(m_selected) || !m_captures.ContainsKey(m_selected))
        {
            return;
        }

        // With the identity matrix, the render rects and screen sizes are used as raw pixel
        // coordinates.
        Matrix4x4 old = GUI.matrix;
        GUI.matrix = Matrix4x4.identity;

        List<Texture2D> cts = m_captures[m_selected];
        int idx = 0;
        if (PlayerOptions.g_cabMode && s_cc != null)
        {
            // Captures are assigned to the mappings in enumeration order; once the captures run
            // out, the remaining mappings get none.
            foreach (KeyValuePair<string, VirtualWindowToScreenMapping> item in s_cc.maps)
            {
                if (idx < cts.Count)
                {
                    GUI.DrawTexture(item.Value.m_renderRect, cts[idx++], ScaleMode.ScaleToFit);
                }
            }
        }
        else
        {
            Rect area = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
            // cts is never empty here, because ReadLast stores only non-empty lists.
            GUI.DrawTexture(area, cts[idx], ScaleMode.ScaleToFit);
        }

        GUI.matrix = old;
    }

    void DrawThumbNail(Rect area)
    {
        // Insets the thumbnail by 5 pixels on every side.
        area.xMin += 5f;
        area.yMin += 5f;
        area.xMax -= 5f;
        area.yMax -= 5f;
        if (m_thumbs.ContainsKey(m_selected))
        {
            GUI.DrawTexture(area, m_thumbs[m_selected], ScaleMode.ScaleToFit);
        }
    }
    //------------------------------------------------------------
    Vector2 m_scrollState   = Vector2.zero;
    /// <summary>
    /// Mouse position at the last repaint. Hover selects a row only when the mouse has moved, so a
    /// still pointer does not undo flipper selection.
    /// </summary>
    Vector3 m_mouselast     = Vector3.zero;
    bool m_mouseIntyeractionMode = true;

    void UpdateScroll()
    {
        // Scrolls so that the selected row is at the top: index 4 gives 160. A missing selection
        // gives -40, which is clamped to 0.
        m_scrollState.y = c_itemHeight * m_last.IndexOf(m_selected);
        if (m_scrollState.y < 0f)
        {
            m_scrollState.y = 0f;
        }
    }

    void DrawTablesList(Rect area)
    {
        for (int blur = 0; blur < 3; ++blur)
        {
            GUI.Box(area, string.Empty);
        }

        GUILayout.BeginArea(area);
        m_scrollState = GUILayout.BeginScrollView(m_scrollState);
        GUILayout.BeginVertical();

        // Row counter used to disable '<' on the first row and '>' on the last.
        int idx = 0;
        // Removals are collected and applied after the loop so that rows are not dropped while
        // they are being laid out.
        List<string> toRemove = new List<string>();

        // A copy is enumerated: the < and > buttons swap entries of m_last while it is drawn.
        foreach (string tp in m_last.ToArray())
        {
            Color oldc = GUI.color;
            if (tp.Equals(m_selected))
            {
                GUI.color = new Color(1f, 0.7f, 0.3f, 1f);
            }

            if (!String.IsNullOrEmpty(tp))
            {
                string tableName = Path.GetFileNameWithoutExtension(tp);
                string str = Path.GetExtension(tp).ToUpper().Replace(".", string.Empty);

                if (m_drawOptions)
                {
                    GUILayout.BeginHorizontal();
                    // The button states come from the list length at the time each row is drawn,
                    // and any change made by the buttons applies to the same array copy.
                    GUI.enabled = idx > 0;
                    if (GUILayout.Button(@"<", GUILayout.Width(30f), GUILayout.Height(c_itemHeight)))
                    {
                        MoveItemUp(tp);
                    }

                    GUI.enabled = idx < m_last.Count - 1;
                    if (GUILayout.Button(@">", GUILayout.Width(30f), GUILayout.Height(c_itemHeight)))
                    {
                        MoveItemDown(tp);
                    }
                    GUI.enabled = true;

                    if (GUILayout.Button(@"X", GUILayout.Width(30f), GUILayout.Height(c_itemHeight)))
                    {
                        toRemove.Add(tp);
                    }
                }

                //  Draw the item
                bool launchTable = GUILayout.Button(tableName, GUILayout.ExpandWidth(true), GUILayout.Height(c_itemHeight));
                // Layout rects are only valid during repaint. The label box overlays the row's
                // bottom-right corner, showing "Native" for UPT files and "Import" for others.
                if (Event.current.type == EventType.Repaint)
                {
                    Rect r = GUILayoutUtility.GetLastRect();
                    r.xMin = r.xMax - 110f;
                    r.yMin = r.yMax - 20f;
                    GUI.Box(r, str == "UPT" ? "Native" : "Import");
                }

                // Hovering selects a row only after the mouse has moved since the last repaint.
                if (Input.mousePosition != m_mouselast && Event.current.type == EventType.Repaint)
                {
                    if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                    {
                        m_selected = tp;
                    }
                }


                if (m_drawOptions)
                {
                    GUILayout.EndHorizontal();
                }

                // The launch runs after the row's horizontal group is closed, so the layout calls
                // stay balanced.
                if (launchTable)
                {
                    Loadtable(tp);
                }
            }
            GUI.color = oldc;
            ++idx;
        }

        foreach (string item in toRemove)
        {
            RemoveItem(item);
        }

        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        // The position is recorded after the list is drawn, so the next frame's hover check
        // compares against this one.
        if (Event.current.type == EventType.Repaint)
        {
            m_mouselast = Input.mousePosition;
        }
    }

    void DrawFileBrowser(Rect area)
    {
        GUISkin old = GUI.skin;
        GUI.skin = Globals.DotSkin;

        if (m_fb != null)
        {
            // The browser is resized to its window's area on every draw.
            m_fb.Area = area;
            m_fb.DrawGUI();
        }
        GUI.skin = old;
    }

    void DrawOptions(Rect area)
    {
        GUILayout.BeginArea(area);
        GUILayout.BeginHorizontal();
        // Sets up the shared browser for picking a single table file, launched through Loadtable,
        // and then shows or hides it.
        if (GUILayout.Button(FileBrowser.s_defaultFolderIcon, GUILayout.Width(c_itemHeight), GUILayout.Height(c_itemHeight)))
        {
            if (m_fbWindow != null && m_fb != null)
            {
                m_fb.BrowserType = FileBrowserType.File;
                m_fb.CallBack = Loadtable;
                m_fb.SelectionPattern = m_tableFilter;
                m_fb.ShowSelectionButtons = false;
                m_fb.Title = @"Browse to a table file";

                m_fbWindow.ToggleVisibility();
            }
        }
        // Sets up the same browser for choosing a directory whose subfolders are scanned through
        // ScanDirectory.
        if (GUILayout.Button(s_folderScanIcon, GUILayout.Width(c_itemHeight), GUILayout.Height(c_itemHeight)))
        {
            if (m_fbWindow != null && m_fb != null)
            {
                m_fb.BrowserType = FileBrowserType.Directory;
                m_fb.CallBack = ScanDirectory;
                m_fb.SelectionPattern = null;
                m_fb.ShowSelectionButtons = true;
                m_fb.Title = @"Select a directory to scan for tables";

                m_fbWindow.ToggleVisibility();
            }

        }
        GUILayout.FlexibleSpace();

        bool devMode = Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV;
        devMode = GUILayout.Toggle(devMode, @" Full Debug Mode");

        // The physics tuner toggle is disabled while full debug mode is on.
        GUI.enabled = Globals.g_EditorMode != (int)Globals.EditorMode.E_EDITOR_MODE_DEV;
        bool gfxMode = Globals.g_EditorMode > (int)Globals.EditorMode.E_EDITOR_MODE_OFF;
        gfxMode = GUILayout.Toggle(gfxMode, @" Physics tuner");
        GUI.enabled = true;

        // Full debug mode takes precedence, then the physics tuner, otherwise the mode is off. The
        // value is rewritten on every draw and saved by SaveLast.
        Globals.g_EditorMode = devMode ? (int)Globals.EditorMode.E_EDITOR_MODE_DEV : gfxMode ?
                               (int)Globals.EditorMode.E_EDITOR_MODE_GFX : (int)Globals.EditorMode.E_EDITOR_MODE_OFF;

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Appends the path if it is new, records it as the last launched table, saves, then raises the
    /// callback. With no callback set, the path is only saved.
    /// </summary>
    void Loadtable(string path)
    {
        if (!m_last.Contains(path))
        {
            m_last.Add(path);
        }
        m_lastLaunched = path;

        SaveLast();

        //  Raise the callback
        if (m_finishedCallback != null)
        {
            m_finishedCallback(path);
        }
    }

    /// <summary>
    /// An empty path is ignored and leaves the browser open.
    /// </summary>
    void ScanDirectory(string dir)
    {
        if (String.IsNullOrEmpty(dir))
        {
            return;
        }
        Utils.U3DP_Debug(Utils.DebugType.Log, @"Scaning recursively directory " + dir, 10);
        // Found tables are appended to m_last without thumbnails. They reach PlayerPrefs at the
        // next SaveLast call.
        ScanDirectoryRec(dir);
        m_fbWindow.Hide();
    }

    /// <summary>
    /// For each subdirectory, adds the files that match each table pattern, then recurses into that
    /// subdirectory. If any directory or file query throws, the remaining directories at that level
    /// are abandoned with a warning, and entries already added stay in the list.
    /// </summary>
    void ScanDirectoryRec(string dir)
    {
        try
        {
            foreach (string pat in System.IO.Directory.GetDirectories(dir))
            {
                foreach (string ext in m_tableFilter)
                {
                    foreach (string f in System.IO.Directory.GetFiles(pat, ext))
                    {
                        if (!m_last.Contains(f))
                        {
                            m_last.Add(f);
                        }
                        Utils.U3DP_Debug(Utils.DebugType.Log, @"Found table " + f, 10);
                    }
                }
                ScanDirectoryRec(pat);
            }
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, @"Problem occured while scaning recursively.", 5);
        }
    }

    void DirSearch(string dir, string pattern)
    {
    }
}
