/*
 * Extends the generic tuner so that texture-name fields of the tuned object are set by picking a
 * picture from a grid. Start collects the name and texture of every Images component under the
 * IMAGES object. An empty entry comes first, and a shared 50x50 placeholder texture stands in for
 * cubemap images. Pressing a field's texture button records which field is being set and opens a
 * shared selection window. Choosing a different cell writes the name back through reflection,
 * reports the change, and hides the window.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

class MaterialTuner : BxGenericTuner
{
  private BxWindow m_textureSelectionWindow;

  private Texture2D cube;

  private List<string> texsNames = new List<string>();
  private List<Texture2D> texs = new List<Texture2D>();

  private FieldInfo selecting = null;

  private string m_current = string.Empty;
  
  public override void Start()
  {
    base.Start();

    cube = new Texture2D(50, 50);

    // Index 0 pairs an empty name with no texture, so picking it clears the field. texsNames and
    // texs stay aligned by index.
    texsNames.Add(string.Empty);
    texs.Add(null);
    Images[] imgs = GameObject.Find("IMAGES").GetComponentsInChildren<Images>(true);
    foreach(Images i in imgs)
    {
      texsNames.Add(i.gameObject.name);
      texs.Add(i.cubemap != null ? cube : i.texture);
    }
  }
  
  protected override void GUIAddField(MemberInfo inf, int i)
	{
	  FieldInfo fInfo = inf as FieldInfo;
	  if (fInfo == null)
	  {
	    return;
	  }

    // These two fields get no control at all.
    if (fInfo.Name.Equals("shaderName") ||
        fInfo.Name.Equals("managed"))
    {
      return;
    }
    else if (fInfo.Name.Equals("textureName") ||
        fInfo.Name.Equals("reflectionTextureName"))
    {
      string texName = fInfo.GetValue(m_object) as string;
      Texture2D tex = Utils.set_texture(texName);
      // A reflection texture whose name cannot be loaded still shows the placeholder, so it is not
      // shown as None.
      if (tex == null && fInfo.Name.Equals("reflectionTextureName") && !texName.Equals(string.Empty))
      {
        tex = cube;
      }
      GUILayout.BeginHorizontal();
      GUILayout.Label(fInfo.Name, GUILayout.Width(120));
      {
        // The button is as tall as it is wide, and the texture preview is drawn over it afterwards
        // with a 5-pixel inset.
        if (GUILayout.Button(tex == null ? "None" : string.Empty, GUILayout.Width(120), GUILayout.Height(120)))
        {
          selecting = fInfo;
          // One selection window is created and reused, with its title updated for the field being
          // set.
          if (m_textureSelectionWindow == null) 
          {
            m_textureSelectionWindow = BxWindowsManager.CreateWindow(
              "Texture Selection (" + selecting.Name + ")", TextureSelectionWindowCB, 15);
          }
          m_textureSelectionWindow.m_title = "Texture Selection (" + selecting.Name + ")";
          m_current = fInfo.GetValue(m_object) as string;
          m_textureSelectionWindow.ShowMaximized(); 
        }
        Rect rectTex = GUILayoutUtility.GetLastRect();
        if (tex != null)
        {
          GUI.DrawTexture(
            new Rect(rectTex.x + 5, rectTex.y + 5, rectTex.width - 10, rectTex.height - 10), 
            tex, ScaleMode.ScaleToFit);
        }
      }
      GUILayout.EndHorizontal();
      return;
    }

    base.GUIAddField(fInfo, i);
	}

  private Vector2 m_scroll = Vector2.zero;

  private void TextureSelectionWindowCB(Rect area)
  {
    GUILayout.BeginArea(area);
    m_scroll = GUILayout.BeginScrollView(m_scroll);
    // A current name that is not in the list selects the empty entry at index 0.
    int selectedIndex = texsNames.IndexOf(m_current);
    if (selectedIndex < 0)
      selectedIndex = 0;
    // Columns are 120 pixels wide, with at least one column, and the grid is rows times 120 high.
    // For example, 7 textures in a 300-wide window give 2 columns and 4 rows, so the grid is 480
    // high.
    int xCount = Mathf.FloorToInt(area.width / 120);
    if (xCount <=0)
      xCount = 1;

    int newSelectIndex = GUILayout.SelectionGrid(selectedIndex, 
      texs.ToArray(), 
      xCount, 
      GUILayout.Width(area.width), 
      GUILayout.Height(Mathf.CeilToInt((float)texs.Count / xCount) * 120));
    string texName = texsNames[newSelectIndex];

    // The value is written only when the selected cell changes, so redraws with the same selection
    // change nothing.
    if (newSelectIndex != selectedIndex)
    {
      selecting.SetValue(m_object, texName);
      m_valueChangedCB(m_object, selecting.Name, texName);
    
      selecting = null;
      m_textureSelectionWindow.Hide();
    }

    GUILayout.EndScrollView();
    GUILayout.EndArea();
  }
}
