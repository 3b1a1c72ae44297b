/*
 * Reads a Qt Designer ".ui" XML document and redraws it every GUI pass with Unity's immediate-mode
 * GUILayout, keeping each widget's state in dictionaries keyed by the widget's "name" attribute.
 * Initialize loads the document, and the BxWindow created in Start calls DrawContentsCB, which
 * walks the tree: ParseElem routes elements, ParseContainer opens layouts and dispatches on the
 * "class" attribute, and a Parse method draws each control. When a drawn value differs from the
 * stored one, a virtual *Changed callback stores it and runs UpdateConnections, which applies the
 * .ui signal/slot connections to other widgets' text, enabled or visible state. SavetoDisk writes
 * the state to the ".ui" path plus ".puo", and LoadFromDisk reads it back after the first draw.
 * Initialize sets m_window.m_title, so m_window must already be set, either by Start or
 * externally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using System.Globalization;


// This script reads a Qt5 ".ui" config file and parses it to build an UI with simple controls directly with Unity (no native Unity UI)
public class QtUiBuilder : MonoBehaviour 
{
    /// <summary>
    /// One Qt Designer connection entry; ParseConnection fills its four strings from the child
    /// elements of the same names, and any missing child leaves that field null.
    /// </summary>
    public class Connection
    {
        public string sender;
        public string signal;
        public string receiver;
        public string slot;
    }

    /// <summary>
    /// Path of the ".ui" file given to Initialize; the options file path is this path with ".puo"
    /// appended, e.g. "menu.ui" gives "menu.ui.puo".
    /// </summary>
    private string m_Path = string.Empty;
    protected string m_ConfigPath = string.Empty;

    /// <summary>
    /// Every state dictionary below is keyed by a widget's "name" attribute and gets an entry the
    /// first time that widget is drawn, seeded from the .ui value. From then on the stored value
    /// wins over the .ui value. m_texts is shared by labels, line edits, text areas, push buttons
    /// and check boxes.
    /// </summary>
    protected Dictionary<string, string>            m_texts = new Dictionary<string, string>();
    protected Dictionary<string, int>               m_winIds = new Dictionary<string, int>();
    protected Dictionary<string, float>             m_sliders = new Dictionary<string, float>();
    protected Dictionary<string, Vector2>           m_scrollPositions = new Dictionary<string, Vector2>();
    protected Dictionary<string, bool>              m_checkBoxes = new Dictionary<string, bool>();
    /// <summary>
    /// m_enabled gates input of each drawn widget, and m_visible is checked by ParseContainer
    /// before class dispatch, so a false entry hides any widget or layout element and its subtree;
    /// UpdateConnections writes both.
    /// </summary>
    protected Dictionary<string, bool>              m_enabled = new Dictionary<string, bool>();
    protected Dictionary<string, bool>              m_visible = new Dictionary<string, bool>();
    protected Dictionary<string, int>               m_combos = new Dictionary<string, int>();
    /// <summary>
    /// Expanded (true) or collapsed (false) state of each group box, keyed by "GB_" + group title +
    /// "_" + this component's object name.
    /// </summary>
    protected Dictionary<string, bool>              m_deployedGB = new Dictionary<string, bool>();
    protected Dictionary<string, Color>             m_colors = new Dictionary<string, Color>();
    private XDocument                               doc;
    /// <summary>
    /// True until the end of the first DrawContentsCB call. While it is true, connections are
    /// collected during the walk, and after that walk the options file is loaded and the window
    /// hidden. Initialize sets it back to true.
    /// </summary>
    private bool                                    m_firstTime = true;
    public  BxWindow                                m_window;
    /// <summary>
    /// Connections grouped by sender name, so UpdateConnections only looks at the list of the
    /// widget that changed.
    /// </summary>
    private Dictionary<string, List<Connection>>    m_connections = new Dictionary<string, List<Connection>>();

    public  GUIStyle                                comboStyle = new GUIStyle();
    /// <summary>
    /// Name of the combo box whose drop-down list is open, or empty when none is; holding a single
    /// name means opening one combo closes any other.
    /// </summary>
    private string                                  m_selectingCB = string.Empty;
    /// <summary>
    /// Most recent "windowTitle" or "title" property read during the walk; the next horizontal or
    /// vertical layout under a QGroupBox uses it as the group header.
    /// </summary>
    private string                                  title = string.Empty;
    private XElement                                m_lastElement;
    /// <summary>
    /// One-shot flags: the scroll flag is set by a QScrollArea and cleared by the next widget with
    /// a geometry property; the group box flag is set by a QGroupBox and cleared by the next
    /// horizontal or vertical layout.
    /// </summary>
    private bool                                    m_scrollAreaChild = false;
    private bool                                    m_groupBoxChild = false;
    /// <summary>
    /// Current group box nesting depth, raised when a QGroupBox element starts and lowered when it
    /// ends.
    /// </summary>
    private int                                     gbLevel = 0;

	// Use this for initialization
	public virtual void Start () 
    {
        comboStyle.normal.textColor = Color.white;
        Texture2D tex = new Texture2D(2, 2);
        comboStyle.hover.background = comboStyle.onHover.background = tex;
        comboStyle.padding.left = comboStyle.padding.right = comboStyle.padding.top = comboStyle.padding.bottom = 4;
        // The window is only created here when none was assigned beforehand, and DrawContentsCB
        // becomes its draw callback.
        if (m_window == null)
        {
            m_window = BxWindowsManager.CreateWindow("Qt Ui", DrawContentsCB, 15);
        }
        // m_Path is still empty if Initialize has not run yet, so the path is just ".puo" until
        // Initialize sets both fields again.
        m_ConfigPath = m_Path + ".puo";
    }

    static int winId = 0;

    /// <summary>
    /// Loads the whole .ui document synchronously; a missing or malformed file throws from
    /// XDocument.Load. The state dictionaries are not cleared, so widgets whose names already exist
    /// keep their earlier values. Resetting m_firstTime makes the next draw collect connections
    /// again and reload the options file.
    /// </summary>
    public void Initialize(string path,string title="")
    {
        m_Path = path;
        m_ConfigPath = m_Path + ".puo";
        m_firstTime = true;
        doc = XDocument.Load(m_Path);
        m_window.m_title = title;
    }

	/// <summary>
	/// Drops the first and last characters, which are taken to be brackets, then splits the rest on
	/// commas. For example "(1,2,3)" becomes "1,2,3" and then Vector3(1, 2, 3). float.Parse is
	/// called without a culture, so the current culture's number format applies.
	/// </summary>
	public Vector3 getVector3(string rString)
    {
        string[] temp = (rString.Substring(1, rString.Length-2)).Split(',');
        float x = float.Parse(temp[0]);
        float y = float.Parse(temp[1]);
        float z = float.Parse(temp[2]);
        return new Vector3(x, y, z);
    }

	/// <summary>
	/// Overwrites the options file with one section per state dictionary inside an "Options" root,
	/// each entry an element whose "name" attribute is the widget name. m_enabled, m_visible and
	/// scroll positions are not written.
	/// </summary>
	protected void SavetoDisk()
    {
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		using (XmlWriter writer = XmlWriter.Create(m_ConfigPath, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Options");
            //checkboxes
            writer.WriteStartElement("CheckBoxes");
            foreach(KeyValuePair<string,bool> kvp in m_checkBoxes)
            {
                writer.WriteStartElement("checkbox");
                writer.WriteAttributeString("name", kvp.Key);
                // Booleans are written as the literal text "true" or "false"; LoadFromDisk treats
                // only the exact text "false" as false.
                writer.WriteValue(kvp.Value ? "true" : "false");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //sliders
            writer.WriteStartElement("Sliders");
            foreach (KeyValuePair<string, float> kvp in m_sliders)
            {
                writer.WriteStartElement("slider");
                writer.WriteAttributeString("name", kvp.Key);
                writer.WriteValue(kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //texts
            writer.WriteStartElement("Texts");
            foreach (KeyValuePair<string, string> kvp in m_texts)
            {
                writer.WriteStartElement("text");
                writer.WriteAttributeString("name", kvp.Key);
                writer.WriteValue(kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //combos
            writer.WriteStartElement("Combos");
            foreach(KeyValuePair<string, int> kvp in m_combos)
            {
                writer.WriteStartElement("combo");
                writer.WriteAttributeString("name", kvp.Key);
                // The combo value is the selected item index, which LoadFromDisk reads back with
                // int.Parse.
                writer.WriteValue(kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //groupboxes
            writer.WriteStartElement("GroupBoxes");
            foreach (KeyValuePair<string, bool> kvp in m_deployedGB)
            {
                writer.WriteStartElement("groupbox");
                writer.WriteAttributeString("name", kvp.Key);
                writer.WriteValue(kvp.Value ? "true" : "false");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //Colors
            writer.WriteStartElement("Colors");
            foreach (KeyValuePair<string, Color> kvp in m_colors)
            {
                writer.WriteStartElement("color");
                writer.WriteAttributeString("name", kvp.Key);
                // Colours are written as "r,g,b,a" using the invariant-culture float-to-string conversion.
                // For example, opaque red is written as "1,0,0,1".
                writer.WriteValue(kvp.Value.r.ToString(CultureInfo.InvariantCulture) + "," + kvp.Value.g.ToString(CultureInfo.InvariantCulture) + "," + kvp.Value.b.ToString(CultureInfo.InvariantCulture) + "," + kvp.Value.a.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //Specific
            SaveAdditionnalElements(writer);
            
            writer.WriteEndElement();
            writer.Close();
		}
    }

    /// <summary>
    /// Hook for subclasses to write extra option elements; the base writes nothing.
    /// </summary>
    protected virtual void SaveAdditionnalElements(XmlWriter writer)
    {

    }

    /// <summary>
    /// Hook called with the reader positioned on any element the base loader does not recognise,
    /// including wrapper elements such as "Options" and "CheckBoxes"; the base ignores them.
    /// </summary>
    protected virtual void LoadAdditionnalElements(XmlReader reader)
    {

    }

    public void LoadFromDisk()
    {
        using (XmlReader reader = XmlReader.Create("file://" + m_ConfigPath))
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "checkbox")
                    {
                        string name = reader.GetAttribute("name");
                        // Only the exact text "false" yields false; any other text, such as
                        // "False", reads as true.
                        bool b = reader.ReadElementString().CompareTo("false") == 0 ? false : true;
                        if (m_checkBoxes.ContainsKey(name))
                        {
                            if (m_checkBoxes[name] != b)
                            {
                                // No assignment is made here because CheckBoxChanged stores the
                                // new value itself; the other callbacks below do the same.
                                CheckBoxChanged(name, b);
                            }
                        }
                        else
                        {
                            // A name not yet drawn is added first, so the callback's store and any
                            // connection lookup find an entry.
                            m_checkBoxes.Add(name, b);
                            CheckBoxChanged(name, b);
                        }
                    }
                    else if (reader.Name == "slider")
                    {
                        string name = reader.GetAttribute("name");
                        // XmlWriter writes values in invariant form, so the slider value is
                        // parsed back with the invariant culture.
                        float v = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                        if (m_sliders.ContainsKey(name))
                        {
                            if (m_sliders[name] != v)
                            {
                                SliderChanged(name, v);
                            }
                        }
                        else
                        {
                            m_sliders.Add(name, v);
                            SliderChanged(name, v);
                        }
                    }
                    else if (reader.Name == "text")
                    {
                        string name = reader.GetAttribute("name");
                        string t = reader.ReadElementString();
                        if (m_texts.ContainsKey(name))
                        {
                            if (m_texts[name] != t)
                            {
                                TextChanged(name, t);
                            }
                        }
                        else
                        {
                            m_texts.Add(name, t);
                            TextChanged(name, t);
                        }
                    }
                    else if (reader.Name == "combo")
                    {
                        string name = reader.GetAttribute("name");
                        int v = int.Parse(reader.ReadElementString());
                        if (m_combos.ContainsKey(name))
                        {
                            if (m_combos[name] != v)
                            {
                                ComboBoxChanged(name, v);
                            }
                        }
                        else
                        {
                            m_combos.Add(name, v);
                            ComboBoxChanged(name, v);
                        }
                    }
                    else if (reader.Name == "groupbox")
                    {
                        string name = reader.GetAttribute("name");
                        bool b = reader.ReadElementString() == "false" ? false : true;
                        // Group box state only affects drawing, so it is stored without any
                        // callback.
                        if (!m_deployedGB.ContainsKey(name))
                        {
                            m_deployedGB.Add(name, b);
                        }
                        else
                        {
                            m_deployedGB[name] = b;
                        }
                    }
                    else if (reader.Name == "color")
                    {
                        string name = reader.GetAttribute("name");
                        // Colours are stored as four comma-separated floats in r,g,b,a order.
                        // The floats are written and read with the invariant culture.
                        string[] temp = (reader.ReadElementString()).Split(',');
                        Color c = new Color(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture), float.Parse(temp[3], CultureInfo.InvariantCulture));
                        if (m_colors.ContainsKey(name))
                        {
                            if (m_colors[name] != c)
                            {
                                ColorChanged(name, c);
                            }
                        }
                        else
                        {
                            m_colors.Add(name, c);
                            ColorChanged(name, c);
                        }
                    }
                    else
                    {
                        // Unrecognised elements go to the subclass hook.
                        LoadAdditionnalElements(reader);
                    }
                    if (!m_visible.ContainsKey(reader.Name))
                    {
                        m_visible.Add(reader.Name, true);
                    }
                }
            }
            reader.Close();
        }

    }

    /// <summary>
    /// Reads the "rect" child that a Qt geometry property holds, taking x, y, width and height as
    /// floats. A property without "rect" returns an all-zero Rect.
    /// </summary>
    protected Rect ParseRect(XElement e)
    {
        Rect r = new Rect();
        XElement elementRect = e.Element("rect");
        if (elementRect == null)
        {
            return r;
        }
        r.x = float.Parse(elementRect.Element("x").Value);
        r.y = float.Parse(elementRect.Element("y").Value);
        r.width = float.Parse(elementRect.Element("width").Value);
        r.height = float.Parse(elementRect.Element("height").Value);
        return r;
    } 

    void DoMyWidget(int windowID)
    {

    }

    /// <summary>
    /// Returns an empty string when the attribute is absent, so widgets without a name all share
    /// the "" key in the state dictionaries.
    /// </summary>
    string GetAttribute(XElement e, string attrName)
    {
        string rValue = string.Empty;
        if (e.Attribute(attrName) != null)
        {
            rValue = e.Attribute(attrName).Value;
        }
        return rValue;
    }

    /// <summary>
    /// Draws a QLabel. The text comes from the last property that has a "string" child, whatever
    /// the property's name; properties without one throw and are ignored by the empty catch.
    /// </summary>
    protected void ParseLabel(XElement e, string path = "")
    {
        string value = "Button";
        string name = GetAttribute(e, "name");
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                try 
                {
                    value = child.Element("string").Value;
                } 
                catch {} 
            }
        }
        // Only the first draw seeds the text; afterwards the stored text is shown, so TextChanged
        // or a setNum connection can change what the label displays.
        if (!m_texts.ContainsKey(name))
        {
            m_texts.Add(name, value);
        }
        value = m_texts[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        // GUI.enabled is global, so it is set per widget and restored to true right after drawing,
        // keeping a disabled widget from greying out the next one.
        GUI.enabled = m_enabled[name];
        GUILayout.Label(value);
        GUI.enabled = true;
    }
    /// <summary>
    /// Draws a single-line QLineEdit seeded from its "text" property, with the length limit taken
    /// from "maxLength" or 32000 by default. If that number does not parse, TryParse sets maxLength
    /// to 0.
    /// </summary>
    protected void ParseLineEdit(XElement e, string path = "")
    {
        string text = "Line Edit";
        string name = GetAttribute(e, "name");
        int maxLength = 32000;
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                string n = GetAttribute(child, "name");
                if (n == "text")
                {
                    text = child.Element("string").Value;
                }
                if (n == "maxLength")
                {
                    int.TryParse(child.Element("number").Value, out maxLength);
                }
            }
        }
        if (!m_texts.ContainsKey(name))
        {
            m_texts.Add(name, text);
        }
        text = m_texts[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        text = GUILayout.TextField(text, maxLength);
        GUI.enabled = true;
        // TextChanged fires only on frames where the user actually edited the text, and stores the
        // new value.
        if (text != m_texts[name])
        {
            m_texts[name] = text;
            TextChanged(name, text);
        }
    }
    /// <summary>
    /// Same flow as the line edit but multi-line, seeded from the "plainText" property and with no
    /// length limit.
    /// </summary>
    protected void ParsePlainTextEdit(XElement e, string path = "")
    {
        string text = "PlainTextEdit\ntest";
        string name = GetAttribute(e, "name");
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                string n = GetAttribute(child, "name");
                if (n == "plainText")
                {
                    text = child.Element("string").Value;
                }
            }
        }
        if (!m_texts.ContainsKey(name))
        {
            m_texts.Add(name, text);
        }
        text = m_texts[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        text = GUILayout.TextArea(text);
        GUI.enabled = true;
        if (text != m_texts[name])
        {
            m_texts[name] = text;
            TextChanged(name, text);
        }
    }    
    /// <summary>
    /// Draws a QPushButton whose caption comes from its "text" property; ButtonPressed runs on the
    /// GUI pass where the click is reported. A disabled button does not report clicks because
    /// GUI.enabled is false while it is drawn.
    /// </summary>
    protected void ParsePushButton(XElement e, string path = "")
    {
        string value = "Button";
        string name = GetAttribute(e, "name");
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                string n = GetAttribute(child, "name");
                if (n == "text")
                {
                    value = child.Element("string").Value;
                }
            }
        }
        if (!m_texts.ContainsKey(name))
        {
            m_texts.Add(name, value);
        }
        value = m_texts[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        if (GUILayout.Button(value))
        {
            ButtonPressed(name);
        }
        GUI.enabled = true;
    }
    /// <summary>
    /// Draws an empty label that expands horizontally, or vertically when the orientation enum
    /// contains "vertical" in any case (e.g. "Qt::Vertical"), pushing neighbouring controls apart.
    /// </summary>
    protected void ParseSpacer(XElement e, string path = "")
    {
        string name = GetAttribute(e, "name");
        int orientation = 0;

        foreach (XElement child in e.Elements())        
        {
            if (child.Name == "property")
            {
                string n = GetAttribute(child, "name");
                if (n == "orientation")
                {
                    try
                    {
                        orientation = child.Element("enum").Value.ToLower().Contains("vertical")? 1 : 0;
                    }
                    catch { }
                }
            }
        }
        if (orientation == 0)
        {
            GUILayout.Label(string.Empty, GUILayout.ExpandWidth(true));
        }
        else
        {
            GUILayout.Label(string.Empty, GUILayout.ExpandHeight(true));
        }
    }
    /// <summary>
    /// Draws a QSlider using the .ui orientation, minimum, maximum and value properties, defaulting
    /// to a horizontal 0 to 99 range starting at 0. Properties that fail to parse keep their
    /// defaults.
    /// </summary>
    protected void ParseSlider(XElement e, string path = "")
    {
        string name = GetAttribute(e, "name");
        int orientation = 0;
        float mini = 0.0f;
        float maxi = 99.0f;
        float value = 0.0f;
        float step = 1.0f;
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                string n = GetAttribute(child, "name");
                if (n == "orientation")
                {
                    try
                    {
                        orientation = child.Element("enum").Value.ToLower().Contains("vertical") ? 1 : 0;
                    }
                    catch { }
                }
                else if (n == "minimum")
                {
                    try
                    {
                        mini = float.Parse(child.Element("number").Value);
                    }
                    catch { }
                }
                else if (n == "maximum")
                {
                    try
                    {
                        maxi = float.Parse(child.Element("number").Value);
                    }
                    catch { }
                }
                else if (n == "value")
                {
                    try
                    {
                        value = float.Parse(child.Element("number").Value);
                    }
                    catch { }
                }
                else if (n == "singleStep")
                {
                    try
                    {
                        step = float.Parse(child.Element("number").Value);
                    }
                    catch { }
                }
            }
        }
        if (!m_sliders.ContainsKey(name))
        {
            m_sliders.Add(name, value);
        }
        // The .ui value only seeds the first draw; later frames start from the stored value.
        float before = m_sliders[name];
        float after = before;
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        if (orientation == 0)
        {
            after = GUILayout.HorizontalSlider(before, mini, maxi);
            Rect lastRect = GUILayoutUtility.GetLastRect();
            Color saveC = GUI.color;
            GUI.color = new Color(saveC.r, saveC.g, saveC.b, 0.5f);
            // The value is overlaid at half opacity with two decimals in a 20-pixel-tall label
            // centred vertically on the slider. For a 12-pixel slider, y is moved up by (20 - 12)
            // * 0.5 = 4, so the label extends 4 pixels above and below it.
            GUI.Label(new Rect(lastRect.x, lastRect.y - (20 - lastRect.height) * 0.5f, lastRect.width, 20), (string.Empty + after.ToString("f2")));
            GUI.color = saveC;
        }
        else
        {
            // Unity's VerticalSlider takes the top value before the bottom one, so passing maxi
            // first puts the maximum at the top.
            after = GUILayout.VerticalSlider(before, maxi, mini);
        }
        GUI.enabled = true;
        // The change callback fires only when the drawn value differs from the stored one.
        if (after != before)
        {
            SliderChanged(name, after);
            m_sliders[name] = after;
        }
    }
    /// <summary>
    /// Draws a QCheckBox or QRadioButton as an independent toggle. The caption is the last property
    /// with a "string" child and the initial state the last property with a "bool" child, compared
    /// to "true" ignoring case.
    /// </summary>
    protected void ParseCheckBox(XElement e, string path = "")
    {
        string text = "CheckBox";
        string name = GetAttribute(e, "name");
        bool on = false;
        foreach (XElement child in e.Elements())           // widget
        {
            if (child.Name == "property")
            {
                try
                {
                    text = child.Element("string").Value;
                }
                catch { }
                try
                {
                    on = child.Element("bool").Value.ToLower().Equals("true");
                }
                catch { }
            }
        }
        if (!m_texts.ContainsKey(name))
        {
            m_texts.Add(name, text);
        }
        text = m_texts[name];
        if (!m_checkBoxes.ContainsKey(name))
        {
            m_checkBoxes.Add(name, on);
        }
        bool before = m_checkBoxes[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        bool after = GUILayout.Toggle(before, text);
        GUI.enabled = true;
        if (after != before)
        {
            CheckBoxChanged(name, after);
            m_checkBoxes[name] = after;
        }
    }
    /// <summary>
    /// Draws a colour picker that ignores .ui properties and starts at gray; a new BxColorPicker is
    /// created on every draw, so the stored colour is the only state kept between frames.
    /// </summary>
    protected void ParseColorPicker(XElement e, string path = "")
    {
        Color defaultColor = Color.gray;
        string name = GetAttribute(e, "name");
        if (!m_colors.ContainsKey(name))
        {
            m_colors.Add(name, defaultColor);
        }
        Color before = m_colors[name];
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        BxColorPicker picker = new BxColorPicker();
        Color after = picker.ColorPick(before, -1, -1);
        GUI.enabled = true;
        if (after != before)
        {
            ColorChanged(name, after);
            m_colors[name] = after;
        }
    }
    /// <summary>
    /// Hook for filling a combo box at draw time. It is only called when an item's text is the
    /// dynamic marker, and the list it receives already holds the static items, marker included.
    /// </summary>
    protected virtual void AddDynamicComboItems(string comboBoxName,List<GUIContent> list)
    {

    }
    /// <summary>
    /// Draws a QComboBox as a header row plus an expandable list of buttons. Items are read from
    /// grandchildren, since Qt stores each entry as item &gt; property &gt; string, and the list is
    /// rebuilt on every draw.
    /// </summary>
    protected void ParseComboBox(XElement e, string path = "")
    {
        string textCombo = "ComboBox";
        string name = GetAttribute(e, "name");
        List<GUIContent> itemsCombo = new List<GUIContent>(); 
        bool dynamic = false;
        foreach (XElement child1 in e.Elements())           
        {
            foreach (XElement child in child1.Elements())           
            {
                if (child.Name == "property")
                {
                    string value = child.Element("string").Value;
                    if (value.Equals("*DYNAMIC_COMBO*"))
                    {
                        dynamic = true;
                    }
                    try
                    {
                        itemsCombo.Add(new GUIContent(value));
                    }
                    catch { }
                }
            }
        }
        if (dynamic)
        {
            AddDynamicComboItems(name, itemsCombo);
        }
        // If the list ends up with no items, nothing is drawn. This avoids indexing
        // itemsCombo[selected] on an empty list.
        if (itemsCombo.Count == 0)
        {
            return;
        }
        if (!m_combos.ContainsKey(name))
        {
            m_combos.Add(name, 0);
        }
        // An out-of-range stored index is only clamped for display. For example, a stored 5 with
        // three items shows item 0, and m_combos keeps 5 until the user picks an item.
        int selected = m_combos[name];
        if (selected < 0 || selected > itemsCombo.Count - 1)
        {
            selected = 0;
        }
        if (!m_enabled.ContainsKey(name))
        {
            m_enabled.Add(name, true);
        }
        GUI.enabled = m_enabled[name];
        int newSelected = selected;
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal(GUI.skin.FindStyle("Button"));
        // Both the "+"/"-" toggle and the current item's label open or close this combo's list.
        if (GUILayout.Button(m_selectingCB.Equals(name) ? "-" : "+", GUI.skin.FindStyle("Label"), GUILayout.Height(20)) || GUILayout.Button(itemsCombo[selected], GUI.skin.FindStyle("Label"), GUILayout.ExpandWidth(true), GUILayout.Height(20)))
        {
            m_selectingCB = m_selectingCB.Equals(name) ? string.Empty : name;
        }
        GUILayout.EndHorizontal();
        // While this combo is open, each item is drawn as an indented button, and a click records
        // its index.
        if (m_selectingCB.Equals(name))
        {
            for (int i = 0; i < itemsCombo.Count; i++)
            {                
                GUILayout.BeginHorizontal();
                GUILayout.Label(" ", GUILayout.Width(12));
                if (GUILayout.Button(itemsCombo[i], GUILayout.ExpandWidth(true), GUILayout.Height(20)))
                {
                    newSelected = i;
                }
                GUILayout.EndHorizontal();           
            }
        }

        GUILayout.EndVertical();
        GUI.enabled = true;
        // Picking the item already selected leaves the list open; picking another one stores it,
        // fires ComboBoxChanged and closes the list.
        if (newSelected != selected)
        {
            ComboBoxChanged(name, newSelected);
            m_combos[name] = newSelected;
            m_selectingCB = string.Empty;
        }
        itemsCombo.Clear();
    }
    /// <summary>
    /// Opens a Box-styled vertical group with a header row and a "+"/"-" toggle, and returns
    /// whether it is expanded; a group seen for the first time starts expanded. The vertical group
    /// is ended when the enclosing QGroupBox element finishes in ParseContainer.
    /// </summary>
    private bool SetGroupBox(string title, string name)
    {
        GUILayout.BeginVertical(GUI.skin.FindStyle("Box"));
        GUILayout.BeginHorizontal();
        GUILayout.Box(title);
        if (!m_deployedGB.ContainsKey(name))
        {
            m_deployedGB.Add(name, true);
        }
        if (GUILayout.Button(m_deployedGB[name] ? "-" : "+", GUILayout.Width(20)))
        {
            m_deployedGB[name] = !m_deployedGB[name];
        }
        GUILayout.EndHorizontal();

        return m_deployedGB[name];
    }
    /// <summary>
    /// Handles every "widget" and "layout" element. Hidden elements are skipped; layout classes
    /// open a horizontal or vertical group, and QScrollArea and QGroupBox only set flags for their
    /// descendants. Leaf widget classes are drawn by their Parse method. For other classes the
    /// children are walked, and whatever group was opened is closed afterwards according to endTag.
    /// </summary>
    protected void ParseContainer(XElement e, string path = "")
    {
        Rect r = new Rect(0, 0, 10, 10);
        string c = GetAttribute(e, "class");
        int endTag = 0;
        string name = GetAttribute(e, "name");
        // A container whose name maps to false in m_visible is skipped entirely, together with its
        // whole subtree. A name that is missing from the map is added as visible.
        if (!m_visible.ContainsKey(name))
        {
            m_visible.Add(name, true);
        }
        if (!m_visible[name])
        {
            return;
        }
        bool StillVisible = true;
        // The group box header goes inside the first layout after a QGroupBox. The key includes
        // this component's object name, so two objects drawing the same .ui keep separate collapse
        // states.
        if (c == "QHBoxLayout")
        {
            endTag = 2;
            GUILayout.BeginHorizontal();
            if (m_groupBoxChild)
            {
                m_groupBoxChild = false;
                StillVisible = SetGroupBox(title, "GB_" + title + "_" + base.name);
                Utils.U3DP_Debug(Utils.DebugType.Error, "GB_" + title + "_" + base.name, 1);
            }
        }
        else if (c == "QVBoxLayout")
        {
            endTag = 3;
            GUILayout.BeginVertical();
            if (m_groupBoxChild)
            {
                m_groupBoxChild = false;
                StillVisible = SetGroupBox(title, "GB_" + title + "_" + base.name);
            }
        }
        else if (c == "QScrollArea")
        {
            m_scrollAreaChild = true;
        }
        else if (c == "QGroupBox")
        {
            m_groupBoxChild = true;
            gbLevel++;
        }
        // Leaf widget classes return here; none of them matched a layout, scroll or group branch
        // above, so nothing is left open when they return.
        if (c == "QLabel")
        {
            ParseLabel(e, path);
            return;
        }
        if (c == "QPushButton")
        {
            ParsePushButton(e, path);
            return;
        }
        if (c == "QComboBox")
        {
            ParseComboBox(e, path);
            return;
        }
        if (c == "QCheckBox" || c == "QRadioButton")
        {
            ParseCheckBox(e, path);
            return;
        }
        if (c == "QSlider")
        {
            ParseSlider(e, path);
            return;
        }
        if (c == "QLineEdit")
        {
            ParseLineEdit(e, path);
            return;
        }
        if (c == "QPlainTextEdit")
        {
            ParsePlainTextEdit(e, path);
            return;
        }
        if (c == "ColorPicker")
        {
            ParseColorPicker(e, path);
            return;
        }
        // For a collapsed group box the children are skipped, but the End calls below still run to
        // close the layout opened above.
        if (StillVisible)
        {
            foreach (XElement child in e.Elements())           // widget
            {
                if (child.Name == "property")
                {
                    string n = GetAttribute(child, "name");
                    if (n == "geometry")
                    {
                        r = ParseRect(child);
                        // Only the first widget with geometry after a QScrollArea (its contents
                        // widget) opens a scroll view, and its scroll position is kept per widget
                        // name.
                        if (e.Name == "widget" && m_scrollAreaChild)
                        {
                            endTag = 4;
                            if (!m_scrollPositions.ContainsKey(name))
                            {
                                m_scrollPositions.Add(name, new Vector2(0, 0));
                            }
                            m_scrollPositions[name] = GUILayout.BeginScrollView(m_scrollPositions[name]);
                            m_scrollAreaChild = false;
                        }
                    }
                    else if (n == "windowTitle" || n == "title")
                    {
                        try
                        {
                            title = child.Element("string").Value;
                        }
                        catch
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Log, "Can't read " + path + " windowTitle", 10);
                        }
                    }
                }
                else
                {
                    // Non-property children are walked recursively with the path extended by ">"
                    // and this element's name; the path is only used in log messages.
                    ParseElem(child, path + ">" + e.Name);
                }
            }
        }

        // endTag is 0 when nothing was opened (e.g. a plain QWidget, a QScrollArea or a QGroupBox
        // itself), 2 or 3 for layouts and 4 for a scroll view.
        switch (endTag)
        {
            case 1:
                GUILayout.EndArea();
                break;
            case 2:
                GUILayout.EndHorizontal();
                break;
            case 3:
                GUILayout.EndVertical();
                break;
            case 4:
                GUILayout.EndScrollView();
                break;
        }
        if (c == "QGroupBox")
        {
            GUILayout.EndVertical();
            gbLevel--;
        }
        m_lastElement = e;
    }
    /// <summary>
    /// Routes elements: widgets and layouts to ParseContainer, spacers to ParseSpacer, and
    /// connections to ParseConnection only on the first pass, so the per-frame walk does not
    /// register them again. Any other element, such as the root or a connections wrapper, is walked
    /// into.
    /// </summary>
    protected void ParseElem(XElement e, string path = "")
    {
        if (e.Name == "widget" || e.Name == "layout")
        {
            ParseContainer(e, path);
        }
        else if (e.Name == "spacer")
        {
            ParseSpacer(e, path);
        }
        else if (e.Name == "connection")
        {
            if (m_firstTime)
            {
                ParseConnection(e, path);
            }
        }
        else
        {
            foreach (XElement child in e.Elements())           // widget
            {
                ParseElem(child, path + ">" + e.Name);
            }
        }
    }
    /// <summary>
    /// Window draw callback: draws the subclass extras, the whole .ui tree and a save button inside
    /// the given area. The first call populates the state dictionaries with .ui defaults before
    /// LoadFromDisk runs, so restored values are compared against existing entries. A failed load
    /// leaves those defaults and logs a warning. The window is then hidden.
    /// </summary>
    protected virtual void DrawContentsCB(Rect area)
    {
        if (doc == null)
        {
            return;
        }
        GUILayout.BeginArea(area);
        GUILayout.BeginVertical();
        DrawAdditionnalContentsCB();
        ParseElem(doc.Root);
        if (GUILayout.Button("Save Options"))
        {
            SavetoDisk();
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
        if (m_firstTime)
        {
            try
            {
                LoadFromDisk();
            }
            catch
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to load option file" + m_ConfigPath + ". Default loaded.", 5);
            }
            m_window.Hide();
        }
        m_firstTime = false;
    }
    public virtual void DrawAdditionnalContentsCB()
    {

    }
    /// <summary>
    /// Builds a Connection from the element's sender, signal, receiver and slot children and files
    /// it under the sender's name. A connection without a sender leaves a null key, which
    /// Dictionary rejects with an exception.
    /// </summary>
    private void ParseConnection(XElement e, string path = "")
    {
        Connection conn = new Connection();
        foreach(XElement child in e.Elements())
        {
            if (child.Name == "sender")
            {
                conn.sender = child.Value;
            }
            else if (child.Name == "signal")
            {
                conn.signal = child.Value;
            }
            else if(child.Name == "receiver")
            {
                conn.receiver = child.Value;
            }
            else if(child.Name == "slot")
            {
                conn.slot = child.Value;
            }
        }


        if (!m_connections.ContainsKey(conn.sender))
        {
            m_connections.Add(conn.sender, new List<Connection>());
        }
        List<Connection> list = m_connections[conn.sender];
        if (!list.Contains(conn))
        {
            list.Add(conn);
        }
    }
    /// <summary>
    /// Applies the sender's connections. A valueChanged(int) signal with a setNum(int) slot writes
    /// the slider value into the receiver's text, e.g. 42 becomes "42". A toggled(bool) signal with
    /// setEnabled, setDisabled or setVisible slots sets the receiver's enabled or visible flag from
    /// the check box state. A missing slider reads as 0 and a missing check box as true. Receivers
    /// without an existing entry, and any other signal or slot, are left untouched.
    /// </summary>
    private void UpdateConnections(string sender)
    {
        if (!m_connections.ContainsKey(sender))
        {
            return;
        }
        foreach(Connection conn in m_connections[sender])
        {
            if (conn.signal == "valueChanged(int)")
            {
                float t = 0;
                if (m_sliders.ContainsKey(conn.sender))
                {
                    t = m_sliders[conn.sender];
                }
                if (conn.slot == "setNum(int)")
                {
                    if (m_texts.ContainsKey(conn.receiver))
                    {
                        m_texts[conn.receiver] = string.Empty + t;
                    }
                }
            }
            else if (conn.signal == "toggled(bool)")
            {
                // ReceiverState
                bool t = true;
                if (m_checkBoxes.ContainsKey(conn.sender))
                {
                    t = m_checkBoxes[conn.sender];
                }
                if (conn.slot == "setEnabled(bool)")
                {
                    if (m_enabled.ContainsKey(conn.receiver))
                    {
                        m_enabled[conn.receiver] = t;
                        Utils.U3DP_Debug(Utils.DebugType.Log, conn.receiver + " => " + m_enabled[conn.receiver], 10);
                    }
                }
                else if (conn.slot == "setDisabled(bool)")
                {
                    if (m_enabled.ContainsKey(conn.receiver))
                    {
                        m_enabled[conn.receiver] = !t;
                    }
                }
                else if (conn.slot == "setVisible(bool)")
                {
                    if (m_visible.ContainsKey(conn.receiver))
                    {
                        m_visible[conn.receiver] = t;
                        Utils.U3DP_Debug(Utils.DebugType.Log, conn.receiver + " => " + m_visible[conn.receiver], 10);
                    }
                }
            }
        }
    }
    /// <summary>
    /// The virtual callbacks below are the extension points for subclasses; an override that does
    /// not call the base skips both storing the value and running connections. A button has no
    /// stored state, so only its connections are run.
    /// </summary>
    public virtual void ButtonPressed(string name)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Button pressed: " + name, 10);
        UpdateConnections(name);
    }
    public virtual void CheckBoxChanged(string name, bool b)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "CheckBox: " + name + " switched " + (b ? "ON" : "OFF"), 10);
        // Storing here is what LoadFromDisk relies on when it calls the callback without assigning
        // the value itself.
        m_checkBoxes[name] = b;
        UpdateConnections(name);
    }
    public virtual void SliderChanged(string name, float v)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Slider: " + name + " value changed: " + v, 10);
        m_sliders[name] = v;
        UpdateConnections(name);
    }
    public virtual void TextChanged(string name, string t)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Text: " + name + " value changed: " + t, 10);
        m_texts[name] = t;
        UpdateConnections(name);
    }
    public virtual void ComboBoxChanged(string name, int selected)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Combo: " + name + " selection changed: " + selected, 10);
        m_combos[name] = selected;
        UpdateConnections(name);
    }
    public virtual void ColorChanged(string name, Color col)
    {
        Utils.U3DP_Debug(Utils.DebugType.Log, "Color: " + name + " changed: " + col, 10);
        m_colors[name] = col;
        UpdateConnections(name);
    }
}
