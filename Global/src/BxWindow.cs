/*
 * Holds one window's title, its draw callback, its visibility state, its area and its style flags,
 * which BxWindowsManager uses to draw and lay it out. The methods here only change the state;
 * ShowMaximized also asks the manager to resize the window.
 */
using UnityEngine;

public class BxWindow
{
    /// <summary>
    /// The values are distinct bits so they can be OR'd together into m_flags.
    /// </summary>
    public enum Flags
    {
        Background = 1,
        Margins = 2,
        Paddings = 4,
        DrawTitle = 8
    };

    public enum State
    {
        Hidden,
        Normal,
        Minimized
    }

    public delegate void DrawWindowContent(Rect area);
    public DrawWindowContent m_callback = null;
    public string m_title = string.Empty;
    public State m_state = State.Normal;
    public Rect m_area;
    public int m_flags = 0;

    public BxWindow(string title, DrawWindowContent cb)
    {
        m_title = title;
        m_callback = cb;
    }

    public void Show() { m_state = State.Normal; }
    public void Hide() { m_state = State.Hidden; }
    public void Minimize() { m_state = State.Minimized; }

    public void ShowMaximized()
    {
        m_state = State.Normal;
        BxWindowsManager.Maximize(this);
    }

    public void SetVisible(bool b) { m_state = b ? State.Normal : State.Hidden; }
    /// <summary>
    /// A minimized window counts as visible, so toggling it hides it.
    /// </summary>
    public void ToggleVisibility() { m_state = (m_state == State.Hidden) ? State.Normal : State.Hidden; }
}
