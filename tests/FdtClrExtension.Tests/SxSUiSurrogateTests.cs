using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Clr2SxSUiProxy.SxSProxy;
using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.SxSUiControl;
using Fdt.ClrExtension.Exceptions;
using Fdt.Deployment;
using Fdt.Dtm.Ui;
using Xunit;

namespace FdtClrExtension.Tests
{
    /// <summary>A small Windows Forms DTM user interface.</summary>
    public class DemoUi : UserControl, IDtmUiFunctionNonModal
    {
        /// <summary>
        /// Captured at construction, so it shows the UI culture in force when the surrogate created
        /// the control.
        /// </summary>
        public readonly string CreatedInCulture = Thread.CurrentThread.CurrentUICulture.Name;

        public DemoUi()
        {
            // The host-window test expects this exact size.
            Size = new System.Drawing.Size(200, 80);
            Controls.Add(new Label { Text = "Device parameters", Dock = DockStyle.Fill });
        }
    }

    /// <summary>
    /// The frame side's object loader starts the surrogate through its ProgId and hosts a DTM user
    /// interface in it; both run in this process (needs an X display, e.g. Xvfb on DISPLAY=:99).
    /// </summary>
    public class SxSUiSurrogateTests : IUiHost, IDisposable
    {
        readonly IObjectLoader _loader;
        IntPtr _shownHandle;

        public SxSUiSurrogateTests()
        {
            // `this` is the IUiHost that receives HostWindowShown.
            _loader = new SxSUiExtensionProxy(this).GetObjectLoader(TargetCLR.Clr4, TargetPlatform.AnyCpu, null);
        }

        /// <summary>
        /// Keeps the handle of the last window shown. Tests read it right after ShowHostWindow.
        /// </summary>
        public void HostWindowShown(HostWindowReference hostWindowReference, IntPtr windowHandle) => _shownHandle = windowHandle;

        public void Dispose() => _loader.Dispose();

        IDtmUiFunction LoadUi(string className = "FdtClrExtension.Tests.DemoUi")
        {
            string root = ".";
            return _loader.CreateDtmUiFunctionProxy(ref root, new AssemblyInfo { Name = "FdtClrExtension.Tests" }, new UiControlFunctionInfo { ClassName = className });
        }

        /// <summary>
        /// Walks host form → SxSActiveX → DemoUi. Single throws unless there is exactly one at each
        /// step.
        /// </summary>
        static DemoUi ShownUi(IntPtr handle) => Control.FromHandle(handle).Controls.OfType<SxSActiveX>().Single().Controls.OfType<DemoUi>().Single();

        [Fact]
        public void SurrogateStartsThroughItsProgId()
        {
            LoadUi();

            Assert.NotNull(SxSUiRpcManager.GetInstance().SurrogateManager);
            // An unknown ProgId fails with an ApplicationException that names it.
            var e = Assert.Throws<ApplicationException>(() => { string root = "."; new SxSUiAppDomain("No.Such.Server", null).LoadDtmUi(ref root, null, null); });
            Assert.Contains("No.Such.Server", e.Message);
        }

        [Fact]
        public void LoadedUiComesBackAsProxy()
        {
            var ui = LoadUi();

            Assert.IsAssignableFrom<IDtmUiFunctionNonModal>(ui);
            Assert.IsNotType<DemoUi>(ui);
            // Exactly one real DemoUi sits in the surrogate's table. The caller holds a proxy.
            Assert.Single(SxSUiRpcManager.GetInstance().ObjectTable.GetAllObjects(), o => o.GetObject() is DemoUi);
        }

        [Fact]
        public void ShowHostWindowGivesTheWindowHandle()
        {
            var window = _loader.CreateHostWindow(new HostWindowConfiguration(), null, LoadUi(), null);

            _loader.ShowHostWindow(window);

            var form = (Form)Control.FromHandle(_shownHandle);
            Assert.True(form.Visible);
            Assert.Equal(new System.Drawing.Size(200, 80), ShownUi(_shownHandle).Size);
        }

        [Fact]
        public void ClosingByTheUserCallsTheFrameThroughInvokeMethod()
        {
            HostWindowReference requested = null;
            var window = _loader.CreateHostWindow(new HostWindowConfiguration(), r => requested = r, LoadUi(), null);
            _loader.ShowHostWindow(window);

            ((Form)Control.FromHandle(_shownHandle)).Close();

            Assert.Equal(window.Reference, requested.Reference);
            // A user close only notifies the frame. The window stays up until the frame closes it.
            Assert.True(Control.FromHandle(_shownHandle).Visible);
        }

        [Fact]
        public void CloseDtmUserInterfaceClosesTheWindow()
        {
            var window = _loader.CreateHostWindow(new HostWindowConfiguration(), null, LoadUi(), null);
            _loader.ShowHostWindow(window);
            var form = Control.FromHandle(_shownHandle);

            _loader.CloseDtmUserInterface(window);

            Assert.True(form.IsDisposed);
            // An unknown window reference throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => _loader.CloseDtmUserInterface(new HostWindowReference()));
        }

        [Fact]
        public void ChangedCultureReachesTheNextUi()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The culture applies to UIs created after the change.
                _loader.ChangeCulture(new CultureInfo("de-DE"));
                _loader.ShowHostWindow(_loader.CreateHostWindow(new HostWindowConfiguration(), null, LoadUi(), null));

                Assert.Equal("de-DE", ShownUi(_shownHandle).CreatedInCulture);
            }
            finally
            {
                // Restored, because later tests run on this thread.
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void UnknownUiClassComesBackAsException()
        {
            var e = Assert.Throws<ClrExtensionException>(() => LoadUi("FdtClrExtension.Tests.NoSuchUi"));

            Assert.Contains("Class Name: FdtClrExtension.Tests.NoSuchUi", e.Message);
        }
    }
}
