using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Player menus : in game options
/// </summary>
public class PlayerOptions : QtUiBuilder
{
    /// <summary>
    /// called when bloom intensity changed
    /// </summary>
    public RustineCallBack rustinebloomintensity;
    /// <summary>
    /// called when bloom threshold changed
    /// </summary>
    public RustineCallBack rustinebloomtreshold;

    /// <summary>
    /// this delegate is used to specify the callback used when bloom values change
    /// </summary>
    /// <param name="v"></param>
    public delegate void RustineCallBack(float v);

    /// <summary>
    /// bloom intensity
    /// </summary>
    public static float g_bloomIntensity = 1;
    /// <summary>
    /// bloom treshold
    /// </summary>
    public static float g_bloomThreshold = 1;
    /// <summary>
    /// true when in cab mode
    /// </summary>
    public static bool g_cabMode;
    /// <summary>
    /// does ball reflect somehing?
    /// </summary>
    public static bool g_ballReflection = true;
    /// <summary>
    /// reflection intensity for ball
    /// </summary>
    public static float g_ballReflectionIntensity = 1;
    /// <summary>
    /// how visible is the trail ,,,
    /// </summary>
    public static float g_ballTrailIntensity = 1;

    /// <summary>
    /// Starts hidden; each press of the subway button flips it.
    /// </summary>
    private bool m_subwayViewed = false;

    /// <summary>
    /// Start this visual table manager.
    /// </summary>
    public override void Start()
    {
        base.Start();

        // enable the default camera
        Utils.ActivateCamera("Camera");

        // The base builds the window from options.ui before the visibility flags below refer to
        // its widgets.
        Initialize(Global.Paths.ConfigPath() + "/options.ui", "OPTIONS");
        m_ConfigPath = Global.Paths.s_OptionsFilePath;

        // The window is docked only after Initialize has created it.
        BxWindowsManager.DockRight(m_window, 240);

        ShowFPS(false);

        // disable cab related options
        m_visible["cabOptionsGB"] = false;

        // use screen manager to choose display mode of screen manager
        m_visible["resolutionCombo"] = false;

        // TrackIR related
        m_visible["trackIRGB"] = false;

        // lighting
        m_visible["advancedLightingGB"] = false;
        m_visible["RMdeferred"] = false;

        // disable physics regulation
        m_visible["physicsRegulationCB"] = false;
        // DOF
        m_visible["dofPathLE"] = false;

        // RM
        m_visible["groupBox_RM"] = false;

        TableLoaded();
    }

    /// <summary>
    /// Save specific Additionnal elements.
    /// </summary>
    /// <param name="writer">current writer</param>
    protected override void SaveAdditionnalElements(XmlWriter writer)
    {
        // save selected audio device
        writer.WriteStartElement("engineAudioDevice");

        BxVPMTableManager vpmTable = BxTableManager.s_TableManager as BxVPMTableManager;
        if (vpmTable && vpmTable.GetVPMController() != null)
        {
            // A device chosen in the combo but not yet applied is pending; it is saved ahead of
            // the controller's current device when it is a valid index.
            int devicenb = BxVPMTableManager.s_vpmPendingAudioDeviceNumber;

            if (devicenb < 0 || devicenb >= BxVPMTableManager.s_audioDevicesDescriptions.Count)
                devicenb = vpmTable.GetVPMController().CurrentAudioDevice;

            // Index 0 is never written, so a device at position 0 leaves the element empty; an
            // out-of-range index is dropped as well.
            if (devicenb > 0 && devicenb < BxVPMTableManager.s_audioDevicesDescriptions.Count)
                writer.WriteValue(BxVPMTableManager.s_audioDevicesDescriptions[devicenb]);
        }
        // The element is always closed, even with no VPM table, so the file keeps an empty
        // engineAudioDevice entry.
        writer.WriteEndElement();

        writer.WriteStartElement("nudge");
        writer.WriteStartElement("center");
        // Saved as "x,y" using the invariant number format, so the comma the loader splits on
        // only separates the two values.
        writer.WriteValue(string.Empty + BxNudge.s_center.x.ToString(CultureInfo.InvariantCulture) + "," + BxNudge.s_center.y.ToString(CultureInfo.InvariantCulture));
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Load specific additionnal element.
    /// </summary>
    /// <param name="reader">current reader</param>
    protected override void LoadAdditionnalElements(XmlReader reader)
    {
        if (reader.Name == "engineAudioDevice")
        {
            // set devices for the sound engine
            try
            {
                // The stored text is not parsed back; the combo is always set to the controller's
                // current device, whatever was saved.
                if (!m_combos.ContainsKey("engineAudioDevicesCombo"))
                    m_combos.Add("engineAudioDevicesCombo", ((BxVPMTableManager)BxTableManager.s_TableManager).GetVPMController().CurrentAudioDevice);
                else
                    m_combos["engineAudioDevicesCombo"] = ((BxVPMTableManager)BxTableManager.s_TableManager).GetVPMController().CurrentAudioDevice;
            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem occured while setting audio device", 5);
            }
        }
        else if (reader.Name == "nudge")
        {
            try
            {
                // Moves the reader forward to the first center element after the nudge start;
                // ReadElementString then consumes it.
                reader.ReadToFollowing("center");
                string[] ctr = reader.ReadElementString().Split(',');
                // A missing part or a non-numeric value throws, which the catch below turns into a
                // warning and leaves the centre unchanged.
                BxNudge.s_center.Set(float.Parse(ctr[0], CultureInfo.InvariantCulture), float.Parse(ctr[1], CultureInfo.InvariantCulture));
            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem while setting nudge", 5);
            }
        }
    }

    /// <summary>
    /// Button pressed callback.
    /// </summary>
    /// <param name="name">Qt widget name</param>
    public override void ButtonPressed(string name)
    {
        base.ButtonPressed(name);

        if (name == "subWayPushButton")
            ToggleSubway();
        else if (name == "calibrateCabButton")
            ToggleCalibration();
        else if (name == "nudgeRecenterButton")
            BxNudge.Recenter();

    }

    /// <summary>
    /// CheckBox changed callback.
    /// </summary>
    /// <param name="name">Qt widget name</param>
    /// <param name="b">state</param>
    public override void CheckBoxChanged(string name, bool b)
    {
        // The base call must come first so the new state is stored before any handler reads it,
        // e.g. SetBloom reading the camera radios.
        base.CheckBoxChanged(name, b); // this handler saves the status for saving

        if (name == "playfieldReflectionCB")
            SetPlayfieldReflection(b);
        else if (name == "frontGlassReflectionCB")
            SetFrontGlassReflection(b);
        else if (name == "lampsCB")
        {
            try
            {
                BxTableManager.s_TableManager.SetLampsEnabled(b);
            }
            catch
            {
            }
        }
        else if (name == "solenoidsCB")
        {
            try
            {
                BxTableManager.s_TableManager.SetSolenoidsEnabled(b);
            }
            catch
            {
            }
        }
        else if (name == "GIsCB")
        {
            try
            {
                BxTableManager.s_TableManager.SetGIsEnabled(b);
            }
            catch
            {
            }
        }
        else if (name == "camStandardRB" && b)
            SetCam(0);
        else if (name == "camRiftRB" && b)
            SetCam(1);
        else if (name == "camCabinetRB" && b)
            SetCam(2);
        else if (name == "physicsRegulationCB")
            SetPhysicsRegulation(b);
        else if (name == "RMvertex" && b)
            ChangeRenderMode(0);
        else if (name == "RMforward" && b)
            ChangeRenderMode(1);
        else if (name == "RMdeferred" && b)
            ChangeRenderMode(2);
        else if (name == "AAoff")
            ChangeAAforVertexlitORforward(0);
        else if (name == "AA2x")
            ChangeAAforVertexlitORforward(1);
        else if (name == "AA4x")
            ChangeAAforVertexlitORforward(2);
        else if (name == "AA8x")
            ChangeAAforVertexlitORforward(3);
        else if (name == "trackIRCB")
            SetTrackIR(b);
        else if (name == "trackIRTranslationCB")
            SetTrackIRTranslation(b);
        else if (name == "trackIRRotationCB")
            SetTrackIRRotation(b);
        else if (name == "continuousCollisionCB")
            SetContinuousCollisionDetection(b);
        else if (name == "complexFlippersCB")
            SetComplexFlippersSimulation(b); 
        else if (name == "CBVSync")
            SetVSync(b);
        else if (name == "CBBloom")
            SetBloom(b);
        else if (name == "BallReflCB")
            SetBallReflection(b);
        else if (name == "fpsCB")
            ShowFPS(b);
        else if (name == "ballTrailCB")
            SetBallTrailActivation(b);
        else if (name == "nudgeDbgCB")
            BxNudge.s_debug = b;
        else if (name == "ballTextureCB")
            SetBallTexture(b);
        else if (name == "dofCB")
            Globals.g_dofActivated = b;
        else if (name == "highQualityReflectionLightingCB")
            Reflection.s_ReflectionLightingHighQuality = b;
        else if (name == "ballReflHighRefreshRateCB")
            ReflectionCM.s_oneFacePerFrame = b;
    }

    /// <summary>
    /// Slider changed callback.
    /// </summary>
    /// <param name="name">Qt widget name</param>
    /// <param name="v">new value</param>
    public override void SliderChanged(string name, float v)
    {
        base.SliderChanged(name, v);

        if (name == "PLCslider")
            SetPixelLightsCount((int)v);
        else if (name == "PFreflSlider")
            SetPFrefl(v);
        else if (name == "FGreflSlider")
            SetFGrefl(v);
        else if (name == "BallReflSlider")
            SetBallReflIntensity(v);
        else if (name == "BloomIntensitySlider")
            SetBloomIntensity(v);
        else if (name == "BloomTresholdSlider")
            SetBloomTreshold(v);
        else if (name == "mechsMainVolumeSlider")
            SetMechsMainVolume(v);
        else if (name == "engineMainVolumeSlider")
            SetEngineMainVolume(v);
        else if (name == "ballTrailIntensitySlider")
            SetBallTrailIntensity(v);
        else if (name == "ballTrailLengthSlider")
            SetBallTrailLength(v);
        else if (name == "cabDefaultViewDSlider")
            SetCabDefaultViewDepth(v);
        else if (name == "cabDefaultViewHSlider")
            SetCabDefaultViewHeight(v);
    }

    /// <summary>
    /// Text Changed callback.
    /// </summary>
    /// <param name="name">Qt widget name</param>
    /// <param name="t">current text</param>
    public override void TextChanged(string name, string t)
    {
        base.TextChanged(name, t);
    }

    /// <summary>
    /// ComboBox changed callback.
    /// </summary>
    /// <param name="name">Qt widget name</param>
    /// <param name="selected">selected index</param>
    public override void ComboBoxChanged(string name, int selected)
    {
        base.ComboBoxChanged(name, selected);

        if (name == "displayModeCB")
            ChangeDisplayMode((ScreenManager.DisplayMode)selected);
        else if (name == "BallReflCombo")
            SetBallReflectionQuality(selected);
        else if (name == "PFreflCombo")
            ChangePFReflectionQuality(selected);
        else if (name == "FGreflCombo")
            ChangeFGReflectionQuality(selected);
        else if (name == "engineAudioDevicesCombo")
            ChangeEngineAudioDevice(selected);
        else if (name == "resolutionCombo")
            ChangeResolution(selected);
    }

    /// <summary>
    /// calback put dynamique items in combobox
    /// </summary>
    /// <param name="comboBoxName">combo box name</param>
    /// <param name="list">list of combo items</param>
    protected override void AddDynamicComboItems(string comboBoxName, List<GUIContent> list)
    {
        if (comboBoxName == "engineAudioDevicesCombo")
        {
            list.Clear();
            foreach (string device in BxVPMTableManager.s_audioDevicesDescriptions)
                list.Add(new GUIContent(device));
        }
        else if (comboBoxName == "resolutionCombo")
        {
            list.Clear();
            foreach (Resolution r in Screen.resolutions)
                list.Add(new GUIContent(string.Empty
                                        + r.width + "x" + r.height + "@" + r.refreshRate + "Hz"));
        }
    }

    /// <summary>
    /// Enable/Disable playfield reflection
    /// </summary>
    /// <param name="b">Should reflexion be activated? </param>
    private void SetPlayfieldReflection(bool b)
    {
        try
        {
            GameObject.Find("Playfield/refl").renderer.enabled = b;

            Reflection r = (Reflection)GameObject.Find("Playfield/refl").GetComponent("Reflection");
            r.enabled = b;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Problem when changing front glass reflection.", 1);
        }
    }

    /// <summary>
    /// Enable/Disable front glass reflection
    /// </summary>
    /// <param name="b">Should reflexion be activated? </param>
    private void SetFrontGlassReflection(bool b)
    {
        try
        {
            GameObject.Find("front_glass").GetComponent("Reflection").renderer.enabled = b;

            Reflection r = (Reflection)GameObject.Find("front_glass").GetComponent("Reflection");
            r.enabled = b;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Problem when changing playfield reflection.", 1);
        }
    }

    /// <summary>
    /// toggle subway system with the button
    /// </summary>
    private void ToggleSubway()
    {
        m_subwayViewed = !m_subwayViewed;

        try
        {
            // The button label shows the action the next press will perform.
            m_texts["subWayPushButton"] = m_subwayViewed ? "Hide Subway System" : "Show Subway System";

            BxSwVisualManager s = (BxSwVisualManager)GameObject.Find("TABLE/SUBWAY").GetComponent("BxSwVisualManager");
            s.ShowSubway(m_subwayViewed);

        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to toggle subway.", 1);
        }
    }

    /// <summary>
    /// called when table finished to be loaded
    /// </summary>
    private void TableLoaded()
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "table loading finished.", 10);
    }

    /// <summary>
    /// mechanism to select one cam type, apply settings corresponding, and link radio button
    /// </summary>
    /// <param name="type">0,1,2 index of the rb</param>
    private void SetCam(int type)
    {
        bool bloomState;
        // The bloom state is read before the camera switch so it can be applied again to the new
        // camera's bloom components at the end.
        bloomState = m_checkBoxes["CBBloom"];

        g_cabMode = false;

        switch (type)
        {
            case 0:
                m_checkBoxes["camStandardRB"] = true;

                // Clearing the other radio buttons goes through CheckBoxChanged so the base
                // handler records their state for saving; since b is false, SetCam is not entered
                // again.
                CheckBoxChanged("camRiftRB", false);
                CheckBoxChanged("camCabinetRB", false);

                m_enabled["GB_Cab Options_cabOptionsGB"] = false;
                Utils.ActivateCamera("Camera");
                break;

            case 1:
                CheckBoxChanged("camStandardRB", false);
                m_checkBoxes["camRiftRB"] = true;
                CheckBoxChanged("camCabinetRB", false);

                m_enabled["GB_Cab Options_cabOptionsGB"] = false;
                Utils.ActivateCamera("CameraRift");
                break;

            case 2:
                CheckBoxChanged("camStandardRB", false);
                CheckBoxChanged("camRiftRB", false);
                m_checkBoxes["camCabinetRB"] = true;

                m_enabled["GB_Cab Options_cabOptionsGB"] = true;
                Utils.ActivateCamera("CameraCAB");
                g_cabMode = true;
                break;
        }
        // Objects tagged Cabinet are hidden only in cabinet mode (type 2) and shown for the
        // standard and Rift cameras.
        Utils.SetTaggedObjectsVisibility("Cabinet", type!=2); // do not disturb cab coordinates backglass...

        // SetBloom picks its camera from the radio states set above, so it must run after them.
        SetBloom(bloomState);
    }

    /// <summary>
    /// enable or disable the physics regulation of the table
    /// </summary>
    private void SetPhysicsRegulation(bool b)
    {
        try
        {
            PhysicsRegulation pr = GameObject.Find("TABLE").GetComponent<PhysicsRegulation>();

            // The component is enabled only when turning regulation on; turning it off calls
            // SetActive(false) and leaves the component enabled.
            if (b && !pr.enabled)
                pr.enabled = true; // should call Awake() to init...
            pr.SetActive(b);
        }
        catch
        {
        }
    }

    /// <summary>
    /// set number of pixel lights around objects
    /// </summary>
    /// <param name="nb">number in [0..4]</param>
    private void SetPixelLightsCount(int nb)
    {
        QualitySettings.pixelLightCount = nb;
    }

    /// <summary>
    /// mechanism to select one render mode, apply settings corresponding, and link radio button
    /// </summary>
    /// <param name="type">0,1,2 index of the rb</param>
    private void ChangeRenderMode(int type)
    {
        switch (type)
        {
            case 0:
                m_checkBoxes["RMvertex"] = true;
                m_checkBoxes["RMforward"] = false;
                m_checkBoxes["RMdeferred"] = false;

                SetRenderMode(RenderingPath.VertexLit, true);
                break;

            case 1:
                m_checkBoxes["RMvertex"] = false;
                m_checkBoxes["RMforward"] = true;
                m_checkBoxes["RMdeferred"] = false;

                SetRenderMode(RenderingPath.Forward, true);
                break;
            case 2:
                m_checkBoxes["RMvertex"] = false;
                m_checkBoxes["RMforward"] = false;
                m_checkBoxes["RMdeferred"] = true;

                SetRenderMode(RenderingPath.DeferredLighting, true);
                break;
        }
    }

    /// <summary>
    ///  set the rendering mode
    /// </summary>
    /// <param name="rp">vertex/forward/deferred</param>
    private void SetRenderMode(RenderingPath rp, bool state)
    {
        GameObject[] cams = GameObject.FindGameObjectsWithTag("Camera");

        foreach (GameObject o in cams)
        {
            Camera[] camera = o.GetComponentsInChildren<Camera>();
            foreach (Camera c in camera)
            {
                c.renderingPath = rp;
            }
        }
    }

    /// <summary>
    /// change antialiasing if vertexlit or forward
    /// </summary>
    /// <param name="type">0,1,2,3 index of the rb</param>
    private void ChangeAAforVertexlitORforward(int type)
    {
        // The previous level is kept so the display is refreshed only when the antialiasing value
        // actually changed.
        int oldVal = QualitySettings.antiAliasing;

        switch (type)
        {
            case 0:
                m_checkBoxes["AAoff"] = true;
                m_checkBoxes["AA2x"] = false;
                m_checkBoxes["AA4x"] = false;
                m_checkBoxes["AA8x"] = false;

                if (oldVal != 0)
                    QualitySettings.antiAliasing = 0;
                break;

            case 1:
                m_checkBoxes["AAoff"] = false;
                m_checkBoxes["AA2x"] = true;
                m_checkBoxes["AA4x"] = false;
                m_checkBoxes["AA8x"] = false;

                if (oldVal != 2)
                    QualitySettings.antiAliasing = 2;
                break;

            case 2:
                m_checkBoxes["AAoff"] = false;
                m_checkBoxes["AA2x"] = false;
                m_checkBoxes["AA4x"] = true;
                m_checkBoxes["AA8x"] = false;

                if (oldVal != 4)
                    QualitySettings.antiAliasing = 4;
                break;
            case 3:
                m_checkBoxes["AAoff"] = false;
                m_checkBoxes["AA2x"] = false;
                m_checkBoxes["AA4x"] = false;
                m_checkBoxes["AA8x"] = true;

                if (oldVal != 8)
                    QualitySettings.antiAliasing = 8;
                break;
        }

        // Without a braces block, the try/catch below is the single statement controlled by this
        // if.
        if (QualitySettings.antiAliasing != oldVal)
            try
            {
                GameObject.Find("Player").GetComponent<ScreenManager>().RefreshDisplay();

            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Error, "Error while refreshing", 1);
            }
    }

    /// <summary>
    /// Enable TrackIR
    /// </summary>
    /// <param name="b">Enable TrackIR?</param>
    private void SetTrackIR(bool b)
    {
        TrackIRCamera tirCam = GameObject.Find("TABLE").GetComponent<TrackIRCamera>();

        if (tirCam == null)
            return;

        // The target transform is taken at the moment of enabling, so switching cameras later
        // leaves TrackIR driving the previous camera until this runs again.
        tirCam.m_transformObject = Utils.GetActiveCameraTransform();
        tirCam.enabled = b;
    }

    /// <summary>
    /// Enable TrackIR Translation
    /// </summary>
    /// <param name="b">Enable TrackIR Translation?</param>
    private void SetTrackIRTranslation(bool b)
    {
        TrackIRCamera tirCam = GameObject.Find("TABLE").GetComponent<TrackIRCamera>();

        if (tirCam == null)
            return;

        tirCam.m_useTranslation = b;
    }

    /// <summary>
    /// Enable TrackIR Rotation
    /// </summary>
    /// <param name="b">Enable TrackIR Rotation?</param>
    private void SetTrackIRRotation(bool b)
    {
        TrackIRCamera tirCam = GameObject.Find("TABLE").GetComponent<TrackIRCamera>();

        if (tirCam == null)
            return;

        tirCam.m_useRotation = b;

        // OR with rift camera
        Transform cam = Utils.GetActiveCameraTransform();
        // Rotation tracking is always forced off while the active camera's name contains "rift",
        // whatever was requested.
        if (cam.name.ToLower().Contains("rift")) // ugly ...
            tirCam.m_useRotation = false;

    }

    /// <summary>
    /// Enable ContinuousCollisionDetection
    /// </summary>
    /// <param name="b">continuous collision enabled?</param>
    private void SetContinuousCollisionDetection(bool b)
    {
        GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");

        foreach (GameObject ball in balls)
        {
            ball.rigidbody.collisionDetectionMode = b ? CollisionDetectionMode.ContinuousDynamic :
                                                        CollisionDetectionMode.Discrete;
        }
    }

    /// <summary>
    /// Enable Complex flippers
    /// </summary>
    /// <param name="b">compute</param>
    private void SetComplexFlippersSimulation(bool b)
    {
        BxBasicFlip[] flippers = GameObject.Find("TABLE").GetComponentsInChildren<BxBasicFlip>();

        foreach (BxBasicFlip flipper in flippers)
        {
            flipper.m_complexForceComputation = b;
        }
    }

    /// <summary>
    /// toggle the calibration state
    /// </summary>
    private void ToggleCalibration()
    {
        try
        {
            GameObject.Find("TABLE").GetComponent<CabCalib>().ToggleCalibration();
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "Cannot find CabCalib script", 10);
        }
    }

    /// <summary>
    /// change display mode, through a screen manager
    /// </summary>
    /// <param name="mode"></param>
    private void ChangeDisplayMode(ScreenManager.DisplayMode mode)
    {
        try
        {
            // The resolution combo is visible only in RealFullScreenMono mode; the value is set
            // before the mode change, so it is updated even if the change fails.
            m_visible["resolutionCombo"] = (mode == ScreenManager.DisplayMode.RealFullScreenMono);

            // Takes the first ScreenManager found; when there is none, indexing throws and the
            // catch logs the error.
            ScreenManager sm = FindObjectsOfType(typeof(ScreenManager))[0] as ScreenManager;
            sm.SetDisplayMode(mode, false);
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to change to display mode " + mode.ToString(), 1);
        }
    }

    /// <summary>
    /// change resolution if fullscreen
    /// </summary>
    /// <param name="selected"></param>
    private void ChangeResolution(int selected)
    {
        try
        {
            // The index relies on the combo being filled from the same Screen.resolutions list; an
            // out-of-range index lands in the catch.
            Resolution r = Screen.resolutions[selected];

            // The resolution is applied only when already fullscreen; in windowed mode the
            // selection is ignored.
            if (Screen.fullScreen)
                Screen.SetResolution(r.width, r.height, true, r.refreshRate);
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to set fullscreen resolution.", 5);
        }
    }

    /// <summary>
    /// Set playfield reflection level
    /// </summary>
    /// <param name="v">reflection level</param>
    private void SetPFrefl(float v)
    {
        try
        {
            GameObject.Find("TABLE/Playfield/refl").renderer.material.SetColor("_TintColor", new Color(v, v, v, 0));
            GameObject.Find("TABLE/Playfield/refl").renderer.material.SetFloat("_ReflectionAlpha", v);
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to Set Playfield Reflection Level", 1);
        }
    }

    /// <summary>
    /// change playfield reflection quality
    /// </summary>
    /// <param name="selected">VeryLow, Low, Medium, High, Very High</param>
    private void ChangePFReflectionQuality(int selected)
    {
        try
        {
            string[] qualityTab = Enum.GetNames(typeof(Reflection.Quality));
            // Selected index N picks the enum name at (N + 2) % 5, so the combo order is rotated
            // by two against the Reflection.Quality declaration order; e.g. selected 0 takes the
            // third name, selected 3 takes the first. This assumes the enum has exactly five
            // names.
            Reflection.Quality newQuality = (Reflection.Quality)Enum.Parse(typeof(Reflection.Quality), qualityTab[((selected + 2) % 5)]);

            // The enum value itself is stored as the texture size, so each Reflection.Quality
            // member's numeric value is a size, not an ordinal.
            GameObject.Find("Playfield/refl").GetComponent<Reflection>().m_TextureSize = (int)newQuality;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to set playfield reflection quality.", 1);
        }
    }

    /// <summary>
    /// Set Front Glass reflection level
    /// </summary>
    /// <param name="v">Reflection level</param>
    private void SetFGrefl(float v)
    {
        try
        {
            GameObject.Find("TABLE/Cabinet/a/b/d/lockdownbar/front_glass").renderer.material.SetColor("_TintColor", new Color(v, v, v, 0));
            GameObject.Find("TABLE/Cabinet/a/b/d/lockdownbar/front_glass").renderer.material.SetFloat("_ReflectionAlpha", v);
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to Set Front Glass Reflection Level", 1);
        }
    }

    /// <summary>
    /// change front glass reflection quality
    /// </summary>
    /// <param name="selected">VeryLow, Low, Medium, High, Very High</param>
    private void ChangeFGReflectionQuality(int selected)
    {
        try
        {
            string[] qualityTab = Enum.GetNames(typeof(Reflection.Quality));
            // Same rotation as the playfield combo: index N maps to enum name (N + 2) % 5, so both
            // combos must list qualities in the same order.
            Reflection.Quality newQuality = (Reflection.Quality)Enum.Parse(typeof(Reflection.Quality), qualityTab[((selected + 2) % 5)]);

            GameObject.Find("front_glass").GetComponent<Reflection>().m_TextureSize = (int)newQuality;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to set playfield reflection quality.", 1);
        }
    }

    /// <summary>
    /// change vsync
    /// </summary>
    /// <param name="sel">sel</param>
    private void SetVSync(bool sel)
    {
        int vSync = QualitySettings.vSyncCount;
        int selVal = sel ? 1 : 0;

        if (vSync != selVal)
            QualitySettings.vSyncCount = selVal;

        try
        {
            GameObject.Find("Player").GetComponent<ScreenManager>().RefreshDisplay();
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while refreshing", 1);
        }
    }

    /// <summary>
    /// Enable/Disable bloom effect
    /// </summary>
    /// <param name="sel">Should Bloom effect be activated? </param>
    public void SetBloom(bool sel)
    {
        try
        {
            // Only the standard and cabinet cameras are touched; with the Rift camera selected, no
            // bloom component changes.
            if (m_checkBoxes["camStandardRB"])
                ((MonoBehaviour)GameObject.Find("CAMERAS/UserCams/Camera").GetComponent("BloomAndLensFlares")).enabled = sel;
            else if (m_checkBoxes["camCabinetRB"])
            {
                ((MonoBehaviour)GameObject.Find("CAMERAS/UserCams/CameraCAB").GetComponent("BloomAndLensFlares")).enabled = sel;
                ((MonoBehaviour)GameObject.Find("CAMERAS/UserCams/CameraTRANS").GetComponent("BloomAndLensFlares")).enabled = sel;
            }
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to Enable/Disable Bloom Effect.", 1);
        }
    }

    /// <summary>
    /// Set Bloom intensity
    /// </summary>
    /// <param name="val">bloom intensity [0..3]</param>
    private void SetBloomIntensity(float val)
    {
        g_bloomIntensity = val;

        if (rustinebloomintensity != null)
            rustinebloomintensity(val);
    }

    /// <summary>
    /// Set Bloom Treshold
    /// </summary>
    /// <param name="val">bloom threshold [0.. 2]</param>
    private void SetBloomTreshold(float val)
    {
        g_bloomThreshold = val;

        if (rustinebloomtreshold != null)
            rustinebloomtreshold(val);
    }

    /// <summary>
    /// Enable/Disable ball reflection
    /// </summary>
    /// <param name="b">Should reflexion be activated?</param>
    private void SetBallReflection(bool b)
    {
        try
        {
            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
            foreach (GameObject ball in balls)
            {
                // Any existing component is removed first, so turning reflection on twice still
                // leaves a single ReflectionCM per ball.
                if (ball.GetComponent<ReflectionCM>() != null) // if already started
                    Component.Destroy(ball.GetComponent<ReflectionCM>()); // deal with this
                if (b) // yes, create the reflection component
                    ball.AddComponent<ReflectionCM>();
            }
            // Set only after every ball succeeds; an exception leaves the previous flag in place.
            g_ballReflection = b;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to set ball reflection " + (b ? "ON" : "OFF"), 1);
        }
    }

    /// <summary>
    /// change ball reflection quality
    /// </summary>
    /// <param name="selected">VeryLow, Low, Medium, High, Very High</param>
    private void SetBallReflectionQuality(int selected)
    {
        try
        {
            string[] qualityTab = Enum.GetNames(typeof(ReflectionCM.Quality));
            // Unlike the playfield and front glass combos, the ball combo maps index N straight to
            // enum name N % 5, with no rotation.
            ReflectionCM.Quality newQuality = (ReflectionCM.Quality)Enum.Parse(typeof(ReflectionCM.Quality), qualityTab[selected % 5]);

            ReflectionCM.SetCMPoolResolution(newQuality);
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to set ball reflection quality.", 1);
        }
    }

    /// <summary>
    /// set the ball reflection intensity/alpha
    /// </summary>
    /// <param name="v">alpha between 0 and 1</param>
    private void SetBallReflIntensity(float v)
    {
        try
        {
            g_ballReflectionIntensity = v;

            // While ball reflection is off, only the stored intensity changes; it is not pushed to
            // the materials.
            if (!g_ballReflection)
                return;

            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
            foreach (GameObject ball in balls)
                ball.renderer.material.SetColor("_ReflectColor", new Color(1, 1, 1, g_ballReflectionIntensity));
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to set ball reflection's intensity ", 1);
        }
    }

    /// <summary>
    /// turn on or off fps counter
    /// </summary>
    /// <param name="b">look of it</param>
    private void ShowFPS(bool b)
    {
        try
        {
            HUDFPS[] fps = this.gameObject.GetComponentsInChildren<HUDFPS>(true);
            // Only the first HUDFPS found, inactive ones included, is toggled; with none present,
            // indexing throws and the catch ignores it.
            fps[0].enabled = b;
        }
        catch
        {
            // no fps counter...
        }
    }

    /// <summary>
    /// turn on/off the trail
    /// </summary>
    /// <param name="b">state</param>
    private void SetBallTrailActivation(bool b)
    {
        try
        {
            GameObject.Find("Shop/ball").GetComponent<TrailRenderer>().enabled =
            b;
            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");

            foreach (GameObject ball in balls)
                ball.GetComponent<TrailRenderer>().enabled =
                b;
        }
        catch
        {
            // no trail
        }
    }

    /// <summary>
    /// set the ball trail intensity
    /// </summary>
    /// <param name="v">value between 0 and 3</param>
    public static void SetBallTrailIntensity(float v)
    {
        g_ballTrailIntensity = v;

        try
        {
            Color c = GameObject.Find("Shop/ball").GetComponent<TrailRenderer>().material.GetColor("_TintColor");

            // Trail brightness scales with the main light: (light * 0.9 + 0.1) * intensity, e.g.
            // light 0.5 and intensity 2 give (0.45 + 0.1) * 2 = 1.1. Alpha is kept from the
            // template.
            c.r = c.g = c.b = (TableOptions.g_mainLightIntensity * 0.9f + 0.1f) * g_ballTrailIntensity;

            // The Shop/ball template is updated too, so balls created from it later keep the same
            // tint.
            GameObject.Find("Shop/ball").GetComponent<TrailRenderer>().material.SetColor("_TintColor", c);
            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");

            foreach (GameObject ball in balls)
                ball.GetComponent<TrailRenderer>().material.SetColor("_TintColor", c);
        }
        catch
        {
            //no trail
        }
    }

    /// <summary>
    /// set the ball trail length
    /// </summary>
    /// <param name="v">value between 0.1 and 2</param>
    private void SetBallTrailLength(float v)
    {
        try
        {
            // The template trail is set as well as the live balls, so new balls share the length.
            GameObject.Find("Shop/ball").GetComponent<TrailRenderer>().time = v;
            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");

            foreach (GameObject ball in balls)
                ball.GetComponent<TrailRenderer>().time = v;
        }
        catch
        {
            //no trail
        }
    }

    /// <summary>
    /// change main volume for all mechs sounds
    /// </summary>
    /// <param name="v"></param>
    private void SetMechsMainVolume(float v)
    {
        AudioListener.volume = v;
    }

    /// <summary>
    /// change main volume for all mame/vpinmame sounds
    /// </summary>
    /// <param name="v"></param>
    private void SetEngineMainVolume(float v)
    {
        BxVPMTableManager vpmtm = BxTableManager.s_TableManager as BxVPMTableManager;
        if (vpmtm == null || vpmtm.GetVPMController() == null)
            return;

        // for vpinmame, linear
        vpmtm.GetVPMController().MasterVolume = Mathf.FloorToInt(v);
    }

    /// <summary>
    /// change enginge audio device
    /// </summary>
    /// <param name="selected"></param>
    void ChangeEngineAudioDevice(int selected)
    {
        // Only records the choice; it is picked up when saving and is not applied here.
        BxVPMTableManager.s_vpmPendingAudioDeviceNumber = selected;
    }

    /// <summary>
    /// change the default position of camera in cab modes
    /// </summary>
    /// <param name="v"></param>
    public static void SetCabDefaultViewDepth(float v)
    {
        try
        {
            Vector3 pos = GameObject.Find("CAMERAS/HELPERS/Head").transform.position;

            pos.z = v;

            GameObject.Find("CAMERAS/HELPERS/Head").transform.position = pos;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to change cab's default view depth.", 1);
        }
    }

    /// <summary>
    /// change the default position of camera in cab modes
    /// </summary>
    /// <param name="v"></param>
    public static void SetCabDefaultViewHeight(float v)
    {
        try
        {
            Vector3 pos = GameObject.Find("CAMERAS/HELPERS/Head").transform.position;

            pos.y = v;

            GameObject.Find("CAMERAS/HELPERS/Head").transform.position = pos;
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to change cab's default view height.", 1);
        }
    }

    static Texture2D g_ballTexture;
    /// <summary>
    /// true when the ball uses a texture
    /// </summary>
    public static bool g_ballTextureActive;

    /// <summary>
    /// set a texture or material on ball for diff reflections effects
    /// </summary>
    /// <param name="b">state</param>
    public static void SetBallTexture(bool b)
    {
        g_ballTextureActive = b;

        try
        {
            // The texture is loaded once and cached in a static field shared by every instance.
            if (g_ballTexture == null)
                g_ballTexture = Resources.Load("BITMAP/amigaball") as Texture2D;


            GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
            foreach (GameObject ball in balls)
            {
                // Turning the texture off restores the colour from the Shop/ball template rather
                // than a stored value.
                ball.renderer.material.SetColor("_Color", b ? new Color(.5f, .5f, .5f, 1) : GameObject.Find("Shop/ball").renderer.material.GetColor("_Color"));
                ball.renderer.material.SetTexture("_MainTex", b ? g_ballTexture : null);
            }
        }
        catch
        {
            Utils.U3DP_Debug(Utils.DebugType.Warning, "Problem while trying to set ball's texture ", 5);
        }
    }
}
