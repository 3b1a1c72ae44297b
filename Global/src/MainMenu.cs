/*
 * Builds the main menu bar from a UI description file, docks it at the top, and turns its button
 * presses into toggling windows owned by other components. Developer tools are shown only in
 * developer editor mode, while the physics tuner is shown in any editor mode above off. Each
 * toggle looks up its component at press time and swallows any exception, so a missing object or
 * component makes the press do nothing. The instructions button is enabled or disabled on every
 * draw from InstructionsViewer.Count.
 */
using UnityEngine;

public class MainMenu : QtUiBuilder
{
  public override void Start()
  {
    base.Start();

    // The revision and time text for the labelAdd widget is placed in m_texts before the UI file
    // is loaded.
    m_texts.Add("labelAdd", "SVN " + Global.SVNInfos.s_Revision + " (" + Global.SVNInfos.s_TimeNow + ")");
    
    Utils.ActivateCamera("Camera");
    Initialize(Global.Paths.ConfigPath() + "/MainMenu.ui", "Main Menu");
    BxWindowsManager.DockUp(m_window, 55);
    // The visibility flags are set after Initialize. The explorer, curves editor, memory monitor
    // and slot explorer need exactly developer mode, while the physics tuner needs any mode above
    // off.
    m_visible["explorerButton"] = (Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV);
    m_visible["curvesEditorButton"] = (Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV);
    m_visible["memoryMonitorButton"] = (Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV);
    m_visible["physicsTunerButton"] = (Globals.g_EditorMode > (int)Globals.EditorMode.E_EDITOR_MODE_OFF);
    m_visible["slotExplorerButton"] = Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV;
	}

  // widgetname contains a string of the name of the concerned "button".
  public override void ButtonPressed(string name)
  {
    // The base handling runs first for every button name.
    base.ButtonPressed(name);
    if (name == "optionsButton") 
    {
      ToggleOptions();
    } 
    else if (name == "inputButton") 
    {
      ToggleInput();
    } 
    else if (name == "CameraEditorButton") 
    {
      ToggleCameraEditor();
    } 
    else if (name == "tableOptionsButton") 
    {
      ToggleTableOptions();
    } 
    else if (name == "instructionsButton") 
    {
      ToggleInstructions();
    }
    else if (name == "quitButton") 
    {
      Utils.QuitApplication();
    } 
    else if (Globals.g_EditorMode == (int)Globals.EditorMode.E_EDITOR_MODE_DEV)
    {
      if (name == "explorerButton") 
      {
        ToggleExplorer();
      } 
      else if (name == "curvesEditorButton") 
      {
        ToggleCurveEditor();
      } 
      else if (name == "memoryMonitorButton") 
      {
        ToggleMemoryMonitor();
      } 
      else if (name == "slotExplorerButton") 
      {
        ToggleSlotExplorer();
      }
    }
    
    // This check is kept apart from the chain above because the physics tuner needs only a mode
    // above off, not developer mode.
    if ((Globals.g_EditorMode > (int)Globals.EditorMode.E_EDITOR_MODE_OFF) && (name == "physicsTunerButton")) 
    {
      TogglePhysicsTuner();
    }
  }
  
  protected override void DrawContentsCB(Rect area)
  {
    // This is re-evaluated on every draw, so the button follows Count once the viewer's loading
    // has set it.
    m_enabled["instructionsButton"] = InstructionsViewer.Count > 0;
    
    base.DrawContentsCB(area);
  }

  void ToggleOptions()
  {
    try
    {
      // An exception from a missing component or window is swallowed, so the press simply has no
      // effect.
      gameObject.GetComponentInChildren<PlayerOptions>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleInput()
  {
    try
    {
      gameObject.GetComponentInChildren<BxInputEditor>().m_window.ToggleVisibility();
      // Input actions are turned off while the input editor is showing and turned back on when it
      // is hidden.
      BxInputManager.g_InputManager.m_enabled = (gameObject.GetComponentInChildren<BxInputEditor>().m_window.m_state == BxWindow.State.Hidden);
    }
    catch
    {
    }
  }

  void ToggleTableOptions()
  {
    try
    {
      gameObject.GetComponentInChildren<TableOptions>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleExplorer()
  {
    try
    {    
      // Editor tools are looked up under the object named EDITOR; the explorer and the slot
      // explorer toggle themselves rather than through an m_window.
      GameObject.Find("EDITOR").GetComponentInChildren<TableExplorer>().ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleCurveEditor()
  {
    try
    {    
      GameObject.Find("EDITOR").GetComponentInChildren<CurveEditor>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleMemoryMonitor()
  {
    try
    {    
      GameObject.Find("EDITOR").GetComponentInChildren<DetectLeaks>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }

  void TogglePhysicsTuner()
  {
    try
    {    
      GameObject.Find("EDITOR").GetComponentInChildren<PhysicsTuner>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleSlotExplorer()
  {
    try
    {
      GameObject.Find("EDITOR").GetComponentInChildren<SlotExplorer>().ToggleVisibility();
    }
    catch
    {
    }
  }

  void ToggleCameraEditor()
  {
    try
    {
      GameObject.Find("CAMERAS/UserCams/Camera").GetComponentInChildren<CameraEditor>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }
  
  void ToggleInstructions()
  {
    try
    {
      gameObject.GetComponentInChildren<InstructionsViewer>().m_window.ToggleVisibility();
    }
    catch
    {
    }
  }
}
