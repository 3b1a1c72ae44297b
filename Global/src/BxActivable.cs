using UnityEngine;

/// <summary>
/// A three-state Activable object (on, off and blinking)
/// </summary>
public class BxActivable : BxBehaviour
{
    // Current state
    protected bool m_state = false;

    // Current value
    protected int m_value = 8;

    // Enable/Disable callback 
    protected bool m_CBactivated = true;
    // Save the current activation state when desactivating
    protected bool m_savedState = true;
    // Save the current value when desactivating
    protected int m_savedValue = 8;

    // Inverse On and Off
    protected bool m_invertBehaviour = false;

    /// <summary>
    /// Override the mode field.
    /// </summary>
    public bool m_overrideMode = false;

    // Blinking mode
    public string m_blinkPattern = "10";
    // Time between on/off (ms)
    public int m_blinkInterval = 60;
    // Blinking during how much (ms), starting a timer to turn off on expiration
    public int m_flashForMs = -1;
    // Indice position of the current state of blinking pattern
    private int m_blinkpos = 0;

    // If we flash for a specific number of ms we can return to state at the end of the flash
    public bool m_flashForMsEndState = false;

    // My callback when state change (and when we have to trigger something)
    private BxTableManager.BehaviourStateCallBack m_cb;

   
    /// <summary>
    /// Initially make the solenoid/light off
    /// </summary>
    public virtual void Start()
    {
        // Start in the off state so linked behaviours receive an initial false through the
        // callback chain.
        TurnOff();
    }

    /// <summary>
    /// Turns the object on
    /// </summary>
    public void TurnOn()
    {
        SetState(true);
    }

    /// <summary>
    /// Turns the object off
    /// </summary>
    public void TurnOff()
    {
        SetState(false);
    }

    /// <summary>
    /// Invert behaviour of this object.
    /// If a solenoid is normally on, set to true to make it off
    /// Note: blinking is NOT affected
    /// </summary>
    public virtual BxActivable Invert(bool b=true)
    {
        m_invertBehaviour = b;
        return this;
    }

    /// <summary>
    /// Override the mode.
    /// </summary>
    public virtual void OverrideState(bool b)
    {
    }

    /// <summary>
    /// Returns if the state is on or false internally
    /// Does not count for blinking
    /// For debugging, not for output things (see...)
    /// </summary>
    /// <returns>state</returns>
    public bool GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Callback to set the state of this behaviour from the arduino/baller table
    /// This should be used by the C# script in Unity, use Turn on/off
    /// 
    /// </summary>
    /// <param name="slot">slot</param>
    /// <param name="b">Whether to turn on or off</param>
    public virtual void SetStateCB(int slot, bool b)
    {
        // Input from the table is ignored while deactivated, so SetActivated(false) can hold the
        // object off against incoming commands.
        if (this.m_CBactivated)
            SetState(b);
    }

    /// <summary>
    /// Set a value (the value for a lamp)
    /// </summary>
    public virtual void SetValue(int v)
    {
        m_value = v;
    }

    public virtual void SetValueCB(int slot, int v)
    {
        // Values arriving while deactivated are dropped; SetActivated(true) restores the value
        // saved at deactivation instead.
        if (this.m_CBactivated)
            SetValue(v);
    }

    /// <summary>
    /// Set callbak activation for triggering state.
    /// If deactivate, turns off the solenoid. Reactivate and it restores idle state
    /// </summary>
    /// <param name="b">b.</param>
    public void SetActivated(bool b)
    {
        m_CBactivated = b;
        if (!m_CBactivated)
        {
            // Save state and value before forcing off, because SetState(false) overwrites m_state
            // and reactivation must restore what was there.
            m_savedState = m_invertBehaviour ? !m_state : m_state;
            m_savedValue = m_value;
            SetState(false);
        }
        else
        {
            // State is restored before the value, and the restored state is pushed through
            // SetState, so the inversion is applied again.
            SetState(m_savedState);
            SetValue(m_savedValue);
        }
    }

    /// <summary>
    /// Define as blinking mode
    /// </summary>
    /// <returns>true if blinking is running</returns>
    public bool IsBlinking()
    {
        // Blinking is tracked only by the pending BlinkCB invoke; there is no separate flag to
        // keep in sync.
        return (IsInvoking("BlinkCB"));
    }

    /// <summary>
    /// start a blinking pattern
    /// </summary>
    public void StartBlinking()
    {
        // Cancel if running
        if (IsBlinking())
            CancelInvoke("BlinkCB");
        // Reset blink position
        m_blinkpos = 0;
        // Start blinking
        InvokeRepeating("BlinkCB", 0.0f, (float)m_blinkInterval * 0.001f * Time.timeScale);
        // Cancel if a "stop blink" is pending
        if (IsInvoking("StopBlinking"))
            CancelInvoke("StopBlinking");
        // If we have to prepare a stop blinking, make it
        if (m_flashForMs >= 0)
            Invoke("StopBlinking", (float)m_flashForMs * 0.001f * Time.timeScale);
    }

	/// <summary>
    /// Stop blinking. Can be internaly triggered by m_flashForMs
    /// </summary>
    public void StopBlinking()
    {
        // Cancel blinking if still running
        if (IsBlinking())
            CancelInvoke("BlinkCB");
        // If we were scheduling a stop blinking, cancel it
        if (IsInvoking("StopBlinking"))
            CancelInvoke("StopBlinking");
        // If we flashed for a ms we can override the state we will be in here						   
        if (m_flashForMs >= 0)
            SetState(m_flashForMsEndState);
    }

    /// <summary>
    /// Intern blinking cyle call
    /// </summary>
    private void BlinkCB()
    {
        // Each tick shows one character of the pattern; any character other than '1' counts as
        // off. With "10" and a 60 ms interval the object is on 60 ms, then off 60 ms.
        if (m_CBactivated)
            SetState(m_blinkPattern[m_blinkpos] == '1' ? true : false);
        // Wraps back to the start of the pattern. An empty pattern would fail at the index above
        // before reaching this line.
        m_blinkpos = (m_blinkpos + 1) % m_blinkPattern.Length;
    }

    /// <summary>
    /// Should be called by some change on Switch, RemoteVariable...etc, that will change the behaviour
    /// This function is used as a callback
    /// a, the object affected, b: the state (true: on, false: off)
    /// callback should be unique for every new commad
    /// </summary>
    public virtual void BehaviourStateCB(BxActivable a, bool b)
    {
        // Linked objects follow the source only while their own callbacks are activated.
        if (this.m_CBactivated)
            this.SetState(b);
    }

    /// <summary>
    /// Used internally to set a callback when the AOutput changes.
    /// </summary>
    public virtual void AddBehaviourStateCallBack(BxTableManager.BehaviourStateCallBack dest)
    {
        // Multicast delegate: each LinkTo adds another target, and a target added twice gets
        // notified twice.
        if (this.m_cb == null)
            this.m_cb = dest;
        else
            this.m_cb += dest;
    }

    /// <summary>
    /// Unlink callback (useful if an obj is destroyed/disabled
    /// </summary>
    public virtual void RemoveBehaviourStateCallBack(BxTableManager.BehaviourStateCallBack dest)
    {
        if (this.m_cb != null)
            this.m_cb -= dest;
    }

    /// <summary>
    /// Add a behaviour which should be set the same state as this.
    /// </summary>
    public virtual BxActivable LinkTo(BxActivable dest)
    {
        // Returns the destination rather than this, so calls can be chained a.LinkTo(b).LinkTo(c)
        // to form a chain of links.
        this.AddBehaviourStateCallBack(new BxTableManager.BehaviourStateCallBack(dest.BehaviourStateCB));
        return dest;
    }

    /// <summary>
    /// Assign a state value)
    /// Override it to do something in the gameobject context
    /// But call parent to set the state and trigger links
    /// </summary>
    public virtual void SetState(bool b)
    {
        // The stored state is already inverted, and that inverted value is what is passed to
        // linked objects.
        m_state = m_invertBehaviour ? !b : b;

        // Linked objects get m_state, so an inverted source drives its links with the inverted
        // value. This is also called on every blink tick.
        if (m_cb != null)
            m_cb(this, m_state);
    }
}
