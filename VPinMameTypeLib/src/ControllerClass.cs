/*
 * Declares the Controller COM class as an imported type. Every member is an extern stub with no
 * managed body, and the runtime forwards each call to the matching member of the COM object's
 * interface. Strings are marshalled as BStr, objects as VARIANT, and buffer arguments as raw
 * addresses. Creating an instance, directly or through `new Controller()`, activates the COM class
 * registered under the Guid. A get_/set_ pair that shares one DispId forms a single indexed
 * property on the COM side. A host sets GameName and options and calls Run. It then polls
 * switches, solenoids, lamps and the dot matrix, or subscribes to OnSolenoid and OnStateChange
 * through the add/remove methods.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[ComConversionLoss]
[ComSourceInterfaces("VPinMameTypeLib._IControllerEvents\0\0")]
[Guid("F389C8B7-144F-4C63-A2E3-246D168F9D39")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport]
public class ControllerClass : IController, Controller, _IControllerEvents_Event
{
    /// <summary>
    /// hParentWnd is passed as a plain 32-bit int. When the arguments are omitted, the C# compiler
    /// inserts 0 and 99 at the call site, so the COM side always receives explicit values.
    /// </summary>
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Run([In] int hParentWnd = 0, [In] int nMinVersion = 99);

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void Stop();

    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void ShowOptsDialog([In] int hParentWnd = 0);

    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void ShowAboutDialog([In] int hParentWnd = 0);

    /// <summary>
    /// Read-only indexed accessor: nSolenoid is passed through unchanged, and the marshaller
    /// converts the COM boolean result to a managed bool.
    /// </summary>
    [DispId(6)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool get_Solenoid([In] int nSolenoid);

    /// <summary>
    /// get_Switch and set_Switch share DispId 7, so together they form one indexed Switch property
    /// keyed by nSwitchNo.
    /// </summary>
    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool get_Switch([In] int nSwitchNo);

    /// <summary>
    /// pVal is written for index nSwitchNo straight into the COM object; nothing is cached on the
    /// managed side, since the stub has no body.
    /// </summary>
    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void set_Switch([In] int nSwitchNo, [In] bool pVal);

    /// <summary>
    /// Name of the ROM set to run. It must be set before Run.
    /// </summary>
    [DispId(17)]
    public virtual extern string GameName
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [param: In, MarshalAs(UnmanagedType.BStr)]
        set;
    }

    /// <summary>
    /// Like every property in this class, its accessors have no backing field, so each get or set
    /// is a separate call into the COM object.
    /// </summary>
    [DispId(19)]
    public virtual extern bool HandleKeyboard
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    [DispId(21)]
    public virtual extern bool ShowTitle
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// The result is a VARIANT surfaced as object, so its runtime type depends on what the COM side
    /// stores and callers must test or cast it before use.
    /// </summary>
    [DispId(23)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public virtual extern object get_Machines([In][MarshalAs(UnmanagedType.BStr)] string sMachine = "");

    /// <summary>
    /// Both arguments default to 0 when omitted, and the result is the COM call's boolean converted
    /// to a managed bool.
    /// </summary>
    [DispId(25)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool CheckROMS([In] int nShowOptions = 0, [In] int hParentWnd = 0);

    /// <summary>
    /// Mask of the mechanics the emulator simulates itself; 0 leaves them all to the host.
    /// </summary>
    [DispId(26)]
    public virtual extern int HandleMechanics
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// nString lacks an [In] attribute, which changes nothing for an int passed by value; the int
    /// result is returned exactly as the COM side gives it.
    /// </summary>
    [DispId(27)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_GIString(int nString);

    [DispId(29)]
    public virtual extern bool ShowDMDOnly
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// Dip is another indexed property, on DispId 32: get_Dip reads the value at index nNo, and
    /// set_Dip on the next line writes pVal at that index.
    /// </summary>
    [DispId(32)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_Dip([In] int nNo);

    [DispId(32)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void set_Dip([In] int nNo, [In] int pVal);

    [DispId(34)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_GetMech([In] int mechNo);

    [DispId(35)]
    public virtual extern bool ShowFrame
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    [DispId(41)]
    public virtual extern bool DoubleSize
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// x and y are plain ints here, unlike GameSettingsClass.SetDisplayPosition, which takes
    /// VARIANTs. hParentWindow defaults to 0 when omitted.
    /// </summary>
    [DispId(42)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetDisplayPosition([In] int x, [In] int y, [In] int hParentWindow = 0);

    /// <summary>
    /// SolMask is an indexed property on DispId 45 keyed by nLow; the read here and the write on
    /// the next line address the same index.
    /// </summary>
    [DispId(45)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_SolMask([In] int nLow);

    [DispId(45)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void set_SolMask([In] int nLow, [In] int pVal);

    [DispId(46)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void ShowPathesDialog([In] int hParentWnd = 0);

    /// <summary>
    /// Read-only. The BStr result is converted to a managed string by the marshaller.
    /// </summary>
    [DispId(48)]
    public virtual extern string Version
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    /// <summary>
    /// Mech has only a setter in this class: param selects the entry, and p1 is the value written.
    /// </summary>
    [DispId(49)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void set_Mech([In] int param, [In] int p1);

    /// <summary>
    /// nnHigh and nnLow default to 0 when omitted. The VARIANT result comes back as object, so
    /// callers must inspect its runtime type before unpacking it.
    /// </summary>
    [DispId(53)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public virtual extern object get_ChangedLEDs(
        [In] int nHigh,
        [In] int nLow,
        [In] int nnHigh = 0,
        [In] int nnLow = 0);

    [DispId(54)]
    public virtual extern bool Hidden
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// Both rectangle getters default hWnd to 0, pass it as an int, and return a VARIANT object
    /// that the caller must cast.
    /// </summary>
    [DispId(57)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public virtual extern object GetWindowRect([In] int hWnd = 0);

    [DispId(58)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public virtual extern object GetClientRect([In] int hWnd = 0);

    /// <summary>
    /// Read-only size of the running game's dot matrix, the width and height to pass to
    /// get_updateDmdPixels.
    /// </summary>
    [DispId(59)]
    public virtual extern int DmdWidth
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
    }

    [DispId(60)]
    public virtual extern int DmdHeight
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
    }

    /// <summary>
    /// Each read is one COM call, so walking a whole frame dot by dot costs width times height
    /// calls; for example, a 128 by 32 matrix takes 4096 calls.
    /// </summary>
    [DispId(61)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_DmdPixel([In] int x, [In] int y);

    /// <summary>
    /// buf is a raw address passed by value, so the marshaller neither copies nor pins anything
    /// behind it. The caller must supply native or pinned memory that stays valid and in place for
    /// the whole call.
    /// </summary>
    [DispId(62)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_updateDmdPixels([In] nint buf, [In] int width, [In] int height);

    /// <summary>
    /// The lamp, solenoid and GI state getters here and on the following lines share one shape: a
    /// raw buffer address in and an int out. As with get_updateDmdPixels, the caller owns buf and
    /// must keep it valid and unmoved during the call.
    /// </summary>
    [DispId(63)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_ChangedLampsState([In] nint buf);

    [DispId(64)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_LampsState([In] nint buf);

    [DispId(65)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_ChangedSolenoidsState([In] nint buf);

    [DispId(66)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_SolenoidsState([In] nint buf);

    [DispId(67)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int get_ChangedGIsState([In] nint buf);

    /// <summary>
    /// Assigning the property makes an immediate COM call, and no range check happens on the
    /// managed side.
    /// </summary>
    [DispId(68)]
    public virtual extern int MasterVolume
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// Read-only. Enumerates the audio devices again and returns their count, the range of num
    /// below.
    /// </summary>
    [DispId(69)]
    public virtual extern int EnumAudioDevices
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
    }

    /// <summary>
    /// num indexes the device list that reading EnumAudioDevices rebuilds; the BStr result arrives
    /// as a managed string.
    /// </summary>
    [DispId(71)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public virtual extern string get_AudioDeviceDescription([In] int num);

    /// <summary>
    /// Takes the same index as get_AudioDeviceDescription, so both calls with one num describe the
    /// same device.
    /// </summary>
    [DispId(72)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public virtual extern string get_AudioDeviceModule([In] int num);

    /// <summary>
    /// Holds a device index of the same kind as num above; each get or set is a direct COM call.
    /// </summary>
    [DispId(73)]
    public virtual extern int CurrentAudioDevice
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        set;
    }

    /// <summary>
    /// Add and remove halves of the two events of _IControllerEvents_Event; each handler added gets
    /// its own sink on the server's connection point (see _IControllerEvents_EventProvider).
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void add_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1);

    /// <summary>
    /// As in _IControllerEvents_EventProvider, a remove detaches only a subscription whose delegate
    /// equals the one passed here.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void remove_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void add_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void remove_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1);
}
