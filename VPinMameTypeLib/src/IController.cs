// Interop type of the ROM emulator's type library: the controller's dispatch interface.
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

/// <summary>
/// Default interface of the Controller coclass. It declares only the members ControllerClass
/// forwards, not the server's whole vtable, so it is bound as a pure dispatch interface: every call
/// goes through IDispatch by DispId and the member order does not matter. Properties that take an
/// argument cannot be C# properties, so they appear as get_/set_ methods sharing one DispId.
/// </summary>
[Guid("CE9ECC7C-960F-407E-B27B-62E39AB1E30F")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport]
public interface IController
{
    [DispId(1)]
    void Run([In] int hParentWnd = 0, [In] int nMinVersion = 99);

    [DispId(2)]
    void Stop();

    [DispId(3)]
    void ShowOptsDialog([In] int hParentWnd = 0);

    [DispId(4)]
    void ShowAboutDialog([In] int hParentWnd = 0);

    [DispId(6)]
    bool get_Solenoid([In] int nSolenoid);

    [DispId(7)]
    bool get_Switch([In] int nSwitchNo);

    [DispId(7)]
    void set_Switch([In] int nSwitchNo, [In] bool pVal);

    [DispId(17)]
    string GameName
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [param: In, MarshalAs(UnmanagedType.BStr)]
        set;
    }

    /// <summary>
    /// When false the emulator leaves the keyboard to the host, which sets switches itself.
    /// </summary>
    [DispId(19)]
    bool HandleKeyboard { get; set; }

    [DispId(21)]
    bool ShowTitle { get; set; }

    [DispId(23)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object get_Machines([In][MarshalAs(UnmanagedType.BStr)] string sMachine = "");

    [DispId(25)]
    bool CheckROMS([In] int nShowOptions = 0, [In] int hParentWnd = 0);

    /// <summary>
    /// A bit mask of the mechanics the emulator simulates itself; 0 leaves all of them to the host.
    /// </summary>
    [DispId(26)]
    int HandleMechanics { get; set; }

    [DispId(27)]
    int get_GIString(int nString);

    [DispId(29)]
    bool ShowDMDOnly { get; set; }

    [DispId(32)]
    int get_Dip([In] int nNo);

    [DispId(32)]
    void set_Dip([In] int nNo, [In] int pVal);

    [DispId(34)]
    int get_GetMech([In] int mechNo);

    [DispId(35)]
    bool ShowFrame { get; set; }

    [DispId(41)]
    bool DoubleSize { get; set; }

    [DispId(42)]
    void SetDisplayPosition([In] int x, [In] int y, [In] int hParentWindow = 0);

    [DispId(45)]
    int get_SolMask([In] int nLow);

    [DispId(45)]
    void set_SolMask([In] int nLow, [In] int pVal);

    [DispId(46)]
    void ShowPathesDialog([In] int hParentWnd = 0);

    /// <summary>
    /// The server's version, as a BStr.
    /// </summary>
    [DispId(48)]
    string Version
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    /// <summary>
    /// Write-only: param 0 commits the mech described by the earlier params under number p1.
    /// </summary>
    [DispId(49)]
    void set_Mech([In] int param, [In] int p1);

    [DispId(53)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object get_ChangedLEDs([In] int nHigh, [In] int nLow, [In] int nnHigh = 0, [In] int nnLow = 0);

    [DispId(54)]
    bool Hidden { get; set; }

    [DispId(57)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetWindowRect([In] int hWnd = 0);

    [DispId(58)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetClientRect([In] int hWnd = 0);

    /// <summary>
    /// Size of the running game's dot matrix in dots; 0 before a game with a DMD runs.
    /// </summary>
    [DispId(59)]
    int DmdWidth { get; }

    [DispId(60)]
    int DmdHeight { get; }

    [DispId(61)]
    int get_DmdPixel([In] int x, [In] int y);

    [DispId(62)]
    int get_updateDmdPixels([In] nint buf, [In] int width, [In] int height);

    [DispId(63)]
    int get_ChangedLampsState([In] nint buf);

    [DispId(64)]
    int get_LampsState([In] nint buf);

    [DispId(65)]
    int get_ChangedSolenoidsState([In] nint buf);

    [DispId(66)]
    int get_SolenoidsState([In] nint buf);

    [DispId(67)]
    int get_ChangedGIsState([In] nint buf);

    /// <summary>
    /// Linear volume of the emulator's sound output.
    /// </summary>
    [DispId(68)]
    int MasterVolume { get; set; }

    /// <summary>
    /// Reading it enumerates the audio devices again and returns how many there are, the range of
    /// the num argument below.
    /// </summary>
    [DispId(69)]
    int EnumAudioDevices { get; }

    [DispId(71)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_AudioDeviceDescription([In] int num);

    [DispId(72)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_AudioDeviceModule([In] int num);

    /// <summary>
    /// Index into the enumerated devices. It takes effect on the next Run.
    /// </summary>
    [DispId(73)]
    int CurrentAudioDevice { get; set; }
}
