/*
 * Keeps a set of calibrations that each link a virtual window object and a camera to a rectangle
 * on the physical screen, and keeps them in CabCalibration.xml under the config path. Awake loads
 * the file. If that fails, it builds two default mappings and registers itself in
 * BxWindowsManager.s_cc. ToggleCalibration switches every mapping's on-screen editor on or off and
 * writes the file when editing ends. Update keeps a background camera that only clears the screen,
 * tinting it grey while calibrating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CabCalib : MonoBehaviour {
	private void Awake() {
		// Load returns false when the file is missing or yields no mapping. Either way the two
		// built-in layouts are used: cabinet at the screen's top-left quarter and translite
		// starting at mid-width.
		if(!Load()) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem reading CabCalibration.xml, creating default mappings...", 5);
			AddNewMapping(GameObject.Find("Cabinet/VirtualWindow"), GameObject.Find("CameraCAB").camera, new Vector2(0, 0), new Vector2(Screen.width * 0.25f, Screen.height * 0.25f), new Vector2(600.0f, 1200.0f), VirtualWindowToScreenMapping.StretchMode.Full, 1200.0f, 1000.0f);
			AddNewMapping(GameObject.Find("TRANSLITE/VirtualWindow"), GameObject.Find("CameraTRANS").camera, new Vector2(Screen.width * 0.5f, 0), new Vector2(Screen.width, Screen.height * 0.25f), new Vector2(600.0f, 700.0f), VirtualWindowToScreenMapping.StretchMode.Full, 1900.0f, 1200.0f);
		}
		BxWindowsManager.s_cc = this;
	}

	public Camera m_backCam;

	private void Update() {
		// Depth -1 puts this camera before the others, and a culling mask of 0 means it renders no
		// objects. It only clears the area that no mapping's pixel rectangle covers.
		if(m_backCam == null) {
			GameObject g = new GameObject("BackgroundCamera");
			m_backCam = g.AddComponent<Camera>();
			m_backCam.depth = -1;
			m_backCam.cullingMask = 0;
			m_backCam.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
		}
	}

	public static bool s_calibrating = false;
	/// <summary>
	/// The flag is static, but each mapping reads its own m_calibrating copy, so they are synced
	/// here. Leaving calibration mode is the point where edits get written to disk.
	/// </summary>
	public void ToggleCalibration() {
		s_calibrating = !s_calibrating;
		foreach(VirtualWindowToScreenMapping v in maps.Values) {
			v.m_calibrating = s_calibrating;
		}
		if(!s_calibrating) {
			Save();
			if(m_backCam != null) {
				m_backCam.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
			}
		} else {
			if(m_backCam != null) {
				m_backCam.backgroundColor = Color.grey;
			}
		}
	}

	private void DestroyBackgroundCam() {
		if(m_backCam) {
			m_backCam.enabled = false;
			m_backCam = null;
			GameObject.Destroy(GameObject.Find("BackgroundCamera"));
		}
	}

	/// <summary>
	/// Keyed by the name of the virtual window's parent object, which is also the name Save writes
	/// and Load looks up again.
	/// </summary>
	public Dictionary<string, VirtualWindowToScreenMapping> maps = new Dictionary<string, VirtualWindowToScreenMapping>();
	
	/// <summary>
	/// Writes one vw2smapping element per map entry, with the parent name and camera object name as
	/// attributes, then topleft/screenpos, bottomright/screenpos, realsize and stretch. The
	/// real-height values are not written. Invariant culture keeps the decimal point a '.', so the
	/// ',' separator stays unambiguous: m_A (480.5, 270) becomes "480.5,270".
	/// </summary>
	public void Save() {
		string filePath = Global.Paths.ConfigPath() + "/CabCalibration.xml";

		System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
		settings.Indent = true;
		using(System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(filePath, settings)) {
			writer.WriteStartDocument();
			writer.WriteStartElement("CabCalibration");

			foreach(VirtualWindowToScreenMapping v in maps.Values) {
				writer.WriteStartElement("vw2smapping");

				// Needs m_virtualWindow and m_cam to be set on every mapping. A mapping created
				// with a null window would fail here.
				writer.WriteAttributeString("name", v.m_virtualWindow.transform.parent.gameObject.name);
				writer.WriteAttributeString("cam",v.m_cam.gameObject.name);

				writer.WriteStartElement("topleft");
				writer.WriteElementString("screenpos", String.Empty + v.m_A.x.ToString(CultureInfo.InvariantCulture) + "," + v.m_A.y.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();

				writer.WriteStartElement("bottomright");
				writer.WriteElementString("screenpos", String.Empty + v.m_B.x.ToString(CultureInfo.InvariantCulture) + "," + v.m_B.y.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();

				writer.WriteElementString("realsize", String.Empty + v.m_RealSize.x.ToString(CultureInfo.InvariantCulture) + "," + v.m_RealSize.y.ToString(CultureInfo.InvariantCulture));

				writer.WriteElementString("stretch", v.m_stretchMode.ToString());

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.Close();
		}
	}

	/// <summary>
	/// The component is added to this object, not to the window. SetVirtualWindow must come before
	/// SetCam because SetCam hands the frustum the cube that SetVirtualWindow creates.
	/// </summary>
	private void AddNewMapping(GameObject virtualWindow, Camera cam, Vector2 topLeft, Vector2 bottomRight, Vector2 realSize, VirtualWindowToScreenMapping.StretchMode stretch, float topRealHeight, float bottomRealHeight) {
		VirtualWindowToScreenMapping v = gameObject.AddComponent<VirtualWindowToScreenMapping>();
		if(virtualWindow != null) {
			v.SetVirtualWindow(virtualWindow);
		}
		if(cam != null) {
			v.SetCam(cam);
		}
		v.m_A = topLeft;
		v.m_B = bottomRight;
		v.m_RealSize = realSize;
		v.m_A_RealHeight = topRealHeight;
		v.m_B_RealHeight = bottomRealHeight;
		
		v.m_stretchMode = stretch;

		v.UpdateCalibration();
		v.OnLoaded();
		
		// A null window makes the lookup below throw, so the fallback "VW0", "VW1"… is kept.
		// Dictionary.Add throws if two windows share a parent name.
		string name = "VW" + maps.Count;
		try {
			name = virtualWindow.transform.parent.gameObject.name;
		} catch {}
		maps.Add(name, v);
	}

	/// <summary>
	/// Streams the XML instead of loading a tree. Parsed values are held in locals, and a mapping
	/// is only created when its vw2smapping end tag is reached.
	/// </summary>
	public bool Load() {
		string filePath = Global.Paths.ConfigPath() + "/CabCalibration.xml";

		if(!System.IO.File.Exists(filePath)) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find input definition file " + filePath, 5);
			return false;
		}

		maps.Clear();

		// These locals are not reset between mappings. An element missing from a later mapping
		// inherits the previous mapping's value.
		GameObject virtualWindow = null;
		Camera cam = null;
		Vector2 topLeft = new Vector2(0, 0);
		Vector2 bottomRight = new Vector2(0, 0);
		// The real heights are not read from the file, so loaded mappings always get 1000 for
		// both.
		float topRealHeightFromCam = 1000.0f;
		float bottomRealHeightFromCam = 1000.0f;
		Vector2 realSize = new Vector2(600.0f, 1200.0f);
		VirtualWindowToScreenMapping.StretchMode stretch = VirtualWindowToScreenMapping.StretchMode.Full;

		int section = 0;

		Utils.U3DP_Debug(Utils.DebugType.Log, "loading camera calibration from " + filePath, 10);

		using(System.Xml.XmlReader reader = System.Xml.XmlReader.Create(filePath)) {
			while(reader.Read()) {
				if(reader.NodeType == System.Xml.XmlNodeType.Element) {
					if(reader.Name == "vw2smapping") {
						string name = reader.GetAttribute("name");
						string camname = reader.GetAttribute("cam");
						try {
							virtualWindow = GameObject.Find(name + "/VirtualWindow");
							cam = GameObject.Find(camname).camera;
						} catch {
							virtualWindow = null;
							cam = null;
						}
						// section tells a screenpos which corner it belongs to. Resetting it here
						// means a screenpos outside topleft or bottomright is parsed but ignored.
						section = 0;
					} else if(reader.Name == "topleft") {
						section = 1;
					} else if(reader.Name == "bottomright") {
						section = 2;
					} else if(reader.Name == "screenpos") {
						try {
							Vector2 pos;
							// ReadElementString moves the reader past this element's end tag. A
							// value without a comma fails on temp[1] and is logged, leaving the
							// corner unchanged.
							string[] temp = (reader.ReadElementString().Split(','));
							pos = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture));
							switch(section) {
								case 1:
									topLeft = pos;
									break;
								case 2:
									bottomRight = pos;
									break;
							}
						} catch {
							Utils.U3DP_Debug(Utils.DebugType.Error, "Error while reading screenpos.", 1);
						}
					} else if(reader.Name == "realsize") {
						try {
							string[] temp = (reader.ReadElementString().Split(','));
							realSize = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture));
						} catch {
							Utils.U3DP_Debug(Utils.DebugType.Error, "Error while reading realsize.", 1);
						}
					} else if(reader.Name == "stretch") {
						stretch = (VirtualWindowToScreenMapping.StretchMode) Enum.Parse(typeof(VirtualWindowToScreenMapping.StretchMode), reader.ReadElementString());
					}
				} else if(reader.NodeType == System.Xml.XmlNodeType.EndElement) {
					if(reader.Name == "vw2smapping") {
						AddNewMapping(virtualWindow, cam == null ? cam : cam.camera, topLeft, bottomRight, realSize, stretch, topRealHeightFromCam, bottomRealHeightFromCam);
					}
				}
			}

			reader.Close();
		}
		// true only if at least one mapping was built, so Awake falls back to defaults for an
		// empty file too.
		return maps.Count > 0;
	}

	private void OnDestroy() {
		foreach(VirtualWindowToScreenMapping v in maps.Values) {
			Destroy(v);
		}
		if(m_backCam != null) {
			Destroy(m_backCam.gameObject);
		}
	}
}
