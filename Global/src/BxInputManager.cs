/*
 * Keeps a registry of named input actions, each driven by a list of up/down activator couples, and
 * polls each action at one of three rates. Actions come from AddInputAction or Load and are stored
 * in the name dictionary and in at most one speed list. LateUpdate, Update and FixedUpdate each
 * check one list, and no list is checked while m_enabled is false. GetValue and GetState run a
 * fresh Check before reading, so they work even for actions in no list. Save writes the registry
 * as XML in the layout that Load reads back.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Object = System.Object;

public class BxInputManager : MonoBehaviour
{
	/// <summary>
	/// Chooses the Unity callback that polls an action: Slow in LateUpdate, Medium in Update, Fast
	/// in FixedUpdate. None has no list of its own, so such an action is read only through GetValue
	/// or GetState.
	/// </summary>
	public enum UpdateSpeed
	{
		None,
		Slow,
		Medium,
		Fast
	}
	/// <summary>
	/// Handlers take an action name and a bool state, as BxInputTest.TestCB shows.
	/// </summary>
	public BxInputActionStateChangedCB m_ActionStateChangedCallbacks;
	public bool						m_enabled = true;		// whether the input manager is enabled or not
	/// <summary>
	/// Main registry keyed by action name. An action is in at most one of the three lists below,
	/// and Save finds its speed from the list that holds it.
	/// </summary>
	public Dictionary<string,BxInputAction>				m_inputActions = new Dictionary<string,BxInputAction>();
	protected List<BxInputAction>	m_slowInputActions = new List<BxInputAction>();
	protected List<BxInputAction>	m_mediumInputActions = new List<BxInputAction>();
	protected List<BxInputAction>	m_fastInputActions = new List<BxInputAction>();
	public static BxInputManager	g_InputManager = null;

	/// <summary>
	/// An unknown name creates an action with the given type and puts it in the list for speed. A
	/// known name keeps its existing type and speed, and those arguments are ignored. If a key or
	/// axis is given, a new couple is appended. For example, AddInputAction("Jump", Binary, Fast,
	/// KeyCode.Space) creates "Jump" in the fast list with one couple whose down side is null.
	/// </summary>
	public BxInputAction AddInputAction (string actionName, BxInputAction.ActionType type = BxInputAction.ActionType.Binary, BxInputManager.UpdateSpeed speed = BxInputManager.UpdateSpeed.Slow, KeyCode key = KeyCode.None, string joyAxis = "", KeyCode keyDown = KeyCode.None, string joyAxisDown = "")
	{
		BxInputAction inputAction;
		if (m_inputActions.ContainsKey (actionName)) {
			// joyAxis must not be null, since Equals is called on it. A known action given no
			// binding is returned unchanged.
			if ( (key == KeyCode.None) && joyAxis.Equals(string.Empty) ) {
				return m_inputActions [actionName];
			}
			inputAction = m_inputActions [actionName];
		} else {
			inputAction = new BxInputAction ();
			inputAction.m_Name = actionName;
			inputAction.m_type = type;
			m_inputActions.Add (actionName, inputAction);
			switch (speed) {
				case UpdateSpeed.Fast :
					m_fastInputActions.Add (inputAction);
					break;
				case UpdateSpeed.Medium :
					m_mediumInputActions.Add (inputAction);
					break;
				case UpdateSpeed.Slow :
					m_slowInputActions.Add (inputAction);
					break;
			}
		}
		// A new action created without a binding stays with no couples, and GetValue and GetState
		// return 0 or false for it until one is added.
		if ( (key == KeyCode.None) && joyAxis.Equals(string.Empty) ) {
			return inputAction;
		}
		BxInputActivator upActivator = new BxInputActivator ();
		// When both joyAxis and key are given, the axis wins and the key is not used.
		if (!joyAxis.Equals (string.Empty)) {
				upActivator.SetJoyAxisActivated (joyAxis);
		} else if (key != KeyCode.None) {
				upActivator.SetKeyActivated (key);
		}
		BxInputActivator downActivator = null;
		// A Binary action uses only the up side, so any down binding is logged and discarded.
		if ( (inputAction.m_type == BxInputAction.ActionType.Binary) && ( (keyDown != KeyCode.None) || !joyAxisDown.Equals(string.Empty) ) ) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Down key or down joy only needed for Analogic input. These will not be used.", 5);
		}
		// The down side is optional for Analogic actions. When neither joyAxisDown nor keyDown is
		// given, down stays null.
		if (inputAction.m_type == BxInputAction.ActionType.Analogic) {
			if (!joyAxisDown.Equals (string.Empty)) {
				downActivator = new BxInputActivator ();
				downActivator.SetJoyAxisActivated (joyAxisDown);
			} else if (keyDown != KeyCode.None) {
				downActivator = new BxInputActivator ();
				downActivator.SetKeyActivated (keyDown);
			}
		}
		BxInputAction.ActivatorCouple activatorCouple = new BxInputAction.ActivatorCouple ();
		activatorCouple.up = upActivator;
		activatorCouple.down = downActivator;
		// There is no check for duplicates, so repeated calls with the same binding append
		// identical couples.
		inputAction.m_activators.Add (activatorCouple);
		return inputAction;
	}

	void Awake ()
	{
		// Other code, such as BxInputTest, reaches the manager only through this static. It is
		// null until some instance has run Awake, and it then holds the last one to do so.
		g_InputManager = this;
	}

	void Start ()
	{
	}
	
	/// <summary>
	/// LateUpdate runs once per frame after every Update, and it polls the Slow list.
	/// </summary>
	void LateUpdate ()
	{
		CheckInput(m_slowInputActions);
	}

	void Update ()	// calculate normal input actions
	{
		CheckInput(m_mediumInputActions);
	}

	/// <summary>
	/// FixedUpdate follows the physics timestep, so it may run several times in one frame or not at
	/// all.
	/// </summary>
	void FixedUpdate ()
	{
		CheckInput(m_fastInputActions);
	}

	/// <summary>
	/// m_enabled gates only this scheduled polling. GetValue and GetState still call Check when it
	/// is false.
	/// </summary>
	void	CheckInput	(List<BxInputAction> l)
	{
		if (!m_enabled)
			return;
		foreach (BxInputAction ti in l) {
			ti.Check ();
		}
	}

	/// <summary>
	/// An unknown name logs an error, and an action with no couples logs a warning; both return 0.
	/// Otherwise Check runs first, so the value is current even between scheduled polls.
	/// </summary>
	public float GetValue (string actionName)
	{
		if (!m_inputActions.ContainsKey (actionName)) {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Action " + actionName + " is not included in the directory.", 1);
			return 0f;
		}
		if (m_inputActions [actionName].m_activators.Count == 0) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Action " + actionName + " does not have activator yet.", 5);
			return 0f;
		}
		m_inputActions [actionName].Check ();
		return m_inputActions [actionName].GetValue ();
	}

	/// <summary>
	/// Uses the same guards and on-demand Check as GetValue, but returns false where GetValue
	/// returns 0.
	/// </summary>
	public bool GetState (string actionName)
	{
		if (!m_inputActions.ContainsKey (actionName)) {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Action " + actionName + " is not included in the directory.", 1);
			return false;
		}
		if (m_inputActions [actionName].m_activators.Count == 0) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Action " + actionName + " does not have activator yet.", 5);
			return false;
		}
		m_inputActions [actionName].Check ();
		return m_inputActions [actionName].GetState ();
	}
	
	/// <summary>
	/// Removes couples whose up and down sides are both null, which Load can create from empty up
	/// and down elements. The index runs downward so that RemoveAt does not shift entries not yet
	/// visited. Actions left with no couples stay in the registry.
	/// </summary>
	public void CleanActions ()
	{
		foreach (BxInputAction ia in m_inputActions.Values) {
			for (int idx = ia.m_activators.Count - 1; idx >= 0; idx--) {
				BxInputAction.ActivatorCouple ac  = ia.m_activators [idx];
				if ( (ac.up == null) && (ac.down == null) ) {
					ia.m_activators.RemoveAt(idx);
				}
			}
		}
	}

	/// <summary>
	/// XmlWriter.Create creates or overwrites the file at basename. Each action's speed is found by
	/// searching the slow, medium and fast lists in turn, and an action in none of them is written
	/// as None.
	/// </summary>
	public void Save(string basename = "Input.xml")
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		using (XmlWriter w = XmlWriter.Create (basename, settings)) {
			w.WriteStartDocument ();
			w.WriteStartElement ("InputActions");
			foreach (BxInputAction ii in m_inputActions.Values) {
				if (m_slowInputActions.Contains (ii)) {
					WriteAction (w, ii, BxInputManager.UpdateSpeed.Slow.ToString());
				} else if (m_mediumInputActions.Contains (ii)) {
					WriteAction (w, ii, BxInputManager.UpdateSpeed.Medium.ToString());
				} else if (m_fastInputActions.Contains (ii)) {
					WriteAction (w, ii, BxInputManager.UpdateSpeed.Fast.ToString());
				} else {
					WriteAction (w, ii, BxInputManager.UpdateSpeed.None.ToString());
				}
			}
			w.WriteEndElement (); //InputActions
			w.Close ();
		}
	}

	/// <summary>
	/// Each field becomes a child element named as Load expects. Load tests every element name, so
	/// the order of the fields does not matter to it.
	/// </summary>
	private void WriteActivator (XmlWriter writer, BxInputActivator a)
	{
		writer.WriteStartElement ("activator");
		writer.WriteStartElement ("type");
		writer.WriteValue (a.m_Type.ToString ());
		writer.WriteEndElement ();
		writer.WriteStartElement ("name");
		writer.WriteValue (a.m_Name);
		writer.WriteEndElement ();
		writer.WriteStartElement ("description");
		writer.WriteValue (a.m_Descriptive_Name);
		writer.WriteEndElement ();
		writer.WriteStartElement ("key");
		writer.WriteValue (a.m_Key.ToString ());
		writer.WriteEndElement ();
		writer.WriteStartElement ("sensitivity");
		writer.WriteValue (a.m_Sensitivity);
		writer.WriteEndElement ();
		writer.WriteStartElement ("gravity");
		writer.WriteValue (a.m_Gravity);
		writer.WriteEndElement ();
		writer.WriteStartElement ("joyAxis");
		writer.WriteValue (a.m_JoyAxis);
		writer.WriteEndElement ();
		writer.WriteStartElement ("joyPOV");
		writer.WriteValue (a.m_JoyPOV);
		writer.WriteEndElement ();
		writer.WriteStartElement ("deadzone");
		writer.WriteValue (a.m_Dead);
		writer.WriteEndElement ();
		writer.WriteStartElement ("threshold");
		writer.WriteValue (a.m_Threshold);
		writer.WriteEndElement ();
		writer.WriteStartElement ("invert");
		writer.WriteValue (a.m_Invert ? "true" : "false");
		writer.WriteEndElement ();
		writer.WriteEndElement ();
	}

	/// <summary>
	/// The up and down elements are written even when a side is null. Load then sees the side
	/// marker but creates no activator for it.
	/// </summary>
	private void WriteActivatorCouple (XmlWriter writer, BxInputAction.ActivatorCouple c)
	{
		writer.WriteStartElement ("couple");
		writer.WriteStartElement ("up");
		if (c.up != null) {
			WriteActivator (writer, c.up);
		}
		writer.WriteEndElement ();
		writer.WriteStartElement ("down");
		if (c.down != null) {
			WriteActivator (writer, c.down);
		}
		writer.WriteEndElement ();
		writer.WriteEndElement ();
	}

	private void WriteAction (XmlWriter writer, BxInputAction a, string speed)
	{	
		writer.WriteStartElement ("action");
		writer.WriteAttributeString ("name", a.m_Name);
		writer.WriteAttributeString ("type", a.m_type.ToString ());
		writer.WriteAttributeString ("inverted", a.m_invert ? "true" : "false");
		writer.WriteAttributeString ("speed", speed);
		foreach (BxInputAction.ActivatorCouple ac in a.m_activators) {
			WriteActivatorCouple (writer, ac);
		}
		writer.WriteEndElement ();//action
	}

	/// <summary>
	/// Reads forward only. It keeps the current action (ia), couple (ac), activator (ai) and side
	/// flag (isDown), so each element attaches to the most recent parent read before it. A missing
	/// file only logs a warning. A bad type, speed, key or number throws from Enum.Parse or the
	/// reader.
	/// </summary>
	public void Load (string basename = "Input.xml", bool additive = false)
	{
		if (!System.IO.File.Exists (basename)) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find input definition file " + basename, 5);
			return;
		}
		BxInputAction ia = null;
		BxInputAction.ActivatorCouple ac = null;
		BxInputActivator ai = null;
		bool isDown = false;
		Utils.U3DP_Debug(Utils.DebugType.Log, "input file loading =" + basename, 10);
		using (var r = XmlReader.Create (basename))
		{
			while (r.Read ()) {
				if (r.NodeType == XmlNodeType.Element) {
					if (r.Name == "action") {
						string actionName = r.GetAttribute("name");
						if (m_inputActions.ContainsKey (actionName)) {
							ia = m_inputActions [actionName];
							// The old action is removed from the dictionary and from every speed
							// list. Without additive, it is then replaced by a new object.
							ia.m_activators.Clear ();
							m_inputActions.Remove (actionName);
							m_slowInputActions.Remove(ia);
							m_mediumInputActions.Remove(ia);
							m_fastInputActions.Remove(ia);
							if (!additive) {
								ia = new BxInputAction ();
							}
						} else {
							ia = new BxInputAction ();
						}
						ia.m_Name = actionName;
						ia.m_type = (BxInputAction.ActionType) 
							System.Enum.Parse (typeof(BxInputAction.ActionType),r.GetAttribute ("type"));
						ia.m_invert = r.GetAttribute ("inverted").ToLower().Equals ("true");
						BxInputManager.UpdateSpeed speed = (BxInputManager.UpdateSpeed) 
							System.Enum.Parse (typeof(BxInputManager.UpdateSpeed), r.GetAttribute ("speed"));
						// With speed None the action joins no list, so it is evaluated only
						// through GetValue or GetState.
						if (speed == BxInputManager.UpdateSpeed.Slow) {
							m_slowInputActions.Add (ia);
						} else if (speed == BxInputManager.UpdateSpeed.Medium) {
							m_mediumInputActions.Add (ia);
						}else if (speed == BxInputManager.UpdateSpeed.Fast) {
							m_fastInputActions.Add (ia);
						}
						// Any earlier entry with this name was removed above, so this Add cannot
						// hit a duplicate key.
						m_inputActions.Add (ia.m_Name, ia);
					} else if (r.Name == "couple") {
						ac = new BxInputAction.ActivatorCouple ();
						// A couple that appears before any action is still created but is attached
						// to nothing.
						if (ia != null) {
							ia.m_activators.Add (ac);
						}
					} else if (r.Name == "up") {
						// The up and down elements only set the side flag. The next activator
						// element fills that side of the current couple.
						isDown = false;
					} else if (r.Name == "down") {
						isDown = true;
					} else if (r.Name == "activator") {
						ai = new BxInputActivator ();
						if (ac != null) {
							if (isDown) {
								ac.down = ai;
							} else {
								ac.up = ai;
							}
						}
						// ReadSubtree limits the inner loop to this activator's children. Float
						// fields are parsed with XmlConvert rules, which do not depend on the
						// current culture.
						XmlReader s = r.ReadSubtree ();
						while (s.Read ()) {
							if (s.NodeType == XmlNodeType.Element) {
								if (s.Name == "type") {
									ai.m_Type = (BxInputActivator.InputType) 
										System.Enum.Parse (typeof(BxInputActivator.InputType), s.ReadElementString());
								}
								if (s.Name == "name") {
									ai.m_Name = s.ReadElementString();
								}
								if (s.Name == "description") {
									ai.m_Descriptive_Name = s.ReadElementString();
								}
								if (s.Name == "key") {
									ai.m_Key = (KeyCode)System.Enum.Parse(typeof(KeyCode),s.ReadElementString());
								}
								if (s.Name == "sensitivity") {
									ai.m_Sensitivity = s.ReadElementContentAsFloat();
								}
								if (s.Name == "gravity") {
									ai.m_Gravity = s.ReadElementContentAsFloat();
								}
								if (s.Name == "joyAxis") {
									ai.m_JoyAxis = s.ReadElementString();
								}
								if (s.Name == "joyPOV") {
									ai.m_JoyPOV = s.ReadElementString();
								}
								if (s.Name == "deadzone") {
									ai.m_Dead = s.ReadElementContentAsFloat();
								}
								if (s.Name == "threshold") {
									ai.m_Threshold = s.ReadElementContentAsFloat();
								}
								if (s.Name == "invert") {
									ai.m_Invert = s.ReadElementString().ToLower().Equals("true");
								}
							}
						}
						// Setup for each type runs only after all fields are read, because these
						// calls derive more state from the loaded name or description.
						if (ai.m_Type == BxInputActivator.InputType.KeyMouseButton) {
							ai.CheckJoystickButtonRemapping ();
						}

						if (ai.m_Type == BxInputActivator.InputType.JoystickAxis) {
							// A name ending in "Neg" marks the negative direction of the axis. A
							// name shorter than three characters makes Substring throw.
							ai.m_JoyDown = ai.m_Name.Substring(ai.m_Name.Length-3).Equals("Neg");
							ai.SearchForJoystickAndAxisFromDescription ();
						}
						if (ai.m_Type == BxInputActivator.InputType.JoystickPOV) {
							ai.SearchForJoystickAndPOVFromDescription ();
						}
						// The loaded sensitivity is saved before SetComAxisActivated and restored
						// after it, so that call does not replace the value from the file.
						if (ai.m_Type == BxInputActivator.InputType.ComAxis) {
							float sensitivity = ai.m_Sensitivity;
							ai.SetComAxisActivated (ai.m_Name);
							ai.m_Sensitivity = sensitivity;
							ai.m_JoyDown = ai.m_Name.Substring(ai.m_Name.Length-3).Equals("Neg");
						}
					}
				}
			}
			r.Close ();
		}
	}
}
