/*
 * Shows a docked materials window that hosts a MaterialTuner for editing the selected material,
 * with buttons to save modified materials and to copy one material's parameters onto another.
 * Every edit made through the tuner, and every paste, marks the material as modified in the
 * table's MaterialsManager and refreshes its renderer material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MaterialsEditor : MonoBehaviour 
{
  public BxWindow m_window;
  MaterialsManager m_man;
  public BxGenericTuner m_matTuner;

  public MaterialsManager.MaterialParams m_toCopy;
  
  private Vector2 sv = Vector2.zero;

  void Start()
  {
    m_man = GameObject.Find("TABLE").GetComponent<MaterialsManager>();
    // The tuner is added to this object and first set up on the TABLE object. Its own window stays
    // hidden because its fields are drawn inside this window.
    m_matTuner = gameObject.AddComponent<MaterialTuner>();
    m_matTuner.Init(GameObject.Find("TABLE"), "generic Tuner");
    m_matTuner.m_window.Hide();
    m_matTuner.m_valueChangedCB += MaterialParameterChanged;
    
    m_window = BxWindowsManager.CreateWindow("Materials Editor", DrawContentsCB, 15);
    BxWindowsManager.DockRight(m_window, 350);
    m_window.Hide();
  }

  void DrawContentsCB(Rect area)
  {
    GUILayout.BeginArea(area);

    GUILayout.BeginVertical();

    if (GUILayout.Button("Save Materials"))
    {
      if (m_man != null)
        m_man.SaveModified("modified_materials.xml");
    }

    if (m_matTuner != null)
      m_matTuner.GUIDisplayFields();

    GUILayout.BeginHorizontal();
    {
      MaterialsManager.MaterialParams selected = m_matTuner.Object as MaterialsManager.MaterialParams;

      GUI.enabled = (m_matTuner != null) && (selected != null);

      if (GUILayout.Button("Copy"))
      {
        if (m_man != null)
        {
          // Only a reference is kept, so a later paste copies the source's values as they are at
          // paste time.
          m_toCopy = selected;
        }
      }

      GUI.enabled = (m_toCopy != null) && (m_matTuner != null) && (selected != null);
      if (GUILayout.Button("Paste"))
      {
        if (m_man != null && m_matTuner != null && m_toCopy != null)
        {
          m_toCopy.CopyTo(selected);
          m_man.SetAsModified(selected);
          selected.UpdateRendererMaterial();
          m_matTuner.Init(selected, "Material");
        }
      }

      GUI.enabled = true;
    }
    GUILayout.EndHorizontal();

    GUILayout.EndVertical();

    GUILayout.EndArea();
  }

  /// <summary>
  /// This is the tuner's change callback; it casts the edited object to MaterialParams before
  /// marking it modified and refreshing its renderer material.
  /// </summary>
  public void MaterialParameterChanged(System.Object o, string field, object v)
  {
    m_man.SetAsModified((MaterialsManager.MaterialParams)o);
    ((MaterialsManager.MaterialParams)o).UpdateRendererMaterial();
  }
  

}
