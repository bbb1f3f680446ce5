using System;

using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Fdt.Dtm.Ui;

namespace Clr2SxSUiProxy.SxSProxy
{
    /// <summary>
    /// One host window of a DTM user interface that lives in the side-by-side runtime: the window
    /// is created and shown there, through the channel of the UI function's proxy.
    /// </summary>
    internal class SxSUiFunction
    {
        readonly IUiHost _uiHost;
        readonly IDtmUiFunction _dtmUiFunction;
        readonly IUiStatusFacade _uiStatus;
        CallbackImpl _channel;

        public SxSUiFunction(IUiHost uiHost, IDtmUiFunction dtmUiFunction, IUiStatusFacade uiStatus)
        {
            _uiHost = uiHost;
            _dtmUiFunction = dtmUiFunction;
            _uiStatus = uiStatus;
        }

        public HostWindowReference Id { get; private set; }

        /// <summary>
        /// The close request handler and the status travel as references into this side's table.
        /// </summary>
        public void Create(HostWindowConfiguration hostWindowConfiguration, HostWindowCloseRequest closeRequestHandler)
        {
            var proxy = (RemoteProxyBase)_dtmUiFunction;
            _channel = (CallbackImpl)proxy.RemoteInvocation;
            var closeRef = closeRequestHandler == null ? null : proxy.ManagedObjectTable.AddLocalObject(closeRequestHandler);
            var statusRef = _uiStatus == null ? null : proxy.ManagedObjectTable.AddLocalObject(_uiStatus);
            Id = _channel.CreateHostWindow(hostWindowConfiguration, closeRef, proxy.ObjectReference, statusRef);
        }

        public void Show()
        {
            IntPtr windowHandle = _channel.ShowHostWindow(Id);
            if (_uiHost != null)
            {
                _uiHost.HostWindowShown(Id, windowHandle);
            }
        }

        public void Close()
        {
            _channel.CloseDtmUserInterface(Id);
        }
    }
}
