// Interop type of the ROM emulator's type library: the EnumRoms coclass interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Through CoClass, new EnumRoms() creates an EnumRomsClass.
/// </summary>
[CoClass(typeof(EnumRomsClass))]
[Guid("EF1F6336-7983-4CC4-8FA2-1CE9EDFC964F")]
public interface EnumRoms : IEnumRoms
{
}
