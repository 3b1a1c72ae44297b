// Interop support for the ROM emulator's events: the teardown half of the event provider.
using System;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

internal sealed partial class _IControllerEvents_EventProvider
{
    /// <summary>
    /// Called by Dispose: unadvises every sink still registered and releases the connection point,
    /// leaving the provider unconnected so a later add reconnects through Init. A container that is
    /// already gone makes Unadvise throw; that is ignored, since the sinks die with it.
    /// </summary>
    public void Finalize()
    {
        lock (this)
        {
            if (m_ConnectionPoint == null)
            {
                return;
            }

            try
            {
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IControllerEvents_SinkHelper sink = (_IControllerEvents_SinkHelper)m_aEventSinkHelpers[i];
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }

                Marshal.ReleaseComObject(m_ConnectionPoint);
            }
            catch (Exception)
            {
            }
            finally
            {
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
