using System;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    internal sealed partial class _ISxSNativeHostEvents_EventProvider
    {
        ~_ISxSNativeHostEvents_EventProvider()
        {
            ReleaseSinks();
        }

        /// <summary>
        /// Unadvises every sink helper from the connection point, then releases the connection
        /// point. Failures are swallowed, as they may come during finalization.
        /// </summary>
        private void ReleaseSinks()
        {
            lock (this)
            {
                try
                {
                    if (m_ConnectionPoint == null)
                    {
                        return;
                    }
                    foreach (_ISxSNativeHostEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    m_aEventSinkHelpers.Clear();
                    if (Marshal.IsComObject(m_ConnectionPoint))
                    {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                    m_ConnectionPoint = null;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
