// Interop type of the ROM emulator's type library: the game interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Declares only the member GameClass forwards, so it is bound through IDispatch by DispId rather
/// than by vtable slot.
/// </summary>
[Guid("BD262BEE-902B-47D2-8CC4-54890BB7DC1C")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IGame
{
    [DispId(8)]
    int ShowInfoDlg([In] int nShowOptions = 0, [In] int hParentWnd = 0);
}
