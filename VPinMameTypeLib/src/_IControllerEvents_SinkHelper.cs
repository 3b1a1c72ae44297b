/*
 * Receives the COM object's event calls for one subscription and passes them to the delegate
 * stored on it. The provider sets one of the two delegate fields and leaves the other null, so
 * events of the other kind are dropped by the null checks.
 */
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FHidden)]
public sealed class _IControllerEvents_SinkHelper : _IControllerEvents
{
    public _IControllerEvents_OnSolenoidEventHandler m_OnSolenoidDelegate;

    public _IControllerEvents_OnStateChangeEventHandler m_OnStateChangeDelegate;

    /// <summary>
    /// Cookie returned by Advise for this sink; the provider passes it to Unadvise when the
    /// matching handler is removed.
    /// </summary>
    public int m_dwCookie;

    public void OnSolenoid(int a, int b)
    {
        if (m_OnSolenoidDelegate != null)
        {
            m_OnSolenoidDelegate(a, b);
        }
    }

    public void OnStateChange(int a)
    {
        if (m_OnStateChangeDelegate != null)
        {
            m_OnStateChangeDelegate(a);
        }
    }

    internal _IControllerEvents_SinkHelper() : base()
    {
        m_dwCookie = 0;
        m_OnSolenoidDelegate = null;
        m_OnStateChangeDelegate = null;
    }
}
