/*
 * Imported COM class whose two extern members have no managed body and forward through the runtime
 * to the COM object created from its Guid.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("DC6936CD-13BE-4091-98E3-071ACC38CCB8")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport]
public class ControllerSettingsClass : IControllerSettings, ControllerSettings
{
    /// <summary>
    /// hParentWnd has no default here, unlike GameSettingsClass.ShowSettingsDlg, so every caller
    /// must pass a value, 0 included.
    /// </summary>
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void ShowSettingsDlg(int hParentWnd);

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Clear();
}
