using System;
using System.Globalization;

using Fdt.ClrExtension.Common.Messages;
using Fdt.Deployment;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;

namespace Fdt.ClrExtension
{
    /// <summary>
    /// What the interaction manager asks of the CLR extension: an object loader for a runtime and
    /// platform.
    /// </summary>
    public interface IClrExtensionProxy
    {
        IObjectLoader GetObjectLoader(TargetCLR targetRuntimeVersion, TargetPlatform targetPlatform, string interactionManagerConfiguration);
    }

    /// <summary>
    /// Creates DTM objects in the side-by-side runtime and hosts their user interfaces.
    /// </summary>
    public interface IObjectLoader : IDisposable
    {
        IDtm CreateDtmProxy(ref string dtmRootPath, DynamicClassReference dtmRef);

        IDtmInfoBuilder CreateDtmInfoBuilderProxy(ref string dtmRootPath, DynamicClassReference dtmInfoRef);

        IDtmUiFunction CreateDtmUiFunctionProxy(ref string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo);

        IStaticFunction CreateStaticFunctionProxy(ref string dtmRootPath, DynamicClassReference staticFunctionRef);

        HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration, HostWindowCloseRequest closeRequestHandler, IDtmUiFunction dtmUiFunction, IUiStatusFacade uiStatus);

        void ShowHostWindow(HostWindowReference hostWindowReference);

        void CloseDtmUserInterface(HostWindowReference hostWindowReference);

        void ChangeCulture(CultureInfo culture);
    }

    /// <summary>
    /// The frame's host of DTM user interfaces: it is told the handle of each host window shown.
    /// </summary>
    public interface IUiHost
    {
        void HostWindowShown(HostWindowReference hostWindowReference, IntPtr windowHandle);
    }

    /// <summary>
    /// The frame's status of one DTM user interface, handed to the side-by-side runtime with its
    /// host window.
    /// </summary>
    public interface IUiStatusFacade
    {
    }

    /// <summary>
    /// Called when the user asks to close a host window.
    /// </summary>
    public delegate void HostWindowCloseRequest(HostWindowReference hostWindowReference);

    /// <summary>
    /// The side-by-side surrogate server, activated by ProgId.
    /// </summary>
    public interface ISxSComServer
    {
        void Start(string interactionManagerConfiguration, ISxSTransporter callback);

        string LoadUiControl(ref string dtmRootPath, string assemblyInfo, string uiFunctionInfo);
    }
}
