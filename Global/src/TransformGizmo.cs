/*
 * Lets the mouse drag named handle children of this object to move, rotate or scale its parent.
 * While no drag is active, Update raycasts layer 29 to find the handle under the cursor and swaps
 * in a highlight material. A left press snapshots the parent's position, rotation and scale, opens
 * an undo group, picks a drag plane for that handle and records where the cursor ray meets it.
 * Each later frame, Interact turns the cursor's new plane point into a transform built from that
 * snapshot. The result goes to m_transformEditor when set, or else to the parent, until release
 * closes the undo group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TransformGizmo : MonoBehaviour {
    /// <summary>
    /// The integer order matters to LoopMode, which cycles through the three values after Off.
    /// </summary>
    public enum Mode
    {
        Off,
        Translation,
        Rotation,
        Scale
    }

    /// <summary>
    /// Change it through SetMode so that handle renderers and colliders follow; assigning the field
    /// alone only changes how Interact reads a drag.
    /// </summary>
    public Mode m_mode = Mode.Off;

    /// <summary>
    /// When assigned, drag results are reported through GizmoChanged instead of being written to
    /// the parent's transform.
    /// </summary>
    public TransformEditor m_transformEditor = null;

    // Private variables for internal use

    private Material m_selectedMat = null;
    /// <summary>
    /// Handle being dragged; set on press and cleared on release.
    /// </summary>
    private GameObject m_selected = null;
    private GameObject m_hover = null;
    /// <summary>
    /// Hovered handle from the previous frame, compared with m_hover to know when to restore or
    /// apply the highlight.
    /// </summary>
    private GameObject m_lastHover = null;
    /// <summary>
    /// Original material of the highlighted handle, put back when the hover moves away.
    /// </summary>
    private Material saved = null;

    /// <summary>
    /// Screen position at press; Interact measures pixel offsets from it for axis rotation.
    /// </summary>
    private Vector2 m_mouseClicked = Vector2.zero;
    /// <summary>
    /// Parent's transform at press. Every drag result is computed from these values rather than
    /// from the current transform, so per-frame updates never pile up.
    /// </summary>
    private Vector3 m_clickedTranslate = Vector3.zero;
    private Quaternion m_clickedRotate = Quaternion.identity;
    private Vector3 m_clickedScale = Vector3.zero;
    /// <summary>
    /// Point where the press ray met the drag plane; moves and scale ratios are measured against it
    /// so the object doesn't jump to the cursor.
    /// </summary>
    private Vector3 m_interactionPoint = Vector3.zero;
    public bool interacting = false;

    /// <summary>
    /// Drag plane, repositioned by SetInteractionObject at every press.
    /// </summary>
    Plane plane = new Plane(Vector3.up, Vector3.zero);

    /// <summary>
    /// Static copy of interacting, written near the start of Update for code without a reference to
    /// a gizmo; with several gizmos it holds whichever wrote last.
    /// </summary>
    public static bool s_interacting = false;

    void Start() {
        // Children without a collider get a trigger collider so the handle raycast can hit them:
        // boxes for the three translation plane handles and mesh colliders for the rest.
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; ++i) {

            GameObject child = transform.GetChild(i).gameObject;

            if (child.collider == null)
            {
                Collider newCollider = null;
                if (child.name.Equals("Txy") || child.name.Equals("Txz") || child.name.Equals("Tyz"))
                {
                    newCollider = child.AddComponent<BoxCollider>();
                }
                else
                {
                    newCollider = child.AddComponent<MeshCollider>(); 
                }
                newCollider.isTrigger = true;
            }
        }

        // Highlight material; its color is replaced with each hovered handle's color before use.
        m_selectedMat = new Material(Shader.Find("Self-Illumin/Diffuse"));
        // SetMode reads the collider of every named child, so it must run after the colliders
        // above exist.
        SetMode(Mode.Translation);
    }

    /// <summary>
    /// Shows and enables only the handles of the chosen mode: T* for Translation, R* for Rotation
    /// and S* for Scale. The three axis children keep their renderers as they are and stay
    /// clickable in every mode but Off, and Interact gives them a meaning that depends on the mode.
    /// Off hides and disables every named handle.
    /// </summary>
    public void SetMode(Mode m)
    {
    	m_mode = m;
    	transform.Find("Txy").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Txz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Tyz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Rx").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Ry").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Rz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Sxy").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Sxz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Syz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Sxyz").renderer.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Txy").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Txz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Tyz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Translation;
    	transform.Find("Rx").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Ry").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Rz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Rotation;
    	transform.Find("Sxy").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Sxz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Syz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
    	transform.Find("Sxyz").collider.enabled = m_mode != Mode.Off && m_mode == Mode.Scale;
        transform.Find("xAxis").collider.enabled = m_mode != Mode.Off;
        transform.Find("yAxis").collider.enabled = m_mode != Mode.Off;
        transform.Find("zAxis").collider.enabled = m_mode != Mode.Off;
    }

    /// <summary>
    /// Steps Translation, Rotation, Scale, Translation, skipping Off. With Scale = 3 the modulus is
    /// 4, so Scale + 1 wraps to 0 (Off), which is replaced by Translation; from Off the next mode
    /// is also Translation.
    /// </summary>
    void LoopMode()
    {
    	Mode newMode = (Mode)(((int)m_mode + 1) % ((int)Mode.Scale + 1));
    	if (newMode == Mode.Off)
    		newMode = Mode.Translation;
    	SetMode(newMode);
    }

    void Update() {

        // While the table explorer window is in any state other than Normal, the gizmo does
        // nothing this frame, not even the rescale at the end.
        if (TableExplorer.GetSingleton() != null && TableExplorer.GetSingleton().m_window.m_state != BxWindow.State.Normal)
        {
            return;
        }

        s_interacting = this.interacting;
        
        // Hover tracking runs only while no drag is active, so the dragged handle keeps its
        // highlight until release.
        if (!interacting)
        {
            m_hover = RayCastMouse();

            // Restores the previously hovered handle once the cursor has left it, whether it moved
            // onto another handle or onto nothing.
            if (m_lastHover != null && m_lastHover != m_hover)
            {
                m_lastHover.renderer.material = saved;
            }


            if (m_hover != null)
            {
                // Left mouse button was pressed, set up interaction
                if (Input.GetMouseButton(0))
                {
                    // GetMouseButton reports the button as held, not newly pressed, so moving onto
                    // a handle with the button already down also starts a drag.
                    m_selected = m_hover;
                    interacting = true;
                    // Opens the undo group that the release branch below closes, so one drag is
                    // one undo step.
                    BxUndo.DeclareGroupStart();

                    m_mouseClicked = Input.mousePosition;
                    m_clickedTranslate = transform.parent.position;
                    m_clickedRotate = transform.parent.rotation;
                    m_clickedScale = transform.parent.localScale;

                    
                    // The plane must be set before the click point is taken, because
                    // InteractionClickPoint raycasts against it.
                    SetInteractionObject( m_mode, m_selected );

                    m_interactionPoint = InteractionClickPoint( m_mouseClicked );
                }

                // Highlights only on the frame the hover changes; doing it every frame would store
                // the highlight material in saved instead of the original. The highlight copies
                // the handle's color, so its tint is kept.
                if (m_lastHover != m_hover)
                {
                    saved = m_hover.renderer.material;
                    m_selectedMat.color = saved.color;
                    m_hover.renderer.material = m_selectedMat;
                }
            }
            m_lastHover = m_hover;
        }

        // Release ends the drag before Interact can run, so the last applied transform is the one
        // from the previous frame.
        if (interacting && !Input.GetMouseButton(0))
        {
            interacting = false;
            BxUndo.DeclareGroupEnd("Gizmo Trafo");
            m_selected = null;
        }

        // Interact per-frame if necessary
        if ( interacting && m_selected != null ) {
            Interact();
        }

        // Prevent object from getting too small or large on screen
        Utils.SetGlobalScale(gameObject, Vector3.one*3f);
    }


    /// <summary>
    /// Places the drag plane through the parent's position. Plane handles and rotation rings use
    /// the parent's local axis perpendicular to them as the normal; for example, Txy, Sxy and Rz
    /// all use local z. Sxyz uses a plane facing the camera. A name that matches none of these
    /// leaves the previous plane in place.
    /// </summary>
    void SetInteractionObject(Mode mode, GameObject selected) {
        if (selected.name.Equals("Txy") || selected.name.Equals("Sxy") || selected.name.Equals("Rz"))
        {
            plane.SetNormalAndPosition(transform.parent.TransformDirection(new Vector3(0, 0, 1)), transform.parent.position);
        }
        else if (selected.name.Equals("Tyz") || selected.name.Equals("Syz") || selected.name.Equals("Rx"))
        {
            plane.SetNormalAndPosition(transform.parent.TransformDirection(new Vector3(1, 0, 0)), transform.parent.position);
        }
        else if (selected.name.Equals("Txz") || selected.name.Equals("Sxz") || selected.name.Equals("Ry"))
        {
            plane.SetNormalAndPosition(transform.parent.TransformDirection(new Vector3(0, 1, 0)), transform.parent.position);
        }
        else if (selected.name.Equals("Sxyz"))
        {
            plane.SetNormalAndPosition((Utils.GetActiveCamera().transform.position - transform.parent.position).normalized, transform.parent.position);
        }
        else if (selected.name.Equals("xAxis") || selected.name.Equals("yAxis") || selected.name.Equals("zAxis"))
        {
            // For an axis handle the plane must contain that axis. Of the two local axes
            // perpendicular to it, the one more aligned with the direction to the camera becomes
            // the normal, so the plane faces the viewer as much as possible. Example: xAxis on an
            // unrotated parent seen from straight above gives dot1 = 1 for y and dot2 = 0 for z,
            // so the ground plane is used.
            Vector3 axis1 = Vector3.one,
                axis2 = Vector3.one;

            if (selected.name.Equals("xAxis"))
            {
                axis1 = new Vector3(0, 1, 0);
                axis2 = new Vector3(0, 0, 1);
            }
            else if (selected.name.Equals("yAxis"))
            {
                axis1 = new Vector3(1, 0, 0);
                axis2 = new Vector3(0, 0, 1);
            }
            else if (selected.name.Equals("zAxis"))
            {
                axis1 = new Vector3(1, 0, 0);
                axis2 = new Vector3(0, 1, 0);
            }

            axis1 = transform.parent.TransformDirection(axis1);
            axis2 = transform.parent.TransformDirection(axis2);

            float dot1 = Vector3.Dot(axis1, (Utils.GetActiveCamera().transform.position - transform.parent.position).normalized );
            float dot2 = Vector3.Dot(axis2, (Utils.GetActiveCamera().transform.position - transform.parent.position).normalized );
            
            Vector3 axis = Mathf.Abs(dot1) > Mathf.Abs(dot2) ? axis1 : axis2;

            plane.SetNormalAndPosition(axis, transform.parent.position);
        }
    }

    /// <summary>
    /// Returns where the screen point's camera ray meets the drag plane. Plane.Raycast fails when
    /// the ray is parallel to the plane or meets it behind the camera; the parent's position is
    /// returned instead.
    /// </summary>
    Vector3 InteractionClickPoint( Vector2 mouse ) {
        // Create ray and hit distance
        Ray ray = Utils.GetActiveCamera().ScreenPointToRay( mouse );

        float hit = 0;

        if( plane.Raycast( ray, out hit ) ) {
            return ray.origin + hit * ray.direction;
        } else {
            return transform.parent.position;
        }
    }
    
    void Interact ()
    {
        float xDiff = Input.mousePosition.x - m_mouseClicked.x;
        float yDiff = Input.mousePosition.y - m_mouseClicked.y;

        // diff is the larger of the horizontal and vertical pixel offsets since the press, with
        // its sign kept; only axis rotation uses it. Example: moving 30 px right and 10 px down
        // gives diff = 30.
        float diff = Mathf.Abs(xDiff) > Mathf.Abs(yDiff) ? xDiff : yDiff;

        // Based on current mode and mouse position, figure out what operation to do.

        switch( m_mode )
        {
        // Plane handles move by the full offset between the cursor's plane point now and at press.
        case Mode.Translation:
            Vector3 translateTo = InteractionClickPoint( Input.mousePosition );
            
            // Axis handles project both the current point and the press point onto the axis line
            // through the press position and move by their difference, so motion stays on that
            // axis and starts from zero. The axis comes from the rotation at press.
            if (m_selected.name.Equals("xAxis") || m_selected.name.Equals("yAxis") || m_selected.name.Equals("zAxis"))
            {
                
                Vector3 axis = Vector3.one;
                if (m_selected.name.Equals("xAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(1, 0, 0)).normalized;
                } else if (m_selected.name.Equals("yAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(0, 1, 0)).normalized;
                } else if (m_selected.name.Equals("zAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(0, 0, 1)).normalized;
                }

                // Example: with the x axis and the press position at the origin, a press point
                // (2,0,1) and a current point (5,0,3) project to 2 and 5, so the object moves 3
                // along x.
                float projDiff = Vector3.Dot( axis, translateTo - m_clickedTranslate );
                translateTo = m_clickedTranslate + axis * projDiff;

                projDiff = Vector3.Dot( axis, m_interactionPoint - m_clickedTranslate );
                Vector3 clickPoint = m_clickedTranslate + axis * projDiff;

                Translate( translateTo - clickPoint );
            }
            else
                Translate(translateTo - m_interactionPoint);

            break;
            
            
            

        // Axis handles rotate by diff degrees about that local axis, since Rotate(Vector3) applies
        // the angle on the right of the press rotation; one pixel of dominant mouse motion is one
        // degree.
        case Mode.Rotation: 
            
            if (m_selected.name.Equals("xAxis"))
            {
                Rotate(new Vector3(diff, 0, 0));
            }
            else if (m_selected.name.Equals("yAxis"))
            {
                Rotate(new Vector3(0, diff, 0));
            }
            else if (m_selected.name.Equals("zAxis"))
            {
                Rotate(new Vector3(0, 0, diff));
            }
            else if (m_selected.name.Equals("Rx") || m_selected.name.Equals("Ry") || m_selected.name.Equals("Rz"))
            {
                // perp is the tangent of the circle around the centre at the press point. The
                // distance the cursor's plane point has moved along that tangent, in world units,
                // is negated and used as the angle in degrees about the plane normal; before =
                // true treats that normal as a world axis. If the press point is the centre, perp
                // is zero and nothing rotates.
                Vector3 perp = Vector3.Cross( ( m_interactionPoint - m_clickedTranslate ).normalized, plane.normal.normalized ).normalized;
                Vector3 newPoint = InteractionClickPoint( Input.mousePosition );
                float dot = Vector3.Dot( newPoint - m_interactionPoint, perp );
                dot = -dot;

                Quaternion rot = Quaternion.AngleAxis( dot, plane.normal.normalized );

                Rotate( rot, true );
            }

            break;
        case Mode.Scale:
            Vector3 scaleTo = InteractionClickPoint( Input.mousePosition );
            
            if ( m_selected.name.Equals("Sxyz") ) 
            {
                // Uniform scale is the cursor's distance from the centre now divided by its
                // distance at press. Example: pressed 2 units out and now 3 units out gives a
                // factor of 1.5 on all axes. A press point at the centre gives a zero divisor.
                float ratio = ( scaleTo - m_clickedTranslate ).magnitude / ( m_interactionPoint - m_clickedTranslate ).magnitude;
                Scale( new Vector3( ratio, ratio, ratio ), true );
            } 
            else if (m_selected.name.Equals("xAxis") || m_selected.name.Equals("yAxis") || m_selected.name.Equals("zAxis"))
            {
                Vector3 axis = Vector3.one;
                if (m_selected.name.Equals("xAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(1, 0, 0)).normalized;
                } else if (m_selected.name.Equals("yAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(0, 1, 0)).normalized;
                } else if (m_selected.name.Equals("zAxis"))
                {
                    axis = (m_clickedRotate * new Vector3(0, 0, 1)).normalized;
                }

                // The cursor point is projected onto the axis through the centre. Its distance
                // from the centre, divided by the press point's distance from the centre, scales
                // only that axis. Because magnitudes are used, the factor is never negative.
                float projDiff = Vector3.Dot( axis, scaleTo - m_clickedTranslate );
                scaleTo = m_clickedTranslate + axis * projDiff;

                float ratio = ( scaleTo - m_clickedTranslate ).magnitude / ( m_interactionPoint - m_clickedTranslate ).magnitude;
                
                
                if (m_selected.name.Equals("xAxis"))
                {
                    Scale(new Vector3(ratio, 1, 1), true);
                } else if (m_selected.name.Equals("yAxis"))
                {
                    Scale(new Vector3(1, ratio, 1), true);
                } else if (m_selected.name.Equals("zAxis"))
                {
                    Scale(new Vector3(1, 1, ratio), true);
                }
            } 
            else if (m_selected.name.Equals("Sxy") || m_selected.name.Equals("Syz") || m_selected.name.Equals("Sxz") )
            {
                // Plane handles use the ratio of the two points' distances from the centre and
                // apply it to the two axes lying in that plane, for example x and y for Sxy,
                // leaving the third axis at its press value.
                Vector3 projectedScaleTo = scaleTo + (plane.normal * Vector3.Dot( scaleTo - m_clickedTranslate, plane.normal ) );
                Vector3 projectedInteractTo = m_interactionPoint + ( plane.normal * Vector3.Dot( m_interactionPoint - m_clickedTranslate, plane.normal ) );
                float ratio = ( projectedScaleTo - m_clickedTranslate ).magnitude / ( projectedInteractTo - m_clickedTranslate ).magnitude;
                if (m_selected.name.Equals("Sxy"))
                {
                    Scale(new Vector3(ratio, ratio, 1), true);
                } else if (m_selected.name.Equals("Syz"))
                {
                    Scale(new Vector3(1, ratio, ratio), true);
                } else if (m_selected.name.Equals("Sxz"))
                {
                    Scale(new Vector3(ratio, 1, ratio), true);
                }
            }

            break;
        default:
            break;
        }
    }
    
    /// <summary>
    /// Offsets the press position by t and sends it with the press rotation and scale, so each
    /// frame replaces the previous frame's result instead of adding to it.
    /// </summary>
    void Translate(Vector3 t)
    {
        Vector3 trans = m_clickedTranslate + t;
        if (m_transformEditor)
        {
            m_transformEditor.GizmoChanged(transform.parent.gameObject, trans, m_clickedRotate.eulerAngles, m_clickedScale);
        }
        else
        {
            transform.parent.position = trans;
        }
    }
    
    /// <summary>
    /// Rotates the press rotation by Euler angles in degrees. With before false the new rotation is
    /// applied on the right, about the object's own axes; with before true it is applied on the
    /// left, about world axes.
    /// </summary>
    void Rotate(Vector3 r, bool before = false)
    {
        Quaternion newRotation;
        newRotation = new Quaternion();
        newRotation.eulerAngles = r;
        newRotation = before ? newRotation * m_clickedRotate : m_clickedRotate * newRotation;
        if (m_transformEditor != null)
        {
            m_transformEditor.GizmoChanged(transform.parent.gameObject, m_clickedTranslate, newRotation.eulerAngles, m_clickedScale);
        }
        else
        {
            transform.parent.rotation = newRotation;
        }
    }
    /// <summary>
    /// Same composition rule as the Euler overload, for a rotation already built as a quaternion.
    /// </summary>
    void Rotate(Quaternion r, bool before = false)
    {
        Quaternion newRotation = before ? r * m_clickedRotate : m_clickedRotate * r;

        if (m_transformEditor != null)
        {
            m_transformEditor.GizmoChanged(transform.parent.gameObject, m_clickedTranslate, newRotation.eulerAngles, m_clickedScale);
        }
        else
        {
            transform.parent.rotation = newRotation;
        }
    }

    /// <summary>
    /// mult multiplies the press scale component by component; otherwise s is added to it. Negative
    /// components are made positive so the result never mirrors: a press scale of (1,1,1) plus
    /// (-3,0,0) gives (-2,1,1), stored as (2,1,1). The position and rotation sent along are those
    /// at press.
    /// </summary>
    void Scale(Vector3 s, bool mult = false)
    {
        Vector3 newScale = mult ? new Vector3(m_clickedScale.x*s.x, m_clickedScale.y*s.y, m_clickedScale.z*s.z) : m_clickedScale + s;
        if (newScale.x < 0)
            newScale.x = - newScale.x;
        if (newScale.y < 0)
            newScale.y = - newScale.y;
        if (newScale.z < 0)
            newScale.z = - newScale.z;

        if (m_transformEditor != null) 
        {
            m_transformEditor.GizmoChanged(transform.parent.gameObject, m_clickedTranslate, m_clickedRotate.eulerAngles, newScale);
        } 
        else  
        {
        	transform.parent.localScale = newScale;
        }
    }

    /// <summary>
    /// Returns the nearest object on layer 29 with an enabled collider under the cursor, within
    /// 2500 units, or null when there is no camera or no hit. The mask 2^29 equals 1 &lt;&lt; 29,
    /// so only that layer is tested. Hits are kept in a list sorted by distance, so the first key
    /// is the closest; a later hit at exactly the same distance is dropped.
    /// </summary>
    GameObject RayCastMouse()
    {
        Camera cam = Utils.GetActiveCamera();
        if (cam == null)
            return null;
       

        Ray r = cam.ScreenPointToRay(Input.mousePosition);
        SortedList<float, RaycastHit> hitRay = new SortedList<float, RaycastHit>();

        RaycastHit[] hitArray = Physics.RaycastAll(r, 2500f, Mathf.FloorToInt(Mathf.Pow(2, 29)));

        for (int i = 0; i < hitArray.Length; i++)
        {
            if (hitArray[i].transform.gameObject.layer == 29 && !hitRay.ContainsKey(hitArray[i].distance) && hitArray[i].transform.collider != null && hitArray[i].transform.collider.enabled)
                hitRay.Add(hitArray[i].distance, hitArray[i]);
        }

        if (hitRay.Count < 1)
            return null;

        return hitRay[hitRay.Keys[0]].transform.gameObject;

    }
}
