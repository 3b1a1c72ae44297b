// Interop type of the ROM emulator's type library: the controller settings interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Declares only the members ControllerSettingsClass forwards, so it is bound through IDispatch by
/// DispId rather than by vtable slot.
/// </summary>
[Guid("1BFE619E-A76E-465B-B11E-4A2853891A45")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IControllerSettings
{
    [DispId(1)]
    void ShowSettingsDlg(int hParentWnd);

    [DispId(2)]
    void Clear();
}
