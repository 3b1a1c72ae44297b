/*
 * Marked obsolete because its coclass is hidden, so any use compiles with a warning, but `new` on
 * it still creates EnumWSHDlgCtrlsClass.
 */
using System;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(EnumWSHDlgCtrlsClass))]
[Guid("587ED49F-B712-48C7-A580-61C25257EB3E")]
[Obsolete("This coclass is marked 'hidden'.")]
public interface EnumWSHDlgCtrls : IEnumWSHDlgCtrls
{
}
