/*
 * Imported, hidden COM enumerator whose Next, Skip, Reset and Clone members are extern stubs
 * forwarded by the runtime to the COM object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("587ED49F-B712-48C7-A580-61C25257EB3E")]
[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
[ComImport]
public class EnumWSHDlgCtrlsClass : IEnumWSHDlgCtrls, EnumWSHDlgCtrls
{
    /// <summary>
    /// celt sets how many items to request, rgVar returns them as one object marshalled from a
    /// VARIANT, and pCeltFetched tells how many were delivered.
    /// </summary>
    [DispId(1610743808)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Next([In] uint celt, [Out][MarshalAs(UnmanagedType.Struct)] out object rgVar, out uint pCeltFetched);

    [DispId(1610743809)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Skip([In] uint celt);

    [DispId(1610743810)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Reset();

    /// <summary>
    /// The clone comes back as an IUnknown object and must be cast to the enumerator interface
    /// before use.
    /// </summary>
    [DispId(1610743811)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Clone([Out][MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
}
