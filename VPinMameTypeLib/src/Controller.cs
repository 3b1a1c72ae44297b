/*
 * Through its CoClass attribute, `new Controller()` creates a ControllerClass COM object.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(ControllerClass))]
[Guid("F389C8B7-144F-4C63-A2E3-246D168F9D39")]
[ComConversionLoss]
public interface Controller : IController, _IControllerEvents_Event
{
}
