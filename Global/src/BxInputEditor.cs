/*
 * Builds a full-screen window for remapping input actions and saving them, which starts hidden.
 * Its draw callback lays out a grid with one row per action and one column per activator slot.
 * Clicking a slot starts a listen: LateUpdate then calls Listen every frame until an activator is
 * captured or the timeout ends, and the result goes into that slot. The "+" button beside a filled
 * slot opens a floating options window that edits the activator's fields as text. The selected
 * cell is tracked by three fields, m_currentAc, m_currentAcNum and m_currentAcDown, which the
 * listening and options modes share, and two bools track those modes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

#pragma warning disable 1591
public class BxInputEditor : MonoBehaviour
{
    private ComboBox comboBoxControl = new ComboBox();
    private GUIStyle listStyle = new GUIStyle();
    private GUIContent[] comboBoxList;

    public BxWindow m_window;
    private Vector2 m_scroll = new Vector2(0,0);
    /// <summary>
    /// Seconds a listen waits for input before it gives up and stores null in the slot.
    /// </summary>
    private float m_listenTimeout = 4.0f;
    private float m_listenTimeStamp = 0.0f;

    private GUILayoutOption[] m_smallOpt = new GUILayoutOption[2];
    private GUILayoutOption[] m_bigOpt = new GUILayoutOption[2];
    private GUILayoutOption[] m_activatorOpt = new GUILayoutOption[2];
    private GUILayoutOption[] m_activatorPlusOpt = new GUILayoutOption[2];

    private bool m_listening = false;
    private bool m_options = false;
    /// <summary>
    /// Slot column of the cell being listened to or edited; -1 means none has been picked yet.
    /// </summary>
    private int m_currentAcNum = -1;
    private BxInputActivator m_currentActivator = null;
    private BxInputAction m_currentAc = null;
    private bool m_currentAcDown = false;
    /// <summary>
    /// Written by LateUpdate while listening and drawn over the active cell on the next GUI pass.
    /// </summary>
    private string m_listeningText = string.Empty;
    private Rect m_currentRect;
    /// <summary>
    /// Text buffers for the options fields are kept as strings so text that doesn't parse yet, such
    /// as "0.", survives between GUI passes. Only text that parses is copied into the activator.
    /// </summary>
    private string m_optSens = string.Empty;
    private string m_optGrav = string.Empty;
    private string m_optDead = string.Empty;
    private string m_optThres = string.Empty;

    void Start()
    {
        m_smallOpt[0] = GUILayout.Width ( 200.0f );
        m_smallOpt[1] = GUILayout.Height ( 24.0f );
        m_bigOpt[0] = GUILayout.Width ( 200.0f );
        m_bigOpt[1] = GUILayout.Height ( 45.0f );
        m_activatorOpt[0] = GUILayout.Width ( 176.0f ) ;
        m_activatorOpt[1] = GUILayout.Height ( 20.0f );
        m_activatorPlusOpt[0] = GUILayout.Width ( 20.0f );
        m_activatorPlusOpt[1] = GUILayout.Height ( 20.0f );

        comboBoxList = new GUIContent[5];
        comboBoxList[0] = new GUIContent("Thing 1");
        comboBoxList[1] = new GUIContent("Thing 2");
        comboBoxList[2] = new GUIContent("Thing 3");
        comboBoxList[3] = new GUIContent("Thing 4");
        comboBoxList[4] = new GUIContent("Thing 5");

        listStyle.normal.textColor = Color.white;
        listStyle.onHover.background =
        listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left =
        listStyle.padding.right =
        listStyle.padding.top =
        listStyle.padding.bottom = 4;

        // The flags are distinct bits (1|2|4|8 = 15) and are cast to int because the window stores
        // its flags as an int.
        m_window = BxWindowsManager.CreateWindow("Change Input", DrawContentsCB, (int)(BxWindow.Flags.Background | BxWindow.Flags.Margins | BxWindow.Flags.Paddings | BxWindow.Flags.DrawTitle));
        BxWindowsManager.Maximize(m_window);
        m_window.Hide();
    }

    /// <summary>
    /// Returns the largest activator count over all actions, or 0 when there is no input manager.
    /// Example: actions with 1 and 3 activators give 3.
    /// </summary>
    int NbCols()
    {
        if ( BxInputManager.g_InputManager == null ) return 0;

        int maxActivators = 0;
        foreach ( BxInputAction ac in BxInputManager.g_InputManager.m_inputActions.Values )
        {
            int nbActivators = ac.m_activators.Count;
            maxActivators = nbActivators > maxActivators ? nbActivators : maxActivators;
        }
        return maxActivators;
    }

    public void DrawContentsCB(Rect area)
    {
        try
        {
            GUILayout.BeginArea(area);
            GUILayout.BeginVertical();
            m_scroll = GUILayout.BeginScrollView(m_scroll);
            
            int nbCols = NbCols();

            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Empty, m_smallOpt);
            GUILayout.Label(string.Empty, GUILayout.Width(60.0f));
            // "<=" draws one column more than NbCols, so every row always has a free slot for
            // adding an activator. With NbCols 3, four columns labelled Input 1 to Input 4 are
            // drawn.
            for (int i = 0; i <= nbCols; ++i)
            {
                GUILayout.Box("Input " + (i + 1), m_smallOpt);
            }
            GUILayout.EndHorizontal();

            foreach (KeyValuePair<string, BxInputAction> pair in BxInputManager.g_InputManager.m_inputActions)
            {
                // Analogic rows stack an up and a down button in each cell, so they use the
                // 45-pixel height that two 20-pixel buttons need.
                GUILayoutOption[] opt = pair.Value.m_type == BxInputAction.ActionType.Analogic ? m_bigOpt : m_smallOpt;

                GUILayout.BeginHorizontal();
                GUILayout.Box(pair.Key, opt);
                GUILayout.Box(pair.Value.m_type.ToString(), GUILayout.Width(60.0f));

                for (int i = 0; i <= nbCols; ++i)
                {
                    if (pair.Value.m_type == BxInputAction.ActionType.Analogic)
                    {
                        GUILayout.BeginVertical();
                    }

                    // Columns past this action's own count draw empty buttons. Listen appends a
                    // new couple at the end of the list when such a slot is filled, whichever
                    // empty column was clicked.
                    if (i < pair.Value.m_activators.Count)
                    {
                        InputButton(pair.Value.m_activators[i].up, pair.Value, i, false);
                        if (pair.Value.m_type == BxInputAction.ActionType.Analogic)
                        {
                            InputButton(pair.Value.m_activators[i].down, pair.Value, i, true);
                        }
                    }
                    else
                    {
                        InputButton(null, pair.Value, i, false);
                        if (pair.Value.m_type == BxInputAction.ActionType.Analogic)
                        {
                            InputButton(null, pair.Value, i, true);
                        }
                    }

                    if (pair.Value.m_type == BxInputAction.ActionType.Analogic)
                    {
                        GUILayout.EndVertical();
                    }
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();

            GUILayout.EndScrollView();
            
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("SAVE", GUILayout.ExpandWidth(true)))
            {
                Save(Global.Paths.ConfigPath() + "/input.xml");
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        catch { }

        // The options window is drawn after the grid area is closed so it floats above it, and it
        // is raised to the front on every pass. Its 20x20 rect only fixes the position; the layout
        // grows it to fit its contents.
        if (m_options)
        {
            Color backCol = GUI.backgroundColor;
            GUI.color = Color.cyan;
            GUILayout.Window(101, new Rect(m_currentRect.x, m_currentRect.y, 20.0f, 20.0f), DoOptionsWindow, "Activator Options");
            GUI.BringWindowToFront(101);
            GUI.color = backCol;
        }
    }

    /// <summary>
    /// Draws one slot: the activator button plus a 20-pixel "+" button, or a blank of the same
    /// width when the slot is empty so the columns stay aligned. A slot is identified by the
    /// action, the column and the up/down flag, and all three must match for it to show the
    /// listening text or the "-" label.
    /// </summary>
    private void InputButton(BxInputActivator a = null, BxInputAction ac = null, int i = -1, bool down = false)
    {
        string text = string.Empty;
        if (a != null)
        {
            // The three joystick and key/mouse types show a placeholder when their device flag
            // m_joyFound is false, instead of the stored name.
            if ((a.m_Type == BxInputActivator.InputType.JoystickAxis || a.m_Type == BxInputActivator.InputType.JoystickPOV || a.m_Type == BxInputActivator.InputType.KeyMouseButton) && a.m_joyFound == false)
            {
                text = "Joystick not found";
            }
            else
            {
                text = a.m_Name;
            }
        }
        GUILayout.BeginHorizontal();

        Color backCol = GUI.backgroundColor;

        if (m_listening == true && m_currentAc == ac && m_currentAcNum == i && m_currentAcDown == down)
        {
            text = m_listeningText;
            GUI.color = Color.cyan;
        }
        // Clicks are ignored while a listen is running, so only one slot can be captured at a
        // time. Starting a listen also closes the options window.
        if (GUILayout.Button(text, m_activatorOpt) && !m_listening)
        {
            m_currentActivator = a;

            BxInputActivator.InitActivatorListening();
            m_listening = true;
            m_listenTimeStamp = Time.realtimeSinceStartup;
            m_currentAc = ac;
            m_currentAcNum = i;
            m_currentAcDown = down;
            m_options = false;
        }
        if (a == null)
        {
            GUILayout.Label(string.Empty, m_activatorPlusOpt);
        }
        else
        {
            bool currOptions = ( m_options && m_currentAc == ac && m_currentAcNum == i && m_currentAcDown == down );
            string label = currOptions ? "-" : "+";
            // Clicking the "-" of the open slot closes its options window. Clicking "+" on any
            // other slot moves the window to that slot.
            if (GUILayout.Button(label, m_activatorPlusOpt) && !m_listening)
            {
                m_currentActivator = a;
                m_options = !currOptions;
                m_currentAc = ac;
                m_currentAcNum = i;
                m_currentAcDown = down;
                // Input.mousePosition counts y from the bottom of the screen and GUI counts from
                // the top, so y is flipped against Screen.height.
                m_currentRect = new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 20.0f, 20.0f);
                // Must run after m_currentActivator is set, because it fills the text buffers from
                // that activator.
                InitOptionsWindow();
            }
        }
        GUI.color = backCol;
        GUILayout.EndHorizontal();
    }

    private string Listen()
    {
        // Unscaled real time is used, so slow motion or a paused game doesn't stretch the
        // 4-second wait.
        float dt = Time.realtimeSinceStartup - m_listenTimeStamp;
        // Example: with dt = 1.3 the label reads "Press Input 2 s" (floor of 4 - 1.3 = 2.7).
        string str = "Press Input " + Mathf.FloorToInt(m_listenTimeout - dt) + " s";
        BxInputActivator a = BxInputActivator.ListenToActivator(m_currentActivator);
        // On a capture or a timeout, listening stops and the result is written to the chosen slot.
        // A timeout writes null, which clears the slot.
        if ((a != null) || (dt >= m_listenTimeout))
        {
            m_listening = false;
            m_currentActivator = a;
            if (m_currentAc != null)
            {
                BxInputAction.ActivatorCouple activatorCouple = null;
                // A column index that is -1 or past the end of the list makes a new couple that is
                // appended.
                if (m_currentAcNum < 0 || m_currentAcNum >= m_currentAc.m_activators.Count)
                {
                    activatorCouple = new BxInputAction.ActivatorCouple();
                    m_currentAc.m_activators.Add(activatorCouple);
                }
                else
                {
                    activatorCouple = m_currentAc.m_activators[m_currentAcNum];
                }
                if (m_currentAcDown)
                {
                    activatorCouple.down = m_currentActivator;
                }
                else
                {
                    activatorCouple.up = m_currentActivator;
                }
                // Only an empty result, such as a timeout, makes the manager run CleanActions.
                if( m_currentActivator == null ) BxInputManager.g_InputManager.CleanActions();
            }
        }

        return str;
    }

    private void InitOptionsWindow()
    {
        m_optSens = string.Empty + m_currentActivator.m_Sensitivity;
        m_optGrav = string.Empty + m_currentActivator.m_Gravity;
        m_optDead = string.Empty + m_currentActivator.m_Dead;
        m_optThres = string.Empty + m_currentActivator.m_Threshold;
    }

    // Make the contents of the window
    void DoOptionsWindow(int id)
    {
        // The window is skipped when no activator is selected, for example after a listen stored
        // null.
        if ( m_currentActivator == null ) return;

        GUILayout.BeginVertical();
        // Disabling the GUI for the name label only greys it out. Enabling it again keeps the
        // fields below editable.
        GUI.enabled = false;
        GUILayout.Label(m_currentActivator.m_Descriptive_Name);
        GUI.enabled = true;
        float f = 0.0f;
        GUILayout.BeginHorizontal();
        GUILayout.Label("Invert", GUILayout.Width(80.0f));
        m_currentActivator.m_Invert = GUILayout.Toggle(m_currentActivator.m_Invert, string.Empty, GUILayout.Width(80.0f));
        GUILayout.EndHorizontal();
        // Joystick axes show Dead Zone and Sensitivity. Every other type shows Sensitivity,
        // Gravity and Threshold. Invert is shown for every type.
        if (m_currentActivator.m_Type == BxInputActivator.InputType.JoystickAxis)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Dead Zone", GUILayout.Width(80.0f));
            m_optDead = GUILayout.TextField(m_optDead, GUILayout.Width(80.0f));
            // Text that doesn't parse leaves the activator's value as it was while the typed text
            // stays in the field.
            if (float.TryParse(m_optDead, out f))
            {
                m_currentActivator.m_Dead = f;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Sensitivity", GUILayout.Width(80.0f));
            m_optSens = GUILayout.TextField(m_optSens, GUILayout.Width(80.0f));
            if (float.TryParse(m_optSens, out f))
            {
                m_currentActivator.m_Sensitivity = f;
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Sensitivity", GUILayout.Width(80.0f));
            m_optSens = GUILayout.TextField(m_optSens, GUILayout.Width(80.0f));
            if (float.TryParse(m_optSens, out f))
            {
                m_currentActivator.m_Sensitivity = f;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Gravity", GUILayout.Width(80.0f));
            m_optGrav = GUILayout.TextField(m_optGrav, GUILayout.Width(80.0f));
            if (float.TryParse(m_optGrav, out f))
            {
                m_currentActivator.m_Gravity = f;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Threshold", GUILayout.Width(80.0f));
            m_optThres = GUILayout.TextField(m_optThres, GUILayout.Width(80.0f));
            if (float.TryParse(m_optThres, out f))
            {
                m_currentActivator.m_Threshold = f;
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Polls once per frame, outside GUI events, so the countdown and capture go on even when no
    /// GUI event arrives.
    /// </summary>
    void LateUpdate()
    {
        if (m_listening)
        {
            m_listeningText = Listen();
        }
    }

    /// <summary>
    /// Does nothing when no input manager exists.
    /// </summary>
    void Save(string path)
    {
        if (BxInputManager.g_InputManager != null)
        {
            BxInputManager.g_InputManager.Save(path);
        }
    }
}
