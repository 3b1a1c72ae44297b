/*
 * Ties the table manager to a VPinMame controller. InitVPM configures and starts the emulator for
 * a ROM and selects the audio device whose description matches the one saved in the options XML.
 * The overrides then pass switch writes to the controller and pull lamp, solenoid and GI states
 * from it into pinned buffers before the base handlers run. They also link DMD and segment
 * behaviours to the controller and stop or restart it on disable and reset. InitVPM has to run
 * first, because these members use m_Controller without a null check.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using VPinMameTypeLib;

public class BxVPMTableManager : BxTableManager
{
	public static int s_vpmPendingAudioDeviceNumber = -1;
	public static List<string> s_audioDevicesDescriptions = new List<string>();
	/// <summary>
	/// When true, the emulator window stays visible and is not limited to the DMD.
	/// </summary>
	public bool s_Debug = false;

	protected VPinMameTypeLib.Controller m_Controller = null;
	protected string m_romName = string.Empty;
	protected int m_version = 100;

	public VPinMameTypeLib.Controller GetVPMController()
	{
		return m_Controller;
	}

	public override void Init()
	{
		base.Init ();

		Application.runInBackground = true;
	}

	/// <summary>
	/// Init VPinmame controller.
	/// 
	/// Should be called by child class initialization routine to turn vpm on.
	/// </summary>
	/// <param name="romName">Rom name.</param>
	public virtual void InitVPM(string romName, int version)
	{
		m_romName = romName;
		m_version = version;
		// The controller is created once, so calling InitVPM again reuses it with the new
		// settings.
		if (m_Controller == null) {
			m_Controller = new VPinMameTypeLib.ControllerClass ();
		}
		Utils.U3DP_Debug (Utils.DebugType.Log, "Starting VPinMame version " + m_Controller.Version, 10);
		m_Controller.GameName = romName;
		m_Controller.HandleKeyboard = false;
		m_Controller.ShowTitle = false;
		m_Controller.ShowDMDOnly = !s_Debug;
		m_Controller.HandleMechanics = 0;
		m_Controller.ShowFrame = false;
		m_Controller.DoubleSize = false;
		m_Controller.Hidden = !s_Debug;
		int vpmAudioDeviceNumbers = m_Controller.EnumAudioDevices;
		Utils.U3DP_Debug (Utils.DebugType.Log, "Number of audio devices :" + vpmAudioDeviceNumbers, 10);
		// read audio device from options.ui.puo
		s_audioDevicesDescriptions.Clear ();
		// This stays -1 if no description matches the saved name, including when the file has no
		// engineAudioDevice element, and -1 is then passed to the controller.
		s_vpmPendingAudioDeviceNumber = -1;
		string vpmAudioDeviceName = ReadAudioDeviceNameFromXml(Global.Paths.s_OptionsFilePath);
		for (int i=0; i<vpmAudioDeviceNumbers; i++) {
			string desc = m_Controller.get_AudioDeviceDescription(i);
			// If several devices share the same description, the last match wins.
			if(desc.Equals(vpmAudioDeviceName)){
				s_vpmPendingAudioDeviceNumber = i;
			}
			s_audioDevicesDescriptions.Add(desc);
		}
		m_Controller.CurrentAudioDevice = s_vpmPendingAudioDeviceNumber;
		m_Controller.Run (0, version);
	}


	protected override void InitDOF(string romName="")
	{
		// Ignores the argument and uses the ROM name stored by InitVPM, which is empty until
		// InitVPM has run.
		base.InitDOF (m_romName);
	}


	protected string ReadAudioDeviceNameFromXml(string path = "Config/options.ui.puo")
	{
		using (XmlReader reader = XmlReader.Create ("file://" + path))
		{
			while (reader.Read())
			{
				if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "engineAudioDevice")) 
				{
					return reader.ReadElementString();
				}
			}
			reader.Close();
		}
		return string.Empty;
	}

	public override void OnDisable()
	{
		m_Controller.Stop ();

		base.OnDisable ();
	}

	/// <summary>
	/// Sets all DMD objects of a table.
	/// Applies a texture material that links to the controller
	/// </summary>
	/// <returns>The DM dob jects.</returns>
	/// <param name="names">Names.</param>
	/// <param name="DMDBehavior">Name of the behaviour to use</param>
	public override void SetDMDObject(string name, string DMDBehaviour="BxBasicDMD")
	{
		try
		{
			// set or create the behaviour class
			base.SetDMDObject(name,DMDBehaviour);
			
			// Only BxVPMDMD is linked to the controller. Any exception, such as a missing object,
			// is logged as a warning.
			if(DMDBehaviour == "BxVPMDMD")
			{
				BxVPMDMD d = (BxVPMDMD)GameObject.Find(name).GetComponent(DMDBehaviour);
				d.LinkToController(m_Controller);
			}
		}
		catch
		{
			Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to add " + DMDBehaviour + " to " + name,5);
		}
	}
	
	public void SetDMDObjects(string[] names, string DMDBehaviour="BxBasicDMD")
	{
		foreach (string s in names)
		{
			try
			{
				base.SetDMDObject(s,DMDBehaviour);
				// Every segment behaviour receives the whole names array, so each one repaints all
				// the listed objects with its own texture.
				if(DMDBehaviour == "BxVPMSegments")
				{
					BxVPMSegments d = (BxVPMSegments)GameObject.Find(s).GetComponent(DMDBehaviour);
					d.LinkToController(m_Controller);
					d.m_objects = names;
				}
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to add " + DMDBehaviour + " to " + s,5);
			}
		}
	}
	
	public override void LateUpdate()
	{		
		base.LateUpdate ();
	}
	
	public override void ChangedLampsCallBack()
	{
		// The controller fills the pinned buffer and returns the number of changed entries, which
		// is stored before the base handler runs.
		m_nbChangedLamps = m_Controller.get_ChangedLampsState(m_ChangedLampsHandle.AddrOfPinnedObject());
		base.ChangedLampsCallBack ();
	}
	
	public override void ChangedSolenoidsCallBack()
	{
		m_nbChangedSolenoids = m_Controller.get_ChangedSolenoidsState(m_ChangedSolenoidsHandle.AddrOfPinnedObject());
		base.ChangedSolenoidsCallBack ();
	}
	
	public override void ChangedGIsCallBack()
	{
		m_nbChangedGIs = m_Controller.get_ChangedGIsState(m_ChangedGIsHandle.AddrOfPinnedObject());
		base.ChangedGIsCallBack ();
	}
	
	public override void LampsCallBack()
	{
		m_Controller.get_LampsState(m_LampsHandle.AddrOfPinnedObject());
		base.LampsCallBack ();
	}
	
	public override void SolenoidsCallBack()
	{
		m_Controller.get_SolenoidsState(m_SolenoidsHandle.AddrOfPinnedObject());
		base.SolenoidsCallBack ();
	}

	public override void SetSwitch(int slot, bool state)
	{
		// The emulator is updated before the base bookkeeping.
		m_Controller.set_Switch (slot, state);
		base.SetSwitch (slot, state);

	}

	public override void Reset()
	{
		base.Reset ();
		// Some table reset procedures do not use the soft reset DIP switch setting.
		// Force a restart
		Utils.U3DP_Debug (Utils.DebugType.Log, "Restarting VPM.", 1);
		m_Controller.Stop ();
		// Restarts with version 99, not the version passed to InitVPM.
		m_Controller.Run(0, 99);
	}

}
