/*
 * Imported collection class whose only member, GetEnumerator, wraps the COM enumerator so managed
 * code can iterate the collection with foreach.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[Guid("B31AD191-C0C5-4E44-AF24-BD0459EDA52F")]
[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
[ComImport]
public class GamesClass : IGames, Games, IEnumerable
{
    /// <summary>
    /// DispId -4 is the standard COM new-enumerator ID, and the custom marshaler turns the returned
    /// IEnumVARIANT into a managed IEnumerator.
    /// </summary>
    [DispId(-4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public virtual extern IEnumerator GetEnumerator();
}
