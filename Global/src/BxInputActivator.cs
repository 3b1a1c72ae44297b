using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A custom Input Activator offers more control over simple keyboard/joystick inputs. Deadzone/Gravity/Sensitivity...
/// When mapped to an Action, several Activators can be used to toggle a single Action (digital or binary), or to modify an axis
/// </summary>
public class BxInputActivator {
	
	#region Windows Input
	// Windows VK Code for special keys - https://msdn.microsoft.com/en-us/library/windows/desktop/dd375731(v=vs.85).aspx
	// CetKeyState and DllImport
	public class VirtualKeys {
		/// <summary>
		/// Left and right modifier codes passed to GetKeyState for the keys in m_winVKcorresp.
		/// </summary>
		public const short VK_LSHIFT = 0xA0; 
		public const short VK_RSHIFT = 0xA1; 
		public const short VK_LCONTROL = 0xA2 ;
		public const short VK_RCONTROL = 0xA3 ;
		public const short VK_LMENU = 0xA4 ;
		public const short VK_RMENU = 0xA5 ;
	}
	
    /// <summary>
    /// Get the key state from Windows directly
    /// </summary>
    /// <param name="virtKey"></param>
    /// <returns></returns>
	[System.Runtime.InteropServices.DllImport("user32.dll")]
	public static extern ushort GetKeyState(int virtKey);
	
	
	// Input types
	public enum InputType {
		KeyMouseButton,
		MouseMovment,
		JoystickAxis,
		ComAxis, // axis from Arduino
		JoystickPOV // pov from second joystick support
	}
    public InputType                                                        m_Type;                                                     // Input type
	/// <summary>
	/// Set at construction, so the first Read ramps by the time elapsed since the activator was
	/// created.
	/// </summary>
	private float                                                           lastTime = Time.timeSinceLevelLoad;		// For constant movement
	
	public bool																m_joyFound = true;		// Check if joystick is found for binding remapping capability


	
	#region Inspector
	// Common
	public string                                                           m_Name = string.Empty;                          // Name of the key (for save etc..) which is the input name. ie Joystick0Button0
	public string 															m_Descriptive_Name = string.Empty;				// For side config UI - joystick axis are uniquely named keyboard key are not and fall back to original name
    public float                                                            m_Value;                                        // Value between 0 and 1 - actually current value
    /// <summary>
    /// At 1000 units per second, a released key falls to 0 within about one millisecond.
    /// </summary>
    public  float                                                           m_Gravity = 1000f;                              // For keys only - between 0 and maxFloat - units/second
	public	float 															m_Dead;											// For Joysticks, Threshold before for moving
	public bool																m_Invert;										// Invert axis
	public float															m_Threshold = 0.001f;							// At which value it is read as enabled - for joystick digital actions
	
	// Keys and buttons
    public KeyCode                                                          m_Key;                        // Main key code 
	public bool																m_JoyDown = false;				// For Joystick Axis or wheel : true = Axis down , false = Axis - Mouse wheel or similar : down = negative direction
	
	// Joystick
	public float															m_Sensitivity = 1000f;							// For joystick axis - between 0 and maxFloat - units/second - also for keys when assigned to an axis
	public string															m_JoyAxis = "Joy0-Axis0";						// joystick for virtual axis
	public string 															m_JoyPOV = "Joy0-POV0-Dir0";					// For Axis created from POV
	
	
	// Second Joystick Support ?
	public ComPortDevice													m_comDevice;									// com device (could be more than one)
	public int																m_comDeviceAxis;								// which of the four axis will be read
	
	#endregion

	
	#region Joystick readings


	// Here we store the default joystick value at startup when user wants to remap
	// Static dict shared between all instances
	private static Dictionary<string, float>								m_initJoyVal = new Dictionary<string, float>();
	private static Dictionary<string, int>									m_initJoyPOV = new Dictionary<string, int>();
	
	// Join names and values so arrays are not used anymore
	private int																m_joyNum;
	private int																m_joyAxisNum;
	private int																m_JoyPovDir;	// pov dir for 2D joystick pov bindings

	// Constances for joystick ONLY	
	private const int														c_NumberOfJoysticks = 4;	
	private const int 														c_NumberOfJoysticksAxes = 5;	// Amount for ArduinoTable as 4 axis serial one device only
	private const int 														c_NumberOfJoysticksPOVs = 4;
	#endregion
	
	#region Window Input
	private static bool														s_winInitialized = false;
	public static Dictionary<KeyCode, short>								m_winVKcorresp = new Dictionary<KeyCode, short>();		// List of windows key correspondance (shift, alt, ...) - filled at start of application - could also be Dictionary<KeyCode, string>
	#endregion
	
	/// <summary>
	/// The table is static and filled once. InitWindowsHandledKeys uses Add, so a second fill would
	/// throw on the duplicate keys.
	/// </summary>
	public BxInputActivator() {
		if (!s_winInitialized) {
			InitWindowsHandledKeys();
		}
	}
	
    /// <summary>
    /// Returns true if activated
    /// </summary>
    /// <returns></returns>
	public bool GetState() {
		// Strictly greater: a value equal to the threshold is off.
		bool ret = (m_Value > m_Threshold);			// Digital keys/direction - check threshold first - default 0 - 0.001 for joystick
		if (m_Invert) {
			ret = !ret;
		}
		
		return ret;
	}
	
    /// <summary>
    /// Returns a value between 0 and 1 if the activator is a joystick. Deadzone can be used here
    /// </summary>
    /// <returns></returns>
	public float GetAnalogic() {
		// Values under the dead zone become 0 and values above it pass unscaled. With m_Dead 0.2,
		// 0.15 gives 0 and 0.25 gives 0.25.
		float answer = (m_Value < m_Dead) ? 0 : m_Value;		// Ignore /joy dead zone for instance
		if (m_Invert) {
			// With invert on, a zero reading returns 1.
			answer = 1 - answer;		// Inverted axis (mouse wheel for instance) = 1 = minus - 0 = plus
		}
		
		return answer;
	}
	
	
    /// <summary>
    /// Configures this activator for a key or mouse button, if another control has already been set, it will replace it
    /// </summary>
    /// <param name="key"></param>
	// Called from BxInputManager (control mapping)
	public void SetKeyActivated(KeyCode key) {
		m_Name = key.ToString();		// Textual representation of key - could be KeyJoyStick.ToString too...
		m_Descriptive_Name = m_Name;	// UI Fallback
		
		// Numbered names such as "Joystick1Button3" become "1|3". "JoystickButton3" gives "|3",
		// the parse fails, and the descriptive name stays the key name.
		if (m_Name.Contains("Joystick")) {
			/**
			 * Joystick button
			 * keyname = joystickXButtonY
			 * descriptive name = joystickID followed by description for joystick remap capability...
			 **/
			string[] button = m_Name.Replace("Joystick", string.Empty).Replace("Button", "|").Split(new char[] { '|' }); // 1 = joy num , 2 = button num
			int joyNum = -1;		
			
			if (button.Length == 2) {
				// validate button[0] is a number
				int jnum = -1;
				if (int.TryParse(button[0], out jnum)) {
					// KeyCode joystick numbers start at 1, while DirectJoyWrapper indices start at
					// 0.
					jnum--;		// Should start at 0 instead of 1
					// Set real descriptive name
					string jname = DirectJoyWrapper.GetJoyIDW(jnum);
					if (!string.IsNullOrEmpty(jname)) {
						m_Descriptive_Name = jname;
					}				
				}
      }
		}
		
		m_Type = InputType.KeyMouseButton;
        m_Key  = key;
		m_Value = 0;
		m_JoyAxis = string.Empty;
		m_JoyPOV = string.Empty;		// Reset all possible axis types if already set
		m_joyFound = true;
	}
	
	// Extracting names functions
	private int GetJoyNumFromName(string joyAxis) {
		// "Joy2-Axis3-Neg" becomes "2-Axis3-Neg", and part 0 is "2".
		return int.Parse(joyAxis.Replace("Joy", string.Empty).Split(new char[] {'-'})[0]);
	}
	
	private int GetAxisNumFromName(string joyAxis) {
		// "Joy2-Axis3-Neg" becomes "Joy2-3-Neg", and part 1 is "3".
		return int.Parse(joyAxis.Replace("Axis", string.Empty).Split(new char[] {'-'})[1]);
	}
	
	private bool GetAxisDirFromName(string joyAxis) {
		// The third dash-separated part decides the direction. Anything other than "Neg" means
		// positive.
		return joyAxis.Replace("Axis", string.Empty).Split(new char[] {'-'})[2].Equals("Neg");
	}
	
	// ------- POV
	private int GetPOVNumFromName(string joyPov) {
		// "Joy0-POV1-Dir2" becomes "Joy0-1-Dir2", and part 1 is "1".
		return int.Parse(joyPov.Replace("POV", string.Empty).Split(new char[] {'-'})[1]);
	}
	// POV axis direction is in degree and uses the joystick class native (use utility to get value in D3DX hundreds of degrees - not implemented at all in fact!)
	private int GetPOVDirFromName(string joyPov) {
		// Accepts both "Joy0-POV1-Dir2" and the "Joy0-POV1-9000" form built by ListenJoystickPOV,
		// since the third part parses either way.
		return int.Parse(joyPov.Replace("Dir", string.Empty).Split(new char[] {'-'})[2]);
	}
	
	// ---------- Receives joyAxis standard Unity name
	public void SetJoyAxisActivated(string joyAxis) {
		m_Name = joyAxis;
		int joyNum = GetJoyNumFromName(joyAxis);
		int axisNum = GetAxisNumFromName(joyAxis);
		// This "ID|axis name" string is what SearchForJoystickAndAxisFromDescription matches to
		// find the device again.
		m_Descriptive_Name = DirectJoyWrapper.GetJoyIDW(joyNum) + "|" + DirectJoyWrapper.GetJoyAxisNameW(joyNum, axisNum);// JoyID|Axis name

		// Reset default
		m_Value = 0;
		// Stripping 4 characters removes "-Neg" or "-Pos": "Joy0-Axis2-Neg" becomes "Joy0-Axis2".
		// m_joyNum and m_joyAxisNum, which Read uses, are not set here but by
		// SearchForJoystickAndAxisFromDescription.
		m_JoyAxis = m_Name.Remove(m_Name.Length -4);	// Axis without -pos or -neg
		m_Type = InputType.JoystickAxis;
		m_Key  = (KeyCode) 0;
		// A "Neg" binding listens to the negative half of the axis only.
		m_JoyDown = (m_Name.Substring(m_Name.Length -3).Equals("Neg")) ? true : false ;
		m_Sensitivity = 1f;						// Sensitivity is 100 sometimes when assigned from key - we reset it here to 1
		m_joyFound = true;
		m_JoyPOV = string.Empty;
	}
	
	public void SetJoyPOVActivated(string joyPOV) {
		m_Name = joyPOV;
		int joyNum = GetJoyNumFromName(joyPOV);
		int povNum = GetPOVNumFromName(joyPOV);
		m_Descriptive_Name = DirectJoyWrapper.GetJoyIDW(joyNum) + "|" + DirectJoyWrapper.GetJoyPOVNameW(joyNum, povNum); // joyid|pov name
		
		// As with axes, m_joyNum is not set here. SearchForJoystickAndPOVFromDescription sets it
		// before calling this method.
		m_joyAxisNum = GetPOVNumFromName(joyPOV);		// pov source
		m_JoyPovDir = GetPOVDirFromName(joyPOV);		// pov direction index of dir to be used for activation
		
		// Reset values
		m_Value = 0;
		m_JoyPOV = joyPOV;
		m_Type = InputType.JoystickPOV;
		m_Key = (KeyCode) 0;
		m_JoyAxis = string.Empty;
		m_joyFound = true;
	}
	
	// ---------- Receives joyAxis standard Unity name
	public void SetComAxisActivated(string comAxis) {
		m_Name = comAxis;
		m_Descriptive_Name = m_Name;
		
		// Reset default
		m_Value = 0;
		m_JoyAxis = m_Name.Remove(m_Name.Length -4);	// Axis without -pos or -neg
		m_Type = InputType.ComAxis;
		m_Key  = (KeyCode) 0;
		m_JoyDown = (m_Name.Substring(m_Name.Length -3).Equals("Neg")) ? true : false ;
		m_Sensitivity = 1f;						// Sensitivity is 100 sometimes when assigned from key - we reset it here to 1
		
		m_comDevice = null;

		// Requires an active object named "TABLE", because GameObject.Find returns null otherwise.
		ComPortDevice[] coms = GameObject.Find("TABLE").GetComponentsInChildren<ComPortDevice>();
		
		foreach (ComPortDevice device in coms) {
			// The port name is the text before the first dash ("COM3-Axis1-Pos" gives "COM3"). If
			// several devices match, the last one wins.
			if (device.m_portName.Equals(comAxis.Split(new char[] {'-'})[0])) {
				m_comDevice = device;
			}
		}
		
		if (m_comDevice == null) {
			// With no device on that port, a fresh ComPortDevice is attached to TABLE so reads
			// still have a target.
			m_comDevice = GameObject.Find("TABLE").AddComponent<ComPortDevice>();
		}
		
		// "COM3-Axis1-Pos" gives "Axis1", which parses to 1.
		m_comDeviceAxis = int.Parse(comAxis.Split(new char[] {'-'})[1].Replace("Axis", string.Empty));

	}
	
    /// <summary>
    /// Read the current state of this input. After calling this function, all Get state calls represent the current state of the input
    /// Returns true if value has changed since last read
    /// </summary>
   	/// <returns></returns> 
	public bool Read() {
		// Check for previous state so we know if we are running a key
		float lastState = m_Value;
		
		switch (m_Type) {
			case InputType.KeyMouseButton:
			// See if the key is pressed
				bool state = false;
                // Modifier keys in m_winVKcorresp are read from Windows instead of Unity's Input.
                if (m_winVKcorresp.ContainsKey(m_Key))
                {
                    // We need to handle special Windows Keys : SHIFT
                    state = (BxInputActivator.GetKeyState(m_winVKcorresp[m_Key]) & 0x80) > 0; // << by default with no wml change something prevents shift keycode
                }
                else
                {
                    state = Input.GetKey(m_Key);
                }

                // if joystick button is custom
                if (!m_joyFound) state = false;	// Important for the state not to freeze as actions are not filled then

                // Accumulate value so we ramp (in case of continous movement)
                float additional = Time.timeSinceLevelLoad - lastTime;
				if (state == true) {
					// With sensitivity 5, 0.1 s elapsed and timeScale 1, the value rises by 0.5.
					// At timeScale 0.5 the same frame adds 1, which keeps the ramp in real time.
					m_Value += (Time.timeScale > 0f) ? (m_Sensitivity * additional)/Time.timeScale : 0f;		// Sensitivity for keys mapped to axis (press and press)
					if (m_Value > 1.0f) {
						m_Value = 1f;
					}
				} else {
					m_Value -= (Time.timeScale > 0f) ? (m_Gravity * additional)/Time.timeScale : 0f;    // Timescale added for cross-compatibility with slomo and game timescale
					if( m_Value < 0.0f ) {
						m_Value = 0f;
					}
                }
                // Equivalent to lastTime = Time.timeSinceLevelLoad.
                lastTime+=additional;
                break;
			case InputType.MouseMovment:
				// Mouse movement never changes the value.
				break;
			case InputType.JoystickAxis:
				if (m_joyFound) {			
					// Scaled by sensitivity without clamping, so the value can exceed 1 when
					// sensitivity is above 1.
					m_Value = DirectJoyWrapper.GetAxisValue(m_joyNum, m_joyAxisNum) * m_Sensitivity;
				}
				// Keeps the value non-negative: on a down binding -0.6 becomes 0.6 and +0.6
				// becomes 0; on an up binding negatives become 0.
				if (m_JoyDown) {
					if (m_Value  > 0) {
						m_Value = 0;
					} else {
						m_Value = -m_Value;
					}
				} else {
					if (m_Value < 0) {
						m_Value = 0;
					}
				}
				break;
			
		    case InputType.JoystickPOV:
				bool res = false;
				
				if (m_joyFound) {
					// Read state as an axis depending on what direction we expect in m_JoyPovDir
                    res = (DirectJoyWrapper.GetJoyPOVDir(m_joyNum, m_joyAxisNum) == m_JoyPovDir);
                }
				// Accumulate value so we ramp (in case of continous movement) - Same reading function as KeyMouseButton
				float addit = Time.timeSinceLevelLoad - lastTime;
				if (res == true) {
					m_Value += (Time.timeScale > 0f) ? (m_Sensitivity * addit)/Time.timeScale : 0f;		// Sensitivity for keys/POV mapped as switches and axis
					if (m_Value > 1.0f) {
						m_Value = 1f;
					}
				} else {
					m_Value -= (Time.timeScale > 0f) ? (m_Gravity * addit)/Time.timeScale : 0f;    // Timescale added for cross-compatibility with slomo and game timescale
					if( m_Value < 0f ) {
						m_Value = 0f;
					}
				}
				lastTime+=addit;
				break;
				
			case InputType.ComAxis:
				// Read -1/1 value from ComPortDevice
				if (m_comDevice) {
					m_Value = m_comDevice.GetValue(m_comDeviceAxis) * m_Sensitivity;
					if (m_JoyDown) {
						if (m_Value  > 0) {
							m_Value = 0;
						} else {
							m_Value = -m_Value;
						}
					} else {
						if (m_Value < 0) {
							m_Value = 0;
						}
					}
				}
				
				break;
		}
		

		// This function tells us if the action has changed since last run
		bool retvalue = false;
		// Changes of 1e-05 or less count as no change.
		if (Mathf.Abs(m_Value - lastState) > 1e-05f) retvalue = true;

		return retvalue;
	}
	
    /// <summary>
    /// Before we can determine proper mapping, we need to record initial state of joysticks
    /// </summary>
	public static void InitActivatorListening() {
		// Check joystick status to get initial state
		for (int joyNum = 0; joyNum < DirectJoyWrapper.GetJoyNumber(); joyNum++) {
			// Data is refreshed before sampling so the baseline reflects the current physical
			// position.
			DirectJoyWrapper.UpdateJoystickData(joyNum);
			
			for (int axisNum = 0; axisNum < DirectJoyWrapper.GetJoyAxisNumber(joyNum); axisNum++) {
				string key = "Joy"+ joyNum +"-Axis" +axisNum;
				// Raw state scaled by 0.001, so a raw 500 becomes 0.5.
				float val = DirectJoyWrapper.GetJoyAxisState(joyNum, axisNum) * 0.001f;		// To get -1 to 1 (without any dead zone)
				if (!m_initJoyVal.ContainsKey(key)) {
					m_initJoyVal.Add(key, val);
				}
				m_initJoyVal[key] = val;
			}
			
			for (int povNum = 0; povNum < DirectJoyWrapper.GetJoyPOVNumber(joyNum); povNum++) {
				string key = "Joy" + joyNum + "-POV" + povNum;
				int val = DirectJoyWrapper.GetJoyPOVDir(joyNum, povNum);
				if(!m_initJoyPOV.ContainsKey(key)) {
					m_initJoyPOV.Add(key, val);
				}
				m_initJoyPOV[key] = val;
			}	

		}

		// also get Arduino Table device values
		ComPortDevice[] coms = GameObject.Find("TABLE").GetComponentsInChildren<ComPortDevice>();
		
		foreach (ComPortDevice device in coms) {
			// Five axes per port are recorded; ListenComAxis reads the same five keys and needs
			// them present.
			for (int axisNum = 0; axisNum < c_NumberOfJoysticksAxes; axisNum++) {
				string key = device.sp.PortName + "-Axis" + axisNum;
				float val = device.GetValue(axisNum);		// To get -1 to 1 (without any dead zone)
				if (!m_initJoyVal.ContainsKey(key)) {
					m_initJoyVal.Add(key, val);
				}
				m_initJoyVal[key] = val; // update init value anyway
			}
		}
	}
	
	// Return new created activator if key mapped
	// Use existing one ?
	public static BxInputActivator ListenToActivator(BxInputActivator before = null) {
		// Reuses the given activator when one is passed. If nothing is detected, null is returned
		// and the given activator is left untouched.
		BxInputActivator answer = (before != null) ? before : new BxInputActivator();

		// Priority is keys, then joystick axes, then hats, then serial axes. Only the first source
		// detected is bound.
		KeyCode key = ListenKeyOrButton();
		if (key != (KeyCode) 0) {
			answer.SetKeyActivated(key);
			return answer;
		}
		
		// Only if key not detected
		string joyAxis = ListenJoystickAxis();
		if (!joyAxis.Equals(string.Empty)) {
			answer.SetJoyAxisActivated(joyAxis);
			return answer;
		}
		
		// Only if axis not detected
		string joyPov = ListenJoystickPOV();
		if (!joyPov.Equals(string.Empty)) {
			answer.SetJoyPOVActivated(joyPov);
			return answer;
		}
		
		// only if no joyaxis detected and comAxis detected
		string comAxis = ListenComAxis();
		if (!comAxis.Equals(string.Empty)) {
			answer.SetComAxisActivated(comAxis);
			return answer;
		}
		
		return null;
	}
	
    /// <summary>
    /// Returns a key code if a key was pressed during listening phase
    /// </summary>
    /// <returns></returns>
	public static KeyCode ListenKeyOrButton() {
		string[] names = System.Enum.GetNames( typeof( KeyCode ) );
		foreach (string name in names) {
			var entry = (KeyCode) (int) System.Enum.Parse(typeof(KeyCode), name);
			if (Input.GetKeyDown(entry)) {
				// Only the any-joystick codes named "JoystickButtonN" are skipped. Numbered codes
				// such as "Joystick1Button0" are still returned.
				if (!name.Contains("JoystickButton")) {		// No joystick button as we check it later - allows for joystick button remapping
					return entry;
				}
			}
		}
		
		return (KeyCode) 0;	// Nothing found
	}

    /// <summary>
    /// Returns a joyAxis if a joystick axis was moved during event listening phase
    /// </summary>
    /// <returns></returns>
	public static string ListenJoystickAxis() {
		// check joysticks state
		for (int joyNum = 0; joyNum < DirectJoyWrapper.GetJoyNumber(); joyNum++) {
			DirectJoyWrapper.UpdateJoystickData(joyNum);
			
			for (int axisNum = 0; axisNum < DirectJoyWrapper.GetJoyAxisNumber(joyNum); axisNum++) {
				// get value of the axis
				string key = "Joy"+ joyNum +"-Axis" +axisNum;
				// Measured against the baseline from InitActivatorListening, which must have run
				// for every connected axis or the lookup throws.
				float val = DirectJoyWrapper.GetJoyAxisState(joyNum, axisNum) * 0.001f - m_initJoyVal[key];		// To get -1 to 1 (without any dead zone)
				// The 0.4 test is on movement from rest: a pedal resting at -1 and pressed to -0.5
				// gives 0.5 and binds as "Pos".
				if (Mathf.Abs(val) > 0.4f) {	// Check dead zone - unity is 0.19
					return key +"-"+ ((val < 0) ? "Neg" : "Pos");
				}
			}
		}
		
		return string.Empty;
	}
	
    /// <summary>
    /// Returns a joyAxis if a joystick hat was moved during event listening phase
    /// </summary>
    /// <returns></returns>
	public static string ListenJoystickPOV() {
		for (int joyNum = 0; joyNum < DirectJoyWrapper.GetJoyNumber(); joyNum++) {
			DirectJoyWrapper.UpdateJoystickData(joyNum);
			
			for (int povNum = 0; povNum < DirectJoyWrapper.GetJoyPOVNumber(joyNum); povNum++) {
				string key = "Joy" + joyNum + "-POV" + povNum;
				int dir = DirectJoyWrapper.GetJoyPOVDir(joyNum, povNum);
				// -1 (centred) never binds. Otherwise any direction that differs from the recorded
				// one binds.
				if (dir != -1) {
					if (dir != m_initJoyPOV[key]) {
						return key +"-"+dir;		// Return POV name with its direction
					}
				}
			}
		}
		
		return string.Empty;
	}
	
    /// <summary>
    /// Return the ComAxis if an Arduino device was moved during event listening phase
    /// </summary>
    /// <returns></returns>
	public static string ListenComAxis() {
		ComPortDevice[] coms = GameObject.Find("TABLE").GetComponentsInChildren<ComPortDevice>();
		
		foreach (ComPortDevice device in coms) {
			for (int axisNum = 0; axisNum < c_NumberOfJoysticksAxes; axisNum++) {
				string key = device.sp.PortName + "-Axis" + axisNum;
				// Also needs the baselines from InitActivatorListening for this port.
				float val = device.GetValue(axisNum) - m_initJoyVal[key]; 
				if (Mathf.Abs(val) > 0.4f) {	// Check dead zone - unity is 0.19
					return key +"-"+ ((val < 0) ? "Neg" : "Pos");
				}
			}
		}
		
		return string.Empty;
	}
	
    /// <summary>
    /// Handled keys that cannot be read from Unity must be handled by Windows specific GetKey calls : used Unity code mapped to Windows VirtualKeys code
    /// </summary>
	public static void InitWindowsHandledKeys() {
		Utils.U3DP_Debug(Utils.DebugType.Log, "Initializing windows special keys", 10);
		m_winVKcorresp.Add(KeyCode.LeftShift, VirtualKeys.VK_LSHIFT);
		m_winVKcorresp.Add(KeyCode.RightShift, VirtualKeys.VK_RSHIFT);
		
		m_winVKcorresp.Add(KeyCode.LeftControl, VirtualKeys.VK_LCONTROL);
		m_winVKcorresp.Add(KeyCode.RightControl, VirtualKeys.VK_RCONTROL);
		
		m_winVKcorresp.Add(KeyCode.LeftAlt, VirtualKeys.VK_LMENU);
		m_winVKcorresp.Add(KeyCode.RightAlt, VirtualKeys.VK_RMENU);
		
		s_winInitialized = true;
	}
	

	/// <summary>
	/// This function is intended to check if a remapped joystick id/name (descriptive_name) is found again after loading a table.
    /// through a direct Xml edit by the user the Xml nales might be edited (xxxButtonn only)
	/// </summary>
	public void CheckJoystickButtonRemapping() {
		// Applies only to joystick buttons bound through KeyCode names.
		if (m_Type != InputType.KeyMouseButton) return;
		if (!m_Name.Contains("Joystick")) return;
		
		// Joystick input button
		for (int i = 0; i < DirectJoyWrapper.GetJoyNumber(); i++) {
			string curID = DirectJoyWrapper.GetJoyIDW(i);
			// Matches only when SetKeyActivated stored the joystick ID as the descriptive name. A
			// binding that fell back to the key name never matches and ends with m_joyFound false.
			if (m_Descriptive_Name == curID) {	// Matching !
				int joyNum = -1;
				string[] nums = m_Name.Replace("Joystick", string.Empty).Replace("Button", "|").Split(new char[] { '|' }); // 1 = joy num , 2 = button num
				
				if (nums.Length != 2) {
					m_joyFound = false;
					Utils.U3DP_Debug(Utils.DebugType.Warning, "Joystick input button " + m_Name + " Not found.", 5);
					return;
				}
				
				if (!int.TryParse(nums[0], out joyNum)) {
					m_joyFound = false;
					Utils.U3DP_Debug(Utils.DebugType.Warning, "Joystick input button " + m_Name + " Not found.", 5);
					return;
				}
				
				// KeyCode names count joysticks from 1, so the parsed number is lowered before it
				// is compared with the 0-based index.
				joyNum--;		// real joynum = 0 based
				if (joyNum < 0) {
					m_joyFound = false;
					Utils.U3DP_Debug(Utils.DebugType.Warning, "Joystick input button " + m_Name + " Not found.", 5);
					return;
				}
				
				m_joyFound = true;
				// Remapping
				if (joyNum != i) {		// Already well mapped ? then job is done !
					string initName = m_Name;
					m_Name = "Joystick" + (i + 1) + "Button" + nums[1];
					m_Key = (KeyCode) System.Enum.Parse(typeof(KeyCode), m_Name);
					Utils.U3DP_Debug(Utils.DebugType.Warning, "Joystick input button " + initName + " remapped to " + m_Name + ".", 5);
				}
				return;
			}
		}
		
		// Here the name was not found
		m_joyFound = false;
		
	}
	
	/// <summary>
	/// Here we dynamically update the joystick numbers from the description.
	/// </summary>
	public void SearchForJoystickAndAxisFromDescription() {
		// Joystick input button
		for (int i = 0; i < DirectJoyWrapper.GetJoyNumber(); i++) {
			DirectJoyWrapper.UpdateJoystickData(i);
			
			for (int k = 0; k < DirectJoyWrapper.GetJoyAxisNumber(i); k++) {
				// get value of the axis
				string curID = DirectJoyWrapper.GetJoyIDW(i);
				string curAxis = DirectJoyWrapper.GetJoyAxisNameW(i, k);
				

				string desc = curID + "|" + curAxis;
				// Needs both the joystick ID and the axis name to match, so an axis renamed by the
				// driver is treated as not found.
				if (m_Descriptive_Name.Equals(desc)) {
					// Joystick and axis found !
					m_joyNum = i;
					m_joyAxisNum = k;
					
					m_joyFound = true;
					// The direction comes from the old m_Name, so rebuilding keeps "-Neg" or
					// "-Pos".
					m_JoyAxis =  "Joy" + i + "-Axis" + k;
					
					// re-assign values
					m_Name = m_JoyAxis +((GetAxisDirFromName(m_Name)) ? "-Neg" : "-Pos"); 


					return;
				}
			}
		}
		
		// Here the name was not found
		m_joyFound = false;
	}
	
	/// <summary>
	/// Here we dynamically update the POV numbers from the description.
	/// </summary>
	public void SearchForJoystickAndPOVFromDescription() {
		// Joystick input button
		for (int joyNum = 0; joyNum < DirectJoyWrapper.GetJoyNumber(); joyNum++) {
			DirectJoyWrapper.UpdateJoystickData(joyNum);
			
			for (int povNum = 0; povNum < DirectJoyWrapper.GetJoyPOVNumber(joyNum); povNum++) {
				string curID = DirectJoyWrapper.GetJoyIDW(joyNum);
				// Only the joystick ID part is compared. The hat number and direction are kept
				// from m_JoyPOV, not from the loop index.
				string desc = m_Descriptive_Name.Split(new char[] { '|' })[0];
				
				if (desc.Equals(curID)) {
					// Joystick and axis found ! overide previous values
					m_joyNum = joyNum;
					m_joyAxisNum = GetPOVNumFromName(m_JoyPOV);		// pov source
					m_JoyPovDir = GetPOVDirFromName(m_JoyPOV);		// pov direction index to look for
					m_joyFound = true;				
					
					
					// With "Joy1-POV0-Dir9000", the joystick number is replaced and the hat and
					// direction stay.
					m_JoyPOV = "Joy" + m_joyNum + "-POV" + m_joyAxisNum + "-Dir" + m_JoyPovDir; // in case here the joystick was not found, the name changed!
					// Rebuilds the descriptive name and resets the value. m_joyNum is not touched
					// there, so the index found above stays in place.
					SetJoyPOVActivated(m_JoyPOV);
					
					return;
				}
			}
		}
		
		// Here the name was not found
		m_joyFound = false;
	}
	#endregion
			
	
}
