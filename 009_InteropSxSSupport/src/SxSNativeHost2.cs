using System;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    /// <summary>
    /// Coclass interface of the native ActiveX host: `new SxSNativeHost2()` creates
    /// SxSNativeHost2Class through COM.
    /// </summary>
    [ComImport()]
    [Guid("9281CC48-5D7E-4C47-8728-12919494C734")]
    [CoClass(typeof(SxSNativeHost2Class))]
    public interface SxSNativeHost2 : ISxSNativeHost, _ISxSNativeHostEvents_Event
    {
    }
}
