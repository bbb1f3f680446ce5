using System;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    /// <summary>
    /// Event source interface of the native host. Its GUID is the one that
    /// _ISxSNativeHostEvents_EventProvider.Init looks up; the host declares no event methods, as
    /// the sink helper that implements it shows.
    /// </summary>
    [ComImport()]
    [Guid("48EBFCB3-21F4-440D-B655-BEA59A26DD1F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _ISxSNativeHostEvents
    {
    }
}
