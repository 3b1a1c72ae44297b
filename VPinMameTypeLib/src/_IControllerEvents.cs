/*
 * Declares delegate signatures for solenoid and state-change events, hidden from COM clients.
 */
using System.Runtime.InteropServices;


namespace VPinMameTypeLib
{
    [ComVisible(false)]
    public delegate void _IControllerEvents_OnSolenoidEventHandler([In] int nSolenoid, [In] int IsActive);
    [ComVisible(false)]
    public delegate void _IControllerEvents_OnStateChangeEventHandler([In] int nState);
}
