/*
 * Exposes the public fields of a type or object, and its properties when `m_tuneProperties` is
 * set, as editable IMGUI rows in a window docked on the left. `Init` gathers the members into `mi`
 * and caches each value as text in the parallel array `tmp`. The window callback `DrawContentsCB`
 * then calls `GUIDisplayFields`, which draws one row per member through `GUIAddField`. Edits are
 * written back with `SetValue` and reported through `m_valueChangedCB`. `Save` and `Load` store
 * the member values as XML, and `Load` applies each one through `ParseValue`.
 */
using UnityEngine;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using U3DP;


public class BxGenericTuner : MonoBehaviour {

	protected System.Type m_type;

    public delegate void ValueSetCB(object o, string field, object v);

    /// <summary>
    /// Invoked directly after every edit, so it needs at least one handler from `Start` or
    /// `AddCallback` before values change.
    /// </summary>
    public ValueSetCB m_valueChangedCB;

   
	/// <summary>
	/// Parallel to `tmp`: index i in both arrays refers to the same member.
	/// </summary>
	protected List<MemberInfo> mi = new List<MemberInfo>();

    /// <summary>
    /// Holds the text being edited for each member. It is kept even when it does not parse, so a
    /// half-typed number survives between GUI passes.
    /// </summary>
    protected string[] tmp;

    public BxWindow m_window;

    protected string m_tunername;

    protected object m_object;

    private static Texture2D tex = null;

    public object Object { get { return m_object; } }

    public bool m_tuneProperties = false;

    public virtual void Start() {
        // Registers the logging handler so that `m_valueChangedCB` has at least one handler.
        m_valueChangedCB += new ValueSetCB(ValueChangedCB);

    }

    public virtual void AddCallback(ValueSetCB cb) {
        m_valueChangedCB += cb;
    }


    public virtual bool Init(string typeName, string tunerName = "generic Tuner" ) {
		
		// Type.GetType finds names in the calling assembly and mscorlib; other names fall back to
		// Compiler.a.
		System.Type t = System.Type.GetType(typeName);

        if (t == null) {
            // Maybe it's in another assembly

            t = Compiler.a != null ? Compiler.a.GetType(typeName) : null;

            if(t == null) {
                Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find the type " + typeName, 1);
                return false;
            }
        }
        
        return Init(t, tunerName);
    }


    public virtual bool Init(object o, string tunerName = "generic Tuner") {
        // Set before calling the Type overload so that GetValue reads this instance's values. It
        // is cleared if that call fails.
        m_object = o;

        if(!Init(o.GetType(), tunerName + " (Instance)")) {
            m_object = null;
            return false;
        }

        return true;
    }

    public virtual bool Init(System.Type type, string tunerName = "generic Tuner" ) {

        // Clears `mi` so that repeated Init calls do not stack members from an earlier type.
        Reset();

       		
		// Get exposed properties
		m_tunername = tunerName;
		m_type = type;

        Utils.U3DP_Debug(Utils.DebugType.Log, "Members of " + type.Name, 10);

		// GetFields with no flags returns only public fields, both instance and static.
		FieldInfo[] props = m_type.GetFields ();
		for(int i=0; i < props.Length; i++) {
			mi.Add(props[i]);
		}
        if(m_tuneProperties) {
            PropertyInfo[] pp = m_type.GetProperties();
            for (int i = 0; i < pp.Length; i++) {
                mi.Add(pp[i]);
            }
        }
		
        tmp = new string[mi.Count];

		for(int i=0; i < tmp.Length; i++) {
			// The string concatenation turns a null value into an empty string.
			tmp[i] = ""+GetValue(mi[i], m_object);

            Utils.U3DP_Debug(Utils.DebugType.Log, mi[i].Name + " = " + tmp[i], 10);
		}
        
        // The window is created once, hidden and docked at width 250. Later Init calls only
        // retitle it.
        if(m_window==null) {
            m_window = BxWindowsManager.CreateWindow(m_tunername, DrawContentsCB, 15);
            BxWindowsManager.DockLeft(m_window, 250);
            m_window.Hide();
        } else {
            m_window.m_title = m_tunername;
        }
        
        return true;

    }

    public virtual void Reset() {

        mi.Clear();
    }




    public virtual void GUIDisplayFields () {



		GUILayout.BeginVertical();

		for(int i=0; i < mi.Count; i++) {

			GUIAddField(mi[i], i);

		}

		GUILayout.EndVertical();

	}

	// Abstraction layer to manipulate member variables / properties
	protected void SetValue(MemberInfo info, object o, object v)
	{
		if (info is FieldInfo)
		{
			((FieldInfo)info).SetValue (o, v);
			return;
		}

		if (info is PropertyInfo)
		{
			((PropertyInfo)info).SetValue (o,v, null);
			return;
		} 
	} 

	protected object GetValue(MemberInfo info, object o)
	{
		if (info is FieldInfo)
			return ((FieldInfo)info).GetValue (o);

		if (info is PropertyInfo)
			return ((PropertyInfo)info).GetValue(o, null);

		return null;
	}

	/// <summary>
	/// Returns the full type name, such as System.Single, which the branches in ParseValue and
	/// GUIAddField compare against.
	/// </summary>
	protected string TypeName(MemberInfo info)
	{
		if (info is FieldInfo)
			return ((FieldInfo)info).FieldType.ToString();

		if (info is PropertyInfo)
			return ((PropertyInfo)info).PropertyType.ToString();

		return null;
	}


    /// <summary>
    /// Converts saved text back into a member value. Float, int and bool values are applied only
    /// when they parse. Color and Vector2 values use float.Parse directly.
    /// </summary>
    protected void ParseValue(MemberInfo info, string v)
    {
        if(TypeName(info).Equals("System.Single")) {
            float f = 0.0f;
            if (float.TryParse(v, out f))
            {
                SetValue(info, m_object, f);
                m_valueChangedCB(m_object, info.Name, f);
            }
        } else if (TypeName(info).Equals("System.Int32")) {
            int i = 0;
            if (int.TryParse(v, out i))
            {
                SetValue(info, m_object, i);
                m_valueChangedCB(m_object, info.Name, i);
            }
        } else if (TypeName(info).Equals("UnityEngine.Color"))
        {
            Color c = Color.red;
            bool advanced = false;

            // Expects Unity's Color text, such as "RGBA(0.100, 0.200, 0.300, 1.000)", optionally
            // followed by the ",E" or ",e" flag that GUIAddField appends.
            string[] st = v.Replace("RGBA(","").Replace(")","").Split(',');
            c = new Color(float.Parse(st[0]), float.Parse(st[1]), float.Parse(st[2]), float.Parse(st[3]));
            if (st.Length > 4)
            {
                advanced = st[4].Equals("E");
            }

            // The handler runs before SetValue here, so it sees the old member value if it reads
            // the member.
            m_valueChangedCB(m_object, info.Name, c);
            SetValue(info, m_object, c);
        } else if (TypeName(info).Equals("Function")) {

            // Nothing to do
        } else if (TypeName(info).Equals("System.Boolean")) {

            bool a = false;
            if (bool.TryParse(v, out a))
            {
                SetValue(info, m_object, a);
                m_valueChangedCB(m_object, info.Name, a);
            }

        } else if (TypeName(info).Equals("System.String")) {

            SetValue(info, m_object, v);
            m_valueChangedCB(m_object, info.Name, v);

        } else if (TypeName(info).Equals("UnityEngine.Vector2")) {

            string[] st = v.Replace("(", "").Replace(")", "").Split(',');

            Vector2 vv = new Vector2(float.Parse(st[0]), float.Parse(st[1]));
            
            SetValue(info, m_object, vv);

            m_valueChangedCB(m_object, info.Name, vv);

        }
        else
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unhandled type for " + info.Name + " : " + TypeName(info), 1);
        }

    }


	protected virtual void GUIAddField(MemberInfo info, int i)
	{
		if (TypeName(info).Equals("System.Single"))
		{
			GUILayout.BeginHorizontal ();

            GUILayout.Label(info.Name, GUILayout.Width (160));

            float va = 0.0f;
            // The field is tinted red while its text does not parse as a float.
            GUI.color = (float.TryParse(tmp[i], out va)) ? Color.white : Color.red;

            string old = tmp[i];
            tmp[i] = GUILayout.TextField (old, GUILayout.Width (80));

            GUI.color = Color.white;

            // Writes back only when the text changed and parses, so invalid text stays on screen
            // without touching the member.
            if (float.TryParse(tmp[i], out va) && (old!=tmp[i]))
			{
                SetValue(info, m_object, va);
                m_valueChangedCB(m_object, info.Name, va);
            }

            GUILayout.EndHorizontal();
		} 
        else if(TypeName(info).Equals("System.Int32"))
        {
            GUILayout.BeginHorizontal();

            GUILayout.Label(info.Name, GUILayout.Width(120));

            int va = 0;
            GUI.color = (int.TryParse(tmp[i], out va)) ? Color.white : Color.red;

            string old = tmp[i];
            tmp[i] = GUILayout.TextField(old, GUILayout.Width(80));

            GUI.color = Color.white;

            if (int.TryParse(tmp[i], out va) && (old != tmp[i]))
            {
                SetValue(info, m_object, va);
                m_valueChangedCB(m_object, info.Name, va);
            }

            GUILayout.EndHorizontal();

        }
        else if (TypeName(info).Equals("UnityEngine.Color"))
        {
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();
            GUILayout.Label(info.Name, GUILayout.Width(120));


            // Cheap to create each pass, because the palette texture is built only on the first
            // construction.
            BxColorPicker picker = new BxColorPicker();

            Color newCol = Color.red;
            bool newAdvanced = false;

            // The cached text holds the color plus the expand flag: E means the picker is open.
            string[] st = tmp[i].Replace("RGBA(", "").Replace(")", "").Split(',');
            newCol = new Color(float.Parse(st[0]), float.Parse(st[1]), float.Parse(st[2]), float.Parse(st[3]));
            if (st.Length > 4)
            {
                newAdvanced = st[4].Equals("E");
            }


            if (tex == null) {
                tex = new Texture2D(1, 1);
            }

            tex.SetPixel(1, 1, newCol);
            tex.Apply();

            // The swatch button toggles the flag, which shows or hides the full picker below the
            // row.
            if (GUILayout.Button("", GUILayout.Width(50), GUILayout.Height(25)))
            {
                newAdvanced = !newAdvanced;
            }

            Rect r = GUILayoutUtility.GetLastRect();
            GUI.DrawTexture(new Rect(r.x + 5, r.y + 5, r.width - 10, r.height - 10), tex);


            GUILayout.EndHorizontal();
            

            if (newAdvanced)
            {
                Color c = picker.ColorPick(newCol);
                // Only a color that differs from the one shown triggers the write and the
                // callback.
                if(c != newCol) {
                    m_valueChangedCB(m_object, info.Name, c);
                    SetValue(info, m_object, c);
                }

                newCol = c;
            }

            // The cache is rewritten every pass, so a click toggles the flag and a pick updates
            // the color, for example "RGBA(1.000, 0.000, 0.000, 1.000),E".
            tmp[i] = "" + newCol + "," + ((newAdvanced) ? "E" : "e");

            GUILayout.EndVertical();
        }
        else if(TypeName(info).Equals("UnityEngine.Vector2"))
        {
            
            GUILayout.BeginHorizontal();

            GUILayout.Label(info.Name, GUILayout.Width(120));

            string[] st = tmp[i].Replace("(", "").Replace(")", "").Split(',');

            float[] va = new float[st.Length];
            string[] clean = new string[st.Length];

            Vector2 old =new Vector2();
            // The previous value comes from the cached text, with unparsable parts read as 0. For
            // example, "(1,abc)" gives (1,0).
            if (!float.TryParse(st[0], out old.x))
            {
                old.x = 0;
            }
            if (!float.TryParse(st[1], out old.y))
            {
                old.y = 0;
            }

            for (int j=0; j<2; j++)
            {

                float v = 0;
                GUI.color = (float.TryParse(st[j], out v)) ? Color.white : Color.red;

                string s = GUILayout.TextField(st[j], GUILayout.Width(40));
                clean[j] = s; 

                GUI.color = Color.white;

                // An unparsable component counts as 0. If "(1,abc)" is left unchanged, old and new
                // are both (1,0), so nothing is written.
                if(!float.TryParse(s, out va[j]))
                {
                    va[j] = 0;
                }
            }

            GUILayout.EndHorizontal();

            // Keeps the raw typed text, invalid or not, so the next pass shows it unchanged.
            tmp[i] = "("+clean[0]+","+clean[1]+")";

            Vector2 newVal = new Vector2(va[0], va[1]);

            if (old != newVal)
            {
                SetValue(info, m_object, newVal);
                m_valueChangedCB(m_object, info.Name, newVal);
            }

        }
        else if (TypeName(info).Equals("Function"))
        {
        }
        else if (TypeName(info).Equals("System.Boolean"))
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(info.Name, GUILayout.Width(120));
            // Booleans read the live member instead of `tmp`, so the toggle also reflects changes
            // made elsewhere.
            bool b = (bool)GetValue(info, m_object);
            bool newb = GUILayout.Toggle(b, "", GUILayout.Width(80));
            if(newb!=b) {
                SetValue(info, m_object, newb);
                m_valueChangedCB(m_object, info.Name, newb);
            }
            GUILayout.EndHorizontal();
        }
        else if (TypeName(info).Equals("System.String"))
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(info.Name, GUILayout.Width(120));
            string oldValue = tmp[i];
            tmp[i] = GUILayout.TextField(oldValue, GUILayout.Width(80));

            if (oldValue!= tmp[i])

            {
                SetValue(info, m_object, tmp[i]);
                m_valueChangedCB(m_object, info.Name, tmp[i]);
            }

            GUILayout.EndHorizontal();
        }
        else
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unhandled type for " + info.Name + " : " + TypeName(info), 1);
        }

    }

    public void ValueChangedCB(object o, string field, object v)
    {
        if (o == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "Static variable " + field + " set to " + v, 10);
        }
        else
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, "Variable " + field + " for object " + o + " set to " + v, 10);
        }

    }




    public virtual void DrawContentsCB(Rect area)
    {
        GUILayout.BeginArea(area);

        GUIDisplayFields();
        GUILayout.EndArea();
    }

        
    public virtual void Save(string path)
    {

        XmlWriterSettings xws = new XmlWriterSettings();
        xws.Indent = true;

        // Writes one element per member under the root element GlobalPhysics, in `mi` order. The
        // text form of each value matches what ParseValue reads back.
        using (XmlWriter xw = XmlWriter.Create(path, xws))
        {
            xw.WriteStartDocument();
            xw.WriteStartElement("GlobalPhysics");


            foreach (MemberInfo info in mi)
            {
                xw.WriteElementString(info.Name, "" + GetValue(info, m_object));
            }


            xw.WriteEndElement();

            xw.Close();

        }
    }

    public virtual bool Load(string path)
    {

        // Returns false only when the file is missing. Elements whose names match no member are
        // ignored.
        if (!File.Exists(path))
        {
            return false;
        }

        using (XmlReader reader = XmlReader.Create(path))
        {

            while (reader.Read())
            {

                if (reader.NodeType == XmlNodeType.Element)
                {

                    // The counter tracks the member's position in `mi` so that the matching `tmp`
                    // slot is updated.
                    int i = 0;
                    foreach (MemberInfo info in mi)
                    {

                        if (info.Name == reader.Name)
                        {

                            // ReadElementString reads the text content and moves the reader past
                            // the end of the element.
                            tmp[i] = reader.ReadElementString();
                            ParseValue(info, tmp[i]);
                            break;
                        }
                        i++;

                    }
                }
            }
        }

        return true;
    }




}
