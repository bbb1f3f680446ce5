// Example: hosting a DTM user interface in the native ActiveX host SxSNativeHost2. The host is a
// registered Windows COM control; where COM is not there (Mono on Linux) creating it fails and the
// example says so.
using System;
using System.Runtime.InteropServices;
using Interop.SxSSupport;

class Program
{
    static int Main(string[] args)
    {
        string objectRefXml = args.Length > 0 ? args[0] : "<ObjectReference />";
        Console.WriteLine("coclass {0}, events {1}", typeof(SxSNativeHost2Class).GUID, typeof(_ISxSNativeHostEvents).GUID);
        try
        {
            SxSNativeHost2 host = new SxSNativeHost2();
            host.LoadUiControl(objectRefXml);
            Console.WriteLine("UI control loaded");
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("The native host could not be created (it needs Windows COM): {0}", e.GetType().Name);
            return 1;
        }
    }
}
