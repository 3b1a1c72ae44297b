/*
 * Renders a pixel texture, created by initTexture, onto the object's renderer or GUITexture.
 * Subclasses fill it through updateTexture, which runs every frame. The pixel array stays pinned
 * from initTexture until OnDisable. When the static overlay flag is set, OnGUI also draws the
 * texture in a screen rectangle that the user can drag, resize, rotate, flip and switch between
 * scale modes. That rectangle and its settings are static, so every instance shares them.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Dot matrix display, green display, black balance, whatever you want
/// It ...draw pixels
/// You can inherit and add your own drawing stuff
/// </summary>
public class BxBasicDMD : BxActivable {
	protected Texture2D m_Texture;
	
	protected Color[] m_Pixels;
	/// <summary>
	/// Keeps m_Pixels pinned so the garbage collector cannot move it; it is freed in OnDisable.
	/// </summary>
	protected GCHandle m_PixelsHandle;
	
	protected int m_W=10, m_H=10;
	
	/// <summary>
	/// Overlay settings are static and shared by every display and by the ball-free GUI code below.
	/// </summary>
	public static bool m_showAdditionnalInGui = false;
	
	public static Color s_DmdColor = new Color(1.0f, 0.227f, 0.125f);
	
	public static Rect m_additionnalGui = new Rect(10, 10, 256, 64);
	
	protected Rect traGUI;
	protected Rect traGUIscale;
	
	public static ScaleMode m_stretchMode = ScaleMode.StretchToFill;
    public static float rotAngle = 0;
    public static bool fliph = false;
    public static bool flipv = false;

    protected bool selectingStretch = false;
    protected bool dragging = false;
    protected bool scaling = false;
	
	protected Vector2 cur, curT;
    protected Vector2 last, lastT;
	
	private Texture2D[] m_stretchIcons;
	private Texture2D m_rotateIcon;
	private Texture2D m_scaleIcon;
	private Texture2D m_fliphIcon;
	private Texture2D m_flipvIcon;

	// Init
    public override void Start() {
		// Does not call base.Start, so the display starts on instead of off.
		TurnOn();
		SetColor(s_DmdColor);
    }
	
    void Update() {
		updateTexture();
    }
	
    /// <summary>
    /// Create the texture pixels & apply its texture
    /// </summary>
    /// <param name="width">Width</param>
    /// <param name="height">Height</param>
    public void initTexture(int width, int height)
    {
        m_W = width;
        m_H = height;
        m_Texture = new Texture2D(m_W, m_H, TextureFormat.ARGB32, false);
        m_Pixels = m_Texture.GetPixels(0);
        // Each call pins a new array; OnDisable frees only the handle stored last.
        m_PixelsHandle = GCHandle.Alloc(m_Pixels, GCHandleType.Pinned);
        // Uses the renderer if there is one, otherwise a GUITexture; with neither, the texture is
        // only logged as unassigned.
        if (renderer)
            renderer.material.mainTexture = m_Texture;
        else if (GetComponent(typeof(GUITexture)))
        {
            GUITexture t = GetComponent(typeof(GUITexture)) as GUITexture;

            t.texture = m_Texture;
        }
        else
            Utils.U3DP_Debug(Utils.DebugType.Log, "Game object has no renderer or gui texture to assign the generated texture to!", 10);
    }

    public virtual void updateTexture()
    {
    }

    /// <summary>
    /// Clean memory
    /// </summary>
	public virtual void OnDisable() {
        if (m_PixelsHandle.IsAllocated)
            m_PixelsHandle.Free();
    }

    /// <summary>
    /// Used by lamps...
    /// </summary>
    public void SetColor(Color c) {
		if (renderer && renderer.material)
			renderer.material.color = c;
    }
	
	/// <summary>
	/// GUI system draw stuff
	/// </summary>
	void OnGUI() {
		
		if (!m_showAdditionnalInGui)
			return;
		
		// Saved because RotateAroundPivot changes GUI.matrix; it is restored at the end.
		Matrix4x4 matrix = GUI.matrix;
		
		// Icons load on the first overlay draw only.
		if (m_stretchIcons == null || m_stretchIcons.Length < 3)
		{
			m_stretchIcons = new Texture2D[3];
			
			try {
			m_stretchIcons[0] = Resources.Load("BITMAP/stretch_stretch") as Texture2D;
			m_stretchIcons[1] = Resources.Load("BITMAP/stretch_fill") as Texture2D;
			m_stretchIcons[2] = Resources.Load("BITMAP/stretch_full") as Texture2D;
			m_rotateIcon = Resources.Load("BITMAP/rotate") as Texture2D;
			m_scaleIcon = Resources.Load("BITMAP/scale") as Texture2D;
			m_fliphIcon = Resources.Load("BITMAP/fliph") as Texture2D;
			m_flipvIcon = Resources.Load("BITMAP/flipv") as Texture2D;
			} catch {
				Utils.U3DP_Debug(Utils.DebugType.Warning, "Error while loading stretch mode icons.", 5);
			}
		}
		
		// cur is the mouse before rotation and curT is the mouse in the rotated frame. Hit tests
		// use curT; drag deltas use cur.
		cur = Event.current.mousePosition;
		
		GUIUtility.RotateAroundPivot(rotAngle, new Vector2(m_additionnalGui.x, m_additionnalGui.y));

		curT = Event.current.mousePosition;
		
		bool m = m_additionnalGui.Contains(curT);
		
		if (Event.current.type == EventType.MouseDown)
		{
			if (m && Input.GetMouseButtonDown(0))
			{
				dragging = true;
			}
			
			if (m && Input.GetMouseButtonDown(1))
			{
				selectingStretch = true;
			}
			
			// The bottom-right 20×20 corner is the resize handle; grabbing it cancels a move.
			if (new Rect(m_additionnalGui.xMax-20, m_additionnalGui.yMax-20, 20, 20).Contains(curT))
			{
				scaling = true;
				dragging = false;
			}
			
			last = cur;
			lastT = curT;
		}

		if (Event.current.type == EventType.MouseDrag)
		{
			if (dragging)
			{
				m_additionnalGui.center += cur - last;
			}
		
			if (scaling)
			{
				// Resizing moves only the far corner, so the top-left stays put.
				m_additionnalGui.xMax = curT.x;
				m_additionnalGui.yMax = curT.y;
			}
			
			last = cur;
			lastT = curT;
		}
		
		if (Event.current.type == EventType.MouseUp)
		{
			dragging = false;
			scaling = false;
		}		
		
		Vector2 t_p1 = GUIUtility.GUIToScreenPoint(new Vector2(m_additionnalGui.xMin, m_additionnalGui.yMin));
		Vector2 t_p2 = GUIUtility.GUIToScreenPoint(new Vector2(m_additionnalGui.xMax, m_additionnalGui.yMax));
		// Rotation can swap corners, so min and max rebuild a rectangle with positive size in
		// screen space.
		Vector2 p1 = new Vector2(t_p1.x < t_p2.x ? t_p1.x : t_p2.x, t_p1.y < t_p2.y ? t_p1.y : t_p2.y);
		Vector2 p2 = new Vector2(t_p1.x > t_p2.x ? t_p1.x : t_p2.x, t_p1.y > t_p2.y ? t_p1.y : t_p2.y);
			
		traGUI = new Rect(p1.x, p1.y, p2.x-p1.x, p2.y-p1.y);
		
		t_p1 = GUIUtility.GUIToScreenPoint(new Vector2(m_additionnalGui.xMax-20, m_additionnalGui.yMax-20));
		t_p2 = GUIUtility.GUIToScreenPoint(new Vector2(m_additionnalGui.xMax, m_additionnalGui.yMax));
		
		p1 = new Vector2(t_p1.x < t_p2.x ? t_p1.x : t_p2.x, t_p1.y < t_p2.y ? t_p1.y : t_p2.y);
		p2 = new Vector2(t_p1.x > t_p2.x ? t_p1.x : t_p2.x, t_p1.y > t_p2.y ? t_p1.y : t_p2.y);
			
		traGUIscale = new Rect(p1.x, p1.y, p2.x-p1.x, p2.y-p1.y);
		
		if (m_Texture != null)
		{
			Rect guiR = m_additionnalGui;
			Rect texR = new Rect(0,0,1,1);
			
			switch (m_stretchMode)
			{
			case ScaleMode.ScaleToFit:
				
				// Example: a 256×64 rectangle and a 128×64 texture give zf = min(2, 1) = 1, a
				// 128×64 image and a 64-pixel left margin.
				float zf = Mathf.Min(m_additionnalGui.width / m_Texture.width, m_additionnalGui.height / m_Texture.height);
				
				guiR.width = m_Texture.width * zf;
				guiR.height = m_Texture.height * zf;
				
				guiR.x += (m_additionnalGui.width - guiR.width) * 0.5f;
				guiR.y += (m_additionnalGui.height - guiR.height) * 0.5f;
				
				break;
				
			case ScaleMode.ScaleAndCrop:
				
				// Example: the same sizes give zc = 2, so texR is 1 wide and 0.5 high at y 0.25,
				// showing the middle half of the texture's height.
				float zc = Mathf.Max(m_additionnalGui.width / m_Texture.width, m_additionnalGui.height / m_Texture.height);
				
				float s = m_additionnalGui.width / (m_Texture.width*zc);
				texR.width = s;
				
				s = m_additionnalGui.height / (m_Texture.height*zc);
				texR.height = s;
				texR.x = (1-texR.width) * 0.5f;
				texR.y = (1-texR.height) * 0.5f;
				
				break;
			case ScaleMode.StretchToFill:
				break;
			}
			
			if (fliph) {
				// Starting at the far edge with a negative width samples the texture mirrored.
				texR.x = texR.xMax;
				texR.width = -texR.width;
			}
			
			if (flipv) {
				texR.y = texR.yMax;
				texR.height = -texR.height;
			}
			
	        // Drawing happens only on repaint; other events only handle input.
	        if(Event.current.type.Equals (EventType.Repaint))
				Graphics.DrawTexture(guiR, m_Texture, texR, 0, 0, 0, 0, renderer ? renderer.material : null);
		}
		
		if (m)
		{

			GUI.Box(m_additionnalGui, " ");
			
			if (GUI.Button(new Rect(m_additionnalGui.x, m_additionnalGui.y, 20, 20), string.Empty))
				rotAngle -= 90;
			
			if (GUI.Button(new Rect(m_additionnalGui.x, m_additionnalGui.yMax-20, 20, 20), string.Empty))
				rotAngle += 90;
			
			if (GUI.Button(new Rect(m_additionnalGui.xMax-40, m_additionnalGui.y, 20, 20), string.Empty))
				fliph = !fliph;
	
			if (GUI.Button(new Rect(m_additionnalGui.xMax-20, m_additionnalGui.y, 20, 20), string.Empty))
				flipv = !flipv;
			
			GUI.DrawTexture(new Rect(m_additionnalGui.x, m_additionnalGui.y, 20, 20), m_rotateIcon);
			// The negative height and width in these rectangles draw the icons mirrored.
			GUI.DrawTexture(new Rect(m_additionnalGui.x, m_additionnalGui.yMax, 20, -20), m_rotateIcon);
			GUI.DrawTexture(new Rect(m_additionnalGui.xMax-20, m_additionnalGui.y, -20, 20), m_fliphIcon);
			GUI.DrawTexture(new Rect(m_additionnalGui.xMax-20, m_additionnalGui.y, 20, 20), m_flipvIcon);
			GUI.DrawTexture(new Rect(m_additionnalGui.xMax-20, m_additionnalGui.yMax-20, 20, 20), m_scaleIcon);
			
			if (selectingStretch)
			{
				int o = (int)m_stretchMode;
				// Three icons in two columns; the chosen index becomes a ScaleMode value, and the
				// grid closes once the choice changes.
				int n = GUI.SelectionGrid(m_additionnalGui, o, m_stretchIcons, 2);
				
				m_stretchMode = (ScaleMode)n;

				if (o != n)
					selectingStretch = false;
			}
			
			// Consumes non-repaint events over the overlay so that other GUI code does not also
			// handle them.
			if (Event.current.type != EventType.Repaint)
				Event.current.Use();
		}
		
		GUI.matrix = matrix;
	}
}
