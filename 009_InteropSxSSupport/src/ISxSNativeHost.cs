/*
 * Declares a dual, dispatchable COM interface whose single method passes an XML string to the
 * native object, marshaled as a BSTR.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    [ComImport()]
    [Guid("9281CC48-5D7E-4C47-8728-12919494C734")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISxSNativeHost
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void LoadUiControl([In, MarshalAs(UnmanagedType.BStr)] string objectRefXml);
    }
}
