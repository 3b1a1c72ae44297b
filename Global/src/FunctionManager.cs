/*
 * Keeps the loaded functions in a name-keyed dictionary behind a static instance, which is set
 * when the component wakes and filled from an XML file in the config folder. Save writes every
 * function under a Functions root. Load recreates each function element's type by name and lets
 * that instance read the rest. GetFunction looks functions up by name and creates the component on
 * demand when no instance exists yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
public class FunctionManager : MonoBehaviour {
	
	public static FunctionManager g_instance = null;
	/// <summary>
	/// Keyed by m_name at insertion; renaming a function later doesn't change its key.
	/// </summary>
	public Dictionary<string,Function> m_functions = new Dictionary<string, Function>();
	
	// Use this for initialization
	public virtual void Awake () 
	{
		g_instance = this;
		Load();
	}
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// Starts as a 0-to-1 ease-in-out curve and takes the first free name: "New function", then
	/// "New function (2)", "(3)" and so on.
	/// </summary>
	public Function CreateNew()
	{
		Function f = new CurveFunction(AnimationCurve.EaseInOut(0f,0f,1f,1f));
		f.m_name = "New function";
		
		int i = 2;
		while(m_functions.ContainsKey(f.m_name))
		{
			f.m_name = "New function (" + (i++) + ")";
		}
		
		m_functions.Add(f.m_name,f);
		return f;
		
	}
	
	
	public void Save(string basename = "StandardFunctions.xml"){
		string path = Global.Paths.ConfigPath() + "/" + basename;
		// XML writer
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;

        using(XmlWriter writer = XmlWriter.Create(path, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Functions");
        	// Functions are written in dictionary enumeration order.
        	foreach(Function f in m_functions.Values)
            {
				f.WriteToXml(writer);
			}
			
            writer.WriteEndElement();
            writer.Close();
 		}
	}
	
	public void Load(string basename = "StandardFunctions.xml", bool additive = false){
		string path = Global.Paths.ConfigPath() + "/" + basename;
		// A missing file leaves the current functions untouched, since clearing happens only after
		// this check.
		if(!System.IO.File.Exists(path))
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning,"Unable to find functions definition file " + path,5);
			return;
		} 
		
		if(!additive)
			m_functions.Clear();
			
		Utils.U3DP_Debug(Utils.DebugType.Log,"Functions file loading ="+path,10);
		using(XmlReader reader = XmlReader.Create(path))
	    {
	        while(reader.Read())
	        {
	            if(reader.NodeType == XmlNodeType.Element)
	            {
		            if(reader.Name == "function")
		            {
						string name = reader.GetAttribute("name");
						string type = reader.GetAttribute("type");
						
						// The type attribute must name a type that Type.GetType can resolve, and
						// Activator.CreateInstance needs a parameterless constructor on it.
						// Otherwise the element is logged and passed over.
						Type functionType = (type != null ? Type.GetType(type) : null);
						Function f = (functionType != null ? (Function)Activator.CreateInstance(functionType) : null);
						if(f!=null)
						{
		    				Utils.U3DP_Debug(Utils.DebugType.Log,"Function " + name + " of type " + type + " created.",10);
							
		    				// The name attribute is applied before ReadFromXml reads the rest, up
		    				// to the closing function tag.
		    				f.m_name = name;
		    				f.ReadFromXml(reader);
							
							// When names repeat, the first loaded function is kept and later ones
							// are only logged.
							if(!m_functions.ContainsKey(f.m_name))
								m_functions.Add(f.m_name,f);
							else
							{
								Utils.U3DP_Debug(Utils.DebugType.Warning,"A function with this name is already loaded : " + name,5);
							}
						}	
						else
						{
							Utils.U3DP_Debug(Utils.DebugType.Warning,"Unable to create function " + name + " of type",5);
						}
					}
				}
			}
			reader.Close();
		}
	}
	
	public static Function GetFunction(string s)
	{
		/// standard can be called in awake singleton may not be set 
		if(g_instance == null)
			g_instance = GameObject.Find("TABLE").AddComponent<FunctionManager>();
		
		
		
		if(!g_instance.m_functions.ContainsKey(s))
			return null;
		return g_instance.m_functions[s];
	}
}
