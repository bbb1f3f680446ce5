/*
 * Implements IPorts for a port collection on the other side of the remote invocation channel,
 * using the Begin/End async pattern. BeginGetPortInfo starts a remote call with the caller's
 * callback and state. EndGetPortInfo must later be given the IAsyncResult that Begin returned in
 * order to obtain the PortInfo.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.Network;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class PortsRemoteProxy : RemoteProxyBase, IPorts
    {
        public PortsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IAsyncResult IPorts.BeginGetPortInfo(AsyncCallback callback, System.Object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetPortInfo", callback, asyncState);
        }

        PortInfo IPorts.EndGetPortInfo(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<PortInfo>("EndGetPortInfo", asyncResult);
        }
    }
}
