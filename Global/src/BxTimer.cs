using UnityEngine;

/// <summary>
/// Special purpose timer.
/// Can be started and stopped programmatically or from the table editor
/// and has its own time limit passed in milliseconds.
/// When the time elapses, the callback function
/// specified in the code or script is called.
/// continue to elapse until the timer is stopped.
/// </summary>
public class BxTimer : BxBehaviour
{
	/// <summary>
	/// Signature for the expiry callback; it takes no arguments, so per-timer context goes through
	/// UserData.
	/// </summary>
	public delegate void TimerExpired();
	
	protected FP_Timer fpImport;
	protected bool started = false;
	protected int timer_interval = 250;
	protected object userData = 0;

	protected BxTimer.TimerExpired cb = null;

	#region Public properties

	public bool Enabled { get {return started;} set { SetEnabled(value); } }
	public int Interval { get {return timer_interval;} set { SetInterval(value); } }
	public BxTimer.TimerExpired Callback { get {return cb;} set { SetCallback(value); } }
	public object UserData { get {return userData;} set { SetUserData(value); } }

	#endregion

	void Awake()
	{
		// We get any parameter passed from the imported timer script
		fpImport = base.gameObject.GetComponent<FP_Timer>();
		if (fpImport != null)
		{
			// Settings from the imported timer script replace the defaults; the callback and user
			// data stay unset here.
			Set (fpImport.started, fpImport.timer_interval);
		}
		else
		{
			// Set defaults
			Set (false, 250);
		}
	}

	#region Public methods

	/// <summary>
	/// A negative interval or a null callback or data leaves that setting unchanged, but the
	/// enabled state is always applied and restarts any pending expiry.
	/// </summary>
	public void Set(
		bool enabled = false,
		int interval = -1,
		BxTimer.TimerExpired callback = null,
		object data = null)
	{
		SetEnabled(enabled);

		if (interval >= 0)
			SetInterval(interval);
		if (callback != null)
			SetCallback(callback);
		if (data != null)
			SetUserData(data);
	}

	/// <summary>
	/// Setting Enabled, even to its current value, cancels any pending expiry and restarts the full
	/// interval.
	/// </summary>
	public void SetEnabled(bool enabled)
	{
		started = enabled;
		Reset ();
	}

	public void SetInterval(int interval)
	{
		timer_interval = interval;
		Reset ();
	}

	public void SetCallback(BxTimer.TimerExpired callback)
	{
		cb = callback;
	}

	public void SetUserData(object data)
	{
		userData = data;
	}

	#endregion

	/// <summary>
	/// Resynchonizes the internal Unity timer
	/// </summary>
	protected void Reset()
	{
		// Cancel first so only one pending Expired exists; otherwise each Reset would add another
		// invocation.
		if (IsInvoking ("Expired"))
			CancelInvoke ("Expired");
		// Milliseconds to seconds, scaled by timeScale, e.g. 250 ms at timeScale 1 gives 0.25 s.
		if (started)
			Invoke ("Expired", timer_interval * 0.001f * Time.timeScale);
	}

	/// <summary>
	/// Calls the callback function, if set, then restarts the timer
	/// </summary>
	private void Expired()
	{
		if (cb != null)
			cb();
		// Re-arms after the callback, so a callback that disables the timer stops the repeat.
		if (started && !IsInvoking ("Expired"))
			Invoke ("Expired", timer_interval * 0.001f * Time.timeScale);
	}

	/// <summary>
	/// Finds a BxTimer object, returns a BxTimer object, or null when not found.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="create">If set to <c>true</c> create.</param>
	public static BxTimer Find(string name, bool create = false)
	{
		// Only children of the "Timers" object are searched; creating a timer requires that object
		// to exist.
		GameObject o = GameObject.Find ("Timers/" + name);
		if (o == null)
		{
			if (create)
			{
				// Not found, create
				o = new GameObject(name);
				
				o.transform.parent = GameObject.Find("Timers").transform;
				Utils.U3DP_Debug (Utils.DebugType.Log, "Timer object " + name + " not found. Created.", 10);
			}
			else
				return null;
		}		

		BxTimer t = o.GetComponent<BxTimer>();
		// Without create, a found object lacking the behaviour returns null.
		if (t == null && create)
		{
			t = o.AddComponent<BxTimer>();
			Utils.U3DP_Debug (Utils.DebugType.Log, "Timer behaviour " + name + " not found. Created.", 10);
		}

		return t;
	}
}
