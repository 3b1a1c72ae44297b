/*
 * Imported COM enumerator following the Next, Skip, Reset and Clone pattern. Each extern member
 * forwards through the runtime with no managed body, and the type library flags hide the class
 * from browsers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("D1FAB4A1-F9E6-4FEF-A02F-BD218EC5B792")]
[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
[ComImport]
public class EnumGamesClass : IEnumGames, EnumGames
{
    /// <summary>
    /// celt is the number of items requested, rgVar receives them as one VARIANT-marshalled object,
    /// and pCeltFetched reports how many came back.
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
    /// The copy arrives as a bare IUnknown object, so callers must cast it to the enumerator
    /// interface they need.
    /// </summary>
    [DispId(1610743811)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Clone([Out][MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
}
