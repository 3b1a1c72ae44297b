/*
 * Maps one virtual window, defined by four child points calib0 to calib3, onto a screen rectangle
 * rendered by one camera. SetVirtualWindow builds a hidden cube matching the window's plane and
 * size, and SetCam attaches an AsymetricFrustrum to the camera that targets that cube.
 * UpdateCalibration turns the two dragged corners m_A and m_B into m_renderRect and an
 * orientation. Each frame, Update applies these to the camera's pixel rect and clip planes and
 * passes a stretch ratio to the frustum. While m_calibrating is set, OnGUI lets the user drag the
 * corners, type the real size and pick a stretch mode.
 */
using System;
using UnityEngine;

public class VirtualWindowToScreenMapping : MonoBehaviour {
	public void SetVirtualWindow(GameObject o) {
		m_virtualWindow = o;

		// A missing point is logged and its slot stays null, so the center computation below then
		// throws.
		for(int i = 0; i < 4; i++) {
			try {
				m_vwPoint[i] = m_virtualWindow.transform.FindChild("calib" + i).gameObject;
			} catch {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find calibration point " + i + " in object" + gameObject.name, 1);
			}
		}

		m_center = (m_vwPoint[0].transform.position + m_vwPoint[1].transform.position + m_vwPoint[2].transform.position + m_vwPoint[3].transform.position) * 0.25f;

		m_window = GameObject.CreatePrimitive(PrimitiveType.Cube);
		// The cube keeps only its transform: its collider is removed and its renderer hidden. It
		// serves as the geometric target of the frustum.
		GameObject.Destroy(m_window.GetComponent<Collider>());
		m_window.renderer.enabled = false;
		m_window.name = "VW";
		m_window.transform.parent = o.transform;
		m_window.transform.position = m_center;
		// The plane normal is the cross product of edge 0→1 and edge 1→2. Local up is turned onto
		// that normal, then flipped 180° about up.
		m_window.transform.rotation = Quaternion.FromToRotation(Vector3.up, Vector3.Cross((m_vwPoint[1].transform.position - m_vwPoint[0].transform.position).normalized, m_vwPoint[2].transform.position - m_vwPoint[1].transform.position).normalized) * Quaternion.AngleAxis(180, Vector3.up);
		// Local x is the 0→1 edge length and local z the 1→2 edge length, with an almost zero
		// thickness.
		m_window.transform.localScale = new Vector3((m_vwPoint[1].transform.position - m_vwPoint[0].transform.position).magnitude, 0.0001f, (m_vwPoint[2].transform.position - m_vwPoint[1].transform.position).magnitude);

		try {
			// The icon order matches the StretchMode order, because OnGUI casts the SelectionGrid
			// index straight to the enum.
			m_stretchIcons[0] = Resources.Load("BITMAP/stretch_full") as Texture2D;
			m_stretchIcons[1] = Resources.Load("BITMAP/stretch_fill") as Texture2D;
			m_stretchIcons[2] = Resources.Load("BITMAP/stretch_stretch") as Texture2D;
			m_stretchIcons[3] = Resources.Load("BITMAP/stretch_real") as Texture2D;
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Error while loading stretch mode icons.", 5);
		}
	}
	private const int cSize = 100;

	public float m_A_RealHeight = 1200.0f;
	public float m_B_RealHeight = 1000.0f;
	public Vector2 m_RealSize = new Vector2(600.0f, 1200.0f);
	/// <summary>
	/// In GUI coordinates (origin top-left, y down), rebuilt from m_A and m_B by UpdateCalibration.
	/// </summary>
	public Rect m_renderRect = new Rect(10.0f, 10.0f, 1024.0f, 2048.0f);

	public GameObject m_virtualWindow;
	public GameObject m_window;
	public Camera m_cam;

	private GameObject[] m_vwPoint = new GameObject[4];

	private Texture2D m_pointeurTex;
	public Vector2 m_A, m_B;

	private Texture2D[] m_stretchIcons = new Texture2D[4];

	private Vector3 m_center;

	public bool m_calibrating;

	public enum StretchMode {
		Full,
		Fill,
		Stretched,
		Real
	}
	public StretchMode m_stretchMode = StretchMode.Full;

	private AsymetricFrustrum m_asymetricFrustrum;

	/// <summary>
	/// 0 to 3, set by UpdateCalibration from the relative position of m_A and m_B. It is passed to
	/// the frustum as viewRotation.
	/// </summary>
	public int m_orientation = 0;

	public void SetCam(Camera c) {
		m_cam = c;
		m_asymetricFrustrum = m_cam.gameObject.AddComponent<AsymetricFrustrum>();
		m_asymetricFrustrum.m_virtualWindow = m_window;
		m_asymetricFrustrum.m_headPos = GameObject.Find("CAMERAS/HELPERS/Head");
	}

	private void Awake() {
		m_pointeurTex = Resources.Load("BITMAP/target") as Texture2D;
		
		// Default corners at a quarter and three quarters of the screen. AddNewMapping overwrites
		// them right after the component is added.
		m_A = new Vector3(Screen.width * 0.25f, Screen.height * 0.25f);
		m_B = new Vector3(Screen.width * 0.75f, Screen.height * 0.75f);

		UpdateCalibration();
	}

	private void Update() {
		if(m_virtualWindow == null) {
			return;
		}
		// X runs from point 1 to point 0 and Y from point 1 to point 2. Both are normalized after
		// their lengths are kept as the window's physical width and height.
		Vector3 X = m_vwPoint[0].transform.position - m_vwPoint[1].transform.position;
		Vector3 Y = m_vwPoint[2].transform.position - m_vwPoint[1].transform.position;
		float real_w = X.magnitude;
		X /= real_w;
		float real_h = Y.magnitude;
		Y /= real_h;

		Vector2 stretch = new Vector2(1.0f, 1.0f);
		switch(m_stretchMode) {
			// Ratio of real size to window size per axis. Full divides by the smaller ratio and
			// Fill by the larger. Example: RealSize (600,1200) on a 300×400 window gives (2,3).
			// Full gives (1,1.5), Fill gives (0.667,1), Real keeps (2,3), and Stretched is (1,1).
			case StretchMode.Full:
				stretch = new Vector2(m_RealSize.x / real_w, m_RealSize.y / real_h);
				stretch /= stretch.y < stretch.x ? stretch.y : stretch.x;
				break;
			case StretchMode.Fill:
				stretch = new Vector2(m_RealSize.x / real_w, m_RealSize.y / real_h);
				stretch /= stretch.y > stretch.x ? stretch.y : stretch.x;
				break;
			case StretchMode.Stretched:
				stretch = new Vector2(1.0f, 1.0f);
				break;
			case StretchMode.Real:
				stretch = new Vector2(m_RealSize.x / real_w, m_RealSize.y / real_h);
				break;
			default:
				break;
		}

		// pixelRect counts y from the bottom. With a screen height of 1080 and a render rect at y
		// 10 with height 200, yMax is 210, so the pixel y is 870.
		m_cam.pixelRect = new Rect(m_renderRect.x, Screen.height - m_renderRect.yMax, m_renderRect.width, m_renderRect.height);

		Vector3 normal = Vector3.Cross(X, Y).normalized;
		float near = float.MaxValue;
		float far = float.MinValue;

		// Near and far are the smallest and largest distances from the camera to the eight corners
		// of a box. The box spans the window's extent and reaches 500 units to each side of its
		// plane.
		float dist = 500;
		Vector3 p = m_vwPoint[1].transform.position + normal * dist;
		float test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);
		p = m_vwPoint[1].transform.position - normal * dist;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);

		p = m_vwPoint[1].transform.position + normal * dist + Y * real_h;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);
		p = m_vwPoint[1].transform.position - normal * dist + Y * real_h;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);

		p = m_vwPoint[1].transform.position + normal * dist + X * real_w;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);
		p = m_vwPoint[1].transform.position - normal * dist + X * real_w;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);

		p = m_vwPoint[1].transform.position + normal * dist + Y * real_h + X * real_w;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);
		p = m_vwPoint[1].transform.position - normal * dist + Y * real_h + X * real_w;
		test = (m_cam.transform.position - p).magnitude;
		near = Mathf.Min(near, test);
		far = Mathf.Max(far, test);

		m_cam.camera.nearClipPlane = near;
		m_cam.camera.farClipPlane = far;

		if(m_asymetricFrustrum) {
			m_asymetricFrustrum.m_stretchRatio = stretch;
			m_asymetricFrustrum.viewRotation = m_orientation;
		}
	}

	public void OnLoaded() {
		sRW = String.Empty + m_RealSize.x;
		sRH = String.Empty + m_RealSize.y;
	}

	private int dragging;
	private bool selectingStretch;
	private Rect m_Ar;
	private Rect m_Br;
	private Vector2 cur;
	private Vector2 clicked;
	private Vector2 last;
	
	private string sRW, sRH;
	private bool swAx, swAy, swBx, swBy;

	private void OnGUI() {
		if(!m_calibrating) {
			return;
		}
		// A press only starts a drag when it lands in the 100-pixel box around a handle. The event
		// is consumed only then, so other GUI still gets clicks elsewhere.
		if(Event.current.type == EventType.mouseDown) {
			dragging = 0;
			cur = Event.current.mousePosition;
			if(m_Ar.Contains(cur)) {
				dragging = 1;
			} else if(m_Br.Contains(cur)) {
				dragging = 2;
			} else {
				dragging = 0;
			}

			if(dragging > 0) {
				Event.current.Use();
			}

			clicked = cur;
			last = clicked;
		}

		if(Event.current.type == EventType.mouseDrag) {
			cur = Event.current.mousePosition;
			if(dragging == 1) {
				m_A += cur - last;
			} else if(dragging == 2) {
				m_B += cur - last;
			}
			// Both corners are clamped to 0..width-1 and 0..height-1 on every drag event, even
			// when neither handle is being moved.
			m_A.x = m_A.x < 0 ? 0 : m_A.x;
			m_A.y = m_A.y < 0 ? 0 : m_A.y;
			m_A.x = m_A.x >= Screen.width ? Screen.width - 1 : m_A.x;
			m_A.y = m_A.y >= Screen.height ? Screen.height - 1 : m_A.y;

			m_B.x = m_B.x < 0 ? 0 : m_B.x;
			m_B.y = m_B.y < 0 ? 0 : m_B.y;
			m_B.x = m_B.x >= Screen.width ? Screen.width - 1 : m_B.x;
			m_B.y = m_B.y >= Screen.height ? Screen.height - 1 : m_B.y;

			last = cur;
			if(dragging > 0) {
				Event.current.Use();
			}
		}

		if(Event.current.type == EventType.mouseUp) {
			dragging = 0;
			// cur holds the last press or drag position. Releasing the right button inside the
			// render rect opens the stretch-mode grid.
			if(m_renderRect.Contains(cur) && Input.GetMouseButtonUp(1)) {
				selectingStretch = true;
				Event.current.Use();
			}
		}

		if(dragging > 0) {
			UpdateCalibration();
			GUI.Box(m_renderRect, m_virtualWindow.transform.parent.gameObject.name);
		}

		Rect rectSW = new Rect(m_renderRect.x + m_renderRect.width * 0.5f - 60, m_renderRect.y + 20, 120, 20);
		Rect rectSH = new Rect(m_renderRect.x + 20, m_renderRect.y + m_renderRect.height * 0.5f - 10, 120, 20);

		Rect lineLeft = new Rect(m_renderRect.x + 5, rectSW.y + 9, m_renderRect.width * 0.5f - 70, 2);
		Rect lineRight = new Rect(rectSW.xMax + 5, rectSW.y + 9, lineLeft.width, lineLeft.height);
		GUI.Box(lineLeft, string.Empty);
		GUI.Box(lineRight, string.Empty);

		Rect lineTop = new Rect(rectSH.center.x - 1, m_renderRect.y + 5, 2, m_renderRect.height * 0.5f - 20);
		Rect lineBottom = new Rect(rectSH.center.x - 1, rectSH.yMax + 5 + 22, lineTop.width, lineTop.height - 22);
		GUI.Box(lineTop, string.Empty);
		GUI.Box(lineBottom, string.Empty);

		bool vert = m_orientation == 1 || m_orientation == 3;

		float tmp;
		GUI.color = float.TryParse(sRW, out tmp) ? Color.white : Color.red;
		// In the vertical orientations 1 and 3, the width and height fields swap places. A field
		// turns red while its text does not parse, and only a parsable value updates m_RealSize.
		sRW = GUI.TextField(vert ? rectSH : rectSW, sRW);
		GUI.color = float.TryParse(sRH, out tmp) ? Color.white : Color.red;
		sRH = GUI.TextField(vert ? rectSW : rectSH, sRH);
		GUI.color = Color.white;

		if(float.TryParse(sRW, out tmp)) {
			m_RealSize.x = tmp;
		}
		if(float.TryParse(sRH, out tmp)) {
			m_RealSize.y = tmp;
		}

		GUI.Label(new Rect(rectSW.x, rectSW.yMax + 2, rectSW.width, rectSW.height), "Real (in mm)");
		GUI.Label(new Rect(rectSH.x, rectSH.yMax + 2, rectSH.width, rectSH.height), "Real (in mm)");

		GUI.DrawTexture(m_Ar, m_pointeurTex);
		GUI.DrawTexture(m_Br, m_pointeurTex);

		GUI.Label(m_Ar, "TOP\nLEFT");
		GUI.Label(m_Br, "BOTTOM\nRIGHT");
		
		if(selectingStretch) {
			int prevStr = (int)m_stretchMode;
			// Two columns make a 2×2 grid over the render rect. The grid stays open until a
			// different mode is picked.
			int newStr = GUI.SelectionGrid(m_renderRect, prevStr, m_stretchIcons, 2);
			m_stretchMode = (StretchMode) newStr;
			if(prevStr != newStr) {
				selectingStretch = false;
			}
		}
	}

	/// <summary>
	/// rTL is the per-axis minimum of the two corners, so the rect is valid whichever way they are
	/// dragged. Example: A (800,100), B (200,500) gives rect (200,100,600,400) and orientation 1,
	/// because A is right of B and above it. Equal coordinates fall through to 0.
	/// </summary>
	public void UpdateCalibration() {
		Vector2 rTL = m_A;
		if(m_B.x < rTL.x) {
			rTL.x = m_B.x;
		}
		if(m_B.y < rTL.y) {
			rTL.y = m_B.y;
		}
		m_renderRect = new Rect(rTL.x, rTL.y, Mathf.Abs(m_B.x - m_A.x), Mathf.Abs(m_B.y - m_A.y));

		if(m_A.x > m_B.x && m_A.y < m_B.y) {
			m_orientation = 1;
		} else if(m_A.x > m_B.x && m_A.y > m_B.y) {
			m_orientation = 2;
		} else if(m_A.x < m_B.x && m_A.y > m_B.y) {
			m_orientation = 3;
		} else {
			m_orientation = 0;
		}

		// The 100-pixel hit boxes are centered on each corner. They are used for both drawing the
		// handles and hit-testing presses.
		m_Ar = new Rect(m_A.x - cSize * 0.5f, m_A.y - cSize * 0.5f, cSize, cSize);
		m_Br = new Rect(m_B.x - cSize * 0.5f, m_B.y - cSize * 0.5f, cSize, cSize);
	}

	private void OnDestroy() {
		// Removes the frustum component that SetCam added to the camera.
		if(m_asymetricFrustrum) {
			Destroy(m_asymetricFrustrum);
		}
	}
}
