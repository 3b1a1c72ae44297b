/*
 * Edits the position, rotation and scale of one selected object, through a docked window of text
 * fields and a gizmo clone parented to that object. Field edits are read each GUI frame, and both
 * they and gizmo drags end in TestChangeTransform. That method registers an undo token, which
 * applies the new transform and reports it to the table's TransformManager. UpdateStrings must run
 * after any change that was not typed in, and SetObject needs Start to have created the gizmo.
 */
using UnityEngine;

public class TransformEditor : MonoBehaviour {
	public BxWindow m_window;
	public GameObject m_ref;
	public GameObject m_o;

	private GameObject m_transformGizmo;

	private TransformManager m_man;

	/// <summary>
	/// These are the text buffers for the fields: world position, world Euler angles and local
	/// scale, each in x, y, z order.
	/// </summary>
	private string[] ts = new string[3];
	private string[] rs = new string[3];
	private string[] ss = new string[3];

	Vector2 sv = Vector2.zero;
    
	void Start () {
		m_man = GameObject.Find("TABLE").GetComponent<TransformManager>();
		m_window = BxWindowsManager.CreateWindow("Transform Editor", DrawContentsCB, 15);
		BxWindowsManager.DockRight(m_window, 350);
		m_window.Hide();

		// The gizmo is a clone of Shop/gizmo. Its direct children are moved to layer 29, and it
		// gets a TransformGizmo that points back here.
		m_transformGizmo = Instantiate( GameObject.Find("Shop/gizmo") ) as GameObject;
		for(int i = 0; i<m_transformGizmo.transform.childCount; i++) {
			m_transformGizmo.transform.GetChild(i).gameObject.layer = 29;
		}
		m_transformGizmo.AddComponent<TransformGizmo>().m_transformEditor = this;
	}

	public void SetVisible(bool b) {
		if(m_window != null)
			m_window.SetVisible(b);
		if(m_transformGizmo != null)
			m_transformGizmo.SetActive(b);
	}

	public void SetObject(GameObject o) {
		m_o = o;
		// The gizmo becomes a child sitting at the object's origin, unrotated, at three times the
		// object's scale.
		m_transformGizmo.transform.parent = m_o.transform;
		m_transformGizmo.transform.localPosition = Vector3.zero;
		m_transformGizmo.transform.localRotation = Quaternion.identity;
		m_transformGizmo.transform.localScale = Vector3.one * 3f;
		UpdateStrings();
	}

	public void UpdateStrings() {
		ts[0] = ""+m_o.transform.position.x;
		ts[1] = ""+m_o.transform.position.y;
		ts[2] = ""+m_o.transform.position.z;
		rs[0] = ""+m_o.transform.rotation.eulerAngles.x;
		rs[1] = ""+m_o.transform.rotation.eulerAngles.y;
		rs[2] = ""+m_o.transform.rotation.eulerAngles.z;
		ss[0] = ""+m_o.transform.localScale.x;
		ss[1] = ""+m_o.transform.localScale.y;
		ss[2] = ""+m_o.transform.localScale.z;

	}
	
	float FloatBox(string was, out string after, float current) {
		float ret = 0;
		// The color comes from the previous frame's text, so an entry such as "abc" turns the
		// field red.
		GUI.color = float.TryParse(was, out ret) ? Color.white : Color.red;
		after = GUILayout.TextField(was, GUILayout.Width(80));
		GUI.color = Color.white;
		if(!float.TryParse(after, out ret)) {
			// An unparsable entry keeps the current value, so it counts as no change.
			ret = current;
		}
		return ret;
	}

	private void DrawContentsCB(Rect area) {
		if(m_o == null) {
			return;
		}

		// The title shows how many transforms the manager currently holds as modified.
		m_window.m_title = "Transform Editor ("+m_man.m_modifiedTrafos.Count+")";

		GUILayout.BeginArea(area);
		if(GUILayout.Button("Save Modified Transforms")) {
			m_man.SaveModified("modified_trafos.xml", null);
		}
		
		GUILayout.BeginVertical();

		GUILayout.Box(m_o.name);

		GUILayout.Label("Translation");
		GUILayout.BeginHorizontal();
		Vector3 t = new Vector3();
		// Each frame the fields rebuild t, r and s. Untouched or unparsable fields return the
		// current values, so nothing is registered unless a typed value differs.
		t.x = FloatBox(ts[0],		out ts[0], m_o.transform.position.x);
		t.y = FloatBox(ts[1],		out ts[1], m_o.transform.position.y);
		t.z = FloatBox(ts[2],		out ts[2], m_o.transform.position.z);
		GUILayout.EndHorizontal();

		GUILayout.Label("Rotation");
		GUILayout.BeginHorizontal();
		Vector3 r = new Vector3();
		r.x = FloatBox(rs[0],		out rs[0], m_o.transform.rotation.eulerAngles.x);
		r.y = FloatBox(rs[1],		out rs[1], m_o.transform.rotation.eulerAngles.y);
		r.z = FloatBox(rs[2],		out rs[2], m_o.transform.rotation.eulerAngles.z);
		GUILayout.EndHorizontal();

		GUILayout.Label("Scale");
		GUILayout.BeginHorizontal();
		Vector3 s = new Vector3();
		s.x = FloatBox(ss[0],		out ss[0], m_o.transform.localScale.x);
		s.y = FloatBox(ss[1],		out ss[1], m_o.transform.localScale.y);
		s.z = FloatBox(ss[2],		out ss[2], m_o.transform.localScale.z);
		GUILayout.EndHorizontal();

		GUILayout.Box("Gizmo");
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Translate")) {
			m_transformGizmo.GetComponent<TransformGizmo>().SetMode(TransformGizmo.Mode.Translation);
		}
		if(GUILayout.Button("Rotate")) {
			m_transformGizmo.GetComponent<TransformGizmo>().SetMode(TransformGizmo.Mode.Rotation);
		}
		if(GUILayout.Button("Scale")) {
			m_transformGizmo.GetComponent<TransformGizmo>().SetMode(TransformGizmo.Mode.Scale);
		}
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();

		GUILayout.EndArea();


		// check if any changed
		TestChangeTransform(m_o, t, r, s);

	}

	public void GizmoChanged(GameObject o, Vector3 t, Vector3 r, Vector3 s) {
		TestChangeTransform(o, t, r, s);
		// After a drag, the strings are refreshed so the fields show the gizmo's result.
		UpdateStrings();
	}

	public void TestChangeTransform(GameObject o, Vector3 t, Vector3 r, Vector3 s) {
		// A difference of 0.001 or less in every vector is ignored, e.g. typing 1.0004 over an x
		// of 1.0 registers nothing. Rotation is compared as Euler angles.
		if((t - o.transform.position).magnitude > 0.001f || (s - o.transform.localScale).magnitude > 0.001f || (r - o.transform.rotation.eulerAngles).magnitude > 0.001f) {
			Quaternion q = Quaternion.identity;
			q.eulerAngles = r;
			// The token records the transform as it is as its "before" state and applies the new
			// one; TryCompressInto merges it into an earlier token of the same object.
			BxUndo.Register(new ChangeTrafoToken(o, t, q, s, this), "Trafo changed");
			TransformChanged(o);
		}
	}
	
	public void TransformChanged(GameObject o) {
		// Every token's Do and Undo also call this, so undo and redo steps are recorded as
		// modifications too.
		m_man.SetModifiedTransform(o, o.transform);
	}

	public class ChangeTrafoToken : BxUndo.Token {
		/// <summary>
		/// The three m_w* fields hold the transform found when the token was built, which Undo
		/// restores; m_p, m_q and m_ls hold the target that Do applies.
		/// </summary>
		private GameObject m_o;
		private Vector3 m_wp;
		private Quaternion m_wq;
		private Vector3 m_wls;
		private Vector3 m_p;
		private Quaternion m_q;
		private Vector3 m_ls;

		private TransformEditor m_te;
		
		public ChangeTrafoToken(GameObject o, Vector3 p, Quaternion q, Vector3 ls, TransformEditor te) : base("Trafo") {
			m_wp = o.transform.position;
			m_wq = o.transform.rotation;
			m_wls = o.transform.localScale;
			m_o = o;
			m_p = p;
			m_q = q;
			m_ls = ls;
			m_te = te;
			// The token applies itself on construction, so registering it is what moves the
			// object.
			Do();
		}
		
		public override void Do() {
			m_o.transform.position = m_p;
			m_o.transform.rotation = m_q;
			m_o.transform.localScale = m_ls;
			m_te.UpdateStrings();
			m_te.TransformChanged(m_o);
		}
		public override void Undo() {
			m_o.transform.position = m_wp;
			m_o.transform.rotation = m_wq;
			m_o.transform.localScale = m_wls;
			m_te.UpdateStrings();
			m_te.TransformChanged(m_o);
		}

		public override bool TryCompressInto(BxUndo.Token t) {
			ChangeTrafoToken lt = t as ChangeTrafoToken;
			if(lt == null) return false;
			if(m_o != lt.m_o) return false; // can only compress the same object modifs

			// The earlier token keeps its original before state and takes this token's target, so
			// a run of edits on one object undoes in a single step back to where it started.
			lt.m_p = m_p;
			lt.m_q = m_q;
			lt.m_ls = m_ls;
			lt.Do();
			return true;
		}
	}

}
