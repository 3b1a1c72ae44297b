// Interop type of the ROM emulator's type library: the per-game settings interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Declares only the members GameSettingsClass forwards, so it is bound through IDispatch by
/// DispId rather than by vtable slot.
/// </summary>
[Guid("693C0A27-A067-4895-B948-65912551E7C3")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IGameSettings
{
    [DispId(1)]
    void ShowSettingsDlg([In] int hParentWnd = 0);

    [DispId(2)]
    void Clear();

    [DispId(4)]
    void SetDisplayPosition(
        [In][MarshalAs(UnmanagedType.Struct)] object newValX,
        [In][MarshalAs(UnmanagedType.Struct)] object newValY,
        [In] int hWnd = 0);
}
