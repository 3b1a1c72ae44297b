// Interop type of the ROM emulator's type library: the game collection interface.
using System.Collections;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Declares only the enumerator GamesClass forwards, so it is bound through IDispatch by DispId
/// rather than by vtable slot.
/// </summary>
[Guid("0F7B0EC8-343F-48D3-B3B8-98BA4AC621E9")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IGames
{
    /// <summary>
    /// DispId -4 is the standard new-enumerator id; the marshaler wraps the COM enumerator.
    /// </summary>
    [DispId(-4)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    IEnumerator GetEnumerator();
}
