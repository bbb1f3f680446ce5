/*
 * Bridges generic remote invocation and the side-by-side transporter in both directions. For
 * outgoing calls, InvokeMethod and InvokeDispose serialize a request to XML, send it with its
 * assembly-qualified type name through the ISxSTransporter callback, and deserialize the reply.
 * For incoming calls, HandleRequest tests the request's runtime type against each known request
 * class in turn, forwards it to the local ISurrogateManager and wraps the outcome in the matching
 * response type. An unrecognized request throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Fdt.ClrExtension.Common.Common;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.Functions;
using Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation;

namespace Fdt.ClrExtension.Common.SxSUiControl
{
    internal class SxSUiSurrogateManagerServiceHost : IGenericInvocation
    {
        /// <summary>
        /// Transporter used for outgoing calls to the other side.
        /// </summary>
        private readonly ISxSTransporter _callback;

        /// <summary>
        /// Surrogate manager that carries out incoming requests on this side.
        /// </summary>
        private readonly ISurrogateManager _localService;

        public SxSUiSurrogateManagerServiceHost(ISxSTransporter callback, ISurrogateManager localService)
        {
            _callback = callback;

            _localService = localService;
        }

        #region IGenericInvocation Members

        public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            var request = new InvokeMethodRequest(target, method, parameterCarriers);

            var type = request.GetType();

            // The type name travels with the XML so that the receiver can choose the data contract
            // type to deserialize into, as SxSUiRpcManager.HandleRequest does.
            var assemblyType = type.AssemblyQualifiedName;

            var requestXml = DataContractHelper.Serialize(request);

            var responseXml = _callback.HandleRequest(requestXml, assemblyType);

            // The reply is read as an InvokeMethodResponse, and only its InvokeResult is passed
            // back.
            var response = DataContractHelper.Deserialize<InvokeMethodResponse>(responseXml);

            return response.InvokeResult;
        }

        public void InvokeDispose(ObjectReference target)
        {
            var request = new DisposeRequest
            {
                Target = target
            };

            var type = request.GetType();

            var assemblyType = type.AssemblyQualifiedName;

            var requestXml = DataContractHelper.Serialize(request);

            var responseXml = _callback.HandleRequest(requestXml, assemblyType);

            // The DisposeResponse carries nothing used here and is discarded. The call still waits
            // for the callback to return a reply.
            DataContractHelper.Deserialize<DisposeResponse>(responseXml);
        }

        #endregion

        public TransporterResponse HandleRequest(TransporterRequest request)
        {
            // Each check tests the runtime type with as, and the first match wins. Order therefore
            // matters only if one request class derives from another.
            var loadDtmUi = request as LoadDtmUiRequest;

            if (loadDtmUi != null)
            {
                var culture = new CultureInfo(loadDtmUi.UiCulture);

                // The requested UI culture is set on the current thread before the DTM UI is
                // loaded, and it stays set after this request returns.
                Thread.CurrentThread.CurrentUICulture = culture;

                var resolvedUi = LoadDtmUiRequest.Resolve(loadDtmUi);

                // The root path is passed by reference, and whatever LoadDtmUi leaves in it is
                // returned as ResolvedDtmRootPath.
                var root = loadDtmUi.DtmRootPath;

                var result = _localService.LoadDtmUi(ref root, loadDtmUi.AssemblyInfo, resolvedUi);

                var response = new LoadDtmUiResponse
                {
                    DtmUiReference = result,
                    ResolvedDtmRootPath = root
                };

                return response;
            }

            var initialize = request as InitializeRequest;

            if (initialize != null)
            {
                // Initialize returns nothing, so the response carries no data. It is returned only
                // if Initialize does not throw.
                var response = new InitializeResponse();

                _localService.Initialize(initialize.InteractionManagerConfiguration);

                return response;
            }

            var invokeMethod = request as InvokeMethodRequest;

            if (invokeMethod != null)
            {
                // Incoming method calls run on the local surrogate manager, and their InvokeResult
                // is returned unchanged.
                var result = _localService.InvokeMethod(invokeMethod.Target, invokeMethod.Method, invokeMethod.ParameterCarriers);

                var response = new InvokeMethodResponse()
                {
                    InvokeResult = result
                };

                return response;
            }

            var createHostWindow = request as CreateHostWindowRequest;

            if (createHostWindow != null)
            {
                // The window configuration, close request handler, UI function and status are
                // passed straight through, and the returned window reference goes back in the
                // response.
                var result = _localService.CreateHostWindow(createHostWindow.WindowConfiguration, createHostWindow.CloseRequestHandler, createHostWindow.DtmUiFunction, createHostWindow.UiStatus);

                var response = new CreateHostWindowResponse
                {
                    WindowReference = result
                };

                return response;
            }

            var showHostWindow = request as ShowHostWindowRequest;

            if (showHostWindow != null)
            {
                var windowHandle = _localService.ShowHostWindow(showHostWindow.WindowReference);

                var response = new ShowHostWindowResponse();

                // A zero handle leaves WindowHandle unset. A non-zero handle is widened to a
                // 64-bit value, so the same field works for 32-bit and 64-bit processes.
                if (windowHandle != IntPtr.Zero)
                {
                    response.WindowHandle = windowHandle.ToInt64();
                }

                return response;
            }

            var closeUi = request as CloseDtmUserInterfaceRequest;

            if (closeUi != null)
            {
                var response = new CloseDtmUserInterfaceResponse();

                // The response is built first, but it is returned only after CloseDtmUserInterface
                // completes without throwing.
                _localService.CloseDtmUserInterface(closeUi.WindowReference);

                return response;
            }

            var dispose = request as DisposeRequest;

            if (dispose != null)
            {
                // An exception from InvokeDispose leaves HandleRequest without producing a
                // DisposeResponse.
                _localService.InvokeDispose(dispose.Target);

                var response = new DisposeResponse();

                return response;
            }

            // Any request type not matched above ends here.
            throw new NotImplementedException();
        }
    }
}
