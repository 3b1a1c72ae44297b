/*
 * Exposes a native joystick library to managed code as raw DllImport entry points, plus checked
 * wrappers ending in W. When the library is not initialized or an index is out of range, the
 * wrappers return 0, false, an empty string or -1 instead of calling native code. A component
 * instance drives startup: Update calls Init every frame until ScreenManagerWindows has the window
 * handle. Init then starts the native library, logs every device and its axes, sets the shared
 * static flag and fires s_initializedCB. GetAxisValue refreshes a device and returns a scaled axis
 * value, and OnDisable releases the native library.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class DirectJoyWrapper : MonoBehaviour 
{

	/// <summary>
	/// Static, so every wrapper and every instance share one readiness flag, which is set only at
	/// the end of Init.
	/// </summary>
	private static bool m_isInitialized = false;
    /// <summary>
    /// Starts as a no-op so Init can invoke it with no subscriber; if it is assigned null, Init
    /// skips the call.
    /// </summary>
    static public DirectJoyWrapper.InitializedCallback s_initializedCB = new DirectJoyWrapper.InitializedCallback(DummyinitializedCB);

    public static void DummyinitializedCB()
    {
  
    }

	// DLL Import to reference code written in C
	[DllImport("DirectJoy", EntryPoint = "InitDirectJoy")]
	protected static extern bool InitDirectJoy(HandleRef handle, bool filterXInput);
	
	[DllImport("DirectJoy", EntryPoint = "ReleaseDirectJoy")]
	protected static extern bool ReleaseDirectJoy();
	
	[DllImport("DirectJoy", EntryPoint = "GetJoyNumber")]
	public static extern int GetJoyNumber();
	
	/// <summary>
	/// Returns a pointer to a native ANSI string, which callers turn into a managed string with
	/// Marshal.PtrToStringAnsi, as GetJoyIDW does.
	/// </summary>
	[DllImport("DirectJoy", CharSet = CharSet.Auto, EntryPoint = "GetJoyID", SetLastError = true)]
	public static extern System.IntPtr GetJoyID(int j); // Strings passed with MarshalAs attribute are passed as BSTR, ANSI ByValStr, etc...
	
	[DllImport("DirectJoy", EntryPoint = "GetJoyAxisNumber")]
	public static extern int GetJoyAxisNumber(int j);
	
	[DllImport("DirectJoy", EntryPoint = "GetJoyPOVNumber")]
	public static extern int GetJoyPOVNumber(int j);
	
	[DllImport("DirectJoy", EntryPoint = "GetJoyButtonsNumber")]
	public static extern int GetJoyButtonsNumber(int j);
	
	[DllImport("DirectJoy", EntryPoint = "UpdateJoystickData")]
	public static extern bool UpdateJoystickData(int j);
	
	[DllImport("DirectJoy", CharSet = CharSet.Auto, EntryPoint = "GetJoyAxisName", SetLastError = true)]
	public static extern System.IntPtr GetJoyAxisName(int j , int a);
	
	[DllImport("DirectJoy", CharSet = CharSet.Auto, EntryPoint = "GetJoyPOVName", SetLastError = true)]
	public static extern System.IntPtr GetJoyPOVName(int j , int p);
	
	[DllImport("DirectJoy", CharSet = CharSet.Unicode, EntryPoint = "GetJoyAxisState", SetLastError = true)]
	public static extern float GetJoyAxisState(int j , int a);

    [DllImport("DirectJoy", CharSet = CharSet.Unicode, EntryPoint = "GetJoyButtonState", SetLastError = true)]
	public static extern bool GetJoyButtonState(int j, int b);
	
	[DllImport("DirectJoy", CharSet = CharSet.Unicode, EntryPoint = "GetJoyPOVDir", SetLastError = true)]
	public static extern int GetJoyPOVDir(int j , int p);
	
	// Implementation of Encapsulation function
	public static int GetJoyNumberW()
	{
		if(!m_isInitialized)
		{
			return 0;
		}
		return GetJoyNumber();
	}
	
	public static string GetJoyIDW(int j)
	{
		if(!m_isInitialized)
		{
			return string.Empty;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return string.Empty;
		}
		
		return Marshal.PtrToStringAnsi(GetJoyID(j));
	}
	
	public static int GetJoyAxisNumberW(int j)
	{
		if(!m_isInitialized)
		{
			return 0;
		}
		
		// check j is OK
		if((j < 0) || (j >= GetJoyNumber()))
		{
			return 0;
		}
		
		return GetJoyAxisNumber(j);
	}
	
	public static int GetJoyPOVNumberW(int j)
	{
		if(!m_isInitialized)
		{
			return 0;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return 0;
		}
		
		return GetJoyPOVNumber(j);
	}
	
	
	
	public static int GetJoyButtonsNumberW(int j)
	{
		if(!m_isInitialized)
		{
			return 0;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return 0;
		}
		
		return GetJoyButtonsNumber(j);
	}
	
	
	
	public static bool UpdateJoystickDataW(int j)
	{
		if(!m_isInitialized)
		{
			return false;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return false;
		}
		
		return UpdateJoystickData(j);
	}
	
	
	
	public static string GetJoyAxisNameW(int j , int a)
	{
		if(!m_isInitialized)
		{
			return string.Empty;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return string.Empty;
		}
		
		// check a is OK
		if(a < 0 || a >= GetJoyAxisNumber(j))
		{
			return string.Empty;
		}
		
		return Marshal.PtrToStringAnsi(GetJoyAxisName(j, a));
	}
	
	public static string GetJoyPOVNameW(int j , int p)
	{
		if(!m_isInitialized)
		{
			return string.Empty;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return string.Empty;
		}
		
		// check p is OK
		if(p < 0 || p >= GetJoyPOVNumber(j))
		{
			return string.Empty;
		}
		
		return Marshal.PtrToStringAnsi(GetJoyPOVName(j , p));
	}
	
	//must return a value between -1 and 1
	public static float GetJoyAxisStateW(int j , int a)
	{
		if(!m_isInitialized)
		{
			return 0f;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return 0f;
		}
		
		// check a is OK
		if(a < 0 || a >= GetJoyAxisNumber(j))
		{
			return 0f;
		}
		
		// Returns the native value unscaled; only GetAxisValue(int, int) applies the 0.001 factor.
		return DirectJoyWrapper.GetJoyAxisState(j , a);
	}
	
	public static bool GetJoyButtonStateW(int j , int b)
	{
		if(!m_isInitialized)
		{
			return false;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return false;
		}
		
		// check b is OK
		if(b < 0 || b >= GetJoyButtonsNumber(j))
		{
			return false;
		}
		
		return GetJoyButtonState(j , b);	
	}
	
	public static int GetJoyPOVDirW(int j , int p)
	{
		if(!m_isInitialized)
		{
			// -1 is what this wrapper returns for an uninitialized library or an out-of-range
			// joystick or POV index.
			return -1;
		}
		
		// check j is OK
		if(j < 0 || j >= GetJoyNumber())
		{
			return -1;
		}
		
		// check p is OK
		if(p < 0 || p >= GetJoyPOVNumber(j))
		{
			return -1;
		}
		
		return GetJoyPOVDir(j , p);
	}
	
	public void Init()
	{
        // Init runs from Update each frame, so returning here just retries on the next frame until
        // the window handle is ready.
        if(!ScreenManagerWindows.m_UnityHandleSet)
        {
            return;
        }

		// Initialize direct Joy
		if(!InitDirectJoy(ScreenManagerWindows.unityWindowHandle,false))
		{
			// A failed native start is only logged; the code still goes on to set m_isInitialized,
			// so Update will not call Init again.
			Utils.U3DP_Debug(Utils.DebugType.Error, "Problem while initializing DirectJoy.",1);
		}
		
		// For debug, display axis Axis
        for (int i= 0 ; i < GetJoyNumber() ; i++)
        {
            // For debug, display axis Axis
            Utils.U3DP_Debug(Utils.DebugType.Log, "Joy " + i + " : " + Marshal.PtrToStringAnsi(GetJoyID(i)) +
                            " => " + GetJoyAxisNumber(i) + " axes, " + GetJoyButtonsNumber(i) +
                            " buttons)", 10);
            for (int j = 0; j < GetJoyAxisNumber(i); j++)
            {
                Utils.U3DP_Debug(Utils.DebugType.Log, "Axis " + j + " : " +
                                 Marshal.PtrToStringAnsi(GetJoyAxisName(i, j)), 10);
            }
        }
	
		// Set only after the device listing, so the W wrappers reach native code from this point
		// on.
		m_isInitialized = true;

        if(s_initializedCB != null)
        {
            s_initializedCB.Invoke();
        }
	}
	
	private void Update ()
	{
		if(!m_isInitialized)
		{
			Init();
            return;  
		}
	}
	
	// make sure unmanaged resources are cleaned up when the app exits
	void OnDisable()
	{
		// Releases the native library whenever this component is disabled; m_isInitialized keeps
		// its value.
		ReleaseDirectJoy();
	}
	
    public static float GetAxisValue(string joy)
	{
		if(!m_isInitialized)
		{
            return 0f;
		}

        // Expects names like Joy1-Axis3. Removing Joy and Axis leaves 1-3, and splitting on '-'
        // gives joystick 1 and axis 3. A string without two numeric parts throws from int.Parse or
        // from the array index.
        string[] p = ((joy.Replace("Joy", "")).Replace("Axis", "")).Split('-');
        int j = int.Parse(p[0]);
        int a = int.Parse(p[1]);
        // check j is OK
        if (j < 0 || j >= DirectJoyWrapper.GetJoyNumber())
        {
            return 0f;
        }

        // check a is OK
        if (a < 0 || a >= DirectJoyWrapper.GetJoyAxisNumber(j))
        {
            return 0f;
        }

        return GetAxisValue(j, a);
	}
	// This should only called by SystemUtils Singleton.
	public static float GetAxisValue(int j, int a)
	{
		// Does no range check of its own, unlike the string overload. It refreshes the device
		// state before each read.
		if(!m_isInitialized)
		{
			return 0f;
		}
		// Update joystick data
		if(!UpdateJoystickData(j))
		{
			Utils.U3DP_Debug(Utils.DebugType.Error,"Problem while updating joystick "+j,1);
		}
		
		// Scales the native axis state by 0.001, so a raw 1000 becomes 1.0 and -500 becomes -0.5.
		return DirectJoyWrapper.GetJoyAxisState(j, a) * 0.001f;
	}
	
	/// <summary>
	/// Signature for s_initializedCB: no arguments and no result.
	/// </summary>
	public delegate void InitializedCallback();
}
