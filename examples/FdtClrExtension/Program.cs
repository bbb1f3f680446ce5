using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Clr2SxSUiProxy.SxSProxy;
using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Messages;
using Fdt.Deployment;

namespace FdtClrExtension.Example
{
    /// <summary>
    /// Plays the FDT frame: gets the CLR extension's object loader, loads the DTM user interface
    /// (DeviceUi) through it, creates and shows its host window, changes the culture and closes it.
    /// Usage: FdtClrExtension.Example.exe [seconds to show the window, default 5]
    /// </summary>
    class Program : IUiHost
    {
        public void HostWindowShown(HostWindowReference hostWindowReference, IntPtr windowHandle)
        {
            Console.WriteLine("Host window {0} shown, handle 0x{1:X}.", hostWindowReference.Reference, windowHandle.ToInt64());
        }

        static void Main(string[] args)
        {
            // A non-numeric argument makes int.Parse throw; zero or a negative number skips
            // pumping, so the window is closed almost as soon as it is shown.
            int seconds = args.Length > 0 ? int.Parse(args[0]) : 5;
            // This Program instance is the IUiHost that receives HostWindowShown; the loader is
            // disposed only after the window has been closed below.
            using (IObjectLoader loader = new SxSUiExtensionProxy(new Program()).GetObjectLoader(TargetCLR.Clr4, TargetPlatform.AnyCpu, null))
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                // root goes in by ref and is printed afterwards, so the directory shown is
                // whatever the loader left in it.
                var ui = loader.CreateDtmUiFunctionProxy(ref root,
                    new AssemblyInfo { Path = "FdtClrExtension.Example.exe", Name = "FdtClrExtension.Example" },
                    new UiControlFunctionInfo { ClassName = typeof(DeviceUi).FullName });
                Console.WriteLine("DTM user interface loaded from {0}: {1}", root, ui.GetType().Name);

                // The callback only reports a close request; the window is closed by
                // CloseDtmUserInterface further down.
                var window = loader.CreateHostWindow(new HostWindowConfiguration(),
                    reference => Console.WriteLine("The user asks to close host window {0}.", reference.Reference), ui, null);
                loader.ShowHostWindow(window);
                // Messages must be pumped for the window to paint and respond while the example
                // waits.
                Pump(seconds);

                loader.ChangeCulture(new CultureInfo("de-DE"));
                Console.WriteLine("UI culture changed to {0}.", Thread.CurrentThread.CurrentUICulture.Name);

                loader.CloseDtmUserInterface(window);
                Console.WriteLine("Host window closed.");
            }
        }

        /// <summary>
        /// Runs DoEvents every 50 ms on the calling thread until the deadline passes.
        /// </summary>
        static void Pump(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
