// Minimal table script (test data): Script.Init puts a BxTableManager on TABLE and runs Init, InitArrays
// and PostInit, which register the input actions (C, Tab, F, Esc...) that the camera tests need.
using UnityEngine;

public class Script
{
	public void Init()
	{
		BxTableManager t = GameObject.Find("TABLE").AddComponent<BxTableManager>();
		t.Init();
		t.InitArrays(1, 1, 1, 1);
		t.PostInit();
	}
}
