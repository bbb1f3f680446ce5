using System;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    /// <summary>
    /// Managed event view of _ISxSNativeHostEvents; the runtime hands its events to
    /// _ISxSNativeHostEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_ISxSNativeHostEvents), typeof(_ISxSNativeHostEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISxSNativeHostEvents_Event
    {
    }
}
