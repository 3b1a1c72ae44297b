/*
 * Shows the hierarchy under the "TABLE" object as a filterable tree and lets the user pick objects
 * by clicking them in the 3D view, highlighting them and opening editors for them. Awake registers
 * the singleton and builds a separate highlight camera; Start creates the window, builds the tree,
 * adds invisible trigger mesh copies on layer 28 for picking, adds the material, collider and
 * transform editors, binds the user camera, then calls ToggleVisibility once. Each frame Update
 * raycasts the mouse against those copies, toggles the clicked object in the tree, and rewrites
 * the HighLight map. Tree selection changes arrive in SelectionChanged, which refills m_selected
 * and picks the editor to show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TableExplorer : MonoBehaviour 
{
    public BxWindow m_window;
    private MaterialsManager m_man = null;
    /// <summary>
    /// Object carrying the highlight camera and HighLight component; SetCamera reparents it under
    /// the active view camera.
    /// </summary>
    private GameObject m_HLcamObj = null;
    private Camera m_cam;
    private Camera m_HLcam;
    private HighLight m_hl;

    private MaterialsEditor m_materialsEditor = null;
    private ColliderPhysicsEditor m_colliderPhysicsEditor = null;
    private TransformEditor m_transformEditor = null;
    private GameObject m_hover = null;

    public TableTreeView m_tree = null;
    private Dictionary<GameObject, GameObject> m_highlighted = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Objects drawn green by Update; rebuilt on each selection change.
    /// </summary>
    private List<GameObject> m_selected = new List<GameObject>();

    private Vector2 sv = Vector2.zero; 
    /// <summary>
    /// Last laid-out rect of the tree area, used by Update to convert a selection fraction into a
    /// scroll offset.
    /// </summary>
    private Rect r = new Rect(); 

    private string filt = string.Empty;

    /// <summary>
    /// Set in Awake; SlotExplorer reaches the tree through it.
    /// </summary>
    private static TableExplorer m_singleton = null;

    public static TableExplorer GetSingleton()
    {
        return m_singleton;
    }

    /// <summary>
    /// After flipping the window, any state other than Normal hides the three editors and disables
    /// the highlight component, highlight camera and the blit on the view camera, so nothing stays
    /// outlined. Returning to Normal re-enables the highlight parts only; the editors reappear on
    /// the next selection change.
    /// </summary>
    public void ToggleVisibility()
    {
        m_window.ToggleVisibility();

        if (m_window.m_state != BxWindow.State.Normal)
        {
            if (m_materialsEditor != null && m_materialsEditor.m_window != null)
            {
                m_materialsEditor.m_window.SetVisible(false);
            }
            if (m_colliderPhysicsEditor != null && m_colliderPhysicsEditor.m_window != null)
            {
                m_colliderPhysicsEditor.m_window.SetVisible(false);
            }
            if (m_transformEditor != null)
            {
                m_transformEditor.SetVisible(false);
            }
            if (m_hl) { m_hl.enabled = false; }
            if (m_HLcam) { m_HLcam.enabled = false; }
            if (m_cam)
            { 
                HighLightBlit hlBlit = m_cam.gameObject.GetComponent<HighLightBlit>();
                if (hlBlit)
                {
                    hlBlit.enabled = false;
                }
            }

        }
        else
        {
            if (m_hl) { m_hl.enabled = true; }
            if (m_HLcam) { m_HLcam.enabled = true; }
            if (m_cam)
            {
                HighLightBlit hlBlit = m_cam.gameObject.GetComponent<HighLightBlit>();
                if (hlBlit)
                {
                    hlBlit.enabled = true;
                }
            }
        }
    }    

    void Awake()
    {
        m_singleton = this;

        m_HLcamObj = new GameObject("HighlightCam");
        m_HLcam = m_HLcamObj.AddComponent<Camera>();
        // Initially renders everything except layer 27; SetCamera narrows it to layer 27 alone.
        m_HLcam.cullingMask = ~(1 << 27);
        m_hl = m_HLcamObj.AddComponent<HighLight>();
    }


    // Use this for initialization
    void Start() 
    {
        m_window = BxWindowsManager.CreateWindow("Table Explorer", new BxWindow.DrawWindowContent(DrawContentsCB), 15);
        BxWindowsManager.DockLeft( m_window, 350);

        // Start needs a root object named "TABLE" carrying a MaterialsManager, which
        // SelectionChanged uses for material lookups.
        m_man = GameObject.Find("TABLE").GetComponent<MaterialsManager>();

        m_tree = this.gameObject.AddComponent<TableTreeView>();
        // SelectionChanged runs on every selection change of this tree.
        m_tree.m_selectionChangedCB += SelectionChanged;

        m_tree.BuildGameObjectTree(GameObject.Find("TABLE"), true);

        BuildPickingObjectsCopy();

        m_materialsEditor = this.gameObject.AddComponent<MaterialsEditor>();
        m_colliderPhysicsEditor = this.gameObject.AddComponent<ColliderPhysicsEditor>();
        m_transformEditor = this.gameObject.AddComponent<TransformEditor>();

        // Picks and highlights in the view of the user camera, the one the editor looks through.
        SetCamera(GameObject.Find("CAMERAS/UserCams/Camera"));
        ToggleVisibility();
    }

    /// <summary>
    /// Moves highlighting to another view camera. The blit is removed from the previous camera
    /// first; the empty catch covers the first call, when m_cam is still null. The highlight camera
    /// is parented under the new camera and copies its settings so both render the same view.
    /// </summary>
    public void SetCamera(GameObject camObj)
    {
        try
        {
            GameObject.Destroy(m_cam.gameObject.GetComponent<HighLightBlit>());
        }
        catch {}

        m_cam = camObj.camera;
        m_HLcamObj.transform.parent = camObj.transform;
        m_HLcam.CopyFrom(m_cam);
        // A lower depth renders before the other cameras, so its output is ready for the blit.
        m_HLcam.depth = -100;
        m_HLcam.cullingMask = (1 << 27);

        HighLightBlit hlb = m_cam.gameObject.AddComponent<HighLightBlit>();
        // The blit on the view camera is linked to the HighLight component on the highlight
        // camera.
        hlb.m_HL = m_HLcamObj.GetComponent<HighLight>();
    }


    public void BuildPickingObjectsCopy()
    {
        GameObject pickRoot = new GameObject("PICKING");
        pickRoot.transform.parent = transform;

        RecursiveBuildPickingObjectsCopy(GameObject.Find("TABLE"), pickRoot);
    }


    /// <summary>
    /// For each object with a MeshFilter, adds a child "Pick_&lt;name&gt;" with identity local
    /// transform, so it overlaps its source exactly, sharing the mesh through a trigger
    /// MeshCollider on layer 28. Objects whose names contain "Pick_" or "front_glass" are skipped
    /// together with all their children. Because the name check runs first, the new copy, which
    /// also becomes a child, is not copied again when the loop below reaches it.
    /// </summary>
    public void RecursiveBuildPickingObjectsCopy(GameObject root, GameObject copyRoot)
    {
        if (root.name.Contains("Pick_"))
        {
            return;
        }
        if (root.name.Contains("front_glass"))
        {
            return;
        }
    
        bool good = false;

        MeshFilter[] mfs = root.GetComponents<MeshFilter>();
        if (mfs.Length > 0)
        {
            good = true;
        }

        if (good)
        {
            GameObject c = new GameObject("Pick_" + root.name);
            c.transform.parent = root.transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localRotation = Quaternion.identity;
            c.transform.localScale = Vector3.one;
            c.AddComponent<MeshFilter>().mesh = root.GetComponent<MeshFilter>().sharedMesh;
            MeshCollider mc = c.AddComponent<MeshCollider>();
            mc.isTrigger = true;
            c.layer = 28;
        }

        for (int i = 0; i < root.transform.childCount; i++)
        {
            RecursiveBuildPickingObjectsCopy(root.transform.GetChild(i).gameObject, null);
        }

    }
    
    /// <summary>
    /// Picking and highlighting only run while the window is in the Normal state and no transform
    /// gizmo is being dragged.
    /// </summary>
    void Update()
    {
        if (m_window.m_state != BxWindow.State.Normal)
        {
            return;
        }

        if (TransformGizmo.s_interacting)
        {
            return;
        }

        m_hover = null;

        // No hover is taken while a window is being interacted with, so clicks on windows do not
        // pick scene objects.
        if (!BxWindowsManager.s_interacting)
        {
            m_hover = RayCastMouse();
            if (m_hover != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    m_tree.ToggleObject(m_hover);

                    // Scrolls the tree so the first selected item is in view, scaling its fraction
                    // by the last recorded tree height.
                    sv.y = m_tree.GetFirstSelPct() * r.height;
                }
            }
        }

        // The map is rebuilt every frame; hover is written last, so an object both selected and
        // hovered shows red.
        m_hl.m_highlighted.Clear();
        foreach (GameObject obj in m_selected)
        {
            if (!m_hl.m_highlighted.ContainsKey(obj))
            {
                m_hl.m_highlighted.Add(obj, Color.green);
            }
            m_hl.m_highlighted[obj] = Color.green;
        }
        if (m_hover != null)
        {
            if (!m_hl.m_highlighted.ContainsKey(m_hover))
            {
                m_hl.m_highlighted.Add(m_hover, Color.red);
            }
            m_hl.m_highlighted[m_hover] = Color.red;
        }
    }


    

    /// <summary>
    /// Casts up to 2500 units against layers 28 (pick copies) and 29 (UI). Any UI hit returns null
    /// regardless of distance, so objects behind a window cannot be picked. Only colliders named
    /// with "Pick_" count, "Pick_VW" is excluded, and when the tree is filtered only copies whose
    /// source object passes the filter remain. Returns the parent of the nearest copy, which is the
    /// original scene object.
    /// </summary>
    private GameObject RayCastMouse()
    {
        Camera cam = m_cam;
        if (cam == null)
        {
            return null;
        }
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        int layerMask = (1 << 28) | (1 << 29);
        RaycastHit[] all = Physics.RaycastAll(ray, 2500, layerMask);

        // SortedList orders hits by ascending distance, so Values[0] is the nearest.
        SortedList<float, RaycastHit> hits = new SortedList<float, RaycastHit>();
        foreach (RaycastHit raycastHit in all)
        {
            if (raycastHit.transform.gameObject.layer == 29)
            {
                return null; // cant pick ui
            }

            if (!(raycastHit.collider.name.Contains("Pick_")))
            {
                continue;
            }
            if (raycastHit.collider.name == "front_glass")
            {
                continue;
            }
            if (raycastHit.collider.name == "Pick_VW")
            {
                continue;
            }
            // SortedList keys must be unique, so a second hit at exactly the same distance is
            // dropped instead of throwing.
            if (hits.ContainsKey(raycastHit.distance))
            {
                continue;
            }

            bool add = true;
            if (m_tree.IsFiltered())
            {
               add = m_tree.FilterItem(m_tree.FindObject(raycastHit.transform.parent.gameObject, null), false);
            }
            
            if (add)
            {
                hits.Add(raycastHit.distance, raycastHit);
            }
        }

        if (hits.Count < 1)
        {
            return null;
        }

        RaycastHit rh = hits.Values[0];


        if (rh.transform.gameObject.layer == 29)
        {
            return null; // cant pick ui
        }

        return rh.transform.parent.gameObject;
    }

    private void DrawContentsCB(Rect area) 
    {
        GUILayout.BeginArea(area); 


        GUILayout.BeginVertical();

            // undo/redo
            GUILayout.BeginHorizontal();
                // Each button is greyed out when BxUndo reports nothing to undo or redo;
                // GUI.enabled is then restored for the rest of the window.
                GUI.enabled = BxUndo.CanUndo();
                if (GUILayout.Button("Undo"))
                {
                    BxUndo.PerformUndo();
                }
                GUI.enabled = BxUndo.CanRedo();
                if (GUILayout.Button("Redo"))
                {
                    BxUndo.PerformRedo();
                }
                GUI.enabled = true;
            GUILayout.EndHorizontal();

            GUILayout.BeginVertical(GUI.skin.FindStyle("Box"));
                GUILayout.Box("Filter", GUILayout.ExpandWidth(true)); 
                GUILayout.BeginHorizontal();
                GUILayout.Label("By name: ");
                string newFilt = GUILayout.TextField(filt, GUILayout.ExpandWidth(true));
                // The filter is reapplied only when the text actually changes, not on every draw.
                if (newFilt != filt)
                {
                    filt = newFilt;
                    m_tree.FilterByName(filt);
                    
                }
                GUILayout.EndHorizontal();

            GUILayout.EndVertical();
                    
            sv = GUILayout.BeginScrollView(sv);
                m_tree.ShowTree(null);
            GUILayout.EndScrollView();

        GUILayout.EndVertical();

        // Layout rects are only valid during Repaint, so r is captured then.
        if (Event.current.type == EventType.Repaint)
        {
            r = GUILayoutUtility.GetLastRect();
        }

        GUILayout.EndArea();

    }


    /// <summary>
    /// Ignores other trees. Every call first hides all editors and clears m_selected, then rebuilds
    /// from the current selection. Each GameObject item is added once and passed to the transform
    /// editor in turn, so the editor ends on the last one. A Collider as the first item opens the
    /// physics editor. A string as the first item is used as a key into the material table; the
    /// material editor opens and the item's parent GameObject is added to m_selected so its owner
    /// is highlighted.
    /// </summary>
    private void SelectionChanged(BxTreeView tv)
    {
        if (tv != m_tree)
        {
            return;
        }

        m_materialsEditor.m_window.SetVisible(false);
        m_colliderPhysicsEditor.m_window.SetVisible(false);
        m_transformEditor.SetVisible(false);
        m_selected.Clear();

        if (m_tree.m_selection.Count < 1)
        {
            return;
        }
        
        foreach (BxTreeView.Item item in m_tree.m_selection)
        {
            try
            {
                GameObject selObj = item.o as GameObject;
                if (selObj != null)
                {
                    if (!m_selected.Contains(selObj))
                    {
                        m_selected.Add(selObj);
                    }
                    m_transformEditor.SetObject(selObj);
                    m_transformEditor.SetVisible(true);
                    
                }
            }
            catch
            {
                continue;
            }
        }

        

        try
        {
            Collider col = m_tree.m_selection[0].o as Collider;
            if (col != null)
            {
                m_colliderPhysicsEditor.m_collider = col;
                m_colliderPhysicsEditor.m_window.SetVisible(true);
            }
        }
        catch
        {
        }

        string str = string.Empty;
        try
        {
            // For a non-string item, "as" yields null, which the check below skips.
            str = m_tree.m_selection[0].o as string;
        }
        catch
        {
            str = string.Empty;
        }

        if ((str != null) && (str != string.Empty))
        {
            MaterialsManager.MaterialParams par = m_man.m_mats[str];
            m_materialsEditor.m_window.SetVisible(true);
            m_materialsEditor.m_matTuner.Init(par, "Material");
            
            try
            {
                GameObject selObj = m_tree.m_selection[0].parent.o as GameObject;
                if (selObj != null)
                {
                    if (!m_selected.Contains(selObj))
                    {
                        m_selected.Add(selObj);
                    }
                    return;
                }
            }
            catch {}
        }  
    }
}
