/*
 * Imports a creatable COM control class that the runtime activates by this GUID; LoadUiControl has
 * no managed body, so each call goes to the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.SxSSupport
{
    /// <summary>
    /// The ComSourceInterfaces value is a null-separated list of event source interfaces, and here
    /// it names one.
    /// </summary>
    [ComImport()]
    [Guid("200DB17E-61AE-4AA5-BD3D-CC43879001AD")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("Interop.SxSSupport._ISxSNativeHostEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class SxSNativeHost2Class : ISxSNativeHost, SxSNativeHost2, _ISxSNativeHostEvents_Event
    {

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void LoadUiControl([In, MarshalAs(UnmanagedType.BStr)] string objectRefXml);
    }
}
