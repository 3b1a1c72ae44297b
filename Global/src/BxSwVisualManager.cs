/*
 * Draws the passage graph with primitives and animates it alongside the simulation. Build makes
 * collider-less cylinders for each node, edge and edge switch, keyed in dictionaries by graph
 * object so a second Build adds only new items. ReportNewBall and ReportBallExit create and
 * destroy one sphere per virtual ball. Update places each sphere from its ball's edge fraction or
 * node, colours switch markers from the table manager's switch states, and eases the whole
 * hierarchy towards m_heightGoal. ShowSubway, also reached by the M key in LateUpdate, swaps table
 * materials for see-through ones and back, using m_savedMats to restore the originals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager that also draws nodes, edges, switches and balls as primitives, raised into view while
/// the see-through mode is on.
/// </summary>
public class BxSwVisualManager : BxSwManager
{

    protected Dictionary<BxSwNode, GameObject> m_Vnodes = new Dictionary<BxSwNode, GameObject>();
    protected Dictionary<BxSwEdge, GameObject> m_Vedges = new Dictionary<BxSwEdge, GameObject>();
    protected Dictionary<BxSwEdgeSwitch, GameObject> m_VedgeSwitches = new Dictionary<BxSwEdgeSwitch, GameObject>();
    protected Dictionary<BxSwVirtualBall, GameObject> m_Vballs = new Dictionary<BxSwVirtualBall, GameObject>();
    /// <summary>
    /// Keyed by object, holding the renderer's materials from before the first swap, and read back
    /// by RecursiveResetMaterial.
    /// </summary>
    private Dictionary<GameObject, Material[]> m_savedMats = new Dictionary<GameObject, Material[]>();

    /// <summary>
    /// Current vertical offset of the whole drawing; -100 keeps it below the table until ShowSubway
    /// raises the goal.
    /// </summary>
    public float m_height = -100f;
    public float m_heightGoal = -100f;

    /// <summary>
    /// One-slot arrays assigned as a renderer's whole materials array, so a renderer with several
    /// materials ends up with just one.
    /// </summary>
    Material[] m_transpMatA = new Material[1];
    Material[] m_transpMatB = new Material[1];

    /// <summary>
    /// Static, so every visual manager shares one see-through flag, which ReportNewBall also reads
    /// to pick a new sphere's material.
    /// </summary>
    static private bool m_isTransparent = false;

    public override void Build()
    {
        foreach (BxSwNode n in m_nodes)
        {
            if (!m_Vnodes.ContainsKey(n))
            {
                GameObject o = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                // Removing the collider keeps the marker from touching table balls.
                GameObject.Destroy(o.collider);
                o.name = n.m_name;
                o.transform.parent = this.transform;
                // Width is 1.25 ball diameters; a Y scale of 1 gives the primitive's two-unit
                // height.
                o.transform.localScale = new Vector3(Global.Physics.g_BallDiameter * 1.25f, 1f, Global.Physics.g_BallDiameter * 1.25f);
                // Raised one ball diameter so the node marker sits above the node's table
                // position.
                o.transform.position = n.m_position + Vector3.up * Global.Physics.g_BallDiameter;
                m_Vnodes.Add(n, o);

            }
        }
        foreach (BxSwEdge e in m_edges)
        {
            if (!m_Vedges.ContainsKey(e))
            {
                GameObject o = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                GameObject.Destroy(o.collider);
                o.name = e.m_name;
                o.transform.parent = this.transform;
                // A cylinder primitive is two units high, so half the length as Y scale gives the
                // full edge length.
                o.transform.localScale = new Vector3(1f, e.m_length * 0.5f, 1f);
                o.transform.position = ((e.m_in.m_position + e.m_out.m_position) * 0.5f);
                o.transform.LookAt(e.m_out.m_position);
                // LookAt aims the Z axis; the cylinder's axis is Y, so it is turned 90 degrees.
                o.transform.Rotate(90f, 0f, 0f);
                m_Vedges.Add(e, o);
                // Counter used only to give each switch marker on this edge a distinct name
                // suffix.
                Int32 swcpt = 0;
                Vector3 dir = (e.m_out.m_position - e.m_in.m_position).normalized;
                foreach (BxSwEdgeSwitch sw in e.m_switches)
                {
                    if (!m_VedgeSwitches.ContainsKey(sw))
                    {
                        GameObject s = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                        GameObject.Destroy(s.collider);
                        s.name = e.m_name + "_s" + swcpt++;
                        s.transform.parent = this.transform;
                        s.transform.localScale = new Vector3(5f, sw.m_length * 0.5f, 5f);
                        // Centred half the switch length past its start along the edge direction:
                        // with m_start 2 and m_length 1 the marker sits 2.5 units from the in
                        // node.
                        s.transform.position = e.m_in.m_position + dir * (sw.m_start + sw.m_length * 0.5f);
                        // Copies the already turned edge rotation so the marker lies along the
                        // edge.
                        s.transform.rotation = o.transform.rotation;
                        m_VedgeSwitches.Add(sw, s);
                    }
                }
            }
        }


        // Hide
        this.transform.position -= Vector3.up * 40;
        // Every marker starts with its renderer off; only ShowSubway turns them back on.
        foreach (Renderer r in this.gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        
        base.Build();
    }

    void Update()
    {
        foreach (BxSwVirtualBall b in m_balls)
        {
            // Every ball in m_balls needs an entry here, which ReportNewBall ensures.
            GameObject vb = m_Vballs[b];
            if (b.m_edge != null)
            {
                // Linear interpolation between the end nodes by m_pos over the edge length: m_pos
                // 3 on a length of 12 draws the ball a quarter of the way, lifted half a diameter.
                vb.transform.position = b.m_edge.m_in.m_position +
                    ((b.m_edge.m_out.m_position - b.m_edge.m_in.m_position) * (b.m_pos / b.m_edge.m_length)) +
                    Vector3.up * Global.Physics.g_BallDiameter * 0.5f;
                // Positions are in table space, so the parent's moving height is added.
                vb.transform.position += vb.transform.parent.transform.position;
            }
            else if (b.m_node != null)
            {
                // Lifted 1.5 diameters so a waiting ball shows above the node marker, which is
                // raised one diameter.
                vb.transform.position = (b.m_node.m_position) +
                    Vector3.up * Global.Physics.g_BallDiameter * 1.5f;
                vb.transform.position += vb.transform.parent.transform.position;
            }


        }
        foreach (KeyValuePair<BxSwNode, GameObject> node in m_Vnodes)
        {
            // Nodes without a switch slot keep their default colour.
            if (node.Key.m_switchSlot >= 0)
            {
                
                if (BxTableManager.s_TableManager.GetSwitch(node.Key.m_switchSlot))
                {
                    node.Value.renderer.material.color = Color.red;
                }
                else
                {
                    node.Value.renderer.material.color = Color.white;
                }
                
            }
        }
        foreach (KeyValuePair<BxSwEdgeSwitch, GameObject> sw in m_VedgeSwitches)
        {
            if (BxTableManager.s_TableManager.GetSwitch(sw.Key.m_switchSlot))
            {
                sw.Value.renderer.material.color = Color.red;
            }
            else
            {
                sw.Value.renderer.material.color = Color.white;
            }
        }

        // Eases towards the goal by a tenth of the gap per second of frame time.
        m_height += (m_heightGoal - m_height) * Time.deltaTime / 10f;
        // Renderers are disabled once close to the lowered height, after the descent has been
        // visible.
        if (m_heightGoal < 0 && Mathf.Abs(m_height - m_heightGoal) < 10)
        {
            foreach (Renderer r in this.gameObject.GetComponentsInChildren<Renderer>())
            {
                r.enabled = false;
            }
        }
        
        // The position is set outright each frame, so ball spheres move with the parent. Going
        // from -100 towards 100 with a 0.02 s frame, the first step covers 200 × 0.02 / 10 = 0.4
        // units.
        this.transform.position = Vector3.up*m_height;
        
    }

    
    public override void ReportNewBall(BxSwVirtualBall b)
    {
        base.ReportNewBall(b);
        if (!m_Vballs.ContainsKey(b))
        {
            GameObject o = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            o.transform.localScale = new Vector3(
                Global.Physics.g_BallDiameter, Global.Physics.g_BallDiameter, Global.Physics.g_BallDiameter);
            GameObject.Destroy(o.collider);
            o.transform.parent = this.transform;
            m_Vballs.Add(b, o);
            // A sphere created while see-through mode is on gets the plain passage material,
            // matching what ShowSubway set on the passages.
            if (m_isTransparent)
            {
                RecursiveSetMaterial(o, m_transpMatB);
            }
        }
    }

    public override void ReportBallExit(BxSwVirtualBall b)
    {
        base.ReportBallExit(b);
        // The ball must have gone through ReportNewBall first; the dictionary indexer throws for
        // an unknown key.
        GameObject o = m_Vballs[b];
        m_Vballs.Remove(b);
        GameObject.DestroyObject(o);
    }

    private void RecursiveSetMaterial(GameObject o, Material[] m)
    {
        if (o == null)
        {
            return;
        }
        // Objects without a renderer are skipped, but their children are still walked.
        if (o.renderer)
        {
            // Only the first saved materials are kept, so setting twice keeps the originals.
            if (!m_savedMats.ContainsKey(o))
            {
                m_savedMats.Add(o, o.renderer.materials);
            }
            
            
            o.renderer.materials = m;
        }
        if (o.transform)
        {
            for (int i = 0; i < o.transform.childCount; i++)
            {
                RecursiveSetMaterial(o.transform.GetChild(i).gameObject, m);
            }
        }
    }

    private void RecursiveResetMaterial(GameObject o)
    {
        if (o == null)
        {
            return;
        }
        // Only objects swapped earlier are restored; objects never changed keep their materials.
        if (o.renderer && m_savedMats.ContainsKey(o))
        {
            o.renderer.materials = m_savedMats[o];
        }
        if (o.transform)
        {
            for (int i = 0; i < o.transform.childCount; i++)
            {
                RecursiveResetMaterial(o.transform.GetChild(i).gameObject);
            }
        }
    }

    public void ShowSubway(bool b)
    {
        m_isTransparent = b;
        if (m_isTransparent)
        {
            foreach (Renderer r in this.gameObject.GetComponentsInChildren<Renderer>())
            {
                r.enabled = true;
            }
            
            // GameObject.Find returns null for a missing object, which RecursiveSetMaterial
            // ignores.
            RecursiveSetMaterial(GameObject.Find("TABLE"), m_transpMatA);
            RecursiveSetMaterial(GameObject.Find("Shop"), m_transpMatA);
            // The passages get a plain material over the see-through one just set on the whole
            // table.
            RecursiveSetMaterial(GameObject.Find("TABLE/SUBWAY"), m_transpMatB);
           
            m_heightGoal = 100f;
        }
        else
        {
            // Resetting TABLE walks its children, so the TABLE/SUBWAY passages get their originals
            // back too.
            RecursiveResetMaterial(GameObject.Find("TABLE"));
            RecursiveResetMaterial(GameObject.Find("Shop"));
           
            m_heightGoal = -100f;
        }
    }

    public void ToggleSubway()
    {
        m_isTransparent = !m_isTransparent;
        ShowSubway(m_isTransparent);
    }

    void LateUpdate()
    {
        // Materials are made lazily on the first late update, so Build-time balls get null
        // material slots.
        if (m_transpMatA[0] == null)
        {
            m_transpMatA[0] = new Material(Shader.Find("XRay"));
            m_transpMatB[0] = new Material(Shader.Find("Diffuse"));
        }

        // GetKeyDown is true only on the frame the key goes down, so holding M toggles once.
        if (Input.GetKeyDown(KeyCode.M))
        {
           
            ToggleSubway();
        }
    }

    /// <summary>
    /// Also removes the spheres, which base.DestroyBalls does not touch.
    /// </summary>
    public override void DestroyBalls()
    {
        // The spheres are destroyed from the dictionary after the base lists are cleared, and the
        // dictionary is emptied so later balls get new spheres.
        base.DestroyBalls();
        foreach (GameObject vball in m_Vballs.Values)
        {
            GameObject.Destroy(vball);
        }
        m_Vballs.Clear();
    }

    
}
