/*
 * Through its CoClass attribute, `new GameSettings()` creates a GameSettingsClass COM object.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(GameSettingsClass))]
[Guid("B9AF5401-086E-4359-B998-8B5FA0510FBC")]
public interface GameSettings : IGameSettings
{
}
