using System;
using UnityEngine;

/// <summary>
/// Added to the table once it is loaded: compiles and runs the table's own Script.cs, if the table
/// folder has one, then gives the user cameras back the culling masks that Player hid during loading.
/// </summary>
public class AddScript : MonoBehaviour
{
	void Start()
	{
		string output;
		try
		{
			// Script.Init builds the table manager and its devices; its success or its compiler
			// errors are logged by the compiler.
			if (!Utils.ApplyCompiler(Globals.app_name, out output))
			{
				Utils.U3DP_Debug(Utils.DebugType.Log, "No table script applied", 10);
			}
		}
		catch (Exception e)
		{
			// A script that throws in Init must not leave the table hidden.
			Utils.U3DP_Debug(Utils.DebugType.Error, "Table script failed: " + e, 1);
		}
		Utils.EnableRendering();
	}
}
