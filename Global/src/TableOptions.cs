/*
 * Drives the table options panel. The base builder loads the widget layout, and each UI callback
 * runs its base handler first. It then applies the new value to scene objects found by path or
 * type, such as the playfield material, main light, DMD renderers, table lights and ornament
 * renderers. DMD display settings are saved and reloaded through the base class's extra-element
 * hooks, and the table-specific tuner uses its own specifics.xml in the table folder. A table
 * registers its specifics through the static SetSpecifics, and the tuner is then created on the
 * panel's next draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class TableOptions : QtUiBuilder
{
	public static bool	g_cabMode = false;
	protected static TableOptions s_singleton = null;
	/// <summary>
	/// The playfield shader is captured the first time either playfield setter runs, so
	/// backlighting can be restored after the Alpha-Glossy swap.
	/// </summary>
	private Shader pfShader = null;

	// direct access to main light intensity
	public static float g_mainLightIntensity = 0.5f;

	/// <summary>
	/// The type name and callback are given to SetSpecifics and are read only while the tuner does
	/// not exist yet.
	/// </summary>
	private static string s_tableSpecifics;
	/// <summary>
	/// This field is static, so one tuner is shared by every instance. It stays null until
	/// DrawAdditionnalContentsCB creates it, and Save and Load skip specifics.xml while it is null.
	/// </summary>
	private static BxGenericTuner m_tuner;
	private static BxGenericTuner.ValueSetCB s_specificsCB;
	
	public static TableOptions GetSingleton() {
		return s_singleton;
	}

	/// <summary>
	/// Holds, per renderer, the lightmap index seen the first time SetLightmapsEnabled met it.
	/// Later toggles restore this value, not the current one.
	/// </summary>
	private Dictionary<MeshRenderer, int> m_savedLightmapsIndices = new Dictionary<MeshRenderer, int>();
	
	private bool m_specificsDeployed = true;

	public override void Start()
	{
		// This is set on every Start, so the most recently started instance is the one
		// GetSingleton returns.
		s_singleton = this;
		
		base.Start();
		
		Initialize(Global.Paths.ConfigPath()+"/table_options.ui", "TABLE OPTIONS");
		m_ConfigPath = Global.Paths.TablePath()+"table_options.ui.puo";
		
		BxWindowsManager.DockRight(m_window, 240);

		// Both dictionaries are keyed by widget name: the advanced lighting group starts hidden,
		// and the DMD picker starts at the DMD's current color.
		m_visible["advancedLightingGB"] = false;

		m_colors["dmdColorPicker"] = BxBasicDMD.s_DmdColor;
	}

	protected override void SaveAdditionnalElements(XmlWriter writer) {
		// One element holds the stretch mode, rotation and flips as attributes and the rect as its
		// text, e.g. "10,20,320,80". The rect uses the invariant culture so that a decimal comma
		// never collides with the separator when LoadAdditionnalElements splits it.
		writer.WriteStartElement("additionnalGuiDMD");
		writer.WriteAttributeString("stretchMode",BxBasicDMD.m_stretchMode.ToString());
		writer.WriteAttributeString("rotation",""+BxBasicDMD.rotAngle.ToString());
		writer.WriteAttributeString("fliph",""+BxBasicDMD.fliph.ToString());
		writer.WriteAttributeString("flipv",""+BxBasicDMD.flipv.ToString());
		writer.WriteValue(BxBasicDMD.m_additionnalGui.x.ToString(CultureInfo.InvariantCulture)+","+BxBasicDMD.m_additionnalGui.y.ToString(CultureInfo.InvariantCulture)+","+BxBasicDMD.m_additionnalGui.width.ToString(CultureInfo.InvariantCulture)+","+BxBasicDMD.m_additionnalGui.height.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		
		if(m_tuner) {
			m_tuner.Save(Global.Paths.TablePath() + "/specifics.xml");
		}
	}
	
	protected override void LoadAdditionnalElements(XmlReader reader) {
		// Each field fails on its own. A bad stretch mode or rect is logged and left unchanged, a
		// bad rotation is logged and set to 0 by TryParse, and a missing or bad flip falls back to
		// false.
		if(reader.Name == "additionnalGuiDMD") {
			try {
				BxBasicDMD.m_stretchMode = (ScaleMode)System.Enum.Parse(typeof(ScaleMode), reader.GetAttribute("stretchMode"));
			} catch {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to read Additionnal Gui DMD stretch mode.", 1);
			}
			if(!float.TryParse(reader.GetAttribute("rotation"), out BxBasicDMD.rotAngle)) {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to read Additionnal Gui DMD rotation.", 1);
			}
			if(!bool.TryParse(reader.GetAttribute("fliph"), out BxBasicDMD.fliph)) {
				BxBasicDMD.fliph = false;
			}
			if(!bool.TryParse(reader.GetAttribute("flipv"), out BxBasicDMD.flipv)) {
				BxBasicDMD.flipv = false;
			}
			// ReadElementString takes the element's text and moves the reader past it. A text with
			// fewer than four parts throws inside the try below and is only logged.
			string[] ss = reader.ReadElementString().Split(new char[]{','});
			try {
				BxBasicDMD.m_additionnalGui.Set(
				   float.Parse(ss[0], CultureInfo.InvariantCulture),
				   float.Parse(ss[1], CultureInfo.InvariantCulture),
				   float.Parse(ss[2], CultureInfo.InvariantCulture),
				   float.Parse(ss[3], CultureInfo.InvariantCulture));
			} catch {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to read Additionnal Gui DMD rect", 1);
			}
		}
		
		if(m_tuner) {
			m_tuner.Load(Global.Paths.TablePath() + "/specifics.xml");
		}
	}
	
	public override void ButtonPressed(string name)
	{
		base.ButtonPressed(name);
	}
	
	public override void CheckBoxChanged(string name, bool b)
	{
		base.CheckBoxChanged(name, b);
		if(name == "backlitCB") {
			SetPlayfieldBackLighting(b);
		}
		else if(name == "lightmapsActivationCB") {
			SetLightmapsEnabled(b);
		}
		else if(name == "shadowsCB") {
			SetShadows(b);
		}
		else if(name == "additionnalGuiDMDCB") {
			SetAdditionnalGuiDMD(b);
		}
		else if(name == "gameroomCB") {
			SetGameroomvisibility(b);
		}
		else if(name == "ornamentsCB") {
			SetOrnamentsVisibility(b);
		}
	}

	public override void SliderChanged(string name, float v)
	{
		base.SliderChanged(name, v);
		
		if(name == "pfBacklitSlider") {
			SetPlayfieldBackLightingAmount(v);
		} else if(name == "MLIslider") {
			SetMainLightIntensity(v);
		}
		else if(name == "DifficultySlider") {
			// Like the main light slider, this value is scaled by 0.1, so a slider at 5 gives a
			// difficulty of 0.5.
			BxDifficultyAdjuster.SetGlobalDifficulty(v * 0.1f);
		}
		else if(name == "DMDslider") {
			SetDMDIntensity(v);
		}
		else if(name == "cabTableViewDSlider") {
			PlayerOptions.SetCabDefaultViewDepth(v);
		}
		else if(name == "cabTableViewHSlider") {
			PlayerOptions.SetCabDefaultViewHeight(v);
		}
		
	}

	public override void TextChanged(string name, string t)
	{
		base.TextChanged(name, t);
	}
	public override void ComboBoxChanged(string name, int selected)
	{
		base.ComboBoxChanged(name, selected);
	}
	public override void ColorChanged(string name, Color col)
	{
		base.ColorChanged(name, col);

		if(name == "ambientLightColorPicker") {
			RenderSettings.ambientLight = col;
		}
		else if(name == "mainLightColorPicker") {
			SetmainLightColor(col);
		}
		else if(name == "dmdColorPicker") {
			SetDMDColor(col);
		}
	}

	void SetPlayfieldBackLighting(bool b) {
		try {
			Material m = GameObject.Find("TABLE/Playfield").renderer.material;
			// The first call records the playfield's original shader; then b true restores it,
			// false swaps in Alpha-Glossy.
			if(pfShader == null) pfShader = m.shader;
			if(b) {
				m.shader = pfShader;
			} else {
				m.shader = Resources.Load("Shaders/Alpha-Glossy") as Shader;
			}
			GameObject.Find("TABLE/Playfield").renderer.material = m;

		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Problem when changing playfield's material.", 1);
		}
	}

	void SetPlayfieldBackLightingAmount(float v) {
		try {
			Material m = GameObject.Find("TABLE/Playfield").renderer.material;
			if(pfShader == null) pfShader = m.shader;
			m.SetFloat("_BackLightingStrength", v);
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Problem when setting playfield's backlighting strength.", 1);
		}
	}

	void SetLightmapsEnabled(bool b) {
		// store previous lightmaps, then switch to white light
		MeshRenderer[] all = GameObject.Find("TABLE").GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in all) {
			if(!m_savedLightmapsIndices.ContainsKey(mr))
				m_savedLightmapsIndices.Add(mr, mr.lightmapIndex);
			// Only the first value seen per renderer is stored, so disabling twice and then
			// enabling still restores the original index.
			mr.lightmapIndex = b ? m_savedLightmapsIndices[mr] : 255;
		}
	}

	void SetMainLightIntensity(float val) {
		// The value is stored scaled, e.g. slider 7 gives 0.7. It is kept even when no MainLight
		// exists, in which case the lookup throws into the catch.
		g_mainLightIntensity = val*0.1f;
		try {
			GameObject.Find("LIGHTS/MainLight").light.intensity = g_mainLightIntensity;
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Log, "Cannot find MainLight", 10);
		}
		
		// Re-applies the ball trail with its own stored intensity now that the main light value
		// has changed.
		PlayerOptions.SetBallTrailIntensity(PlayerOptions.g_ballTrailIntensity);
	}

	void SetDMDIntensity(float val) {
		try {
			// Both DMD types are updated, and only renderers whose material has _Illum receive the
			// value.
			foreach(BxBasicDMD dmd in FindObjectsOfType(typeof(BxBasicDMD))) {
				Renderer r = dmd.gameObject.renderer;
				if(r != null && r.material.HasProperty("_Illum"))
					r.material.SetFloat("_Illum", val);
			}
			foreach(BxVPMDMD dmd in FindObjectsOfType(typeof(BxVPMDMD))) {
				Renderer r = dmd.gameObject.renderer;
				if(r != null && r.material.HasProperty("_Illum"))
					r.material.SetFloat("_Illum", val);
			}
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Log, "Problem occured while setting DMD's intensity", 10);
		}
	}

	void SetmainLightColor(Color col) {
		try {
			GameObject.Find("LIGHTS/MainLight").light.color = col;
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Log, "Cannot find MainLight", 10);
		}
	}

	void SetAdditionnalGuiDMD(bool b) {
		BxBasicDMD.m_showAdditionnalInGui = b;
	}

	void SetShadows(bool b) {
		// change shadows in all tables lights
		Light[] l = GameObject.Find("TABLE").GetComponentsInChildren<Light>();
		foreach(Light light in l) {
			// Directional lights keep their setting; every other light under TABLE gets soft
			// shadows or none.
			if(light.type != LightType.Directional) {
				light.shadows = b?LightShadows.Soft:LightShadows.None;
			}
		}
	}

	void SetGameroomvisibility(bool b) {
		try {
			GameObject o = GameObject.Find("gameroom");
			Renderer[] rs = o.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in rs) {
				r.enabled = b;
			}
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Gameroom object not found", 5);
		}
	}

	void SetOrnamentsVisibility(bool b) {
		try {
			foreach(UnityEngine.Object o in FindObjectsOfType(typeof(FP_Ornament))) {
				FP_Ornament fpo = o as FP_Ornament;
				if(fpo != null && fpo.gameObject != null && fpo.MarkAsOrnemental) {
					Renderer[] rs = fpo.gameObject.GetComponentsInChildren<Renderer>();
					foreach(Renderer r in rs) {
						r.enabled = b;
					}
				}
			}
		} catch {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem during ornament visibility setting.", 5);
		}
	}

	void SetDMDColor(Color c) {
		foreach(BxBasicDMD b in FindObjectsOfType(typeof(BxBasicDMD))) {
			b.SetColor(c);
		}
	}

	/// <summary>
	/// This only touches statics, so it can be called before the panel exists. It returns true
	/// whether or not the type later initializes.
	/// </summary>
	public static bool SetSpecifics(string typeName, BxGenericTuner.ValueSetCB cb = null) {
		s_tableSpecifics = typeName;
		s_specificsCB = cb;

		return true;
	}

	public override void DrawAdditionnalContentsCB() {

		// Once the tuner exists, it is drawn as a box whose +/- header collapses its fields.
		if(m_tuner != null) {
			GUILayout.BeginVertical(GUI.skin.FindStyle("Box"));
			GUILayout.BeginHorizontal();
			GUILayout.Box("Table Specifics");
			if(GUILayout.Button(m_specificsDeployed ? "-" : "+", GUILayout.Width(20))) {
				m_specificsDeployed = !m_specificsDeployed;
			}
			GUILayout.EndHorizontal();
			if(m_specificsDeployed) {
				m_tuner.GUIDisplayFields();
			}
			GUILayout.Label("");
			GUILayout.EndVertical();
		} else if(s_tableSpecifics != null) {
			// On the first draw after SetSpecifics, the tuner is added to this object, initialized
			// from the type name and given the callback, and its own window is hidden; later draws
			// show its fields inside this panel. A failed Init returns before the base contents
			// are drawn for that frame.
			m_tuner = gameObject.AddComponent<BxGenericTuner>();
			if(m_tuner == null) return;
			if(m_tuner.Init(s_tableSpecifics, "Table Specifics") == false) return;
			if(s_specificsCB != null) m_tuner.AddCallback(s_specificsCB);
			m_tuner.m_window.Hide();
			
		}
		base.DrawAdditionnalContentsCB();
	}
}
