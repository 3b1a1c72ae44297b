// Interop type of the ROM emulator's type library: the controller's source (event) dispinterface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Outgoing interface the Controller fires through its connection point. The IID is the one
/// _IControllerEvents_EventProvider.Init looks the connection point up by; the sink helper
/// implements it, and the handler delegates are declared in _IControllerEvents.cs.
/// </summary>
[Guid("2CE80EC7-AC05-4087-83E7-414DE4F0F545")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface _IControllerEvents
{
    [DispId(1)]
    void OnSolenoid([In] int nSolenoid, [In] int IsActive);

    [DispId(2)]
    void OnStateChange([In] int nState);
}
