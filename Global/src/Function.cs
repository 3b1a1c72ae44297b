/*
 * Wraps a one-variable function f(x, p) with a parameter array, a rectangle of bounds and an
 * optional table of precomputed samples, and draws and edits it with Unity's immediate-mode GUI.
 * Precompute fills the table with values normalized to the bounds. GetNormalizedValue and GetValue
 * read from that table when samples are enabled, or call the delegate directly otherwise. Bound
 * and parameter edits made from the GUI or read from XML call Precompute again, so the table keeps
 * matching them. WriteToXml and ReadFromXml serialize the shared fields, with two virtual hooks
 * for subclass data.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System;
public class Function
{    
	/// <summary>
	/// Toggled by the E button; it switches labels, bounds, name and description between read-only
	/// display and text fields.
	/// </summary>
	protected bool m_editing = false;
	protected bool m_displayDescription = false;
	/// <summary>
	/// Scroll position of the parameter column in DrawGui, kept between frames.
	/// </summary>
	private Vector2 paramScroll = Vector2.zero;
	private Vector2 descSv = Vector2.zero;
	
	/// <summary>
	/// When false the E button is not drawn, so the graph can't enter edit mode from the GUI.
	/// </summary>
	protected bool m_editable = true;
	public string m_name = "Function";
	
	/// <summary>
	/// Window of the graph: x runs from xMin to xMax, and y values are normalized against yMin and
	/// height.
	/// </summary>
	public Rect m_bounds = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	/// <summary>
	/// Parameters passed to the delegate whenever a call gives no array of its own; may be null.
	/// </summary>
	public float[] m_p = null;
	
	/// <summary>
	/// Number of cached samples; zero or less turns the cache off.
	/// </summary>
	public int m_precomputeSamples;
	/// <summary>
	/// Cached values of fun, already normalized to m_bounds and evenly spaced over the x range.
	/// </summary>
	protected float[] m_precomputed = null;	
	
	/// <summary>
	/// Text of the four bound fields, kept apart from m_bounds so a half-typed, unparsable entry
	/// survives between frames.
	/// </summary>
	private string xmin = "";
	private string xmax = "";
	private string ymin = "";
	private string ymax = "";
	
	protected ComputeValueFunction fun;
	/// <summary>
	/// Takes x in the units of m_bounds and the parameter array, and returns f(x).
	/// </summary>
	public delegate float ComputeValueFunction(float x,float[] p);
	
	public string m_description;
	public string m_xLabel = "x";
	public string m_yLabel = "f(x)";
	
	/// <summary>
	/// Identity function over the unit square, with a 500-sample cache.
	/// </summary>
	public Function(){
	fun = new ComputeValueFunction(FunX);
	m_bounds = new Rect(0.0f,0.0f,1.0f,1.0f);
	m_p=null;
	m_precomputeSamples = 500; 
	Precompute(m_precomputeSamples,m_p); 
	}
	
	
	/// <summary>
	/// A null delegate falls back to FunX. A precomputeSamples of zero or less leaves the table
	/// unbuilt, and lookups then call the delegate each time.
	/// </summary>
	public Function(ComputeValueFunction f,Rect bounds, float[] p = null,int precomputeSamples=500){		
		if(f == null)					
			fun = new ComputeValueFunction(FunX);
		else
			fun = f;
		m_bounds = bounds;
		m_p=p;
		Precompute(precomputeSamples,p);
	}
	
	/// <summary>
	/// Sample i sits at xMin + i*width/(n-1), so the first and last samples land exactly on xMin
	/// and xMax, and each stores (f(u) - yMin)/height. For bounds x 0..2 and y 0..4 with FunSquare
	/// and n = 500, sample 499 is at u = 2, f = 4, and is stored as 1.
	/// </summary>
	protected void Precompute(int precomputeSamples = 500, float[] p = null)
	{
		m_precomputeSamples = precomputeSamples;
		if(m_precomputeSamples > 0)
		{
			m_precomputed = new float[m_precomputeSamples];
			for(int i=0;i<m_precomputed.Length;i++) {
				float u = m_bounds.xMin + (i*m_bounds.width/(m_precomputed.Length-1));
				m_precomputed[i] = (fun(u,p==null?m_p:p) - m_bounds.yMin)/(m_bounds.height);
			}
		}
	}
	
	//val = x(param), unlike GetValue which is x = param
	public float GetNormalizedValue(float x,float[] p=null)
	{
		// Takes the sample at or below x with no interpolation: x = 0.5 with 500 samples gives
		// floor(499*0.5) = 249. Values of x outside 0..1 are clamped to the end samples, while the
		// direct path below extrapolates instead.
		if(m_precomputeSamples > 0)
		{
			int sample = Mathf.FloorToInt((m_precomputed.Length-1)*x);
			if(sample < 0)
				sample = 0;
			if(sample >= m_precomputed.Length)
				sample = m_precomputed.Length - 1;
			return m_precomputed[sample];
		}
		return (fun(m_bounds.xMin + x*m_bounds.width,p==null?m_p:p)-m_bounds.yMin)/(m_bounds.height);
	}
	
	/// <summary>
	/// Maps x into the 0..1 range of the bounds, looks up the cache and maps the result back. With
	/// bounds x 0..2, y 0..4 and FunSquare, x = 1 gives 0.5, sample 249 at u ≈ 0.998, stored ≈
	/// 0.249, returned ≈ 0.996. On this path p is not used; the cache holds values built with the
	/// parameters last given to Precompute.
	/// </summary>
	public float GetValue(float x,float[] p=null)
	{
		if(m_precomputeSamples > 0)
			return GetNormalizedValue((x - m_bounds.xMin)/(m_bounds.width),null)*m_bounds.height + m_bounds.yMin;
		else return fun(x,p==null?m_p:p);
	}
	
	/// STANDARD FUNCTION
	
	public static float FunX(float x,float[] p)
	{
		return x;
	}
	
	/// <summary>
	/// Ignores p.
	/// </summary>
	public static float FunSquare(float x,float[] p)
	{
		return x*x;
	}
	
	/// <summary>
	/// Raises x to the exponent p[0], so p needs at least one element.
	/// </summary>
	public static float FunPow(float x,float[] p)
	{
		return Mathf.Pow(x,p[0]);
	}
	
	/// <summary>
	/// Step function that returns p[1] below the threshold p[0] and p[2] at or above it; p needs at
	/// least three elements.
	/// </summary>
	public static float FunThreshold(float x,float[] p)
	{
		return x < p[0] ? p[1] : p[2];
	}
	
	
	/// <summary>
	/// Lays out a 25-pixel strip on the left for the y axis text and one at the bottom for the x
	/// axis text, each 5 pixels off the plot box r. It stores r in m_canvas and reads it back for
	/// the curve step.
	/// </summary>
	public virtual void DrawGuiFunction(Rect rect,string name="Function")
	{
		// The bound text fields are filled from m_bounds only once, and again after ReadFromXml.
		// Other later changes to m_bounds made directly in code do not show in the fields.
		if(!boundsInit)
		{
			xmin = "" + m_bounds.xMin;
			xmax = "" + m_bounds.xMax;
			ymin = "" + m_bounds.yMin;
			ymax = "" + m_bounds.yMax;
			boundsInit = true;
		}
		
		// The parameter text is rebuilt when it is missing or shorter than m_p. DrawGui relies on
		// this having run first, because it indexes input by parameter.
		if(m_p != null)
		if(input == null || (input.Length < m_p.Length && m_p.Length>0))
		{
			input = new string[m_p.Length];
			for(int i=0;i<m_p.Length;i++)
			{
				input[i]="" + m_p[i];
			}
		}
		
		float yboundsWidth = 50f;
		float xboundsWidth = yboundsWidth;
		float padding = 5f;
		
		Rect r 		= new Rect(rect.xMin + 25f + 5f,rect.yMin ,rect.width - 25f-5f,rect.height - 25 - 5f);
		Rect rX 	= new Rect(rect.xMin + 25f + 5f,rect.yMax - 25 ,rect.width - 25f-5f,25f);
		Rect rY 	= new Rect(rect.xMin ,rect.yMin ,25 ,rect.height - 25f - 5f);
		Rect rPar 	= new Rect(rect.xMin ,rect.yMax - 25 ,25 ,25);
		
		Rect rGHead	= new Rect(r.xMin + 10 + 25f, r.yMin + 5 ,r.width - 20f - 50 ,25f);
		Rect rDesc 	= new Rect(r.xMax - 5- 25 ,r.yMin + 5 , 25, 25);
		
		Rect rGDesc = new Rect(rGHead.xMin,rGHead.yMax+5 , rGHead.width, r.height - 15 - 25);
		
		m_canvas = r;
		
		GUI.Box(r," ");
		if(m_editable)
		if(GUI.Button(rPar,"E"))
			m_editing = !m_editing;
		
		// Axes with arrowheads: the y axis points up from the bottom-left corner, and the x axis
		// points right along the bottom.
		GuiHelper.DrawLine(new Vector2(r.xMin,r.yMax),new Vector2(r.xMin,r.yMin),Color.white,2);
		GuiHelper.DrawLine(new Vector2(r.xMin,r.yMin),new Vector2(r.xMin - 5,r.yMin+10),Color.white,1);
		GuiHelper.DrawLine(new Vector2(r.xMin,r.yMin),new Vector2(r.xMin+5,r.yMin+10),Color.white,1);
		
		GuiHelper.DrawLine(new Vector2(r.xMin,r.yMax),new Vector2(r.xMax,r.yMax),Color.white,2);
		GuiHelper.DrawLine(new Vector2(r.xMax,r.yMax),new Vector2(r.xMax - 10,r.yMax-5),Color.white,1);
		GuiHelper.DrawLine(new Vector2(r.xMax,r.yMax),new Vector2(r.xMax-10,r.yMax + 5),Color.white,1);
		
		if(m_editing)
			m_xLabel = GUI.TextField(new Rect(rX.xMin+50+5,rX.yMin,rX.width - 100 - 10,25),m_xLabel);
		else
			GUI.Label(rX,m_xLabel);
		
		if(m_editing)
		{
			float val=0f;
			// The field turns red while its text doesn't parse. m_bounds changes, and the cache is
			// rebuilt, only when the text parses to a new value; the same rule holds for all four
			// bounds.
			GUI.color = (float.TryParse(xmin,out val)?Color.white:Color.red);
			xmin = GUI.TextField(new Rect(rX.xMin,rX.yMin,xboundsWidth,25),xmin);
			if(float.TryParse(xmin,out val))
				if(val!= m_bounds.xMin)
				{
					m_bounds.xMin = val;
					Precompute(m_precomputeSamples,m_p);
				}
			GUI.color = Color.white;
		}
		else
			GUI.Label(new Rect(rX.xMin,rX.yMin,xboundsWidth,25),"" + m_bounds.xMin);
		
		if(m_editing)
		{
			float val=0f;
			GUI.color = (float.TryParse(xmax,out val)?Color.white:Color.red);
			xmax = GUI.TextField(new Rect(rX.xMax-xboundsWidth,rX.yMin,xboundsWidth,25),xmax);
			if(float.TryParse(xmax,out val))
				if(val!= m_bounds.xMax)
				{
					m_bounds.xMax = val;
					Precompute(m_precomputeSamples,m_p);
				}
			GUI.color = Color.white;
		}
		else
			GUI.Label(new Rect(rX.xMax-xboundsWidth,rX.yMin,xboundsWidth,25),"" + m_bounds.xMax);
		
		// Rotates the GUI by -90 degrees about the bottom-left of rY. The following rects then lie
		// along the y strip: their x runs upward over rY.height and their height spans rY.width.
		// The saved matrix is restored once the y fields are drawn.
		Matrix4x4 guiMat = GUI.matrix;
		Vector3 pos = new Vector3(rY.xMin,rY.yMax,0);
		Quaternion rot = Quaternion.identity;
		rot.eulerAngles = new Vector3(0.0f,0.0f,-90f); 
		GUI.matrix = Matrix4x4.TRS( pos, rot, Vector3.one );
		
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		if(m_editing)
			m_yLabel = GUI.TextField(new Rect(yboundsWidth + padding,0 ,rY.height - yboundsWidth*2 - padding*2,rY.width),m_yLabel);
		else
			GUI.Label(new Rect(0,0 ,rY.height,rY.width),m_yLabel);
		if(m_editing)
		{
			float val=0f;
			GUI.color = (float.TryParse(ymin,out val)?Color.white:Color.red);
			// In the rotated frame, ymin sits at the bottom end of the strip and ymax at the top
			// end.
			ymin = GUI.TextField(new Rect(0,0,yboundsWidth,25),ymin);
			if(float.TryParse(ymin,out val))
				if(val!= m_bounds.yMin)
				{
					m_bounds.yMin = val;
					Precompute(m_precomputeSamples,m_p);
				}
			GUI.color = Color.white;
		}
		else
			GUI.Label(new Rect(0,0,yboundsWidth,25),"" + m_bounds.yMin);
		
		if(m_editing)
		{
			float val=0f;
			GUI.color = (float.TryParse(ymax,out val)?Color.white:Color.red);
			ymax = GUI.TextField(new Rect(rY.height-yboundsWidth,0,yboundsWidth,25),ymax);
			if(float.TryParse(ymax,out val))
				if(val!= m_bounds.yMax)
				{
					m_bounds.yMax = val;
					Precompute(m_precomputeSamples,m_p);
				}
			GUI.color = Color.white;
		}
		else
			GUI.Label(new Rect(rY.height-yboundsWidth,0,yboundsWidth,25),"" + m_bounds.yMax);
		GUI.matrix = guiMat;
		
		// Gives about one segment for every two pixels of plot width. x runs over 0..1, and
		// GetNormalizedValue gives the height, which is flipped with r.yMax - y because GUI y
		// grows downward.
		float step = 1f/(m_canvas.width * 0.5f);
		Vector2 prev = Vector2.zero;
		for(float x=step;x<=1f;x+= step)
		{	
			Vector2 now = new Vector2(x,GetNormalizedValue(x));
			
			Vector2 u = new Vector2(prev.x * r.width + r.xMin,r.yMax - prev.y * r.height);
			Vector2 v = new Vector2(now.x * r.width + r.xMin,r.yMax - now.y * r.height);
			
			prev = now;
			
			// Segments with either end more than a pixel outside the plot are skipped, so values
			// beyond the y bounds leave gaps instead of drawing over the frame.
			Rect clip = new Rect(r.x-1,r.y-1,r.width+2,r.height+2);
			if(clip.Contains(u) && clip.Contains(v))
				GuiHelper.DrawLine(u,v,Color.white,2);
		}
		
		if(m_editing)
			m_name = GUI.TextField(rGHead,m_name);
		else
			GUI.Box(rGHead,m_name);
		
		if(GUI.Button(rDesc,m_displayDescription?"-":"+"))
			m_displayDescription = !m_displayDescription;
		if(m_displayDescription)
		{
			// Outside edit mode the text area is disabled, so the description can be read but not
			// changed.
			GUI.enabled = m_editing;
			m_description = GUI.TextArea(rGDesc,m_description);
			GUI.enabled = true;
		}
	}
	
	/// <summary>
	/// Text of each parameter field, parallel to m_p; ReadFromXml sets it to null to force a
	/// rebuild.
	/// </summary>
	string[] input = null;
	/// <summary>
	/// Plot rectangle from the last DrawGuiFunction call.
	/// </summary>
	public Rect m_canvas;
	/// <summary>
	/// False until the bound fields are filled from m_bounds; ReadFromXml resets it.
	/// </summary>
	bool boundsInit=false;
	
	/// <summary>
	/// Draws a 300 by 150 graph followed by an 80-pixel scrolling column with one text field per
	/// parameter, using GUILayout, so it runs inside a GUI pass.
	/// </summary>
	public void DrawGui(string name = "Function")
	{
		GUILayout.BeginHorizontal();
		
		GUILayout.Box(name,GUILayout.Width(300),GUILayout.Height(150));
		Rect rect = GUILayoutUtility.GetLastRect();
		
		DrawGuiFunction(rect,name);
		
		paramScroll = GUILayout.BeginScrollView(paramScroll,GUILayout.Width(80));
		if(m_p != null)
		for(int i=0;i< m_p.Length;i++)
		{
			float val;
			// Same rule as the bound fields: the field is red when unparsable, and a parsed new
			// value updates m_p and rebuilds the cache.
			GUI.color = (float.TryParse(input[i],out val)?Color.white:Color.red);
			input[i] = GUILayout.TextField(input[i]);
			if(float.TryParse(input[i],out val))
				if(val!= m_p[i])
				{
					m_p[i] = val;
					Precompute(m_precomputeSamples,m_p);
				}
			GUI.color = Color.white;
		}
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
	}

	
	
	
	
	/// <summary>
	/// Writes floats in the invariant culture, which ReadFromXml also reads, so files carry over
	/// between cultures with different decimal separators.
	/// </summary>
	public virtual void WriteToXml(XmlWriter writer){
		writer.WriteStartElement("function");
		writer.WriteAttributeString("name",m_name);
		// The full type name lets FunctionManager.Load recreate the right subclass through
		// Type.GetType.
		writer.WriteAttributeString("type",""+GetType().ToString());
		
		writer.WriteAttributeString("precomputeSamples",m_precomputeSamples + "");
				
		writer.WriteStartElement("description");
		writer.WriteValue(m_description);
		writer.WriteEndElement();
		
		writer.WriteStartElement("xLabel");
		writer.WriteValue(m_xLabel);
		writer.WriteEndElement();
		
		writer.WriteStartElement("yLabel");
		writer.WriteValue(m_yLabel);
		writer.WriteEndElement();
		
		// Each value is followed by a comma, so 1 and 2.5 give "1,2.5,". ReadFromXml drops the
		// empty last piece because it fails to parse.
		string allParams = "";
		if(m_p!=null)
			foreach(float a in m_p) allParams += a.ToString(CultureInfo.InvariantCulture)+",";
		writer.WriteStartElement("params");
		writer.WriteValue(allParams);
		writer.WriteEndElement();
		
		writer.WriteStartElement("bounds");
		writer.WriteAttributeString("xmin",m_bounds.xMin.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("xmax",m_bounds.xMax.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("ymin",m_bounds.yMin.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("ymax",m_bounds.yMax.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		
		if(fun.GetInvocationList().Length > 0)
		writer.WriteStartElement("funName");
		// Records the type reported for the delegate's first method; ReadFromXml reads past this
		// element without using it.
		writer.WriteValue(((fun.GetInvocationList()[0]).Method).ReflectedType.FullName);
		writer.WriteEndElement();
		
		// Written even when empty, so subclasses put their own data inside it through
		// WriteToXmlSpecifics.
		writer.WriteStartElement("specifics");
		WriteToXmlSpecifics(writer);
		writer.WriteEndElement();
		
		
		writer.WriteEndElement();
	}
	
	
	/// <summary>
	/// Reads nodes until the closing function tag and dispatches on element names, so elements may
	/// come in any order and unknown names are passed over. Params and bounds each rebuild the
	/// cache when read.
	/// </summary>
	public virtual void ReadFromXml(XmlReader reader){
		while(reader.Read()){
		if(reader.NodeType == XmlNodeType.EndElement && reader.Name == "function")
			break;
		
		else if(reader.NodeType == XmlNodeType.Element)
		{
			if(reader.Name == "function")
			{
				int.TryParse(reader.GetAttribute("precomputeSamples"),out m_precomputeSamples);
			}
			else
			if(reader.Name == "description")
			{
				m_description = reader.ReadString();
			}
			else
			if(reader.Name == "xLabel")
			{
				m_xLabel= reader.ReadString();
			}
			else
			if(reader.Name == "yLabel")
			{
				m_yLabel= reader.ReadString();
			}
			else
			if(reader.Name == "params")
			{
				string[] al = reader.ReadString().Split(',');
				List<float> l = new List<float>();
				foreach(string ax in al) { float f=0f; 
				if(float.TryParse(ax,NumberStyles.Float,CultureInfo.InvariantCulture,out f))
					l.Add(f);
				}
				// An empty or wholly unparsable list sets m_p to null, not to an empty array.
				// Clearing input makes DrawGuiFunction rebuild the parameter text.
				m_p = (l.Count>0?l.ToArray():null);
				input = null;
				Precompute(m_precomputeSamples,m_p);
			}
			else
			if(reader.Name == "bounds")
			{
			 	try {
				// A missing or unparsable attribute throws, and the catch below logs it while the
				// old bounds stay as they were.
				Vector2 minBounds = new Vector2(float.Parse(reader.GetAttribute("xmin"),CultureInfo.InvariantCulture),
												float.Parse(reader.GetAttribute("ymin"),CultureInfo.InvariantCulture));
				Vector2 maxBounds = new Vector2(float.Parse(reader.GetAttribute("xmax"),CultureInfo.InvariantCulture),
												float.Parse(reader.GetAttribute("ymax"),CultureInfo.InvariantCulture));
				// Rect.Set takes origin and size, so width and height come from max minus min.
				m_bounds.Set(minBounds.x,minBounds.y,maxBounds.x-minBounds.x,maxBounds.y-minBounds.y);
				boundsInit = false;
				Precompute(m_precomputeSamples,m_p);
			 	}      
        		catch
				{
					Utils.U3DP_Debug(Utils.DebugType.Error,"Error while reading function " + m_name + " bounds.",1);
				}
			}
			else
			if(reader.Name == "funName")
			{
				reader.ReadString();
			}
			else
			if(reader.Name == "specifics")
			{
				// Subclasses read their own data here, with the reader on the specifics element.
				ReadFromXmlSpecifics(reader);
			}
		}
		
		}
	}
	
	/// <summary>
	/// Empty hooks; the base class stores nothing extra.
	/// </summary>
	public virtual void WriteToXmlSpecifics(XmlWriter writer)
	{
	}
	
	public virtual void ReadFromXmlSpecifics(XmlReader reader)
	{
	}
}
