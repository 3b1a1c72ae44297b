// Interop type of the ROM emulator's type library: the enumerator interface over ROMs.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Dual interface with all four enumerator methods in vtable order after IDispatch's; their
/// DispIds are the ones the type library gives members without an explicit id.
/// </summary>
[Guid("821A5916-A71F-4AE0-B48E-DA6FFC0AF6CD")]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IEnumRoms
{
    [DispId(1610743808)]
    void Next([In] uint celt, [Out][MarshalAs(UnmanagedType.Struct)] out object rgVar, out uint pCeltFetched);

    [DispId(1610743809)]
    void Skip([In] uint celt);

    [DispId(1610743810)]
    void Reset();

    [DispId(1610743811)]
    void Clone([Out][MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
}
