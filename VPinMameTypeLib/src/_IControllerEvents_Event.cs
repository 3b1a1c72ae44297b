/*
 * Add and remove methods for the two controller events. Each remove must receive a delegate equal
 * to the one its add got, or no subscription is detached.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[TypeLibType(TypeLibTypeFlags.FRestricted)]
[Guid("DEE959DD-0954-467F-A27B-4CAB7826C829")]
public interface _IControllerEvents_Event
{
    void add_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1);
    void remove_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1);
    void add_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1);
    void remove_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1);
}
