/*
 * Event sink object for a COM connection point; it exposes no class interface, only the event
 * interface it implements.
 */
namespace Interop.SxSSupport
{
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ISxSNativeHostEvents_SinkHelper : _ISxSNativeHostEvents
    {
        public int m_dwCookie;
        internal _ISxSNativeHostEvents_SinkHelper()
        {
            // Starts at zero, meaning no cookie has been recorded yet.
            m_dwCookie = 0;
        }
    }
}
