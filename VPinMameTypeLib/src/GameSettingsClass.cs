/*
 * Imported COM class whose extern members forward through the runtime to the COM object.
 * ShowSettingsDlg and SetDisplayPosition both default their window handle to 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("B9AF5401-086E-4359-B998-8B5FA0510FBC")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport]
public class GameSettingsClass : IGameSettings, GameSettings
{
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void ShowSettingsDlg([In] int hParentWnd = 0);

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Clear();

    /// <summary>
    /// newValX and newValY are marshalled as VARIANTs, so any VARIANT-compatible value can be
    /// passed. The conversion happens in the marshaller, and the COM side decides which values it
    /// accepts.
    /// </summary>
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetDisplayPosition(
        [In][MarshalAs(UnmanagedType.Struct)] object newValX,
        [In][MarshalAs(UnmanagedType.Struct)] object newValY,
        [In] int hWnd = 0);
}
