/*
 * Declares a COM interface, bound by its GUID, through which managed code asks a COM object for
 * two paths tied to a system tag: one related to the project and one related to the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Resources;
using System.Runtime.InteropServices;
using MELVIRIX.FDConfigurator;
using System.Windows.Forms;


namespace Jigfdt.Fdt100
{
    /// <summary>
    ///   定義インポート : Fdt.Fdt100
    /// </summary>
    [
    ComImport,
    Guid("036D148D-387B-11D4-86E1-00E0987270B9")
    ]
    public interface IFdtBulkData
    {
        /// <summary>
        /// The argument and the result both cross COM as BSTR strings, and the DispId must match
        /// the COM side's dispatch ID for this member.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610809344)]
        string GetProjectRelatedPath([In, MarshalAs(UnmanagedType.BStr)] string systemTag);

        /// <summary>
        /// Marshals the same way, with the next dispatch ID.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610809345)]
        string GetInstanceRelatedPath([In, MarshalAs(UnmanagedType.BStr)] string systemTag);
    }
}
