/*
 * Bridges a per-slot table state of lamps, solenoids, GI strings and switches to Unity scene
 * objects. Subclasses call InitArrays, whose Init*Objects hooks attach BxActivable behaviours to
 * objects found by path and subscribe them to per-slot callbacks. SetLamp, SetSolenoid and SetGI
 * write pinned state arrays and append (slot, value) pairs to change queues; Update drains the
 * lamp and GI queues and FixedUpdate the solenoid queue, each into the callbacks and, when
 * enabled, into DirectOutput. Switches bypass any queue and fire their callbacks inside SetSwitch.
 * Init must run before the update loops do anything, and InitArrays must run before most Add*,
 * Set* and Get* calls and before OnDisable. Input actions registered during Init drive flippers,
 * menus, cameras and quitting, and Reset removes balls, clears subway state and sets every slot
 * off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using DirectOutput;

//=======================================================
//#					class BxTableManager			    #
//=======================================================
// Class which is creating a bridge between the DLL and the Unity3D World
// There are arrays of lamps, switches, GIs and solenoids.
// You can subscribe to callbacks to take the state of the DLL object into consideration to drive
// your own game object.
// You have to override this to implement your logic

public class BxTableManager : BxBehaviour
{
	/// <summary>
	/// Record that AddLamp and AddGI store per name in m_assignedLamps, including names whose
	/// object or behaviour could not be set up, so that ScanUnassignedLamps can tell which tagged
	/// scene lamps were claimed.
	/// </summary>
	public class LampAssignment
	{
		public string	name;		// Lamp name
		public int		slot;		// Lamp slot
		public string	behaviour;	// Lamp behaviour
		public int		status;		// Lamp status (-1 : not processed, 0 : OK, 1 : Not found; 2 : Behaviour not found; 3 : Slot Not Assigned; 4 : Lamp object not found)
	}

	/// <summary>
	/// Set by Init to the instance that ran it. OnDestroy clears it only while it still points to
	/// that instance, so destroying an older manager never clears a newer one.
	/// </summary>
	static public BxTableManager		s_TableManager	= null;

	// mame lamps
	protected int						    m_nbLamps;				// number of lamps
	/// <summary>
	/// One list per lamp slot, allocated by InitArrays. AddLamp appends the created behaviour at
	/// its slot, and SetLampsEnabled walks every list.
	/// </summary>
	protected List<BxActivable>[]		    m_Lamps;				// lamps array
	/// <summary>
	/// Per-slot notification signature of slot and on/off. Lamp and solenoid values are reduced to
	/// v &gt; 0 before they are passed.
	/// </summary>
	public delegate		void				SlotStateCallBack(int slot, bool b); // callback definition
	/// <summary>
	/// One multicast delegate per slot, null until something subscribes. AddLamp chains each
	/// behaviour's SetStateCB and AddLampCallBack chains other handlers, and every subscriber of a
	/// slot runs on each queued change of it.
	/// </summary>
	protected SlotStateCallBack[]	        m_LampsCB;				// lamps callback array
	/// <summary>
	/// Current value per lamp slot, 1 or 0 when written by SetLamp. It is pinned in InitArrays, so
	/// its address stays fixed until OnDisable frees the handle.
	/// </summary>
	protected int[]						    m_LampsArray;			// lamps status array
	/// <summary>
	/// Flat queue of (slot, value) pairs: entry k sits at [2k] and [2k+1]. Its length of 2 *
	/// nbLamps therefore holds at most nbLamps entries.
	/// </summary>
	protected int[]						    m_ChangedLampsArray;	// changed lamp indices array
	protected GCHandle					    m_LampsHandle;			// GCHandle to access lamps array given to DLL. Destroyed when script destroyed
	protected GCHandle					    m_ChangedLampsHandle;	// GCHandle to access changed lamps array given to DLL. Destroyed when script destroyed
	protected int						    m_nbChangedLamps;		// number of changed lamps (valid in indices array).	

	// mame solenoid
	protected int						    m_nbSolenoids;
	/// <summary>
	/// Solenoid members mirror the lamp ones above: per-slot behaviour lists, callbacks, a pinned
	/// state array, a flat pair queue of twice the slot count, and its entry count.
	/// </summary>
	protected List<BxActivable>[]		    m_Solenoids;
	protected SlotStateCallBack[]	        m_SolenoidsCB;		
	protected int[]						    m_SolenoidsArray;
	protected int[]						    m_ChangedSolenoidsArray;
	protected GCHandle					    m_SolenoidsHandle;
	protected GCHandle					    m_ChangedSolenoidsHandle;
	protected int						    m_nbChangedSolenoids;	

	// mame GI
	protected int						    m_nbGIs;
	/// <summary>
	/// GI members mirror the lamp ones but carry an integer level instead of on/off, so their
	/// callbacks are IntSlotStateCallBack and receive the raw value.
	/// </summary>
	protected List<BxActivable>[]		    m_GIs;
	public delegate	void					IntSlotStateCallBack(int slot, int b);
	protected IntSlotStateCallBack[]	    m_GIsCB;		
	protected int[]						    m_GIsArray;
	protected int[]						    m_ChangedGIsArray;	
	protected GCHandle					    m_GIsHandle;
	protected GCHandle					    m_ChangedGIsHandle;
	protected int						    m_nbChangedGIs;		

	// mame switches
	protected int						    m_nbSwitches;
	/// <summary>
	/// Switches are keyed by slot in dictionaries rather than arrays, so sparse or negative slot
	/// numbers work. AddSwitch creates a slot's list on first use.
	/// </summary>
	protected Dictionary<int, List<BxActivable>> m_Switches;			
	protected Dictionary<int, SlotStateCallBack>  m_SwitchesCB;			// need to be an dictionary, because rom can tell to set a switch not externaly defined
	/// <summary>
	/// Holds 1 or 0. A slot appears only once SetSwitch has been called for it, and GetSwitch
	/// reports absent slots as off.
	/// </summary>
	protected Dictionary<int, int>			      m_SwitchesArray;			// need to be an dictionary, because rom can tell to set a switch not externaly defined
	protected int[]						    m_ChangedSwitchesArray;	
	/// <summary>
	/// Flipper behaviours registered through RegisterFlipperBehaviour. InputActionCallBackFunction
	/// forwards the right and left flip actions to every entry of the matching list.
	/// </summary>
	protected List<BxBasicFlip>			    m_rfb = new List<BxBasicFlip>();	// True if ctrlType==CTRL_FRA|CTRL_FRB else 0
	protected List<BxBasicFlip>			    m_lfb = new List<BxBasicFlip>();	// True if ctrlType==CTRL_FLA|CTRL_FLB else 0
	/// <summary>
	/// When false, InputActionCallBackFunction ignores both flip actions, and the registered flips
	/// receive nothing from input.
	/// </summary>
	protected bool						    m_AutomaticFlipActionCB = true;
	protected GCHandle					    m_ChangedSwitchesHandle;
	protected int						    m_nbChangedSwitches;
	/// <summary>
	/// Created by InitDriver, which Init calls; a subclass can override InitDriver to supply a
	/// different instance.
	/// </summary>
	protected BxDriver					    m_driver;
	/// <summary>
	/// These start at opposite extremes so the first SetSwitch sets both to its slot. Before any
	/// switch is set, GetSwitchesMin returns 100000000 and GetSwitchesMax returns -100000000.
	/// </summary>
	protected int							m_switchMinNum = 100000000;		// Minimum switch number used
	protected int							m_switchMaxNum = -100000000;		// Maximum switch number used

	// Associating objects and lamps
	public Dictionary<string, LampAssignment> m_assignedLamps = new Dictionary<string, LampAssignment>();

	// Callback called when table has finished to initialize so other can start
	static public Globals.EventVoid	g_FinishedCB = null;
	/// <summary>
	/// True only while AskReset is running Reset; Reset sets it back to false at its end.
	/// </summary>
	protected bool						    m_reseting = false;
	/// <summary>
	/// Set at the end of Init. Update and FixedUpdate do nothing while it is false, and any later
	/// Init call returns at once.
	/// </summary>
	protected bool						    started = false;
	/// <summary>
	/// DirectOutput object created once by InitDOF. Every feed to it also requires
	/// Globals.g_dofActivated.
	/// </summary>
	protected Pinball						m_dof;	


	// === externaly definable callback
	public	delegate	void	BehaviourStateCallBack(BxActivable a, bool b);
		
	//=======================================================
	//#					Init()			                    #
	//=======================================================
	//	Define here 
	public virtual void Init()
	{
		// Init runs once: this guard turns later calls into no-ops, so the input actions, driver
		// and nudge component are not set up twice.
		if (started) {
			return;
		}
		s_TableManager = this;
		
		// reload sounds
		Utils.reload_sounds();
		Global.Sound.InitDefaultSounds();

		// Input Manager
		InitInputManager();
		// driver
		InitDriver();
		// Load configuration file
		BxInputManager.g_InputManager.Load(Global.Paths.ConfigPath() + "/input.xml", false);

		// Gui Stuff
		gameObject.AddComponent("BxNudge");
		
		// Set last, so the update loops start draining the change queues only after sounds, input,
		// driver and input configuration are in place.
		started = true;
	}	
	
	//=======================================================
	//#					PreInit()			                #
	//=======================================================
	//	Define here 
	public virtual void PreInit()
	{
	}

	//=======================================================
	//#					PostInit()			                #
	//=======================================================
	//	Define here 
	public virtual void PostInit()
	{
		// Notifies listeners that the table has finished initialising, then starts DirectOutput
		// with no ROM name. InitDOF builds m_dof only while it is null, so an earlier InitDOF call
		// made with a ROM name keeps that setup.
		if( g_FinishedCB != null ){
			g_FinishedCB();
		}
		InitDOF();
	}

	//=======================================================
	//#					InitDriver()			            #
	//=======================================================
	//	Define here 
	public virtual void InitDriver()
	{
		m_driver =  new BxDriver();
	}

	//=======================================================
	//#					InitInputManager()			        #
	//=======================================================
	public virtual void InitInputManager()
	{
		// When no input manager exists yet, a BxInputManager component is added to this object.
		// Everything below dereferences g_InputManager, so it must be set by then.
		if (BxInputManager.g_InputManager == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning,"BxtableManager: Input Manager not initialized, trying to create one", 5);
			gameObject.AddComponent("BxInputManager");
		}
		
		// Subscribes before the actions are created. State changes reported by the manager, and
		// anything raised through GenerateAction, then reach InputActionCallBackFunction.
		BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += InputActionCallBackFunction;

		// Create the list of actions
		BxInputManager.g_InputManager.AddInputAction(
			"LeftFlipCommand",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Fast,
			KeyCode.LeftShift
		);
		BxInputManager.g_InputManager.AddInputAction(
			"RightFlipCommand",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.RightShift
		);

		// Plunger is analog and uses the same Return key as BallLaunch below. Its activator is
		// looked up by the key's name string and given a sensitivity of 0.6.
		BxInputAction p = BxInputManager.g_InputManager.AddInputAction(
			"Plunger",
			BxInputAction.ActionType.Analogic,
			BxInputManager.UpdateSpeed.None,
			KeyCode.Return
		);
		p.GetActivator("Return").m_Sensitivity = 0.6f;
		
		BxInputManager.g_InputManager.AddInputAction(
			"BallLaunch",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.Return
		);

		// Each nudge axis takes two keys. All four activators get sensitivity and gravity of 5, so
		// both directions of both axes respond alike.
		BxInputAction nx = BxInputManager.g_InputManager.AddInputAction(
			"NudgeX",
			BxInputAction.ActionType.Analogic,
			BxInputManager.UpdateSpeed.None,
			KeyCode.LeftArrow,
			"",
			KeyCode.RightArrow
		);
		nx.GetActivator("RightArrow").m_Sensitivity = 5.0f;
		nx.GetActivator("RightArrow").m_Gravity = 5.0f;
		nx.GetActivator("LeftArrow").m_Sensitivity = 5.0f;
		nx.GetActivator("LeftArrow").m_Gravity = 5.0f;

		BxInputAction ny = BxInputManager.g_InputManager.AddInputAction(
			"NudgeY",
			BxInputAction.ActionType.Analogic,
			BxInputManager.UpdateSpeed.None,
			KeyCode.DownArrow,
			"",
			KeyCode.UpArrow
		);
		ny.GetActivator("UpArrow").m_Sensitivity = 5.0f;
		ny.GetActivator("UpArrow").m_Gravity = 5.0f;
		ny.GetActivator("DownArrow").m_Sensitivity = 5.0f;
		ny.GetActivator("DownArrow").m_Gravity = 5.0f;

		BxInputManager.g_InputManager.AddInputAction(
			"StartCommand",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Fast,
			KeyCode.Alpha1
		);
		
		BxInputManager.g_InputManager.AddInputAction(
			"ChangeCamera",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.C
		);
		BxInputManager.g_InputManager.AddInputAction(
			"LookAtTranslite",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.Tab
		);

		BxInputManager.g_InputManager.AddInputAction(
			"Enable/Disable FreeCam",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.F
		);

		BxInputManager.g_InputManager.AddInputAction(
			"ShowMainMenu",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.Escape
		);

		BxInputManager.g_InputManager.AddInputAction(
			"DirectQuit",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.End
		);

		BxInputManager.g_InputManager.AddInputAction(
			"ShowOptions",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.O
		);

		BxInputManager.g_InputManager.AddInputAction(
			"Show/Hide HighScores",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.H
		);
		
		BxInputManager.g_InputManager.AddInputAction(
			"Tilt",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.Backslash
		);
		BxInputManager.g_InputManager.AddInputAction(
			"ScreenCapture",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.KeypadMinus
		);
		BxInputManager.g_InputManager.AddInputAction(
			"ShowInstructions",
			BxInputAction.ActionType.Binary,
			BxInputManager.UpdateSpeed.Slow,
			KeyCode.I
		);

		// Create input editor
		gameObject.AddComponent("BxInputEditor");

	}

	//=======================================================
	//#					InitDOF()			                #
	//=======================================================
	//	Define here 
	protected virtual void InitDOF(string romName = "")
	{
		// Builds the DirectOutput object at most once. The log file, configuration file and table
		// file paths are all placed under the application path.
		if (m_dof == null) {
			m_dof = new Pinball();
			Log.Filename = Global.Paths.ApplicationPath() + "/DirectOutput.log";
			Log.Init();
			// An exception from Init is logged as a warning and not rethrown, so a DirectOutput
			// setup problem does not stop table startup.
			try
			{
				m_dof.Init(Global.Paths.ApplicationPath() + "/directoutputconfig.ini", Global.Paths.ApplicationPath() + "/dummy.vpt", romName);
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning, "Could not initialize DOF", 1);
			}
		}
	}

	//=======================================================
	//#					RegisterFlipperBehaviour()	        #
	//=======================================================
	public void RegisterFlipperBehaviour(BxBasicFlip f)
	{
		// Only FlipType.Left goes to the left list; any other type value is treated as right.
		// Registering the same flip twice makes it receive every action twice.
		if (f.m_type == (int)BxBasicFlip.FlipType.Left) {
			m_lfb.Add(f);
		} else {
			m_rfb.Add(f);
		}
	}
	//=======================================================
	//#					Update()			                #
	//=======================================================
	//	Define here 
	public virtual void Update()
	{
		// Lamps and GIs are drained once per rendered frame. A slot set several times between
		// frames has each queued change delivered in order.
		if (started) {
			ChangedLampsCallBack();
			ChangedGIsCallBack();
		}
	}

	//=======================================================
	//#					FixedUpdate()			            #
	//=======================================================
	//	Define here 
	public virtual void FixedUpdate()
	{
		// Solenoid changes are drained on the physics step instead, so solenoid callbacks run
		// inside the fixed-timestep loop.
		if (started) {
			ChangedSolenoidsCallBack();
		}
	}

	//=======================================================
	//#					LateUpdate()			            #
	//=======================================================
	//	Define here 
	public virtual void LateUpdate()
	{
	}
	
	//=======================================================
	//#					InitArrays()			            #
	//=======================================================
	public virtual void InitArrays(int nbLamps, int nbSolenoids, int nbGIs, int nbSwitches)
	{
		//=================================================================
		// L A M P S    
		//=================================================================
		// Lamps array (send to DLL)
		m_nbLamps = nbLamps;
		// Each slot gets its own empty list so AddLamp can append without null checks. A count of
		// zero gives empty arrays, and the loops simply do nothing.
		m_Lamps = new List<BxActivable>[nbLamps];
		m_LampsCB = new SlotStateCallBack[nbLamps];
		for (int i = 0; i < m_nbLamps; i++) {
			m_Lamps[i] = new List<BxActivable>();
		}

		m_LampsArray = new int[nbLamps];
		
		// Changed Lamps array (given by the DLL)
		m_ChangedLampsArray = new int[nbLamps*2];
		// Get a GCHandle for access by the DLL to the array (which cannot move on garbage collector)
		m_LampsHandle = GCHandle.Alloc(m_LampsArray, GCHandleType.Pinned);
		// Both lamp arrays are pinned here; the matching Free calls are in OnDisable.
		m_ChangedLampsHandle = GCHandle.Alloc(m_ChangedLampsArray, GCHandleType.Pinned);
		
		//=================================================================
		// S O L E N O I D S    
		//=================================================================
		// Solenoids array (send to the DLL)
		m_nbSolenoids = nbSolenoids;
		m_Solenoids = new List<BxActivable>[nbSolenoids];
		m_SolenoidsCB = new SlotStateCallBack[nbSolenoids];
		for (int i = 0; i < m_nbSolenoids; i++) {
			m_Solenoids[i] = new List<BxActivable>();
		}

		m_SolenoidsArray = new int[nbSolenoids];
		
		// Changed Solenoids array (given by the DLL)
		m_ChangedSolenoidsArray = new int[nbSolenoids*2];
		// Get a GCHandle for access by the DLL to the array (which cannot move on garbage collector)
		m_SolenoidsHandle = GCHandle.Alloc(m_SolenoidsArray, GCHandleType.Pinned);
		m_ChangedSolenoidsHandle = GCHandle.Alloc(m_ChangedSolenoidsArray, GCHandleType.Pinned);

		//=================================================================
		// G E N E R A L     I L L U M I N A T I O N
		//=================================================================
		// GIs array (send to the DLL)
		m_nbGIs = nbGIs;
		m_GIs = new List<BxActivable>[nbGIs];
		m_GIsCB = new IntSlotStateCallBack[nbGIs];
		for (int i = 0; i < m_nbGIs; i++) {
			m_GIs[i] = new List<BxActivable>();
		}

		m_GIsArray = new int[nbGIs];
		
		// Changed GIs array (given by the DLL)
		m_ChangedGIsArray = new int[nbGIs*2];
		// Get a GCHandle for access by the DLL to the array (which cannot move on garbage collector)
		m_GIsHandle = GCHandle.Alloc(m_GIsArray, GCHandleType.Pinned);
		m_ChangedGIsHandle = GCHandle.Alloc(m_ChangedGIsArray, GCHandleType.Pinned);

	
		//=================================================================
		// S W I T C H E S     
		//=================================================================
		// Switches array (send to the DLL)
		m_nbSwitches = nbSwitches;
		// Switch storage needs no slot count: the dictionaries grow as AddSwitch,
		// AddSwitchCallBack and SetSwitch meet new slot numbers. Only the change queue is sized by
		// nbSwitches.
		m_Switches = new Dictionary<int, List<BxActivable>>();
		m_SwitchesCB = new Dictionary<int, SlotStateCallBack>();

		m_SwitchesArray = new Dictionary<int, int>();
		
		// Changed Switches array (given by the DLL)
		m_ChangedSwitchesArray = new int[nbSwitches*2];
		// Get a GCHandle for access by the DLL to the array (which cannot move on garbage collector)
		m_ChangedSwitchesHandle = GCHandle.Alloc(m_ChangedSwitchesArray, GCHandleType.Pinned);
		
		
		// And then initialize objects
		InitLampsObjects();
		// The object hooks run after all allocations because AddLamp, AddSolenoid, AddGI and
		// AddSwitch index the arrays and dictionaries created above.
		InitSolenoidsObjects();
		InitGIsObjects();
		InitSwitchesObjects();
	}

	public virtual void InitSubwaySystem()
	{
		
	}

	//=======================================================
	//#					generateAction()			        #
	//=======================================================
	public void GenerateAction(string actionName, bool state = true)
	{
		// Raises an action as if the input manager had reported it, invoking every subscriber,
		// including InputActionCallBackFunction. With no subscribers nothing happens, and state
		// defaults to a press (true).
		if (BxInputManager.g_InputManager.m_ActionStateChangedCallbacks != null) {
			BxInputManager.g_InputManager.m_ActionStateChangedCallbacks(actionName, state);
		}
	}
	
	//=======================================================
	//#					moveToLayer()				        #
	//=======================================================
	private	void MoveToLayer(Transform root, int layer) 
	{
		// Recursive and depth first: sets root's layer and then that of every descendant, so the
		// whole subtree shares the layer.
		root.gameObject.layer = layer;
		foreach(Transform child in root) {
			MoveToLayer(child, layer);
		}    
	}

	//=======================================================
	//#					addPlungerBehaviour()				#
	//=======================================================
	public BxPlunger AddPlungerBehaviour(string plungerName, string  behaviour = "BxPlunger", float posTravel = 60.0f, float negTravel = 20.0f)
	{
		// Returns null when the object under Plungers is missing or the behaviour cannot be added
		// as a BxPlunger; both cases end in the catch, which only logs. Travel defaults to 60
		// forward and 20 back.
		BxPlunger comp = null;
		try
		{
			comp = (BxPlunger) GameObject.Find("Plungers/" + plungerName).AddComponent(behaviour);
			comp.m_posTravel = posTravel;
			comp.m_negTravel = negTravel;
		}
		catch
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Error while trying to add plunger behaviour " + behaviour + " to object " + plungerName, 1);
		}
		return comp;
	}

	public List<GameObject> ScanUnassignedLamps()
	{
		// Collects every object tagged Lamp that has no entry in m_assignedLamps and carries no
		// behaviour registered in a solenoid slot, logging each one.
		List<GameObject> lst = new List<GameObject>();
		GameObject[] glist = GameObject.FindGameObjectsWithTag( "Lamp" );
		
		foreach (GameObject ga in glist) {
			// Any entry counts as assigned, whatever its status, including names that AddLamp or
			// AddGI recorded as not found. The lookup is by object name only, so same-named
			// objects share one result.
			bool assigned = m_assignedLamps.ContainsKey(ga.name); 
			if (!assigned) { // Lamp has not yet been assigned to a slot
				// Maybe this is a solenoid, so ...scan all existing solenoids
				foreach (List<BxActivable> lli in m_Solenoids) {
					foreach (BxActivable ba in lli) {
						// Solenoids are matched by object reference, because AddSolenoid records
						// nothing in m_assignedLamps.
						if (ba.gameObject == ga) {
							assigned = true;
							break;
						}
					}
				}
			} 
			if (!assigned) {
				lst.Add(ga);
				Utils.U3DP_Debug(Utils.DebugType.Warning, "Unassigned Lamp " + ga.name, 5);
			}
		}
		return lst;
	}

	//=======================================================
	//#					addLamp()			                #
	//=======================================================
	// 
	public BxActivable AddLamp(string name, int lampSlot, string behaviourName = "BxBasicLamp")
	{
		// The record is built first so every exit path can store it. InitArrays must have run and
		// lampSlot must lie in 0..nbLamps-1, because m_Lamps[lampSlot] is indexed without a check.
		LampAssignment la = new LampAssignment();
		la.name = name;
		la.slot = lampSlot;
		la.behaviour = behaviourName;

		// Fixed scene paths are tried in order and the first hit wins: Bulbs, Lamps, Flashers, a
		// bumper's cap, then the same groups under TRANSLITE. A name present under both Lamps and
		// Flashers therefore resolves to the Lamps object.
		GameObject go = GameObject.Find("Bulbs/" + name);
		if (go == null) {
			go = GameObject.Find("Lamps/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Flashers/" + name);
		}		
		if (go == null) { 
			go = GameObject.Find("Bumpers/" + name + "/cap");
		}
		if (go == null) { 
			go = GameObject.Find("TRANSLITE/" + name);
		}		
		if (go == null) {
			go = GameObject.Find("TRANSLITE/Bulbs/" + name);
		}
		if (go == null) {
			go = GameObject.Find("TRANSLITE/Lamps/" + name);
		}
		if (go == null) {
			go = GameObject.Find("TRANSLITE/Flashers/" + name);
		}
		if (go == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Lamp \"" + name + "\" Not Found...", 5);
			// A missing lamp is still recorded with status 1 so ScanUnassignedLamps and other
			// tools can list it; a repeated name keeps its first record.
			la.status =1;
			if (!m_assignedLamps.ContainsKey(name)) {
				m_assignedLamps.Add(name, la);
			}
			return null;
		}
		
		// Put this object on lamp Layer
		MoveToLayer(go.transform, 17);
		
		// Add requested behaviour
		go.AddComponent(behaviourName);
		// The component is fetched back by name after adding it. A null result means no behaviour
		// of that name is on the object; it is recorded as status 2 and null is returned.
		BxActivable comp = (BxActivable)go.GetComponent(behaviourName);
		if (comp == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to create behaviour \"" + behaviourName + "\" for lamp \"" + name + "\". Are you sure this one inherits from BxActivable?", 5);
			la.status = 2;
		} else {
			// The behaviour joins the slot's list and its SetStateCB is chained onto the slot
			// callback, so it follows every later change of that slot. Several lamps may share one
			// slot.
			m_Lamps[lampSlot].Add(comp);
			m_LampsCB[lampSlot] += comp.SetStateCB;
			la.status = 0;
		}
		// A duplicate name still had its behaviour attached and subscribed above. Only the first
		// record is kept, while the component returned is the new one.
		if (m_assignedLamps.ContainsKey(name)) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to register Lamp " + name + ". A lamp with thi sname already extists!!!", 5);
		} else {
			m_assignedLamps.Add(name, la);
		}
		return comp;
	}
	
	//=======================================================
	//#					addLampCallBack()			        #
	//=======================================================
	// 
	public void AddLampCallBack(int slot, SlotStateCallBack cb)
	{
		// Adds cb alongside any existing subscribers of the slot; slot must be within the range
		// allocated by InitArrays.
		m_LampsCB[slot] += cb;
	}

	
	//=======================================================
	//#					InitLampsObjects()			        #
	//=======================================================
	//	Redefine here the objects to be linked to the lamps.
	//	This method is called by InitArrays();
	public virtual void InitLampsObjects()
	{

	}

	//=======================================================
	//#					setLampsEnabled()			        #
	//=======================================================
	// 
	public virtual void SetLampsEnabled(bool b)
	{
		// Calls SetActivated on every behaviour in every lamp slot. Handlers added with
		// AddLampCallBack are not in these lists and are unaffected.
		foreach(List<BxActivable> lli in m_Lamps) {
			foreach ( BxActivable comp in lli) {
				comp.SetActivated(b);
			}
		}
	}
	
	//=======================================================
	//#					addSolenoidBehaviour()				#
	//=======================================================
	// 
	public virtual BxActivable AddSolenoid(string name, int solenoidSlot, string behaviourName = "BxSolenoid")
	{
		// The search order is fixed and the first match wins, ending with a scene-wide lookup of
		// the bare name. Unlike AddLamp, no assignment record is kept for solenoids.
		GameObject go = GameObject.Find("Flashers/" + name);
		if (go == null) {
			go = GameObject.Find("DropTargets/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Flippers/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Gates/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Kickers/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Lights/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Bulbs/" + name);
		}
		if (go == null) {
			go = GameObject.Find("Flippers/" + name);
		}
		if (go == null) {  //BOUNCER
			go = GameObject.Find("Bumpers/" + name + "/skirt");
		}
		if (go == null) {
			go = GameObject.Find("Bumpers/" + name + "/base");
		}
		if (go == null) { 
			go = GameObject.Find("Diverters/" + name); 
		}
		if (go == null) {
			go = GameObject.Find("SRubbers/" + name); 
		}
		if (go == null) {
			go = GameObject.Find("Magnets/" + name); 
		}
		if (go == null) { 
			// This unqualified Find matches an object of that name anywhere in the scene, so an
			// object outside the groups above can be picked.
			go = GameObject.Find(name); 
		}
		if (go == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Solenoid \"" + name + "\" Not Found...", 5);
			return null;
		}
		
		// Add requested behaviour
		go.AddComponent(behaviourName);
		BxActivable comp = (BxActivable)go.GetComponent(behaviourName);
		if (comp == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to create behaviour \"" + behaviourName + "\" for solenoid \"" + name + "\". Are you sure this one inherits from BxActivable?", 5);
		} else {
			// An out-of-range slot throws at the list access and is logged as an error. The
			// behaviour stays on the object and is still returned, but it is linked to no slot.
			try {
				m_Solenoids[solenoidSlot].Add(comp);
				m_SolenoidsCB[solenoidSlot] += comp.SetStateCB;
			} catch {
			    Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to add solenoid " + solenoidSlot + ", only " + m_Solenoids.Length + " allocated.", 1);
			}
		}
		return comp;
	}

	
	//=======================================================
	//#					addSolenoidCallBack()			    #
	//=======================================================
	// 
	public void AddSolenoidCallBack(int slot, SlotStateCallBack cb)
	{
		m_SolenoidsCB[slot] += cb;
	}
	
	//=======================================================
	//#					setSolenoidsEnabled()				#
	//=======================================================
	// 
	public virtual void SetSolenoidsEnabled(bool b)
	{
		foreach(List<BxActivable> lli in m_Solenoids) {
			foreach ( BxActivable comp in lli) {
				comp.SetActivated(b);
			}
		}
	}
	
	//=======================================================
	//#					InitSolenoidsObjects()				#
	//=======================================================
	//	Redefine here the objects to be linked to the lamps.
	//	This method is called by InitArrays();
	public virtual void InitSolenoidsObjects()
	{
		
	}
	
	//=======================================================
	//#					addGIBehaviour()				    #
	//=======================================================
	// 
	public virtual BxActivable AddGI(string name, int GISlot, string behaviourName = "BxBasicLamp")
	{
		// GIs are recorded in the same m_assignedLamps table as lamps, so names must be unique
		// across both. The status starts at 1 so the not-found path can store the record as it is.
		LampAssignment la = new LampAssignment();
		la.name = name;
		la.slot = GISlot;
		la.behaviour = behaviourName;
		la.status =1;
		// The search order is Lights, then Bulbs, then any object of that name in the scene.
		GameObject go = GameObject.Find("Lights/" + name);
		if (go == null) { 
			go = GameObject.Find("Bulbs/" + name);
		}
		if (go == null) { 
			go = GameObject.Find(name);
		}
		if (go == null) {
			if (!m_assignedLamps.ContainsKey(name)) {
				m_assignedLamps.Add(name, la);
			}
			Utils.U3DP_Debug(Utils.DebugType.Warning, "GI \"" + name + "\" Not Found...", 5);
			return null;
		}
		
		// Add requested behaviour
		go.AddComponent(behaviourName);
		BxActivable comp = (BxActivable)go.GetComponent(behaviourName);
		if (comp == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to create behaviour \"" + behaviourName + "\" for GI \"" + name + "\". Are you sure this one inherits from BxActivable?", 5);
			la.status = 2;
		} else {
			// A negative GISlot leaves the behaviour attached but subscribed to no slot, recorded
			// as status 3. A non-negative slot must be below nbGIs, since it is indexed unchecked.
			la.status = 3;
			if (GISlot >=0) {
				m_GIs[GISlot].Add(comp);
				// GIs subscribe SetValueCB, which matches the integer callback, instead of the
				// on/off SetStateCB that lamps use.
				m_GIsCB[GISlot] += comp.SetValueCB;
				la.status = 0;
			}
		}
		if (m_assignedLamps.ContainsKey(name)) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to register Lamp " + name + ". A lamp with thi sname already extists!!!", 5);
		} else {
			m_assignedLamps.Add(name, la);
		}
		return comp;
	}
	
	//=======================================================
	//#					addGICallBack()			            #
	//=======================================================
	// 
	public void AddGICallBack(int slot, IntSlotStateCallBack cb)
	{
		m_GIsCB[slot] += cb;
	}
	
	//=======================================================
	//#					InitGIsObjects()				    #
	//=======================================================
	//	Redefine here the objects to be linked to the lamps.
	//	This method is called by InitArrays();
	public virtual void InitGIsObjects()
	{
		
	}
	
	//=======================================================
	//#					setGIsEnabled()			            #
	//=======================================================
	// 
	public virtual void SetGIsEnabled(bool b)
	{
		foreach(List<BxActivable> lli in m_GIs) {
			foreach ( BxActivable comp in lli) {
				comp.SetActivated(b);
			}
		}
	}
	
	//=======================================================
	//#					addSwitch()			                #
	//=======================================================
	// 
	public virtual BxBasicSwitch  AddSwitch(string name, int switchSlot, string behaviourName = "BxBasicSwitch")
	{
		// Looks the switch object up in a fixed order and takes the first match. The bumper and
		// slingshot flags record which group supplied it, so matching kick solenoids can be
		// created below.
		GameObject go = GameObject.Find("Triggers/" + name);
		bool isBumper = false;
		bool isSlingshot = false;
		
		if (go == null) { 
			go = GameObject.Find("DropTargets/" + name); 
		}
		if (go == null) { 
			go = GameObject.Find("LeafTargets/" + name + "/" + name + "_animated"); 
		}
		if (go == null) {
			go = GameObject.Find("Kickers/" + name + "/Trigger");
		}			
		if (go == null) {
			// A bumper can be found by its skirt or, failing that, its base; either one sets
			// isBumper.
			go = GameObject.Find("Bumpers/" + name + "/skirt");
			isBumper = (go != null);
		}	
		if (go == null) {
			go = GameObject.Find("Bumpers/" + name + "/base");
			isBumper = (go != null);
		}	
		if (go == null) { 
			go = GameObject.Find("Gates/" + name + "/" + name);
		}
		if (go == null) { 
			go = GameObject.Find("TriggerOptos/" + name + "/beam");
		}	
		if (go == null) {
			// Only a hit under SRubbers marks a slingshot.
			go = GameObject.Find("SRubbers/" + name);
			isSlingshot = (go != null);
		}
		if (go == null) {
			go= GameObject.Find(name); 
		}
		if (go == null) { 
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Switch \"" + name + "\" Not Found...", 5);
			return null;
		}
		
		// Add requested behaviour
		go.AddComponent(behaviourName);
		// The cast expects the behaviour to derive from BxBasicSwitch. A null result means nothing
		// of that name is on the object, and null is returned.
		BxBasicSwitch comp = (BxBasicSwitch)go.GetComponent(behaviourName);
		if (comp == null)
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to create behaviour \"" + behaviourName + "\" for switch \"" + name + "\". Are you sure this one inherits from BxBasicSwitch?", 5);
		} else {
			// The behaviour is told its slot and joins that slot's list, which is created on first
			// use. Several objects may share one slot.
			comp.SetSlotNumber(switchSlot);
			if (!m_Switches.ContainsKey(switchSlot)) {
				m_Switches.Add(switchSlot, new List<BxActivable>());
			}
			m_Switches[switchSlot].Add(comp);
			// With auto-kick on, AddSolenoid adds a kick behaviour on solenoid slot 0 and it is
			// linked to this switch. AddSolenoid repeats its own search, which checks several
			// groups before Bumpers, so the kick lands on the bumper only if no earlier group
			// holds that name.
			if (isBumper && BxBumperKick.s_AutoKickBumperMode) {
				comp.LinkTo(AddSolenoid(name, 0, "BxBumperKick"));
			}
			// A slingshot kick also requires the switch behaviour to be a BxSlingshotSwitch; a
			// plain BxBasicSwitch on a rubber gets no kick.
			if (isSlingshot && BxSlingshotKick.s_AutoKickSlingshotMode && (comp as BxSlingshotSwitch) != null) {
				comp.LinkTo(AddSolenoid(name, 0, "BxSlingshotKick"));
			}
		}
		return comp;
	}

	//=======================================================
	//#					addSwitchCallBack()			        #
	//=======================================================
	// 
	public void AddSwitchCallBack(int slot, SlotStateCallBack cb)
	{
		// The first handler creates the entry and later ones are chained with Delegate.Combine, so
		// all run in registration order when SetSwitch fires. A slot needs no switch object to get
		// a callback.
		if (!m_SwitchesCB.ContainsKey(slot)) {
			m_SwitchesCB.Add(slot, cb);
		} else {
			m_SwitchesCB[slot] = (SlotStateCallBack)Delegate.Combine(m_SwitchesCB[slot], cb);
		}
	}
	
	//=======================================================
	//#					InitSwitchesObjects()				#
	//=======================================================
	//	Redefine here the objects to be linked to the lamps.
	//	This method is called by InitArrays();
	public virtual void InitSwitchesObjects()
	{
		
	}
	

	//=======================================================
	//#					SetDMDObject()				        #
	//=======================================================
	// Add DMD behaviour
	public virtual void SetDMDObject(string name, string DMDBehaviour = "BxBasicDMD")
	{
		// Looks the object up by name across the scene. A missing object, or a behaviour that
		// cannot be added, is only logged; the caller gets no result.
		GameObject go = GameObject.Find(name);
		
		if (go == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to find DMD object " + name, 5);
			return;
		}
		Component comp = go.AddComponent(DMDBehaviour);
		if (comp == null) {
			Utils.U3DP_Debug(Utils.DebugType.Warning, "Unable to set " + DMDBehaviour + " to object " + name, 5);
		}
	}

	//=======================================================
	//#					ChangedLampsCallBack()	            #
	//=======================================================
	//	Method dertermining which callback should be called after MAME has toggled a lamp
	//	filling up the indices array  
	public virtual void ChangedLampsCallBack()
	{		
		// Walks the queued pairs. With m_nbChangedLamps = 2 and the array starting 5,1,7,0, slot 5
		// is turned on and then slot 7 off. The bound is re-read on each pass, so a SetLamp made
		// by a callback during the drain is handled in this same pass.
		for (int i=0; i<m_nbChangedLamps*2; i+=2) {
			int num =  m_ChangedLampsArray[i];
			int v =  m_ChangedLampsArray[i+1];
			// Slots at or beyond the callback array length are logged and skipped, and the rest of
			// the queue is still processed.
			if (num >= m_LampsCB.Length) {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Rom asked for a lamp number " + num + ". Need to increase array size?", 1);
				continue;
			}
			if (m_LampsCB[num] != null) {
				// Subscribers run before the state array is written on the next line, so a
				// callback reading GetLamp(num) sees the value stored before that write.
				m_LampsCB[num]( num, v > 0);
			}
			m_LampsArray[num] = v;
			if (Globals.g_dofActivated && m_dof != null) {
				// Each change also goes to DirectOutput as type L with the raw value, when the
				// global flag is on and the Pinball object exists.
				m_dof.ReceiveData('L', num, v);
			}
		}

		// Cleared only after every entry, including any added during the loop, has been delivered.
		m_nbChangedLamps = 0;
	}
	
	//=======================================================
	//#					ChangedSolenoidsCallBack()			#
	//=======================================================
	//	Method dertermining which callback should be called after MAME has toggled a Solenoid
	//	filling up the indices array  
	public virtual void ChangedSolenoidsCallBack()
	{
		
		// Same pair layout as the lamp drain, run from FixedUpdate. Every queued slot must be
		// below nbSolenoids because m_SolenoidsCB is indexed directly; changes go to DirectOutput
		// as type S.
		for (int i=0; i<m_nbChangedSolenoids*2; i+=2) {
			int num =  m_ChangedSolenoidsArray[i];
			int v =  m_ChangedSolenoidsArray[i+1];
			if (m_SolenoidsCB[num] != null) {
				m_SolenoidsCB[num]( num, v > 0);
			}
			m_SolenoidsArray[num] = v;
			if (Globals.g_dofActivated && m_dof != null) {
				m_dof.ReceiveData('S', num, v);
			}
		}
		m_nbChangedSolenoids = 0;
	}
	
	//=======================================================
	//#					ChangedGIsCallBack()			    #
	//=======================================================
	//	Method dertermining which callback should be called after MAME has toggled a GI
	//	filling up the indices array  
	public virtual void ChangedGIsCallBack()
	{
		
		for (int i=0; i<m_nbChangedGIs*2; i+=2) {
			int num =  m_ChangedGIsArray[i];
			int v =  m_ChangedGIsArray[i+1];
			// Each GI change is logged, then the callbacks receive the integer value unchanged,
			// and DirectOutput receives it as type G.
			Utils.U3DP_Debug(Utils.DebugType.Log, "GI String num:" + num + " Value:" + v, 10);
			if (m_GIsCB[num] != null) {
				m_GIsCB[num]( num, v);
			}
			m_GIsArray[num] = v;
			if (Globals.g_dofActivated && m_dof != null) {
				m_dof.ReceiveData('G', num, v);
			}
		}
		m_nbChangedGIs = 0;
	}

	//=======================================================
	//#					LampsCallBack()			            #
	//=======================================================
	//	Method used to test
	//	loop on all lamps to call the callback (useful for initialization  
	public virtual void LampsCallBack()
	{
		// Calls each lamp slot's subscribers with the stored value, whether or not it changed, and
		// leaves the change queue untouched.
		for (int i=0; i<m_nbLamps; i++) {
			if (m_LampsCB[i] != null) {
				m_LampsCB[i](i, m_LampsArray[i] > 0);
			}
		}
	}
	
	//=======================================================
	//#					SolenoidsCallBack()			        #
	//=======================================================
	//	Method used to test
	//	loop on all lamps to call the callback (useful for initialization  
	public virtual void SolenoidsCallBack()
	{
		// Same replay for solenoid slots, with values reduced to on/off.
		for (int i=0; i<m_nbSolenoids; i++) {
			if (m_SolenoidsCB[i] != null) {
				m_SolenoidsCB[i](i, m_SolenoidsArray[i] > 0);
			}
		}
	}
	
	//=======================================================
	//#					GIsCallBack()			            #
	//=======================================================
	//	Method used to test
	//	loop on all lamps to call the callback (useful for initialization  
	public virtual void GIsCallBack()
	{
		// Same replay for GI slots, passing the stored integer level.
		for (int i=0; i<m_nbGIs; i++) {
			if (m_GIsCB[i] != null) {
				m_GIsCB[i](i, m_GIsArray[i]);
			}
		}
	}
	
	//=======================================================
	//#					inputActionCallBackFunction()		#
	//=======================================================
	// Callback function for input actions
	private	void	InputActionCallBackFunction(string actionName, bool state)
	{
		// Receives action changes from the input manager and from GenerateAction. Names not listed
		// reach the default case and are ignored.
		switch (actionName) {
		case "LeftFlipCommand":
			// Flipper actions follow both press and release, passing state straight to every
			// registered flip on that side.
			if (!m_AutomaticFlipActionCB) {
				break;
			}
			foreach (BxBasicFlip fb in m_lfb) {
				fb.SetState(state);
			}
			break;
		case "RightFlipCommand":
			if (!m_AutomaticFlipActionCB) {
				break;
			}
			foreach (BxBasicFlip fb in m_rfb) {
				fb.SetState(state);
			}
			break;
		case "ShowMainMenu":
			// Menu and camera actions react only to the press (state true); the release is
			// ignored.
			if (state) {
				// Hide other windows
				try {
					// Each window is closed in its own try block, so a missing object or component
					// skips only that window and the others are still closed.
					PlayerOptions p = GameObject.Find("TABLE").GetComponent<PlayerOptions>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					CameraEditor p = GameObject.Find("Camera").GetComponent<CameraEditor>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					TableOptions p = GameObject.Find("TABLE").GetComponent<TableOptions>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					TableExplorer p = GameObject.Find("EDITOR").GetComponent<TableExplorer>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						// The table explorer is closed through ToggleVisibility instead of Hide.
						// This branch runs only when the window is not hidden, so the toggle hides
						// it.
						p.ToggleVisibility();
					}
				}	catch{
				}
				try {
					CurveEditor p = GameObject.Find("EDITOR").GetComponent<CurveEditor>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					DetectLeaks p = GameObject.Find("EDITOR").GetComponent<DetectLeaks>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					PhysicsTuner p = GameObject.Find("EDITOR").GetComponent<PhysicsTuner>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					SlotExplorer p = GameObject.Find("EDITOR").GetComponent<SlotExplorer>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					InstructionsViewer p = GameObject.Find("TABLE").GetComponent<InstructionsViewer>();
					if (p.m_window.m_state != BxWindow.State.Hidden) {
						p.m_window.Hide();
					}
				}	catch{
				}
				try {
					// Once the other windows are closed, the main menu itself toggles: it is shown
					// if hidden and hidden otherwise.
					MainMenu p = GameObject.Find("TABLE").GetComponent<MainMenu>();
					if (p.m_window.m_state == BxWindow.State.Hidden) {
						p.m_window.Show();
					} else {
						p.m_window.Hide();
					}
				}	catch{
				}
			}
			break;
		case "ShowOptions": 
			if (state) {
				try	{
					PlayerOptions p = GameObject.Find("TABLE").GetComponent<PlayerOptions>();
					// Toggles the player options window. Unlike the main-menu branch, a missing
					// component is logged as an error.
					if (p.m_window.m_state == BxWindow.State.Hidden) {
						p.m_window.Show();
					} else {
						p.m_window.Hide();
					}
				}	catch{
					Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find PlayerOptions behaviour.", 1);
				}
			}
			break;
		case "ChangeCamera": 
			if (state) {
				try	{
					GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<CameraManager>().CameraLoop();
				}	catch{
					Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find CameraManager behaviour.", 1);
				}
			}
			break;
		case "DirectQuit": 
			if (state) {
				Utils.QuitApplication();
			}
			break;
		case "keyReset": 
			if (state) {
				AskReset();
			}
			break;
		case "Enable/Disable FreeCam": 
			if (state) {
				try	{
					CameraEditor ce = GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<CameraEditor>();
					CamMove cm = GameObject.Find("CAMERAS/UserCams/Camera").GetComponent<CamMove>();
					// Free cam is set to the opposite of the CamMove component's current enabled
					// flag, so each press switches it.
					ce.m_man.SetFreeCamMode(!cm.enabled);
				}	catch{
					Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find CameraEditor behaviour.", 1);
				}
			}
			break;
		default:
			break;
		}
	}

		
	//=======================================================
	//#					getSwitch()						    #		
	//=======================================================
	//	Return the actual state of the switch. 
	public virtual bool GetSwitch(int slot)
	{
		// Slots never passed to SetSwitch read as off instead of throwing.
		if (!m_SwitchesArray.ContainsKey(slot)) {
			return false;
		}
		return m_SwitchesArray[slot] > 0;
	}	

	//=======================================================
	//#					getLamp()							#
	//=======================================================
	//	Return the actual state of the lamp.
	public virtual bool GetLamp(int slot)
	{
		// Reads the stored value directly, with slot in 0..nbLamps-1; any positive value counts as
		// on.
		return m_LampsArray[slot] > 0;
	}	
	
	//=======================================================
	//#					getSolenoid()						#
	//=======================================================
	//	Return the actual state of the Solenoid.
	public virtual bool GetSolenoid(int slot)
	{
		return m_SolenoidsArray[slot] > 0;
	}	
	
	//=======================================================
	//#					getGI()						        #
	//=======================================================
	//	Return the actual state of the GI.
	public virtual int GetGI(int slot)
	{
		// Returns the raw integer level without reducing it to on/off.
		return m_GIsArray[slot];
	}	
	
	//=======================================================
	//#					setLamp()							#
	//=======================================================
	//	Toggle the lamp state.
	public virtual void SetLamp(int slot, bool state)
	{
		// The state array is written even when the queue is full, so GetLamp always reflects the
		// latest call.
		m_LampsArray[slot] = (state)?(1):(0);

		// Store changed lamps, limit the number to array dimensions
		if (m_nbChangedLamps >= m_nbLamps) {
			return;
		}
		// Entries are appended, not merged: setting one slot on and then off before a drain queues
		// two pairs, and both reach the callbacks.
		int index = m_nbChangedLamps*2;
		m_ChangedLampsArray[index] = slot;
		m_ChangedLampsArray[index + 1] = m_LampsArray[slot];
		m_nbChangedLamps++;
	}	
	
	//=======================================================
	//#					setSolenoid()						#
	//=======================================================
	//	Toggle the Solenoid state.
	public virtual void SetSolenoid(int slot, bool state)
	{
		// Same store-then-queue pattern as SetLamp, limited to nbSolenoids entries and drained on
		// the next FixedUpdate.
		m_SolenoidsArray[slot] = (state)?(1):(0);
		if (m_nbChangedSolenoids >= m_nbSolenoids) {
			return;
		}
		int index = m_nbChangedSolenoids*2;
		m_ChangedSolenoidsArray[index] = slot;
		m_ChangedSolenoidsArray[index + 1] = m_SolenoidsArray[slot];
		m_nbChangedSolenoids++;
	}	
	
	//=======================================================
	//#					setGI()						        #
	//=======================================================
	//	Toggle the GI state.
	public virtual void SetGI(int slot, int state)
	{
		// Stores the integer as given, then queues it like SetLamp, limited to nbGIs entries.
		m_GIsArray[slot] = state;
		if (m_nbChangedGIs >= m_nbGIs) {
			return;
		}
		int index = m_nbChangedGIs*2;
		m_ChangedGIsArray[index] = slot;
		m_ChangedGIsArray[index + 1] = m_GIsArray[slot];
		m_nbChangedGIs++;
	}	
	
	//=======================================================
	//#					setSwitch()							#
	//=======================================================
	//	Toggle the Switch state.
	public virtual void SetSwitch(int slot, bool state)
	{
		Utils.U3DP_Debug(Utils.DebugType.Log, "Switch " + slot + " turned " + ((state)?"ON":"OFF"), 10);
		// The first write for a slot adds it to the dictionary; later writes overwrite it with 1
		// or 0.
		if (!m_SwitchesArray.ContainsKey(slot)) {
			m_SwitchesArray.Add(slot, (state)?(1):(0));
		} else {
			m_SwitchesArray[slot] = (state)?(1):(0);
		}
		// Directly call callback for switches not to slow down DLL
		if ((m_SwitchesCB.ContainsKey(slot)) && (m_SwitchesCB[slot] != null)) {
			// Handlers run synchronously inside this call, before the range tracking and the
			// DirectOutput send.
			m_SwitchesCB[slot](slot, state);
		}
		// Tracks the lowest and highest slot ever set. The range only widens, even when Reset
		// later sets switches off.
		m_switchMinNum = (slot<m_switchMinNum)?slot:m_switchMinNum;
		m_switchMaxNum = (slot>m_switchMaxNum)?slot:m_switchMaxNum;
		// Sent to DirectOutput as type W with 1 or 0.
		if (Globals.g_dofActivated && m_dof != null) {
			m_dof.ReceiveData('W',slot, state ? 1 : 0);
		}
	}	

	//=======================================================
	//#					GetLampsMin()			            #
	//=======================================================
	//
	public int GetLampsMin()
	{
		return 0;
	}	

	//=======================================================
	//#					GetLampsMax()			            #
	//=======================================================
	//
	public int GetLampsMax()
	{
		// Slots run 0..nbLamps-1; with no lamps this returns -1, an empty range.
		return m_nbLamps-1;
	}	

	//=======================================================
	//#					GetSolenoidsMin()			        #
	//=======================================================
	//
	public int GetSolenoidsMin()
	{
		return 0;
	}	

	//=======================================================
	//#					GetSolenoidsMax()			        #
	//=======================================================
	//
	public int GetSolenoidsMax()
	{
		return m_nbSolenoids-1;
	}	

	//=======================================================
	//#					GetGIsMin()			                #
	//=======================================================
	//
	public int GetGIsMin()
	{
		return 0;
	}	

	//=======================================================
	//#					GetGIsMax()			                #
	//=======================================================
	//
	public int GetGIsMax()
	{
		return m_nbGIs-1;
	}	
	
	//=======================================================
	//#					GetSwitchesMin()			        #
	//=======================================================
	//
	public int GetSwitchesMin()
	{
		// Unlike the fixed ranges above, this is the lowest slot seen by SetSwitch, not by
		// AddSwitch.
		return m_switchMinNum;
	}	

	//=======================================================
	//#					GetSwitchesMax()			        #
	//=======================================================
	//
	public int GetSwitchesMax()
	{
		return m_switchMaxNum;
	}	
		

	//=======================================================
	//#					OnDisable()				            #
	//=======================================================
	//
	public virtual void OnDisable()
	{
		// DirectOutput and its log are finished only when a Pinball object was created.
		if (m_dof != null) {
			m_dof.Finish();
			Log.Finish();
		}
		// Unpins the seven arrays pinned in InitArrays, after which the garbage collector may move
		// or reclaim them. InitArrays must have run first, since freeing a GCHandle that was never
		// allocated throws InvalidOperationException.
		m_LampsHandle.Free();
		m_SolenoidsHandle.Free();
		m_GIsHandle.Free();
		m_ChangedLampsHandle.Free();
		m_ChangedSolenoidsHandle.Free();
		m_ChangedGIsHandle.Free();
		m_ChangedSwitchesHandle.Free();
	}	

	//=======================================================
	//#					AskReset()				            #
	//=======================================================
	//
	public virtual void AskReset()
	{
		// Runs Reset with m_reseting raised, so code reached from the reset's callbacks can tell a
		// reset apart from normal play.
		m_reseting = true;
		Reset();
	}	

	//=======================================================
	//#					Reset()				                #
	//=======================================================
	//
	public virtual void Reset()
	{
		// Destroy All balls
		GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
		// Unity defers Destroy to the end of the frame, so the ball objects still exist for the
		// rest of this call.
		foreach (GameObject g in balls) {
			Destroy(g);
		}
		try {
			// A missing TABLE/SUBWAY object makes Find return null and GetComponent throw, which
			// the catch logs. An object without a BxSwManager takes the explicit null branch
			// instead.
			BxSwManager subman = GameObject.Find("TABLE/SUBWAY").GetComponent<BxSwManager>();
			if (subman == null) {
				Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to find subway manager to reset switches state. Desynchronization can occur.", 1);
			} else {
				subman.DestroyBalls();
				subman.ResetSwitches();
			}
		}
		catch
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Problem occured while reseting subway switches.", 1);
		}
		// The queue is emptied first so that all nbLamps off entries fit. Draining right away
		// fires the lamp callbacks now instead of at the next Update.
		m_nbChangedLamps = 0;
		for (int i = 0; i < m_LampsArray.Length; i++) {
			SetLamp(i,false);
		}
		ChangedLampsCallBack();
		
		// Solenoids are also drained here, outside FixedUpdate, so their off callbacks run
		// immediately.
		m_nbChangedSolenoids = 0;
		for (int i = 0; i < m_SolenoidsArray.Length; i++) {
			SetSolenoid(i,false);
		}
		ChangedSolenoidsCallBack();
		
		// GI off values are only queued; their callbacks run on the next Update.
		m_nbChangedGIs = 0;
		for (int i = 0; i < m_GIsArray.Length; i++) {
			SetGI(i,0);
		}
		
		m_nbChangedSwitches = 0;
		// Keys are copied out first because SetSwitch writes into m_SwitchesArray, and changing
		// the dictionary while enumerating its keys would break the enumeration. Every switch ever
		// set, with or without an object, is set off and its callbacks fire.
		int[] skeys = new int[m_SwitchesArray.Keys.Count];
		int k = 0;
		foreach (int i in m_SwitchesArray.Keys) {
			skeys[k++] =	i;
		}
		for (int s = 0; s < skeys.Length; s++ ) {
			SetSwitch(skeys[s], false);
		}

		m_reseting = false;
	}

	
	//=======================================================
	//#					DOF					                #
	//=======================================================
	//
	protected	void DOF(char type, int num, int v)
	{
		// Lets subclasses send their own DirectOutput events under the same condition as the
		// built-in feeds: the global flag is on and the Pinball object exists.
		if (Globals.g_dofActivated && m_dof != null) {
			m_dof.ReceiveData(type, num, v);
		}
	}

	//=======================================================
	//#					PulseSwitch()					    #
	//=======================================================
	//
	public void PulseSwitch(int switchSlot, int ms = 5, int delay = 0)
	{
		// The pulse runs as a coroutine on this behaviour, so it stops early if the manager is
		// destroyed or its GameObject deactivated.
		StartCoroutine(PulseSwitchCor(switchSlot, ms, delay));

	}

	//=======================================================
	//#					PulseSwitchCor()					#
	//=======================================================
	//
	private IEnumerator PulseSwitchCor(int switchSlot, int ms = 5, int delay = 0)
	{
		// Delays and widths are in milliseconds. WaitForSeconds counts scaled time, so multiplying
		// by Time.timeScale keeps the real duration constant: ms = 5 at timeScale 0.5 waits 0.0025
		// scaled seconds, which is 0.005 real seconds.
		if (delay > 0) {
			yield	return new WaitForSeconds(delay*0.001f*Time.timeScale);
		}
		SetSwitch(switchSlot, true);
		// With ms = 0 the switch goes on and off in the same frame, and both edges still reach the
		// callbacks because SetSwitch calls them directly.
		if (ms > 0) {
			yield	return new WaitForSeconds(ms*0.001f*Time.timeScale);
		}
		SetSwitch(switchSlot, false);
	}

	//=======================================================
	//#					PulseSolenoid					    #
	//=======================================================
	//
	public void PulseSolenoid(int slot, int ms = 5, int delay = 0)
	{
		StartCoroutine(PulseSolenoidCor(slot, ms, delay));

	}

	//=======================================================
	//#					PulseSolenoidCor()					#
	//=======================================================
	//
	private IEnumerator PulseSolenoidCor(int slot, int ms = 5, int delay = 0)
	{
		// Same timing as PulseSwitchCor. With ms = 0, both the on and off entries are queued and
		// delivered together at the next FixedUpdate drain.
		if (delay > 0) {
			yield	return new WaitForSeconds(delay*0.001f*Time.timeScale);
		}
		SetSolenoid(slot, true);
		if (ms > 0) {
			yield	return new WaitForSeconds(ms*0.001f*Time.timeScale);
		}
		SetSolenoid(slot, false);
	}

	//=======================================================
	//#					OnDestroy()				            #
	//=======================================================
	//
	void OnDestroy() {
		if (s_TableManager == this) {
			s_TableManager = null;
		}
	}
}
