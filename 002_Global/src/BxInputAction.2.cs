/// <summary>
/// Receives an action name and its new on/off state.
/// </summary>
public delegate void BxInputActionStateChangedCB(string actionName, bool state);
