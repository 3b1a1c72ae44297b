/*
 * Through its CoClass attribute, `new Game()` creates a GameClass COM object.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(GameClass))]
[Guid("75D6FFF0-21E5-4B71-90B4-59409A27297C")]
public interface Game : IGame
{
}
