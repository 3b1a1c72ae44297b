// Interop type of the ROM emulator's type library: the EnumGames coclass interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Through CoClass, new EnumGames() creates an EnumGamesClass.
/// </summary>
[CoClass(typeof(EnumGamesClass))]
[Guid("D1FAB4A1-F9E6-4FEF-A02F-BD218EC5B792")]
public interface EnumGames : IEnumGames
{
}
