/*
 * Declares a dual COM event interface whose single callback receives a system tag as a BSTR
 * string.
 */
using System.Runtime.InteropServices;

namespace Jigfdt.Fdt100
{
	[Guid("EBC093F1-4F7A-4208-A209-C172E54AB185")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IDtmSingleInstanceDataAccessEvents
	{
		[DispId(0x00000001)]
		void OnInstanceItemListChanged([In, MarshalAs(UnmanagedType.BStr)] string systemTag);
	}
}
