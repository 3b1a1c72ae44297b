/*
 * Through its CoClass attribute, `new ControllerSettings()` creates a ControllerSettingsClass COM
 * object.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(ControllerSettingsClass))]
[Guid("DC6936CD-13BE-4091-98E3-071ACC38CCB8")]
public interface ControllerSettings : IControllerSettings
{
}
