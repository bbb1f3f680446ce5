/*
 * Registers the intermediate proxies carried by a pass-through result in the managed object table
 * given to the constructor. Hanlde walks the result's IntermediateProxies and adds each entry's
 * RemoteProxy to the table under that entry's ObjectReference.
 */
using System.Collections.Generic;
using Fdt.ClrExtension.Common.Messages.PassThroughInvocation;

namespace Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    internal class PassThroughResultHandler
    {
        private readonly ManagedObjectTable _mot;

        public PassThroughResultHandler(ManagedObjectTable mot)
        {
            _mot = mot;
        }

        public void Hanlde(PassThroughResult passThroughResult)
        {
            RegistIntermediateProixes(passThroughResult.IntermediateProxies);
        }

        private void RegistIntermediateProixes(IEnumerable<IntermediateProxyInfo> referenceParameters)
        {
            // A null list is skipped, so a result with no intermediate proxies registers nothing.
            if (referenceParameters != null)
            {
                foreach (var referenceParameter in referenceParameters)
                {
                    RegistIntermediateProixy(referenceParameter);
                }
            }
        }

        private void RegistIntermediateProixy(IntermediateProxyInfo returnValue)
        {
            // Entries without a RemoteProxy are ignored rather than added.
            if (returnValue.RemoteProxy != null)
            {
                _mot.AddLocalObject(returnValue.RemoteProxy, returnValue.ObjectReference);
            }
        }
    }
}
