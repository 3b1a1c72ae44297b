using UnityEngine;
using System.Collections;

[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	public Rect startRect = new Rect(10, 10, 200, 50); // The rect the window is initially displayed at.
	public bool updateColor = true; // Do you want the color to change if the FPS gets low
	public bool allowDrag = true; // Do you want to allow the dragging of the FPS window

	/// <summary>
	/// Seconds between refreshes; the display stays empty until the first one.
	/// </summary>
	private float frequency = 20.0F;
	public int nbDecimal = 1;
	private Color color = Color.white;
	private string sFPS = string.Empty;

	public double minCutoff = 0.00001;
	public double beta = 0.001;
	public double minCutoffP = 0.0000001;
        public double betaP = 0d;

	//FPS variables
	private float accum = 0.0f;
	private int frames = 0;
	private int framesP = 0;
    private GUIStyle style = null;
	
	void Start()
	{
		StartCoroutine(FPS());
	}

	void Update()
	{		
		// Counts rendered frames, while FixedUpdate counts physics steps.
		frames++;
	}
	void FixedUpdate()
	{
		framesP++;
	}

	private IEnumerator FPS()
	{
		// Infinite loop executed every "frequency" secondes.
		while(true)
		{
			// Update the FPS
			float lastTime = Time.realtimeSinceStartup;
			frames = 0;
			framesP = 0;
			// WaitForSeconds runs on scaled time while timeSpan is real time, so the window
			// stretches with Time.timeScale but rates stay per real second.
			yield return new WaitForSeconds(frequency);
			
			float timeSpan = Time.realtimeSinceStartup - lastTime;

			// Rates are rounded to whole numbers first: 1210 frames over 20.1 s gives 60, shown as
			// 60.0 with nbDecimal 1.
			float fps = Mathf.RoundToInt(frames / timeSpan);
			float fpsP = Mathf.RoundToInt(framesP / timeSpan);
			
			sFPS = "FPS: ";
			sFPS += fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
			sFPS += " Physics: ";
			sFPS += fpsP.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
			sFPS += " Hz";
			
			color = (fps >= 30) ? Color.green : ((fps < 10) ? Color.red : Color.yellow);
		}
	}
	
	void OnGUI()
	{
		if(style==null){
                // GUI.skin can only be used inside OnGUI, so the style is built here on the first
                // call.
                style = new GUIStyle(GUI.skin.label);
                style.normal.textColor = Color.white;
                style.alignment = TextAnchor.MiddleCenter;
            }
                
		//Update the GUI with the new values		
		GUI.color = updateColor ? color : Color.white;				
		// Storing the returned rect keeps the window where it was dragged.
		startRect = GUI.Window(1, startRect, DoMyWindow, "");
		

	}

	void DoMyWindow(int windowID)
	{

		GUI.Label (new Rect (0, 0, startRect.width, startRect.height), sFPS, style );
		
		if (allowDrag)
		{
			{
				GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
			}
		}
	}
    
}
