/*
 * Loads every .jpg, .png and .txt file from the table's instructions folder into one list of pages
 * at start-up, then shows one page at a time in a maximized window that starts hidden. Pictures
 * are stored as Texture2D and text files as lists of lines, so the draw callback tells the two
 * apart by type when it draws. Pages can be turned with the on-screen arrows or with input
 * actions: a short flipper tap turns the page, and a held flipper scrolls text through Update. The
 * static Count is written after loading, so other components can tell whether any page exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class InstructionsViewer : MonoBehaviour
{
  // Our windows
  public BxWindow m_window;
  
  // The instructions file index we are currently displaying
  private int m_current;
  // Number of instructions files
  static public int Count = 0;
  
  // The current loaded instructions list
  protected List<System.Object> m_instructions = new List<System.Object>();
 
  protected void Start()
  {
    // create the instructions window and maximize it
    m_window = BxWindowsManager.CreateWindow("Instructions", DrawContentsCB, 6);
    // The window is maximized before it is hidden, so it comes back full-size when the
    // ShowInstructions action or the main menu toggles it.
    BxWindowsManager.Maximize(m_window);
    m_window.Hide();
    
    // Load instruction files
    LoadInstructionsFiles(Global.Paths.TablePath() + "instructions");
    
    // Register for action notifications
    BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += InputActionCallBackFunction;
  }
    
  void LoadInstructionsFiles(string dirPath)
  {
    Utils.U3DP_Debug(Utils.DebugType.Log, "Loading instruction files from directory  " + dirPath, Utils.DebugModuleType.SinglePlayer);
    // A missing folder returns before Count is written, so Count keeps its previous value, which
    // is 0 on a first load.
    if (!Directory.Exists(dirPath))
    {
      Utils.U3DP_Debug(Utils.DebugType.Log, "No instruction files to load", Utils.DebugModuleType.SinglePlayer);
      return;
    }
    
    // Get files
    string[] filepaths = Directory.GetFiles(dirPath, "*.*");
    
    // Load them
    foreach (string path in filepaths)
    {
      // The extension check ignores case because of ToLower; files of any other type are skipped
      // and add no page.
      string ext = Path.GetExtension(path).ToLower();
      if (ext == ".jpg"  ||  ext == ".png")
      {
        LoadInstructionPicture(path); 
      }
      else if (ext == ".txt")
      {
        LoadInstructionText(path); 
      }
    }
    
    // record number of instructions files
    Count = m_instructions.Count;
  }
  
  void LoadInstructionPicture(string path)
  {
    Utils.U3DP_Debug(Utils.DebugType.Log, "Loading instruction file " + path, Utils.DebugModuleType.SinglePlayer);
    
    // Load the picture file
    Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
    WWW www = new WWW("file://" + path);
    www.threadPriority = ThreadPriority.High;
    while (!www.isDone) { }
    www.LoadImageIntoTexture(tex);
    
    // Add to list
    m_instructions.Add(tex);
  }
  
  void LoadInstructionText(string path)
  {
    List<string> lines = new List<string>();
    
    // A read error is only logged. The lines read before the error, possibly none, are still
    // added, so each .txt file gives exactly one page.
    try
    {
      // Read the file
      using (StreamReader sr = new StreamReader(path, Encoding.Default))
      {
        string currentLine;
      
        // currentLine will be null when the StreamReader reaches the end of file
        while ((currentLine = sr.ReadLine()) != null)
        {
          lines.Add(currentLine);
        }
        sr.Close();
      }
    }
    catch
    {
      Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem while parsing " + path, Utils.DebugModuleType.General);
    }

    // Add to list
    m_instructions.Add(lines);
  }
   
  // Input action state changed
  void InputActionCallBackFunction(string actionName, bool state)
  {
    // ShowInstructions toggles the window on press only, and it returns before the flipper
    // handling below.
    if (actionName == "ShowInstructions")
    {
      if ((m_window != null) && (state == true))
      {
        m_window.ToggleVisibility();
      }
      return;
    }
    
    // For any other action, a release stops key scrolling and a press starts it and records the
    // press time used below.
    if (state == false)
    {
      m_keyScrolling = false;
      m_scrollSpeed = 0f;
    }
    else
    {
      m_keyScrolling = true;
      m_lastActionTimeActivation = Time.timeSinceLevelLoad;
    }
    
    // check if button is released or pressed for a short period
    float activatedFor = (Time.timeSinceLevelLoad - m_lastActionTimeActivation) / Time.timeScale;
    switch (actionName)
    {
      case "LeftFlipCommand":
        if ((state == false) && 
            activatedFor < 0.2f)
        {
          ShowPrevious();
        }
        else
        {
          // A negative speed moves the scroll position toward the top and the right flipper's 400
          // moves it down; Update applies the speed only while m_keyScrolling is true.
          m_scrollSpeed = -400;
        }
        break;
      case "RightFlipCommand":
        if ((state == false) && 
            activatedFor < 0.2f)
        {
          ShowNext();
        }
        else
        {
          m_scrollSpeed = 400;
        }
        break;
    }
  }
  
  Vector2 m_scroll = Vector2.zero; 
  float   m_lastActionTimeActivation = -1f;
  
  // Perform the scroll action with flippers
  float m_scrollSpeed;
  bool  m_keyScrolling;  
  void Update()
  {
    if (m_keyScrolling == false)
    {
      return;
    }

    float scrollY = m_scroll.y;
    // The speed is in GUI pixels per unscaled second. For example, at timeScale 0.5 a frame with
    // deltaTime 0.01 moves 0.01 * 400 / 0.5 = 8 pixels. When timeScale is 0 the position does not
    // change.
    if (Time.timeScale > 0f) scrollY += Time.deltaTime * m_scrollSpeed / Time.timeScale;
    m_scroll.Set(m_scroll.x, scrollY);
  }
  
  void ShowPrevious()
  {
    // Page turns are ignored while the window is hidden, so flipper taps during play do not change
    // the page.
    if (m_window.m_state == BxWindow.State.Hidden)
    {
       return;
    }
    
    // The index stops at the first page, and the scroll is reset so each page opens at its top.
    m_current = (m_current <= 0) ? 0 : m_current - 1;
    m_scroll = Vector2.zero;
  }

  void ShowNext()
  {
    if (m_window.m_state == BxWindow.State.Hidden)
    {
       return;
    }
    
    // The index stops at the last page; for example, with 3 pages an index of 2 stays 2.
    m_current = (m_current >= m_instructions.Count - 1) ? m_instructions.Count - 1 : m_current + 1;
    m_scroll = Vector2.zero;
  }

  public void DrawContentsCB(Rect area) 
  {
    // The arrow buttons are 40 wide, sit at the window's left and right edges, and cover the
    // middle third of its height. The page area leaves a 50-pixel margin on each side for them.
    Rect left = new Rect(area.x, area.height / 3f, 40, area.height / 3f);
    Rect right = new Rect(area.xMax - 40, area.height / 3f, 40, area.height / 3f);
    Rect image = new Rect(area.x + 50, area.y, area.width - 100, area.height);

    // The arrows appear only when there is more than one page, and each is greyed out at its end
    // of the list. GUI.enabled is set back to true after each one so that later controls stay
    // usable.
    if (m_instructions.Count > 1)
    {
      GUI.enabled = (m_current != 0);
      if (GUI.Button(left, "<"))
      {
        ShowPrevious();
      }
      GUI.enabled = true;
      
      GUI.enabled = (m_current != m_instructions.Count - 1);
      if (GUI.Button(right, ">"))
      {
        ShowNext();
      }
      GUI.enabled = true;
    }
    
    if (m_current >= 0 && m_current < m_instructions.Count)
    {
      // Each entry is cast with as to both types, so only the branch that matches its stored type
      // draws it.
      Texture2D instruction = m_instructions[m_current] as Texture2D;
      if (instruction != null)
      {
        GUI.DrawTexture(image, instruction, ScaleMode.ScaleToFit);
      }
      
      List<string> lines = m_instructions[m_current] as List<string>;
      if (lines != null)
      {
        // The skin is swapped for the instruction text styles and restored afterwards, so other
        // GUI drawing keeps the previous skin.
        var storeSkin = GUI.skin;
        GUI.skin = Globals.DotSkin;

        GUILayout.BeginArea(image, GUI.skin.FindStyle("Box"));

        m_scroll = GUILayout.BeginScrollView(m_scroll);

        GUILayout.BeginVertical();
        foreach(var line in lines)
        {
          // Lines with [T1] are checked first and drawn in the skin's default label style with the
          // marker removed. Lines with [T2] use the InstructionTitle2 style, and all other lines
          // use the Instruction style.
          if (line.Contains("[T1]"))
          {
            GUILayout.Label(line.Replace("[T1]", string.Empty), GUILayout.ExpandWidth(true));
          }
          else if (line.Contains("[T2]"))
          {
            GUILayout.Label(line.Replace("[T2]", string.Empty), GUI.skin.FindStyle("InstructionTitle2"), GUILayout.ExpandWidth(true));
          }
          else
          {
            GUILayout.Label(line, GUI.skin.FindStyle("Instruction"), GUILayout.ExpandWidth(true));
          }
        }
        GUILayout.EndVertical();
        
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        
        GUI.skin = storeSkin;
      }
    }
  }
}
