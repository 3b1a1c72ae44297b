/*
 * Draws a dockable window that shows the live state of the table's lamp, solenoid, GI and switch
 * slots as grids of small tinted buttons. Start creates the window through BxWindowsManager with
 * DrawContentsCB as its draw callback, docks it left and hides it, and ToggleVisibility later
 * flips it. On every draw, DrawContentsCB reads each slot from BxTableManager.s_TableManager,
 * colors its button and wraps rows to the area width. The scan button appends the paths of
 * suspected unassigned lamps to a log and hands the same list to the TableExplorer singleton's
 * tree filter, so that explorer and its tree must already exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlotExplorer : MonoBehaviour 
{
    public BxWindow m_window;
    /// <summary>
    /// Built on the first draw rather than in a field initializer, because GUI.skin can only be
    /// read inside GUI calls.
    /// </summary>
    private GUIStyle m_slotStyle = null;
  
    public TableTreeView m_tree = null;
    private int swap = 0;
    private Dictionary<GameObject, GameObject> m_highlighted = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Scroll position of the outer view holding all four sections.
    /// </summary>
    private Vector2 sv = Vector2.zero; 
    /// <summary>
    /// Scroll position of the inner log view.
    /// </summary>
    private Vector2 logsv = Vector2.zero;
 
    /// <summary>
    /// Fold state for each section, flipped by its "+"/"-" header button.
    /// </summary>
    private bool m_viewLamps = true;
    private bool m_viewSolenoids = true;
    private bool m_viewGIs = true;
    private bool m_viewSwitches = true;

    /// <summary>
    /// Scan output; each press appends, so results from earlier scans stay above the new ones.
    /// </summary>
    private String log = String.Empty; 
    private List<GameObject> m_unassignedLamps = new List<GameObject>();

    public void ToggleVisibility()
    {
        m_window.ToggleVisibility();
    }   


    // Use this for initialization
    void Start() 
    {
        m_window = BxWindowsManager.CreateWindow("Slot Explorer", new BxWindow.DrawWindowContent(DrawContentsCB), 15);
        BxWindowsManager.DockLeft( m_window, 350);
        // Starts hidden until ToggleVisibility is called.
        m_window.Hide();
    } 

    private void DrawContentsCB(Rect area) 
    {
        if (m_slotStyle == null)
        {
            m_slotStyle = new GUIStyle(GUI.skin.button);
            m_slotStyle.fontSize = 10;
            m_slotStyle.margin.bottom = m_slotStyle.margin.top = m_slotStyle.margin.right = m_slotStyle.margin.left = 1;
            m_slotStyle.padding.bottom = m_slotStyle.padding.top = m_slotStyle.padding.right = m_slotStyle.padding.left = 1;
        }
        
        // Every slot button is a fixed 16x16 square.
        int w = 16;
        int h = 16; 

        // One cell's width is left spare; e.g. a 350-pixel area gives (int)(350/16) = 21, minus 1
        // = 20 buttons per row.
        int columns = (int)(area.width / w) - 1;

        // Saved so every slot tint can be undone and headers drawn in the skin's own color.
        Color normalColor = GUI.backgroundColor;

        
        GUILayout.BeginArea(area); 
        // Any exception while drawing is swallowed, and EndArea below still runs so BeginArea
        // stays paired.
        try
        {
            sv = GUILayout.BeginScrollView(sv);
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal(); 
            if (GUILayout.Button(m_viewLamps ? "-" : "+", GUILayout.Width(25)))
            {
                m_viewLamps = !m_viewLamps;
            }                                        
            GUILayout.Box("Lamps", GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();
            if (m_viewLamps)
            {
                // Lamps

                GUILayout.BeginHorizontal();
                {
                    int i = 0;
  
                    // Both bounds are inclusive.
                    for (int slot = BxTableManager.s_TableManager.GetLampsMin(); slot <= BxTableManager.s_TableManager.GetLampsMax(); slot++)
                    {

                        GUI.backgroundColor = BxTableManager.s_TableManager.GetLamp(slot) ? Color.red : normalColor;

                        // The click result is ignored; the button serves only as a colored,
                        // numbered cell.
                        GUILayout.Button("" + slot, m_slotStyle, GUILayout.Width(w), GUILayout.Height(h));
                        // i counts buttons drawn in this section; each time it reaches a multiple
                        // of columns the current row is closed and a new one opened, so with 20
                        // columns the 21st button starts row two.
                        if ((++i % columns) == 0)
                        {
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                        }
                    }
                }
                GUILayout.EndHorizontal();
            }

            // Solenoids
            GUI.backgroundColor = normalColor;

            GUILayout.BeginHorizontal();
            if (GUILayout.Button(m_viewSolenoids ? "-" : "+", GUILayout.Width(25)))
            {
                m_viewSolenoids = !m_viewSolenoids;
            }
            GUILayout.Box("Solenoids", GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();
            if (m_viewSolenoids)
            {
                GUILayout.BeginHorizontal();
                {
                    int i = 0;
                    for (int slot = BxTableManager.s_TableManager.GetSolenoidsMin(); slot <= BxTableManager.s_TableManager.GetSolenoidsMax(); slot++)
                    {
                        // Red while the solenoid is active, otherwise the saved skin color.
                        GUI.backgroundColor = BxTableManager.s_TableManager.GetSolenoid(slot) ? Color.red : normalColor;
                        GUILayout.Button("" + slot, m_slotStyle, GUILayout.Width(w), GUILayout.Height(h));
                        if ((++i % columns) == 0)
                        {
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                        }
                    }
                }
                GUILayout.EndHorizontal();
            }

            // Reset so the next header is not drawn in the last slot's tint.
            GUI.backgroundColor = normalColor;

            GUILayout.BeginHorizontal();
            if (GUILayout.Button(m_viewGIs ? "-" : "+", GUILayout.Width(25)))
            {
                m_viewGIs = !m_viewGIs;
            }
            GUILayout.Box("GIs", GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();

            if (m_viewGIs)
            {
                // GIs
                GUILayout.BeginHorizontal();
                {
                    int i = 0;
                    for (int slot = BxTableManager.s_TableManager.GetGIsMin(); slot <= BxTableManager.s_TableManager.GetGIsMax(); slot++)
                    {
                        // A GI level is scaled by 8; a level of 4 gives 0.5, a color halfway from
                        // yellow to red. Level 0 keeps the normal color, and since Color.Lerp
                        // clamps, levels above 8 stay fully red.
                        float pct = (((float)BxTableManager.s_TableManager.GetGI(slot)) / 8.0f);
                        
                        GUI.backgroundColor = (pct > 0) ? Color.Lerp(Color.yellow, Color.red, pct) : normalColor;

                        GUILayout.Button("" + slot, m_slotStyle, GUILayout.Width(w), GUILayout.Height(h));
                        if ((++i % columns) == 0)
                        {
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                        }
                    }
                }
                GUILayout.EndHorizontal();
            }

            GUI.backgroundColor = normalColor;

            // Switches

            GUILayout.BeginHorizontal();
            if (GUILayout.Button(m_viewSwitches ? "-" : "+", GUILayout.Width(25)))
            {
                m_viewSwitches = !m_viewSwitches;
            }
            GUILayout.Box("Switches", GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();

            if (m_viewSwitches)
            {
                GUILayout.BeginHorizontal();
                {
                    int i = 0;

                    // Negative minimums are honored, but any positive minimum is ignored and the
                    // grid starts at 0; e.g. min 11 starts at 0, min -3 starts at -3.
                    int startSwitch = (BxTableManager.s_TableManager.GetSwitchesMin() < 0) ? BxTableManager.s_TableManager.GetSwitchesMin() : 0;

                    for (int slot = startSwitch; slot <= BxTableManager.s_TableManager.GetSwitchesMax(); slot++)
                    {

                        GUI.backgroundColor = BxTableManager.s_TableManager.GetSwitch(slot) ? Color.red : normalColor;

                        GUILayout.Button("" + slot, m_slotStyle, GUILayout.Width(w), GUILayout.Height(h));
                        if ((++i % columns) == 0)
                        {
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                        }
                    }
                }
                GUILayout.EndHorizontal();
            }

            if (GUILayout.Button("Show unassigned Lamps"))
            {
                // Clear empties the previous list before it is replaced by the one the scan
                // returns.
                m_unassignedLamps.Clear();
                m_unassignedLamps = BxTableManager.s_TableManager.ScanUnassignedLamps();

                log += "Probably Unassigned Lamps: \n";
                log += "------------------------------------\n";
                foreach (GameObject lamp in m_unassignedLamps)
                {
                    log += Utils.GetGameObjectPath(lamp) + "\n";
                }

                // Narrows the Table Explorer tree to the same lamps so they can be inspected
                // there.
                TableExplorer.GetSingleton().m_tree.FilterByObjectsList(m_unassignedLamps);
                
            }

            GUI.backgroundColor = normalColor;


            // Nested inside the outer scroll view so a long log scrolls on its own.
            logsv = GUILayout.BeginScrollView(logsv);

            GUILayout.TextArea(log);

            GUILayout.EndScrollView();

            // Layout groups are closed in the reverse order they were opened.
            GUILayout.EndVertical();
            GUILayout.EndScrollView();
        }
        catch 
        { 
        }
        GUILayout.EndArea();

        // Restored again after EndArea because an exception caught above can skip the in-flow
        // resets.
        GUI.backgroundColor = normalColor;

    }
}
