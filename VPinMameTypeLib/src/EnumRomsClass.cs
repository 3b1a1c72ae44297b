/*
 * Hidden imported COM enumerator with the Next, Skip, Reset and Clone shape, each member an extern
 * stub that the runtime forwards to the COM object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("EF1F6336-7983-4CC4-8FA2-1CE9EDFC964F")]
[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
[ComImport]
public class EnumRomsClass : IEnumRoms, EnumRoms
{
    /// <summary>
    /// celt asks for that many items, rgVar carries them back as a single VARIANT-marshalled
    /// object, and pCeltFetched gives the number actually fetched.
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
    /// ppEnum is typed only as IUnknown, so the caller casts it to the enumerator interface before
    /// calling Next on it.
    /// </summary>
    [DispId(1610743811)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Clone([Out][MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
}
