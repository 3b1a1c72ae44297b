using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives an action name and its new on/off state.
/// </summary>
public delegate void BxInputActionStateChangedCB(string actionName, bool state);

/// <summary>
/// A custom action that allows the user to map any button or axis, from keyboard, mouse or joystick
/// </summary>
public class BxInputAction {
    
	public enum ActionType {
		Binary,
		Analogic
	}
	
	public class ActivatorCouple {
		public BxInputActivator up;                                                     // Main input action for axes, AND only input for buttons
		public BxInputActivator down;                                                   // Input action for the negative direction of axes

	}
	
    public ActionType                                                       m_type;                                             // Type of action : Binary or Analogic
    public List<ActivatorCouple>                                            m_activators = new List<ActivatorCouple>();         // Inputs bound to this action - Couples of up and down
    public string                                                           m_Name = string.Empty;                              // Name of the action
    public bool                                                             m_invert;                                           // if true, will return the inverse value
	private float															m_value;											// Current input value
	
    /// <summary>
    /// Returns a boolean state for the action
    /// </summary>
    /// <returns></returns>
	public bool GetState() {
		// Any nonzero value counts as active, including the negative values an analog action
		// reaches when a down activator outweighs up.
		bool ret = m_value != 0;            // Analog Axis - if value present, return true
		
		if (m_invert) {
			ret = !ret;                     // Inverted ? Then return the opposite for digital
		}
		
		return ret;
	}

    /// <summary>
    /// Returns an analogic value (0f - 1f) for the action
    /// </summary>
    /// <returns></returns>
	public float GetAnalogic() {
		if (m_invert) {
			// Invert only flips the sign here, so an analog value of 0.4 becomes -0.4.
			return -m_value;		// inverted ? return the oposite
		}
		
		return m_value;
	}
	
    /// <summary>
    /// Return a digital or analog value depending on the type of the action
    /// </summary>
    /// <returns></returns>
    public float GetValue() {
		if (m_type == ActionType.Binary) {
			return GetState() ? 1f : 0f;
		}
		
		// Analog
		return GetAnalogic();
	}
	
    /// <summary>
    /// returns the Keyboard or JoystickActivator mapped to this Action that matches the name specified
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
	public BxInputActivator GetActivator(string name) {
		// Goes through all the Activators
		foreach (ActivatorCouple couple in m_activators) {
			//First check for matching up key
			if (couple.up != null) {
				// The first match wins, checking up before down in each couple.
				if (couple.up.m_Name.Equals(name)) {
					return couple.up;
				}
			}
			
			//Second check for a matching down key
			if (couple.down != null) {
				if (couple.down.m_Name.Equals(name)) {
					return couple.down;
				}
			}
		}
		
		return null;
	}
	
    /// <summary>
    /// Call this function for all activators to see if they are on/off/moving 
    /// </summary>
	public void Check() {
		// Keep track of the current state of this action so we can decide whether to notify on change or not later
		float state = m_value;
		// In binary mode (of a virtual axis) the action is on while any up activator is on
		// In analog mode (of a virtual axis) we add the up and subtract the down (down might be null if we have an analog switch ie. mouse wheel)
		float val = 0;
		
		// Binary actions start from zero and are set to one while any up activator is held.
		// Every activator is read in each pass.
		foreach (ActivatorCouple couple in m_activators) {		// run through all the up/down couples
			if (m_type == ActionType.Binary) {
				// Binary action - activator might have value between 0-1 but only act as digital
				if (couple.up != null) {
					// Read returns true only when the value moved by more than 1e-05, so a held
					// key stops reporting once its ramp has reached 1.
					couple.up.Read();
					if (couple.up.GetState()) {
						val = 1;
					}
				}				
			} else {
				if (couple.up != null) {
					couple.up.Read();
					val += couple.up.GetAnalogic();						// Add positive axis
					// Clamping after each couple means order matters: two up activators at 0.8
					// give 1, not 1.6.
					val = (val > 1f) ? 1f : val;		// Clamp to one
				}

				if (couple.down != null) {
					couple.down.Read();
					// With up at 0.3 and down at 0.7 the action reads -0.4.
					val -= couple.down.GetAnalogic();				// Substract negative axis
					val = (val < -1f) ? -1f : val;		// Clamp to minus one
				}
			}
		}
		
		m_value = val;
		// Check for state change and invoke any callback if we have them registered
		if (m_value != state && BxInputManager.g_InputManager != null && BxInputManager.g_InputManager.m_ActionStateChangedCallbacks != null) {
			// The callback fires only on a change of m_value and receives the boolean state, not
			// the analog value.
			BxInputManager.g_InputManager.m_ActionStateChangedCallbacks.Invoke(m_Name, GetState());
		}
	}
	
}
