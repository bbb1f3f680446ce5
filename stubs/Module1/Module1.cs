// Module1: a stand-in for the native functions that GXW3CallCliDll calls, written for this project.
// The real ones are Windows' ole32 CoInitialize / CoUninitialize, which set up COM for the calling
// thread, and the C runtime's operator new, which allocates native memory. COM is not here: this
// stand-in only keeps the per-thread initialisation count (S_OK on the first CoInitialize of a
// thread, S_FALSE on a repeated one) and allocates the memory with Marshal.AllocHGlobal.
using System.Runtime.InteropServices;

public static unsafe class Module1
{
    [System.ThreadStatic]
    private static int s_iInitCount;

    public static int CoInitialize(int pvReserved)
    {
        s_iInitCount++;
        return (1 == s_iInitCount) ? 0 : 1;
    }

    public static void CoUninitialize()
    {
        if (0 < s_iInitCount)
        {
            s_iInitCount--;
        }
    }

    public static void* @new(uint cb)
    {
        return Marshal.AllocHGlobal((int)cb).ToPointer();
    }
}
