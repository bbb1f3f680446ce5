/*
 * Connects managed event handlers to a COM object's events through a connection point. The
 * constructor keeps the wrapped object as a container. Init looks up the connection point and
 * creates the sink list, so it must run before either is used.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

namespace Interop.SxSSupport
{
    internal sealed partial class _ISxSNativeHostEvents_EventProvider : _ISxSNativeHostEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint pCP = null;
            // Interface ID passed to FindConnectionPoint to pick which of the container's
            // connection points to use.
            Guid g = new Guid(new byte[] { 0xb3, 0xfc, 0xeb, 0x48, 0xf4, 0x21, 0x0d, 0x44, 0xb6, 0x55, 0xbe, 0xa5, 0x9a, 0x26, 0xdd, 0x1f });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = pCP;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object is not a connection point container.
        /// </summary>
        public _ISxSNativeHostEvents_EventProvider(Object RCW)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)RCW;
        }

        public void Dispose()
        {
            ReleaseSinks();
            GC.SuppressFinalize(this);
        }
    }
}
