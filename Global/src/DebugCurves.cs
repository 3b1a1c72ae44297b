/*
 * Plots named float series as line graphs in the immediate-mode GUI. A lazily created singleton
 * owns a dictionary of Curves. AddValue appends a sample, creating the curve on first use, and
 * OnGUI draws every curve in a cycling colour while m_guiDebug is set. Each Curve keeps one sample
 * per screen pixel column in a wrapping buffer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugCurves : MonoBehaviour {
	
	static DebugCurves s_instance = null;
	
	/// <summary>
	/// The first call creates a new GameObject holding the component, and later calls return that
	/// same instance.
	/// </summary>
	public static DebugCurves GetInstance() {
		if(s_instance == null ) {
			GameObject go = new GameObject("DebugCurves");
			s_instance = go.AddComponent<DebugCurves>();
		}
		
		return s_instance;
	}

	
	public bool m_guiDebug = false;
	public GUIStyle m_BoxStyle;
	int cpt;
	Color[] cols = new Color[]{Color.red, Color.green, Color.blue, Color.white, Color.yellow, Color.magenta};
	
	public Dictionary<string, Curve> m_curves = new Dictionary<string, Curve>();

	public class Curve {
		int ind = 0;
		public float[] vals = new float[1024];
		
		public float threshold = 0;
		
		public Rect bounds = new Rect(-1,-1,2,2);
		
		DebugCurves m_p;
		public Curve(DebugCurves p = null) {
			m_p = p;
		}
		public void Add(float v) {
			// Resizing the buffer to the screen width drops all earlier samples.
			if(vals.Length != Screen.width)
				vals = new float[Screen.width];
			
			vals[ind%vals.Length] = v;
			ind++;
			// Once the write position passes the end, the plot restarts blank. Example: width 4,
			// fifth Add writes index 0, then ind becomes 1 and every value is zeroed.
			if(ind > vals.Length ) {
				ind = ind%vals.Length;
				for(int i = 0; i < vals.Length; i++) vals[i]  =0;
			}
		
		}
		
		public void GuiDraw( Color col ) {
			Vector2 lastPoint = Vector2.zero;
			for(int i = 1; i < vals.Length; i++) {
				// A value is scaled by Screen.height / bounds.height and offset to mid-screen.
				// Example: height 600, bounds height 2, value 1 gives 1*300+300 = 600.
				Vector2 start = new Vector2(i-1 ,vals[i-1]*Screen.height/bounds.height+(Screen.height*0.5f));
				Vector2 end = new Vector2(i ,vals[i]*Screen.height/bounds.height+(Screen.height*0.5f));
				GuiHelper.DrawLine( start, end, col);
			}
			
			Vector2 left = new Vector2(0,  threshold*Screen.height/bounds.height+(Screen.height*0.5f));
			Vector2 right = new Vector2((vals.Length-1),  threshold*Screen.height/bounds.height+(Screen.height*0.5f));
			Vector2 min = new Vector2(left.x < right.x? left.x : right.x , left.y < right.y? left.y : right.y );
			Vector2 max = new Vector2(left.x > right.x? left.x : right.x , left.y > right.y? left.y : right.y );
			Color c = col;
			c.a = 0.5f;
			// Half-transparent lines, two units thick, mark +threshold and -threshold using the
			// same scaling.
			GuiHelper.DrawLine( left, right, c, 2);
			
			left = new Vector2(0, -threshold*Screen.height/bounds.height+(Screen.height*0.5f));
			right = new Vector2((vals.Length-1),  -threshold*Screen.height/bounds.height+(Screen.height*0.5f));
			GuiHelper.DrawLine( left, right, c, 2);
		}
		
		
	}
	

	

	// Use this for initialization
	void Start () {
	
	}

	public void AddValue( string curveName, float v) {
		if(!m_curves.ContainsKey(curveName) ) {
			m_curves.Add(curveName, new Curve(this));
		}
		
		m_curves[curveName].Add(v);
	}
	public void SetCurveBounds(string curveName, float mi, float ma){
		if(!m_curves.ContainsKey(curveName) ) {
			m_curves.Add(curveName, new Curve(this));
		}
		
		// Only the vertical extent changes, so the scaling height becomes ma - mi.
		m_curves[curveName].bounds.yMin = mi;
		m_curves[curveName].bounds.yMax = ma;
	}

	void OnGUI() {
		if(!m_guiDebug) return;
		
		int i = 0;
		foreach(Curve curve in m_curves.Values) {
			// Colours cycle through the six entries in the dictionary's enumeration order.
			curve.GuiDraw(cols[i++%cols.Length]);
		}
	}

}
