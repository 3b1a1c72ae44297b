/*
 * Imported COM class exposing a single forwarded call, ShowInfoDlg, with no managed body.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("75D6FFF0-21E5-4B71-90B4-59409A27297C")]
[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
[ComImport]
public class GameClass : IGame, Game
{
    /// <summary>
    /// Both arguments default to 0 when omitted, and the int result is returned exactly as the COM
    /// side produces it.
    /// </summary>
    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int ShowInfoDlg([In] int nShowOptions = 0, [In] int hParentWnd = 0);
}
