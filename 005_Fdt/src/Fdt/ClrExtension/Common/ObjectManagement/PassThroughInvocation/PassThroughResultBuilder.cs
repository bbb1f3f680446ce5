/*
 * Turns an InvokeResult from a target DTM into a PassThroughResult and registers a proxy in the
 * ManagedObjectTable for each object reference the result carries. Build checks the return value
 * first and then each by-ref parameter in order. It gathers an IntermediateProxyInfo for every
 * carrier that is an object reference, passes the list to the result, and empties it for the next
 * call.
 */
using System.Collections.Generic;

using Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.PassThroughInvocation;

using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;


namespace Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    internal class PassThroughResultBuilder
    {
        private readonly ManagedObjectTable _mot;
        /// <summary>
        /// Filled during one Build and cleared at its end; this is the only state the builder keeps
        /// between calls.
        /// </summary>
        private readonly List<IntermediateProxyInfo> _proxies;

        public PassThroughResultBuilder(ManagedObjectTable mot)
        {
            _mot = mot;
            _proxies = new List<IntermediateProxyInfo>();
        }
        /// <summary>
        /// Builds <see cref="PassThroughResult"/> from <see cref="InvokeResult"/>.
        /// </summary>
        /// <param name="invokeResult">Invoke result box which comes from target DTM.</param>
        public PassThroughResult Build(InvokeResult invokeResult)
        {
            HandleReturnValue(invokeResult.ReturnValue);
            HandleReferenceParameters(invokeResult.ByRefParameters);

            var passThroughResult = new PassThroughResult(invokeResult, _proxies);

            _proxies.Clear();

            return passThroughResult;
        }


        /// <summary>
        /// Only non-null carriers flagged as object references get a proxy; plain values pass
        /// through unchanged.
        /// </summary>
        private static bool NeedIntermediateProxy(ParameterCarrier returnValue)
        {
            return returnValue != null && returnValue.IsObjectReference; 
        }

        private void HandleReturnValue(ParameterCarrier returnValue)
        {
            if (NeedIntermediateProxy(returnValue))
            {
                CreateIntermediateProxy(returnValue);
            }
        }

        /// <summary>
        /// A null sequence means there are no by-ref parameters; each one that is present is
        /// handled exactly like a return value.
        /// </summary>
        private void HandleReferenceParameters(IEnumerable<ParameterCarrier> referenceParameters)
        {
            if (referenceParameters != null)
            {
                foreach (var parameter in referenceParameters)
                {
                    HandleReturnValue(parameter);
                }
            }
        }

        private void CreateIntermediateProxy(ParameterCarrier returnValue)
        {
            var objectReference = returnValue.ResolveObjectReference();
            // The table supplies the proxy object that is recorded next to its reference.
            var intermediateProxy = _mot.GetOrAddRemoteObject(objectReference);

            AddIntermediateProxy(objectReference, intermediateProxy);
        }

        private void AddIntermediateProxy(ObjectReference objectReference, object proxy)
        {
            var proxyInfo = new IntermediateProxyInfo(objectReference, proxy);
            _proxies.Add(proxyInfo);
        }
    }
}
