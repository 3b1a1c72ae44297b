/*
 * Holds an editable curve as a list of nodes in a 0..1 square, each with a point and two tangent
 * handle positions, and turns them into a Unity AnimationCurve. Update sorts the nodes by x,
 * rebuilds that curve from the handle slopes and precomputes samples; every edit, every load and
 * construction go through it. CurveFun maps an x in m_bounds into the curve's 0..1 domain and
 * scales the result back. DrawGuiFunction turns mouse input into node deletions, type changes,
 * selection, drags and insertions, then calls Update once if anything changed. Nodes are saved as
 * "x,y" text in invariant culture and read back the same way.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class CurveFunction : Function
{
    /// <summary>
    /// Positions are normalized to the unit canvas square; ti and to are handle endpoints, not
    /// slopes, and the slopes are derived from them in Update.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Corner takes its slopes from the neighbouring points, Smooth keeps both handles mirrored
        /// through the point, and SmoothCorner lets each handle move on its own.
        /// </summary>
        public enum Type
        {
            Corner,
            Smooth,
            SmoothCorner
        }

        public Type t = Type.SmoothCorner;
        public Vector2 p;
        public Vector2 ti;
        public Vector2 to;

        /// <summary>
        /// On-screen handles; their Position is recomputed in pixels every frame from p, ti and to.
        /// </summary>
        public GUIDraggableButton bp = new GUIDraggableButton("", new Vector2(10f, 10f), Vector2.zero, Color.white);
        public GUIDraggableButton bti = new GUIDraggableButton("", new Vector2(10f, 10f), Vector2.zero, Color.yellow);
        public GUIDraggableButton bto = new GUIDraggableButton("", new Vector2(10f, 10f), Vector2.zero, Color.yellow);
    }

    /// <summary>
    /// Kept sorted by x after each Update; the first and last entries are pinned to x = 0 and x = 1
    /// while dragged and cannot be deleted.
    /// </summary>
    protected List<Node> m_nodes = new List<Node>();

    /// <summary>
    /// Its domain and range are both 0..1; CurveFun does the scaling to m_bounds.
    /// </summary>
    private AnimationCurve m_c;

    /// <summary>
    /// Only the selected node shows its tangent handles and coordinate label; it is cleared when
    /// that node is deleted.
    /// </summary>
    private Node selected;
    private Vector2 clickedMouse = Vector2.zero;

    public CurveFunction() : base(null, new Rect(0f, 0f, 1f, 1f), null, 1000)
    {
        m_c = AnimationCurve.EaseInOut(m_bounds.xMin, m_bounds.yMin, m_bounds.xMax, m_bounds.yMax);
        Init();
    }

    public CurveFunction(AnimationCurve c = null) : base(null, new Rect(0f, 0f, 1f, 1f), null, 1000)
    {
        m_c = (c == null) ? AnimationCurve.EaseInOut(m_bounds.xMin, m_bounds.yMin, m_bounds.xMax, m_bounds.yMax) : c;
        Init();
    }
    /// <summary>
    /// Each key becomes a node with handles 0.2 to either side in x. For a key at (0.5, 0.5) with
    /// in and out tangents of 2, ti = (0.3, 0.1) and to = (0.7, 0.9), which Update turns back into
    /// a slope of 2.
    /// </summary>
    private void Init()
    {
        // Routes the base class's evaluation through this curve.
        fun = CurveFun;

        m_nodes.Clear();
        foreach (var kp in m_c.keys)
        {
            Node n = new Node();
            n.t = Node.Type.SmoothCorner;
            n.p = new Vector2(kp.time, kp.value);
            float a = 0.20f;
            n.ti = new Vector2(kp.time - a, kp.value - kp.inTangent * a);
            n.to = new Vector2(kp.time + a, kp.value + kp.outTangent * a);
            m_nodes.Add(n);
        }

        Update();
    }

    /// <summary>
    /// Equal x returns 0, and List.Sort is not stable, so nodes sharing an x may swap order.
    /// </summary>
    private static int CompareNodesByXPosition(Node a, Node b)
    {
        if (a.p.x == b.p.x) return 0;
        return (a.p.x < b.p.x) ? -1 : 1;
    }

    private void Update()
    {
        // Sorting must come first: AnimationCurve keys and the Corner neighbour lookups by index n
        // - 1 and n + 1 both rely on ascending x.
        m_nodes.Sort(CompareNodesByXPosition);

        Keyframe[] kfs = new Keyframe[m_nodes.Count];

        int n = 0;
        foreach (var node in m_nodes)
        {
            kfs[n] = new Keyframe(node.p.x, node.p.y);
            if (node.t == Node.Type.Corner)
            {
                // A Corner's slope is the straight line to its neighbour, e.g. node (0.5, 0.5) and
                // next (1, 1) give an outTangent of 1; the end nodes fall back to their own point.
                Vector2 prev = (n != 0) ? m_nodes[n - 1].p : node.p;
                kfs[n].inTangent = (prev.y - node.p.y) / (prev.x - node.p.x);
                Vector2 next = (n != m_nodes.Count - 1) ? m_nodes[n + 1].p : node.p;
                kfs[n].outTangent = (next.y - node.p.y) / (next.x - node.p.x);
            }
            else
            {
                // The slope is rise over run from the point to the handle, e.g. p = (0.5, 0.5) and
                // ti = (0.3, 0.1) give (0.1 - 0.5) / (0.3 - 0.5) = 2.
                kfs[n].inTangent = (node.ti.y - node.p.y) / (node.ti.x - node.p.x);
                kfs[n].outTangent = (node.to.y - node.p.y) / (node.to.x - node.p.x);
            }
            n++;
        }

        m_c = new AnimationCurve(kfs);

        // Runs after every rebuild, so the base class's samples follow each edit.
        Precompute(m_precomputeSamples, null);
    }

    /// <summary>
    /// Example: bounds x 10..20 and y 0..5, x = 15 gives Evaluate(0.5) * 5 + 0. The parameter array
    /// is ignored.
    /// </summary>
    public float CurveFun(float x, float[] p)
    {
        return m_c.Evaluate((x - m_bounds.xMin) / m_bounds.width) * m_bounds.height + m_bounds.yMin;
    }



    public override void DrawGuiFunction(Rect rect, string name = "Function")
    {
        // NOTE: has to be called first or we won't be able to modify the canvas
        base.DrawGuiFunction(rect, name);

        // Outside edit mode only the base drawing happens.
        if (!m_editing) return;

        // Mouse input is mapped from these pixels to the unit square with y flipped, since GUI y
        // grows downward.
        Rect canvas = m_canvas;

        bool changed = false;

        // DELETE ON CLICK
        if (Event.current.type == EventType.MouseDown && Input.GetMouseButtonDown(0) && canvas.Contains(Event.current.mousePosition) && (Event.current.modifiers & EventModifiers.Alt) != 0)
        {
            // Example: canvas (100, 50, 200, 100) and mouse (150, 75) give p = (0.25, 0.75).
            Vector2 p = new Vector2((Event.current.mousePosition.x - canvas.xMin) / canvas.width, 1 -(Event.current.mousePosition.y - canvas.yMin) / canvas.height);
            // Iterating backwards keeps RemoveAt from shifting nodes that have not been tested
            // yet.
            for (int i = m_nodes.Count - 1; i >= 0; i--)
            {
                var node = m_nodes[i];
                Vector2 np = node.p;
                // Hit testing scales the normalized offset by canvas size, so the 10 pixel radius
                // is measured in canvas pixels.
                Vector2 s = new Vector2((np.x - p.x)*canvas.width, (np.y - p.y)*canvas.height);
                if (s.magnitude < 10f)
                {
                    // The end nodes are skipped so the curve always spans x from 0 to 1.
                    if (i > 0 && i < m_nodes.Count - 1)
                    {
                        if (selected == m_nodes[i])        
                            selected = null;
                        m_nodes.RemoveAt(i);
                        changed = true;
                    }
                }
            }
        }
        // CHANGE FUNCTION TYPE ON CLICK
        else if (Event.current.type == EventType.MouseDown && Input.GetMouseButtonDown(1) && canvas.Contains(Event.current.mousePosition))
        {
            Vector2 p = new Vector2((Event.current.mousePosition.x - canvas.xMin) / canvas.width, 1 -(Event.current.mousePosition.y - canvas.yMin) / canvas.height);
            foreach (var node in m_nodes)
            {
                Vector2 np = node.p;
                Vector2 s = new Vector2((np.x - p.x)*canvas.width, (np.y - p.y)*canvas.height);
                if (s.magnitude < 10f)
                {
                    // Cycles Corner to Smooth to SmoothCorner and back to Corner.
                    node.t = (Node.Type)(((int) node.t + 1) % System.Enum.GetNames(typeof(Node.Type)).Length);
                    if (node.t == Node.Type.Smooth)
                    {
                        // On entering Smooth, the in-handle is mirrored from the out-handle so the
                        // pair starts collinear.
                        node.ti = node.p + (node.p - node.to);
                    }
                    changed = true;
                }
            }
        }
        else if (Event.current.type == EventType.MouseDown && Input.GetMouseButtonDown(0) && canvas.Contains(Event.current.mousePosition))
        {
            Vector2 p = new Vector2((Event.current.mousePosition.x - canvas.xMin) / canvas.width, 1 -(Event.current.mousePosition.y - canvas.yMin) / canvas.height);
            foreach (var node in m_nodes)
            {
                Vector2 np = node.p;
                Vector2 s = new Vector2((np.x - p.x)*canvas.width, (np.y - p.y)*canvas.height);
                if (s.magnitude < 10f)
                {
                    // With several nodes in range, the last one in list order ends up selected.
                    selected = node;
                }
            }
        }

        // After a click edit, handles are neither drawn nor dragged this frame; Update below
        // reorders the nodes first.
        if (changed == false)
        {
            Color c = GUI.color;
            for (int i = 0; i < m_nodes.Count; i++)
            {
                var n = m_nodes[i];

                n.bp.Position = new Vector2(canvas.xMin + n.p.x * canvas.width, canvas.yMax - n.p.y * canvas.height);
                n.bti.Position = new Vector2(canvas.xMin + n.ti.x * canvas.width, canvas.yMax - n.ti.y * canvas.height);
                n.bto.Position = new Vector2(canvas.xMin + n.to.x * canvas.width, canvas.yMax - n.to.y * canvas.height);


                // IF CURRENTLY SELECTED
                if (n == selected)
                {

                    GuiHelper.DrawLine(n.bp.Position, new Vector2(canvas.xMin, n.bp.Position.y), new Color(1f, 1f, 1f, 0.5f));
                    GuiHelper.DrawLine(n.bp.Position, new Vector2(n.bp.Position.x, canvas.yMax), new Color(1f, 1f, 1f, 0.5f));

                    // The label shows bounds coordinates, with y taken from the evaluated curve at
                    // the node's x rather than from p.y.
                    Vector2 pos = new Vector2(n.p.x * m_bounds.width+m_bounds.xMin,fun(n.p.x * m_bounds.width+m_bounds.xMin, null));
                    GUI.Label(new Rect(n.bp.Position.x-100f, n.bp.Position.y+5f, 200f, 25f),
                        "" + pos.x + " , " + pos.y, GUI.skin.GetStyle("Box"));
                }

                // DRAW TANGENTS
                if (n == selected && n.t != Node.Type.Corner)
                {
                    // The in-handle line is green for Smooth and yellow for SmoothCorner.
                    GuiHelper.DrawLine(n.bp.Position, n.bti.Position, n.t == Node.Type.Smooth ? new Color(0f, 1f, 0f, 0.5f) : new Color(1f, 1f, 0f, 0.5f));
                    GuiHelper.DrawLine(n.bp.Position, n.bto.Position, new Color(0f, 1f, 0f, 0.5f));

                    // DRAGGING
                    if (n.bti.Drag())
                    {
                        // The in-handle may not pass to the right of its point and is rescaled to
                        // length 0.2. Example: p = (0.5, 0.5) and a drag to (0.7, 0.5) clamp x to
                        // 0.5, giving ti = (0.5, 0.5) and then a zero-length direction.
                        n.ti = new Vector2((n.bti.Position.x - canvas.xMin) / canvas.width, 1 - (n.bti.Position.y - canvas.yMin) / canvas.height);
                        n.ti.x = (n.ti.x > n.p.x) ? n.p.x : n.ti.x;
                        n.ti = n.p + (n.ti - n.p).normalized * 0.2f;
                        if (n.t == Node.Type.Smooth)
                        {
                            n.to = n.p + (n.p - n.ti);
                        }
                        changed = true;
                    }
                    if (n.bto.Drag())
                    {

                        n.to = new Vector2((n.bto.Position.x - canvas.xMin) / canvas.width, 1 - (n.bto.Position.y - canvas.yMin) / canvas.height);
                        // The same applies to the out-handle, which must stay at or to the right
                        // of its point.
                        n.to.x = (n.to.x < n.p.x) ? n.p.x : n.to.x;
                        n.to = n.p + (n.to - n.p).normalized * 0.2f;
                        if (n.t == Node.Type.Smooth)
                        {
                            n.ti = n.p + (n.p - n.to);
                        }
                        changed = true;
                    }
                }

                // DRAW POINT
                GUI.color = (n == selected) ? Color.cyan : Color.white;

                // DRAGGING
                if (n.bp.Drag())
                {
                    Vector2 prev = n.p; 
                    // The point is clamped to the unit square.
                    n.p = new Vector2((n.bp.Position.x - canvas.xMin) / canvas.width, 1 - (n.bp.Position.y - canvas.yMin) / canvas.height);
                    n.p.x = (n.p.x < 0f) ? 0f : n.p.x;
                    n.p.x = (n.p.x > 1f) ? 1f : n.p.x;
                    n.p.y = (n.p.y < 0f) ? 0f : n.p.y;
                    n.p.y = (n.p.y > 1f) ? 1f : n.p.y;

                    // Because the list is sorted, index 0 and the last index are the leftmost and
                    // rightmost nodes.
                    if (i == 0 && n.p.x != 0f) n.p.x = 0;
                    if (i == m_nodes.Count - 1 && n.p.x != 1f) n.p.x = 1;
                    // Both handles move by the same offset, so their slopes survive the drag.
                    n.ti += (n.p - prev);
                    n.to += (n.p - prev);
                    selected = n;
                    changed = true;
                }

                // RESET GUI COLOR
                GUI.color = Color.white;
            }
        }

        // CREATE NEW POINT
        if (Event.current.type == EventType.MouseDown && Input.GetMouseButtonDown(0) && canvas.Contains(Event.current.mousePosition) && (Event.current.modifiers & EventModifiers.Control) != 0)
        {
            Vector2 p = new Vector2((Event.current.mousePosition.x - canvas.xMin) / canvas.width, 1 -(Event.current.mousePosition.y - canvas.yMin) / canvas.height);

            // The candidate point lies on the curve straight below or above the mouse, so the
            // distance test below only measures vertical pixels.
            Vector2 closest = new Vector2(p.x, m_c.Evaluate(p.x));

            Vector2 s = new Vector2((closest.x - p.x)*canvas.width, (closest.y - p.y)*canvas.height);
            if (s.magnitude < 30f)
            {
                Node n = new Node();
                n.p = closest;
                // The delta is the sampling step for estimating the slope; dist matches the 0.2
                // handle length used elsewhere.
                const float delta = 0.01f;
                const float dist = 0.2f;
                // m1 and m2 normalize the difference between neighbouring samples and the point,
                // so the handle directions follow the curve's local slope.
                Vector2 m1 = (n.p - new Vector2(p.x - delta, m_c.Evaluate(p.x - delta))).normalized;
                n.ti = n.p - m1 * dist;
                Vector2 m2 = (new Vector2(p.x + delta, m_c.Evaluate(p.x + delta)) - n.p).normalized;
                n.to = n.p + m2 * dist;
                // Appended at the end; the Update triggered by changed sorts it into place.
                m_nodes.Add(n);
                selected = n;
                changed = true;
            }
        }

        if (changed) Update();
    }

    public override void WriteToXmlSpecifics(XmlWriter writer)
    {
        writer.WriteStartElement("nodes");
        foreach (var node in m_nodes)
        {
            writer.WriteStartElement("node");
            writer.WriteAttributeString("type", node.t.ToString());
            // Invariant culture keeps the decimal separator a dot, so it cannot clash with the
            // comma between x and y.
            writer.WriteStartElement("pos"); writer.WriteValue("" + node.p.x.ToString(CultureInfo.InvariantCulture) + "," + node.p.y.ToString(CultureInfo.InvariantCulture)); writer.WriteEndElement();
            writer.WriteStartElement("tin"); writer.WriteValue("" + node.ti.x.ToString(CultureInfo.InvariantCulture) + "," + node.ti.y.ToString(CultureInfo.InvariantCulture)); writer.WriteEndElement();
            writer.WriteStartElement("tout"); writer.WriteValue("" + node.to.x.ToString(CultureInfo.InvariantCulture) + "," + node.to.y.ToString(CultureInfo.InvariantCulture)); writer.WriteEndElement();
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Clearing first makes loaded nodes replace the current ones, and Update afterwards sorts them
    /// and rebuilds the curve.
    /// </summary>
    public override void ReadFromXml(XmlReader reader)
    {
        m_nodes.Clear();

        base.ReadFromXml(reader);

        Update();
    }

    /// <summary>
    /// ReadElementString already moves the reader past the element, so advanced skips the next Read
    /// to avoid losing the node that follows.
    /// </summary>
    public override void ReadFromXmlSpecifics(XmlReader reader)
    {
        Node cur = null;
        bool advanced = false;
        while (advanced || reader.Read())
        {
            advanced = false;
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "specifics")
                break;

            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == "node")
                {
                    cur = new Node();
                    // The type attribute must exactly match an enum name; Enum.Parse throws
                    // otherwise, and this call sits outside any try.
                    cur.t = (Node.Type)System.Enum.Parse(typeof(Node.Type), reader.GetAttribute("type"));
                }
                else if (reader.Name == "pos")
                {
                    try
                    {
                        // ReadElementString advances past the element, so values must be plain
                        // "x,y"; float.Parse uses the invariant culture, matching how
                        // WriteToXmlSpecifics formats them.
                        var v = reader.ReadElementString().Split(',');
                        // advanced is set only after ReadElementString returns, so a parse failure
                        // below still leaves the reader positioned correctly.
                        advanced = true;
                        cur.p = new Vector2(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                        // On failure the field keeps its default and reading continues.
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading node's position. Need to be x,y.", 1);
                    }
                }
                else if (reader.Name == "tin")
                {
                    try
                    {
                        var v = reader.ReadElementString().Split(',');
                        advanced = true;
                        cur.ti = new Vector2(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading node's incoming tangent. Need to be x,y.", 1);
                    }
                }
                else if (reader.Name == "tout")
                {
                    try
                    {
                        var v = reader.ReadElementString().Split(',');
                        advanced = true;
                        cur.to = new Vector2(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading node's incoming tangent. Need to be x,y.", 1);
                    }
                }
            }
            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "node")
            {
                // Nodes are added in file order; sorting happens in the Update that ReadFromXml
                // runs afterwards.
                m_nodes.Add(cur);
            }
        }
    }
}
