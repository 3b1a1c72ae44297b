// Table script of a ROM table on the displays table (tests/data/displays): its BxVPMTableManager gets the
// controller from the script, as the emulator can't run here: a proxy of the emulator's interface whose frame
// is 128x32 with every fifth dot lit. Logs what the DMD and the two segment objects show as "Script: ..." lines.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<RomTable>().Setup();
	}
}

public class ScriptController : RealProxy
{
	public ScriptController() : base(typeof(VPinMameTypeLib.Controller)) { }

	// Every other member answers its type's default.
	public override IMessage Invoke(IMessage msg)
	{
		IMethodCallMessage call = (IMethodCallMessage)msg;
		Type type = ((MethodInfo)call.MethodBase).ReturnType;
		object ret = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
		if (call.MethodName == "get_DmdWidth") ret = 128;
		if (call.MethodName == "get_DmdHeight") ret = 32;
		if (call.MethodName == "get_updateDmdPixels") {
			// the buffer is the display's pinned Color array: four floats a dot
			float[] rgba = new float[(int)call.Args[1] * (int)call.Args[2] * 4];
			for (int i = 0; i < rgba.Length; i += 20) {
				rgba[i] = rgba[i + 3] = 1f;
			}
			Marshal.Copy(rgba, 0, (IntPtr)call.Args[0], rgba.Length);
			ret = 1;
		}
		return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
	}
}

public class RomTable : BxVPMTableManager
{
	string m_shown;

	public void Setup()
	{
		Init();
		InitArrays(8, 16, 1, 128);
		m_Controller = (VPinMameTypeLib.Controller)new ScriptController().GetTransparentProxy();
		InitVPM("rom", 100);
		SetDMDObject("DMD", "BxVPMDMD");
		string[] segments = { "Seg1", "Seg2" };
		foreach (string s in segments) {
			GameObject.CreatePrimitive(PrimitiveType.Cube).name = s;
		}
		SetDMDObjects(segments, "BxVPMSegments");
		PostInit();
	}

	public override void Update()
	{
		base.Update();
		string s = Shown("DMD") + ", " + Shown("Seg1") + ", " + Shown("Seg2");
		if (s != m_shown) {
			m_shown = s;
			Debug.Log("Script: " + s);
		}
	}

	static string Shown(string name)
	{
		Texture2D t = GameObject.Find(name).renderer.material.mainTexture as Texture2D;
		if (t == null) {
			return name + " blank";
		}
		int lit = 0;
		foreach (Color c in t.GetPixels(0)) {
			if (c.r > 0.5f) lit++;
		}
		return name + " " + t.width + "x" + t.height + " lit " + lit;
	}
}
