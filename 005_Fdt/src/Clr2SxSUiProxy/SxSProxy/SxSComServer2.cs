/*
 * Bridges a host to a side-by-side UI surrogate by exchanging typed requests as serialized XML
 * strings and answering calls that come back the other way. SxSUiExtensionProxy hands out an
 * SxSUiObjectLoader bound to a fixed surrogate name and the stored UI host. CallbackImpl works in
 * both directions. Its outgoing methods fill in a request, serialize it together with its
 * assembly-qualified type name, pass both to an ISxSTransporter and deserialize the reply. Its
 * public HandleRequest does the reverse for incoming requests, routing method invocations and
 * disposals to a wrapped IGenericInvocation. Both sides depend on the same string contract, so
 * every request and response type must round-trip through DataContractHelper.
 */
using System;
using System.Threading;
using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Clr2SxSUiProxy.SxSProxy
{
    /// <summary>
    /// Every loader it returns names the same surrogate, whatever runtime version and platform are
    /// requested.
    /// </summary>
    public class SxSUiExtensionProxy : IClrExtensionProxy
    {
        private readonly IUiHost _uiHiHost;

        /// <summary>
        /// The stored host is handed unchanged to each loader created by GetObjectLoader.
        /// </summary>
        public SxSUiExtensionProxy(IUiHost uiHiHost)
        {
            _uiHiHost = uiHiHost;
        }

        public IObjectLoader GetObjectLoader(Fdt.Deployment.TargetCLR targetRuntimeVersion,
                                             Fdt.Deployment.TargetPlatform targetPlatform,
                                             string interactionManagerConfiguration)
        {
            // Only the interaction manager configuration and the UI host vary between loaders; the
            // surrogate name is fixed.
            return new SxSUiObjectLoader("Clr4SxSUiSurrogate.SxSComServer2",
                                         interactionManagerConfiguration, _uiHiHost);
        }
    }

    /// <summary>
    /// Because it derives from MarshalByRefObject, remoting across an application domain boundary
    /// passes a proxy to this instance rather than a serialized copy.
    /// </summary>
    internal class CallbackImpl : MarshalByRefObject, ISxSTransporter, IGenericInvocation, IDisposable
    {
        /// <summary>
        /// Receives calls that arrive from the remote end through the public HandleRequest.
        /// </summary>
        private readonly IGenericInvocation _callback;
        /// <summary>
        /// Carries every outgoing request produced by ExecuteSynchroneousRequest.
        /// </summary>
        private readonly ISxSTransporter _transporter;

        public CallbackImpl(IGenericInvocation callback, ISxSTransporter transporter)
        {
            _callback = callback;
            _transporter = transporter;
        }

        void IGenericInvocation.InvokeDispose(ObjectReference target)
        {
            var request = new DisposeRequest
            {
                Target = target
            };
            // The DisposeResponse is discarded, but the call still blocks until the transporter
            // returns a reply.
            ExecuteSynchroneousRequest<DisposeRequest, DisposeResponse>(request);
        }

        InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method,
                                                     System.Collections.Generic.IEnumerable<ParameterCarrier>
                                                         parameterCarriers)
        {
            var request = new InvokeMethodRequest(target, method, parameterCarriers);
            InvokeMethodResponse response = ExecuteSynchroneousRequest<InvokeMethodRequest, InvokeMethodResponse>(request);
            return response.InvokeResult;
        }

        /// <summary>
        /// Sends the configuration string to the remote end and waits for its reply before
        /// returning.
        /// </summary>
        public void Initialize(string interactionManagerConfiguration)
        {
            var request = new InitializeRequest();
            request.InteractionManagerConfiguration = interactionManagerConfiguration;
            // initialize the remote end 
            ExecuteSynchroneousRequest<InitializeRequest, InitializeResponse>(request);
        }

        public ObjectReference LoadDtm(string dtmRootPath, Fdt.Dtm.DynamicClassReference dtmRef)
        {
            var request = new LoadDtmRequest();
            request.DtmRootPath = dtmRootPath;
            request.DtmRef = dtmRef;
            // Sends the calling thread's UI culture name, for example "de-DE", along with the
            // request so the remote end receives it.
            request.UiCulture = Thread.CurrentThread.CurrentUICulture.Name;
            var response = ExecuteSynchroneousRequest<LoadDtmRequest, LoadDtmResponse>(request);
            return response.DtmReference;
        }

        public ObjectReference LoadDtmUi(string dtmRootPath, Fdt.Deployment.AssemblyInfo assemblyInfo,
                                         Fdt.Deployment.UiFunctionInfo uiFunctionInfo)
        {
            // The factory method fills in the request from the root path, UI function and assembly
            // information.
            LoadDtmUiRequest request = LoadDtmUiRequest.Create(dtmRootPath, uiFunctionInfo, assemblyInfo);
            LoadDtmUiResponse response = ExecuteSynchroneousRequest<LoadDtmUiRequest, LoadDtmUiResponse>(request);
            return response.DtmUiReference;
        }

        public ObjectReference LoadDtmInfoBuilder(string dtmRootPath,
                                                  Fdt.Dtm.DynamicClassReference dtmInfoRef)
        {
            var request = new LoadDtmInfoBuilderRequest();
            request.DtmRootPath = dtmRootPath;
            request.DtmInfoRef = dtmInfoRef;
            var response = ExecuteSynchroneousRequest<LoadDtmInfoBuilderRequest, LoadDtmInfoBuilderResponse>(request);
            return response.DtmInfoReference;
        }

        public HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration,
                                                    ObjectReference closeRequestHandler,
                                                    ObjectReference dtmUiFunctionRef, ObjectReference uiStatusRef)
        {
            // The three object references let the remote end refer back to objects on this side
            // when it builds the window.
            var request = new CreateHostWindowRequest();
            request.WindowConfiguration = hostWindowConfiguration;
            request.CloseRequestHandler = closeRequestHandler;
            request.DtmUiFunction = dtmUiFunctionRef;
            request.UiStatus = uiStatusRef;

            var response = ExecuteSynchroneousRequest<CreateHostWindowRequest, CreateHostWindowResponse>(request);

            return response.WindowReference;
        }

        public IntPtr ShowHostWindow(HostWindowReference hostWindowReference)
        {
            var request = new ShowHostWindowRequest();
            request.WindowReference = hostWindowReference;
            var response = ExecuteSynchroneousRequest<ShowHostWindowRequest, ShowHostWindowResponse>(request);
            // A missing handle becomes IntPtr.Zero; a handle value of 0x1A2B becomes an IntPtr
            // holding 0x1A2B.
            return response.WindowHandle.HasValue ? new IntPtr(response.WindowHandle.Value) : IntPtr.Zero;
        }

        public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
        {
            var request = new CloseDtmUserInterfaceRequest();
            request.WindowReference = hostWindowReference;
            ExecuteSynchroneousRequest<CloseDtmUserInterfaceRequest, CloseDtmUserInterfaceResponse>(request);
        }

        /// <summary>
        /// Each outgoing call is a blocking round trip: serialize, hand to the transporter, then
        /// deserialize the returned XML as TResponse.
        /// </summary>
        private TResponse ExecuteSynchroneousRequest<TRequest, TResponse>(TRequest request) where TRequest :
            TransporterRequest where TResponse : TransporterResponse
        {
            // call the remote method and wait for response.
            // type parametrized call with serialization roundtrips
            string requestType = request.GetType().AssemblyQualifiedName;
            // The type name comes from the runtime type of the request, so the receiver can
            // rebuild the exact request class rather than the base type.
            string requestXml = Fdt.ClrExtension.Common.Common.DataContractHelper.Serialize(request);

            string responseXml = _transporter.HandleRequest(requestXml, requestType);
            TResponse response = Fdt.ClrExtension.Common.Common.DataContractHelper.Deserialize<TResponse>(responseXml);
            return response;
        }

        /// <summary>
        /// Only InvokeMethodRequest and DisposeRequest are answered. Any other request type raises
        /// NotSupportedException, which reaches whoever called the public HandleRequest.
        /// </summary>
        private TransporterResponse HandleRequest(TransporterRequest request)
        {
            var request1 = request as InvokeMethodRequest;
            if (request1 != null)
            {
                // Forwards the target, method and parameters unchanged and wraps the result in a
                // response for the return trip.
                InvokeResult invokeResult = _callback.InvokeMethod(request1.Target, request1.Method,
                                                                   request1.ParameterCarriers);
                var result = new InvokeMethodResponse();
                result.InvokeResult = invokeResult;
                return result;
            }
            var request2 = request as DisposeRequest;
            if (request2 != null)
            {
                _callback.InvokeDispose(request2.Target);
                var result = new DisposeResponse();
                return result;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Mirrors ExecuteSynchroneousRequest on the receiving side: it rebuilds the request from
        /// the type name and XML, dispatches it, and returns the serialized response.
        /// </summary>
        public string HandleRequest(string requestXml, string type)
        {
            // Type.GetType resolves the assembly-qualified name and returns null when the type
            // cannot be found.
            Type requestType = Type.GetType(type);
            var request = Fdt.ClrExtension.Common.Common.DataContractHelper.Deserialize<TransporterRequest>(requestType, requestXml);
            
            TransporterResponse response = HandleRequest(request);

            string result = Fdt.ClrExtension.Common.Common.DataContractHelper.Serialize(response);
            return result;
        }

        /// <summary>
        /// Has an empty body; the wrapped callback and transporter are not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
