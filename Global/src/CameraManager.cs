/*
 * Drives the table's view camera from named presets. Start loads presets from a global
 * StandardCams.xml and a per-table CustomCams.xml into Camlist, then snaps to the last-used one.
 * Each frame, Update handles the hold-to-look-at-translite input, makes "updown" and "scroll"
 * presets follow a moving average of ball depth, and moves to the next preset after CameraLoop is
 * called. ChangeCamera goes through PrepareCam, which fills the shared Pos, TargetPos and limit
 * fields that Update, KeepDistance and the TransitionCamera coroutine read, and then records the
 * choice with SaveLastCam. CameraTreeView builds and drives the editor's tree of presets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;

public class CameraManager : MonoBehaviour {
    public Transform Target;
    public float TableWidth;
    public float TableHeight;
    /// <summary>
    /// Start points of the camera and target blends; they are copied from Pos and TargetPos before
    /// PrepareCam overwrites those.
    /// </summary>
    private Vector3 PrevPos;
    private Vector3 PrevTargetPos;
    private Vector3 TargetPos;
    private Vector3 Pos;
    /// <summary>
    /// Z offset used only by "scroll" presets: KeepDistance puts the camera at TargetPos.z +
    /// KeepAtDistance + 1.
    /// </summary>
    private float KeepAtDistance;
    /// <summary>
    /// True while the TransitionCamera coroutine runs; Update skips ball following, the translite
    /// look and preset cycling meanwhile.
    /// </summary>
    public bool Transition;
    /// <summary>
    /// Z bounds that AddLatestTargetPos clamps ball depths to, and the values PrepareCam seeds the
    /// averaging buffer with.
    /// </summary>
    private Vector3 TargetMaxPos;
    private Vector3 TargetMinPos;
    private Vector3 DMDPos;
    private GameObject TRANSLITE;
    /// <summary>
    /// Blend factor from the table target (0) to the translite (1), advanced by LookAtTranslite and
    /// reduced by LookBackToTable.
    /// </summary>
    public float LookT;
    /// <summary>
    /// Set while looking at the translite or blending back; it suppresses ball following and
    /// cycling in Update.
    /// </summary>
    private bool LookingAtTransliteOrBackToTable;
    /// <summary>
    /// When true, MessageCallback draws the current preset name; EndTransition clears it.
    /// </summary>
    private bool ShowGUI;
    /// <summary>
    /// Index into Camlist of the active preset, set at the end of PrepareCam.
    /// </summary>
    public int CurrentCam;
    public List<StandardCam> Camlist;
    /// <summary>
    /// Ring buffer of the last nbpos clamped ball z values, averaged to give a smoothed target
    /// depth.
    /// </summary>
    private float[] LatestTargetPos;
    private int CurrentLatestTargetPos;
    /// <summary>
    /// Set by CameraLoop and cleared at the end of the next Update, so one call moves forward at
    /// most one preset.
    /// </summary>
    private bool m_camKeyjustPressed;
    public int startcam;
    public bool m_freecam_enabled;
    public bool m_freecam_last_state;
    public CamMove cammove;
    public CameraEditor editor;

    public bool last_mod_max = true;

    /// <summary>
    /// Each frame a blend factor grows by Time.deltaTime times Time.timeScale divided by this
    /// value, until it reaches 1.
    /// </summary>
    float TransitionDuration = 200f;
    /// <summary>
    /// Size of the averaging window; a larger value makes ball following slower and smoother.
    /// </summary>
    int nbpos = 40;
    string CamName = String.Empty;
    string CamType = String.Empty;
    string XMLFile = String.Empty;
    /// <summary>
    /// Next id for newly added presets, kept across both LoadConfig calls so ids stay unique.
    /// </summary>
    int nbc;

    /// <summary>
    /// The order matters: cammove must be found before LoadConfig, because a freecam element
    /// enables or disables it, and the table size must be known before InitCams places objects.
    /// </summary>
    void Start() {
        BxWindowsManager.AddMessageWindowCallback(MessageCallback);

        cammove = GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<CamMove>();
        FP_Globals g = (FP_Globals)GameObject.Find("TABLE").GetComponent("FP_Globals");
        TableWidth = g.TableWidth;
        TableHeight = g.TableHeight;

        InitCams();
        Target = GameObject.Find("TABLE/HELPERS/Cible").transform;

        // Get the translite object and warn if we don't find it
        TRANSLITE = GameObject.Find("TABLE/TRANSLITE");
        if (TRANSLITE == null) 
            Utils.U3DP_Debug(Utils.DebugType.Error, "Translite not found !", 1);

        // Standard presets load first, so a custom preset with the same name merges into the
        // existing entry instead of adding a new one.
        Camlist = new List<StandardCam>();
        if (File.Exists(Global.Paths.ConfigPath() + "\\StandardCams.xml")) {
            XMLFile = Global.Paths.ConfigPath() + "\\StandardCams.xml";
            LoadConfig(XMLFile, false);
        }
        if (File.Exists(Globals.TablePath + "\\CustomCams.xml")) {
            XMLFile = Globals.TablePath + "\\CustomCams.xml";
            LoadConfig(XMLFile, true);
        }
        // If neither file gave a valid preset, a single fixed preset is made so that Camlist is
        // never empty below.
        if (Camlist.Count == 0) {
            StandardCam ca = new StandardCam();
            ca.Name = "Default Fixed Cam";
            ca.Type = "fixed";
            ca.PosY = 350f;
            ca.PosZ = 1200f;
            ca.TargetPosZ = 650f;
            ca.Standard = true;
            Camlist.Add(ca);
        }
        if (Camlist.Count > 0) {
            if (File.Exists(Global.Paths.ConfigPath() + "\\StandardCams.xml")) {
                XMLFile = Global.Paths.ConfigPath() + "\\StandardCams.xml";
                // The global file's last camera is used first; a last camera named in the table's
                // custom file overrides it. ReadLastCam gives -1 when nothing matches.
                startcam = ReadLastCam(XMLFile);
                if (startcam == -1)
                    startcam = 0;
            }
            if (File.Exists(Globals.TablePath + "\\CustomCams.xml")) {
                XMLFile = Globals.TablePath + "\\CustomCams.xml";
                int temp = ReadLastCam(XMLFile);
                if (temp > -1) {
                    startcam = temp;
                }
            }

            // Update reads the editor's window state when cycling, so the editor must exist before
            // the first cycle request.
            editor = gameObject.AddComponent<CameraEditor>();

            // No transition is used, so the camera snaps straight to the starting preset.
            ChangeCamera(startcam, false, Camlist[startcam].Custom);

            Target.localPosition = TargetPos;
            gameObject.transform.localPosition = Pos;

            // The blend start points now equal the current pose, so the first translite look
            // blends from the preset's target.
            PrevTargetPos = TargetPos;
            PrevPos = Pos;

            LookAtTarget();
        }
    }

    /// <summary>
    /// Sets the starting poses of the light, the main camera, its look-at helper and the cabinet
    /// and translite cameras, then makes a CameraRift from a prefab. Every x coordinate is
    /// -TableWidth/2, the same x used for all camera and target positions in this class.
    /// </summary>
    public void InitCams() {
        // lights
        GameObject.Find("LIGHTS/MainLight").transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        GameObject.Find("LIGHTS/MainLight").transform.localPosition = new Vector3(-TableWidth / 2f, 1500f, TableHeight);
        // main cam
        GameObject.Find("CAMERAS/UserCams/Camera").transform.position = new Vector3(-TableWidth / 2f, 350f, TableHeight + 100f);
        // The helper target sits a quarter of the way along the table's height, while the camera
        // starts 100 units beyond its far end and looks at it.
        GameObject.Find("TABLE/HELPERS/Cible").transform.position = new Vector3(-TableWidth / 2f, 0f, TableHeight * 1f / 4f);
        GameObject.Find("CAMERAS/UserCams/Camera").transform.LookAt(GameObject.Find("TABLE/HELPERS/Cible").transform);
        GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<Camera>().transparencySortMode = TransparencySortMode.Perspective;

        //dmd/cabinet/rift cams
        Vector3 v = new Vector3(-TableWidth / 2f, 450f, TableHeight * 3f / 4f);
        GameObject.Find("CAMERAS/UserCams/CameraCAB").transform.position = v;
        GameObject.Find("CAMERAS/UserCams/CameraTRANS").transform.position = v;
        // The rift camera is parented under UserCams and placed at the main camera's position.
        GameObject prefab = Resources.Load("PREFABS/CameraRift") as GameObject;
        GameObject rf = Instantiate(prefab) as GameObject;
        rf.name = "CameraRift";
        rf.transform.parent = GameObject.Find("CAMERAS/UserCams").transform;
        rf.transform.position = GameObject.Find("CAMERAS/UserCams/Camera").transform.position;
    }

    /// <summary>
    /// Copies the preset's standard fields, or its custom_ fields when usecustom is set, into the
    /// working vectors. For following presets it then resets the smoothing state; CurrentCam is set
    /// last.
    /// </summary>
    public void PrepareCam(int nb, bool usecustom, bool max = true) {
        CamName = Camlist[nb].Name;
        CamType = Camlist[nb].Type;

        if (!usecustom) {
            Pos = new Vector3(-TableWidth / 2f, Camlist[nb].PosY, Camlist[nb].PosZ);
        }
        else {
            Pos = new Vector3(-TableWidth / 2f, Camlist[nb].custom_PosY, Camlist[nb].custom_PosZ);
        }
	
        if (!usecustom) {
            TargetPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].TargetPosZ);
        }
        else {
            TargetPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].custom_TargetPosZ);
        }

        if (!usecustom) {
            TargetMaxPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].TargetMaxPosZ);
        } else {
            TargetMaxPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].custom_TargetMaxPosZ);
        }

        if (!usecustom) {
            TargetMinPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].TargetMinPosZ);
        }
        else {
            TargetMinPos = new Vector3(-TableWidth / 2f, 0f, Camlist[nb].custom_TargetMinPosZ);
        }

        if (!usecustom) {
            KeepAtDistance = Camlist[nb].KeepAtDistance;
        }
        else {
            KeepAtDistance = Camlist[nb].custom_KeepAtDistance;
        }

        // The buffer is pre-filled so the average starts at one end. For example, with max set and
        // TargetMaxPosZ 900, all 40 slots hold 900, the average is 900 and TargetPos.z starts at
        // 900.
        if (CamType == "updown" || CamType == "scroll") {
            LatestTargetPos = new float[nbpos];
            for (int i = 0; i < nbpos; i++) {
                // Set max or min, depending on flag
                LatestTargetPos[i] = max ? TargetMaxPos.z : TargetMinPos.z;
            }
            // Set max or min, depending on flag
            if (max) {
                TargetPos = new Vector3(TargetPos.x, TargetMaxPos.y, TargetMaxPos.z);
            } else {
                TargetPos = new Vector3(TargetPos.x, TargetMinPos.y, TargetMinPos.z);
            }
            // A "scroll" camera is moved right away, so its distance is correct even before the
            // next Update.
            if (CamType == "scroll") {
                KeepDistance();
            }
        }

        CurrentCam = nb;
    }

    /// <summary>
    /// Reads one camera XML file into Camlist. When custom is true, values go into the custom_
    /// fields of the preset. A camera whose name already exists edits that same object, and because
    /// the loop has no break, the last match wins.
    /// </summary>
    private void LoadConfig(string file, bool custom) {
        StandardCam ca = new StandardCam();
        bool OK = true;
        bool exists = false;
        int existingnb = 0;
        Utils.U3DP_Debug(Utils.DebugType.Log, "loading Cameras from " + file, 10);
        using (XmlReader reader = XmlReader.Create(file)) {
            while (reader.Read()) {
                // The freecam setting from the file loaded last overrides any earlier one and
                // turns the CamMove component on or off directly.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "freecam") {
                    string state = reader.GetAttribute("enabled");
                    m_freecam_enabled = string.Equals(state, "on");
                    m_freecam_last_state = m_freecam_enabled;
                    cammove.enabled = m_freecam_enabled;
                }
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "camera") {
                    OK = true;
                    ca = new StandardCam();
                    exists = false;
                    try {
                        ca.Name = reader.GetAttribute("name");
                        for (int i = 0; i < Camlist.Count; i++) {
                            if (Camlist[i].Name == ca.Name) {
                                exists = true;
                                existingnb = i;
                                ca = Camlist[i];
                            }
                        }
                    }
                    catch {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading attribute name.", 1);
                        OK = false;
                    }
                    try {
                        ca.Type = reader.GetAttribute("type");
                    }
                    catch {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading attribute type.", 1);
                        OK = false;
                    }
                    // Reads child elements until the first end tag. ReadElementString consumes
                    // each child's own end tag, so the end tag that stops the loop is the camera
                    // element's.
                    while (reader.Read()) {
                        if (reader.NodeType == XmlNodeType.EndElement)
                            break;
                        if (reader.Name == "posy") {
                            try {
                                if (!custom) {
                                    ca.PosY = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_PosY = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading posy in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                        if (reader.Name == "posz") {
                            try {
                                if (!custom) {
                                    ca.PosZ = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_PosZ = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading posz in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                        if (reader.Name == "targetposz") {
                            try {
                                if (!custom) {
                                    ca.TargetPosZ = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_TargetPosZ = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading targetposz in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                        if (reader.Name == "targetmaxposz") {
                            try {
                                if (!custom) {
                                    ca.TargetMaxPosZ = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_TargetMaxPosZ = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading targetmaxposz in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                        if (reader.Name == "targetminposz") {
                            try {
                                if (!custom) {
                                    ca.TargetMinPosZ = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_TargetMinPosZ = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading targetminposz in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                        if (reader.Name == "keepatdistance") {
                            try {
                                if (!custom) {
                                    ca.KeepAtDistance = float.Parse(reader.ReadElementString());
                                }
                                else {
                                    ca.custom_KeepAtDistance = float.Parse(reader.ReadElementString());
                                }
                            }
                            catch {
                                Utils.U3DP_Debug(Utils.DebugType.Error, "Error reading keepatdistance in " + ca.Name + " node.", 1);
                                OK = false;
                            }
                        }
                    }

                    // A preset is stored only if no field failed to parse. A new one is flagged
                    // Standard or Custom by file and gets the next id. A merged one is marked
                    // Custom while keeping its Standard flag, so it can belong to both files.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "camera" && OK) {
                        if (!exists) {
                            ca.Custom = custom;
                            ca.Standard = !custom;
                            ca.id = nbc;
                            Camlist.Add(ca);
                            nbc++;
                        }
                        else {
                            ca.Custom = true;
                            Camlist[existingnb] = ca;
                        }
                    }
                }
            }
            reader.Close();
        }
    }

    /// <summary>
    /// Only requests the move to the next preset; Update does the work on its next run.
    /// </summary>
    public void CameraLoop() {
        m_camKeyjustPressed = true;
    }

    void Update() {
        if (Camlist == null)
            return;

        // While the input is held, the target is moved to the translite's height and depth and
        // LookT is stepped toward 1, blending from the saved PrevTargetPos.
        if (TRANSLITE != null && !Transition && BxInputManager.g_InputManager.GetValue("LookAtTranslite") > 0.0001f) {
            LookingAtTransliteOrBackToTable = true;
            TargetPos = new Vector3(-TableWidth / 2f, TRANSLITE.transform.position.y, TRANSLITE.transform.position.z);
            LookAtTranslite();
        }
        // On release, LookT steps back down. LookT can drop below 0, and the next frame then sets
        // it to exactly 0, which lets the block below rebuild the preset target.
        if (TRANSLITE != null && !Transition && BxInputManager.g_InputManager.GetValue("LookAtTranslite") < 0.0001f) {
            if (LookT > 0f) {
                LookingAtTransliteOrBackToTable = true;
                LookBackToTable();
            }
            else {
                LookT = 0f;
                // While idle, the blend start points follow the current pose, so the next press
                // starts from where the camera is.
                PrevTargetPos = TargetPos;
                PrevPos = Pos;
            }
            if (LookingAtTransliteOrBackToTable && LookT == 0f) {
                LookingAtTransliteOrBackToTable = false;
                // The preset is rebuilt at its max end, because TargetPos still holds the
                // translite position.
                PrepareCam(CurrentCam, Camlist[CurrentCam].Custom, true);
            }
        }

        if (!LookingAtTransliteOrBackToTable) {
            if (!Transition && !m_camKeyjustPressed) {
                if (CamType == "updown" || CamType == "scroll") {
                    // Following uses the ball with the greatest world z. With no ball, the target
                    // stays where it was.
                    GameObject lowestBall = GetLowerBall();
                    PrevPos = Pos;
                    PrevTargetPos = TargetPos;

                    if (lowestBall != null) {
                        AddLatestTargetPos(lowestBall.transform.position.z);
                        // The new depth is the mean of the buffer, so a single frame moves it by
                        // only a fortieth of the change.
                        TargetPos = new Vector3(TargetPos.x, TargetMaxPos.y, GetSmoothedLatestTargetPos());
                        Target.localPosition = TargetPos;
                    }
                }
            }

            if (CamType == "scroll") {
                KeepDistance();
            }

            // The preset name is shown, and the move is animated, only when the editor window is
            // hidden. CancelInvoke restarts the label's hide timer. The index wraps: with 3
            // presets and CurrentCam 2, the next preset is 0.
            if (Camlist.Count > 0 && m_camKeyjustPressed && !Transition) {
                ShowGUI = editor.m_window.m_state == BxWindow.State.Hidden;
                CancelInvoke("EndTransition");
                if (CurrentCam < Camlist.Count - 1 && Camlist.Count > 1) {
                    ChangeCamera(CurrentCam + 1, editor.m_window.m_state == BxWindow.State.Hidden, Camlist[CurrentCam + 1].Custom);
                }
                else {
                    ChangeCamera(0, editor.m_window.m_state == BxWindow.State.Hidden, Camlist[0].Custom);
                }

                // Selects the new preset's Default or Custom node in the editor tree so it matches
                // the active camera.
                if (Camlist.Count > 1)
                    editor.m_tree.ToggleObject(Camlist[CurrentCam], Camlist[CurrentCam].Custom ? "Custom" : "Default");
            }
        }
        // Cleared in every case, so a request made during a transition or a translite look is
        // dropped, not queued.
        m_camKeyjustPressed = false;

        // Following presets are re-aimed every frame; fixed presets are aimed only by ChangeCamera
        // and the transition.
        if (CamType == "updown" || CamType == "scroll") {
            LookAtTarget();
        }
    }

    /// <summary>
    /// Saves the current pose as the blend start, loads preset nb, records it as the last camera
    /// (any save error is ignored), and then either animates or snaps to it. Callers pass the
    /// preset's own Custom flag as usecustom, so a preset found in both files uses its custom
    /// values.
    /// </summary>
    public void ChangeCamera(int nb, bool trans, bool usecustom, bool max = true) {
        PrevTargetPos = TargetPos;
        PrevPos = Pos;

        PrepareCam(nb, usecustom, max);
        try {
            SaveLastCam(CurrentCam);
        }
        catch { /* silently catch possible save errors*/ }

        if (trans) {
            StartCoroutine("TransitionCamera");
        }
        else {
            gameObject.transform.localPosition = Pos;
            Target.localPosition = TargetPos;
            LookAtTarget();
        }
    }

    public void LookAtTarget() {
        transform.LookAt(Target);
    }

    void KeepDistance() {
        // For example, with TargetPos.z 700 and KeepAtDistance 400, the camera z becomes 1101, and
        // x and y are kept.
        Pos = new Vector3(Pos.x, Pos.y, TargetPos.z + KeepAtDistance + 1f);
        gameObject.transform.localPosition = Pos;
    }

    /// <summary>
    /// Lerps the camera and target from the Prev values to the new pose each frame. Vector3.Lerp
    /// clamps t, so the last step lands exactly on the new pose. The name label is hidden 20
    /// seconds after the move ends.
    /// </summary>
    IEnumerator TransitionCamera() {
        Transition = true;
        float t = 0f;
        while (t < 1f) {
            t += Time.deltaTime * (Time.timeScale / TransitionDuration);
            gameObject.transform.localPosition = Vector3.Lerp(PrevPos, Pos, t);
            Target.localPosition = Vector3.Lerp(PrevTargetPos, TargetPos, t);
            LookAtTarget();
            yield return 0;
        }
        Transition = false;
        Invoke("EndTransition", 20f);
    }

    void EndTransition() {
        ShowGUI = false;
    }

    void MessageCallback(Rect area) {
        GUI.skin = Globals.DotSkin;
        if (Camlist != null && Camlist.Count > 0 && ShowGUI) {
            // The same empty box is drawn five times over the area before the name label is drawn
            // on top.
            for (int i = 0; i < 5; i++)
                GUI.Box(area, string.Empty);
            GUI.Label(area, CamName);
        }
    }

    /// <summary>
    /// Returns the object tagged "Ball" with the greatest world z, or null if there is none. On a
    /// tie, the first one found is kept.
    /// </summary>
    GameObject GetLowerBall() {
        GameObject go = null;
        GameObject[] goarr = GameObject.FindGameObjectsWithTag("Ball");
        if (goarr.Length > 0) {
            if (goarr.Length == 1) {
                go = goarr[0];
            }
            else {
                go = goarr[0];
                for (int i = 1; i < goarr.Length; i++) {
                    if (goarr[i].transform.position.z > go.transform.position.z) {
                        go = goarr[i];
                    }
                }
            }
        }
        return go;
    }

    /// <summary>
    /// Clamps the value into the preset's z range before storing it; for example, with min 200 and
    /// max 900, a value of 1000 is stored as 900. The write index then wraps from 39 back to 0.
    /// </summary>
    void AddLatestTargetPos(float f) {
        if (f < TargetMinPos.z)
            f = TargetMinPos.z;
        else if (f > TargetMaxPos.z)
            f = TargetMaxPos.z;

        LatestTargetPos[CurrentLatestTargetPos] = f;
        CurrentLatestTargetPos++;
        if (CurrentLatestTargetPos > nbpos - 1)
            CurrentLatestTargetPos = 0;
    }

    /// <summary>
    /// Averages all nbpos slots, including the pre-filled ones. For example, 39 slots of 900 and
    /// one of 500 give (39*900+500)/40 = 890.
    /// </summary>
    float GetSmoothedLatestTargetPos() {
        float temp = 0f;
        for (int i = 0; i < nbpos; i++) {
            temp += LatestTargetPos[i];
        }
        return temp / nbpos;
    }

    void LookAtTranslite() {
        // LookT is clamped at 1 once reached, so holding the input keeps the target on the
        // translite.
        if (LookT < 1f) {
            LookT += Time.deltaTime * (Time.timeScale / TransitionDuration);
            Target.localPosition = Vector3.Lerp(PrevTargetPos, TargetPos, LookT);
            LookAtTarget();
        }
        else {
            LookT = 1f;
        }
    }

    /// <summary>
    /// No lower clamp here; Update resets a negative LookT to 0 on the next frame. The blend runs
    /// from the translite back toward PrevTargetPos, which was frozen before the press.
    /// </summary>
    void LookBackToTable() {
        LookT -= Time.deltaTime * (Time.timeScale / TransitionDuration);
        Target.localPosition = Vector3.Lerp(PrevTargetPos, TargetPos, LookT);
        LookAtTarget();
    }

    /// <summary>
    /// Records the preset's name as the lastcamera element, appended under the root if missing, but
    /// only in files that already exist. Choosing a standard preset also blanks the custom file's
    /// entry so it no longer names a camera and cannot override the standard file in Start.
    /// </summary>
    public void SaveLastCam(int nb) {
        if (Camlist[nb].Custom) {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(Globals.TablePath + "\\CustomCams.xml")) {
                doc.Load(Globals.TablePath + "\\CustomCams.xml");
                if (doc.SelectSingleNode("//cameras//lastcamera") == null) {
                    XmlNode newelem = doc.CreateNode(XmlNodeType.Element, "lastcamera", "");
                    newelem.InnerText = Camlist[nb].Name;
                    XmlElement root = doc.DocumentElement;
                    root.AppendChild(newelem);
                }
                else {
                    doc.SelectSingleNode("//cameras//lastcamera").InnerText = Camlist[nb].Name;
                }
                doc.Save(Globals.TablePath + "\\CustomCams.xml");
            }
        }
        else {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(Global.Paths.ConfigPath() + "\\StandardCams.xml")) {
                doc.Load(Global.Paths.ConfigPath() + "\\StandardCams.xml");
                if (doc.SelectSingleNode("//cameras//lastcamera") == null) {
                    XmlNode newelem = doc.CreateNode(XmlNodeType.Element, "lastcamera", "");
                    newelem.InnerText = Camlist[nb].Name;
                    XmlElement root = doc.DocumentElement;
                    root.AppendChild(newelem);
                }
                else {
                    doc.SelectSingleNode("//cameras//lastcamera").InnerText = Camlist[nb].Name;
                }
                doc.Save(Global.Paths.ConfigPath() + "\\StandardCams.xml");
            }

            doc = new XmlDocument();
            if (File.Exists(Globals.TablePath + "\\CustomCams.xml")) {
                doc.Load(Globals.TablePath + "\\CustomCams.xml");
                if (doc.SelectSingleNode("//cameras//lastcamera") == null) {
                    XmlNode newelem = doc.CreateNode(XmlNodeType.Element, "lastcamera", "");
                    newelem.InnerText = "";
                    XmlElement root = doc.DocumentElement;
                    root.AppendChild(newelem);
                }
                else {
                    doc.SelectSingleNode("//cameras//lastcamera").InnerText = "";
                }
                doc.Save(Globals.TablePath + "\\CustomCams.xml");
            }
        }
    }

    /// <summary>
    /// Returns the index of the last Camlist entry whose name equals the text of a lastcamera
    /// element, or -1. Camlist must already be loaded.
    /// </summary>
    public int ReadLastCam(string file) {
        int nb = -1;
        using (XmlReader reader = XmlReader.Create(file)) {
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "lastcamera") {
                    string s = reader.ReadElementString();
                    for (int i = 0; i < Camlist.Count; i++) {
                        if (Camlist[i].Name == s) {
                            nb = i;
                        }
                    }
                }
            }
            reader.Close();
        }
        return nb;
    }

    /// <summary>
    /// Rewrites one file from the presets flagged for it; if none are flagged, the file is deleted
    /// instead. A preset flagged both Standard and Custom is written to both files, with its
    /// custom_ values in the custom file.
    /// </summary>
    public void Save(bool custom) {
        string file = custom ? Global.Paths.TablePath() + "/CustomCams.xml" : Global.Paths.ConfigPath() + "\\StandardCams.xml";
        int customCount = 0;
        int standardCount = 0;

        foreach (var item in Camlist) {
            if (item.Custom) customCount++;
            if (item.Standard) standardCount++;
        }

        if ((custom && customCount == 0) || (!custom && standardCount == 0)) {
            if (File.Exists(file)) {
                File.Delete(file);
            }
            return;
        }

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        using (XmlWriter writer = XmlWriter.Create(file, settings)) {
            writer.WriteStartDocument();
            writer.WriteStartElement("cameras");
            writer.WriteStartElement("freecam");
            writer.WriteAttributeString("enabled", m_freecam_enabled ? "on" : "off");
            writer.WriteEndElement();
            foreach (var item in Camlist) {
                if ((custom && item.Custom) || (!custom && item.Standard)) {
                    writer.WriteStartElement("camera");
                    writer.WriteAttributeString("name", item.Name);
                    writer.WriteAttributeString("type", item.Type);
                    writer.WriteElementString("posy", custom ? item.custom_PosY.ToString() : item.PosY.ToString());
                    // Only the fields each type uses are written: "scroll" drops posz, "fixed"
                    // writes a single target z, the other types write the min and max target z,
                    // and only "scroll" writes keepatdistance.
                    if (item.Type != "scroll") {
                        writer.WriteElementString("posz", custom ? item.custom_PosZ.ToString() : item.PosZ.ToString());
                    }
                    if (item.Type == "fixed") {
                        writer.WriteElementString("targetposz", custom ? item.custom_TargetPosZ.ToString() : item.TargetPosZ.ToString());
                    }
                    if (item.Type != "fixed") {
                        writer.WriteElementString("targetmaxposz", custom ? item.custom_TargetMaxPosZ.ToString() : item.TargetMaxPosZ.ToString());
                        writer.WriteElementString("targetminposz", custom ? item.custom_TargetMinPosZ.ToString() : item.TargetMinPosZ.ToString());
                    }
                    if (item.Type == "scroll") {
                        writer.WriteElementString("keepatdistance", custom ? item.custom_KeepAtDistance.ToString() : item.KeepAtDistance.ToString());
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.Close();
        }

        // The rewritten file has no lastcamera element, so the active preset is written back into
        // it.
        SaveLastCam(CurrentCam);
    }

    /// <summary>
    /// Turns the free-moving camera component on or off. Turning it off snaps back to the active
    /// preset's pose. Any exception is logged as a missing CamMove.
    /// </summary>
    public void SetFreeCamMode(bool state) {
        try {
            cammove.enabled = state;
            m_freecam_last_state = state;
            if (state == false) {
                ChangeCamera(CurrentCam, false, Camlist[CurrentCam].Custom);
            }
        }
        catch {
            Utils.U3DP_Debug(Utils.DebugType.Log, "CamMove component not Found", 10);
        }
    }
}

/// <summary>
/// Builds the editor's tree of presets and keeps its selection in step with the active camera.
/// </summary>
public class CameraTreeView : BxTreeView {
    /// <summary>
    /// Makes a "Cameras" node with one child per preset. Each child has a "Default" and/or a
    /// "Custom" subnode, chosen by the preset's flags, and all of them reference the same
    /// StandardCam. The result becomes m_root only when root is true.
    /// </summary>
    public BxTreeView.Item BuildGameObjectTree(List<StandardCam> cams, bool root = true) {
        if (cams == null)
            return null;

        BxTreeView.Item item = new BxTreeView.Item();
        item.name = "Cameras";
        item.developped = true;

        if (root)
            m_root = item;

        for (int i = 0; i < cams.Count; i++) {
            BxTreeView.Item camitem = new BxTreeView.Item();
            camitem.name = cams[i].Name;
            camitem.o = cams[i];
            item.children.Add(camitem);

            BxTreeView.Item subitem = null;

            if (cams[i].Standard) {
                subitem = new BxTreeView.Item();
                subitem.name = "Default";
                subitem.o = cams[i];
                camitem.children.Add(subitem);
            }
            if (cams[i].Custom) {
                subitem = new BxTreeView.Item();
                subitem.name = "Custom";
                subitem.o = cams[i];
                camitem.children.Add(subitem);
            }
            camitem.developped = true;
        }

        return item;
    }

    /// <summary>
    /// Finds a node by both object and label, because a preset's own node and its Default and
    /// Custom subnodes hold the same object. A selected node is deselected; otherwise it becomes
    /// the only selection and all its ancestors are expanded. Either way, the selection callback is
    /// invoked.
    /// </summary>
    public void ToggleObject(object o, string n) {
        BxTreeView.Item i = FindObject(o, m_root, n);
        if (i == null)
            return;

        if (m_selection.Contains(i)) {
            m_selection.Remove(i);
        }
        else {
            m_selection.Clear();
            m_selection.Add(i);
            m_lastSelected = i;
            for (BxTreeView.Item p = i; p != null; p = p.parent)
                p.developped = true;
        }
    
        m_selectionChangedCB(this);
    }

    /// <summary>
    /// Depth-first search that matches the object by reference and requires the exact node name. It
    /// returns the first match, or null if nothing matches.
    /// </summary>
    BxTreeView.Item FindObject(object o, BxTreeView.Item root, string n) {
        if (root.o == o && root.name == n)
            return root;

        foreach (BxTreeView.Item item in root.children) {
            BxTreeView.Item tmp = FindObject(o, item, n);
            if (tmp != null)
                return tmp;
        }

        return null;
    }
}
