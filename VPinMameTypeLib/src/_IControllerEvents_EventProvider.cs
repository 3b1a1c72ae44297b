/*
 * Connects managed delegates to the COM object's outgoing events through a connection point. The
 * first add looks up the connection point lazily with Init. Each add then creates its own
 * _IControllerEvents_SinkHelper, registers it with Advise, and keeps it in a list. A remove finds
 * the first sink holding an equal delegate and unregisters it with Unadvise. When that was the
 * last sink, it releases the connection point and clears both fields, so the next add starts over.
 * All adds and removes lock on the provider, so lookup and list changes never interleave.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace VPinMameTypeLib;

internal sealed partial class _IControllerEvents_EventProvider : _IControllerEvents_Event, IDisposable
{
    /// <summary>
    /// Held weakly, so the provider alone does not keep the COM container alive.
    /// </summary>
    private WeakReference m_wkConnectionPointContainer;

    /// <summary>
    /// Sinks for both event kinds share this list. It is null until the first add and becomes null
    /// again after the last remove.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;

    private IConnectionPoint m_ConnectionPoint;

    private void Init()
    {
        IConnectionPoint ppCP = null;
        // The Guid built from these bytes is the interface ID that FindConnectionPoint is asked
        // for.
        Guid riid = new([0xC7, 0x0E, 0xE8, 0x2C, 0x05, 0xAC, 0x87, 0x40, 0x83, 0xE7, 0x41, 0x4D, 0xE4, 0xF0, 0xF5, 0x45]);
        ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref riid, out ppCP);
        m_ConnectionPoint = ppCP;
        m_aEventSinkHelpers = new ArrayList();
    }

    public void add_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1)
    {
        lock (this)
        {
            if (m_ConnectionPoint == null)
            {
                Init();
            }

            _IControllerEvents_SinkHelper pUnkSink = new();
            int pdwCookie = 0;
            // Advise returns the cookie that Unadvise needs later, so it is stored on the sink
            // before the sink is listed.
            m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
            pUnkSink.m_dwCookie = pdwCookie;
            pUnkSink.m_OnSolenoidDelegate = A_1;
            m_aEventSinkHelpers.Add(pUnkSink);
        }
    }

    public void remove_OnSolenoid(_IControllerEvents_OnSolenoidEventHandler A_1)
    {
        lock (this)
        {
            if (m_aEventSinkHelpers != null)
            {
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IControllerEvents_SinkHelper obj = (_IControllerEvents_SinkHelper)m_aEventSinkHelpers[i];
                    // Only sinks created for this event kind carry a solenoid delegate. Only the
                    // first equal delegate is removed, so a handler added twice needs two removes.
                    if (obj.m_OnSolenoidDelegate != null && obj.m_OnSolenoidDelegate.Equals(A_1))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(obj.m_dwCookie);
                        // count is the size before RemoveAt, so count <= 1 means the list is now
                        // empty. For example, with one solenoid sink and one state-change sink,
                        // the first remove sees count 2 and keeps the connection, and the second
                        // sees count 1 and releases it.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }

                        // Breaking right after RemoveAt keeps the loop from reading indices that
                        // have shifted down.
                        break;
                    }
                }
            }
        }
    }

    public void add_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1)
    {
        lock (this)
        {
            if (m_ConnectionPoint == null)
            {
                Init();
            }

            _IControllerEvents_SinkHelper pUnkSink = new();
            int pdwCookie = 0;
            m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
            pUnkSink.m_dwCookie = pdwCookie;
            pUnkSink.m_OnStateChangeDelegate = A_1;
            m_aEventSinkHelpers.Add(pUnkSink);
        }
    }

    public void remove_OnStateChange(_IControllerEvents_OnStateChangeEventHandler A_1)
    {
        lock (this)
        {
            if (m_aEventSinkHelpers != null)
            {
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IControllerEvents_SinkHelper obj = (_IControllerEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (obj.m_OnStateChangeDelegate != null && obj.m_OnStateChangeDelegate.Equals(A_1))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(obj.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cast makes a container without IConnectionPointContainer throw InvalidCastException at
    /// construction rather than at the first add.
    /// </summary>
    public _IControllerEvents_EventProvider(object container) : base()
    {
        m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)container);
    }

    public void Dispose()
    {
        // SuppressFinalize after this explicit Finalize call stops the runtime from calling the
        // finalizer again at collection.
        Finalize();
        GC.SuppressFinalize(this);
    }
}
