/*
 * Stands in for a remote ISubscription object and turns subscription set-up and tear-down into
 * by-name asynchronous invocations through RemoteProxyBase. Each operation is a Begin call paired
 * with an End call of the matching name; no cancel step and no events are declared here.
 */
using System;

using System.Reflection.Emit;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.RequestMessages;
using Fdt.ClrExtension.Common.Messages.HandShakeMessages;
using Fdt.ClrExtension.Common.NetPipeCommunication;

using Fdt.Communication;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.KeepAliveManagement;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class SubscriptionRemoteProxy : RemoteProxyBase, ISubscription
    {
        IAsyncResult ISubscription.BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState)
        {
            // Unlike termination, initialization also passes the subscriptionCallback argument
            // next to progress to the base helper.
            return this.InvokeBeginAsyncMethod<SubscribeRequest>("BeginSubscriptionInitialization", request, progress, subscriptionCallback, callback, asyncState);
        }

        SubscribeResponse ISubscription.EndSubscriptionInitialization(IAsyncResult asyncResult)
        {
            return this.InvokeEndAsyncMethod<SubscribeResponse>("EndSubscriptionInitialization", asyncResult);
        }

        IAsyncResult ISubscription.BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<UnsubscribeRequest>("BeginSubscriptionTermination", request, progress, callback, asyncState);
        }

        /// <summary>
        /// The generic argument types the result as UnsubscribeResponse; asyncResult is the value
        /// returned by BeginSubscriptionTermination.
        /// </summary>
        UnsubscribeResponse ISubscription.EndSubscriptionTermination(IAsyncResult asyncResult)
        {
            return this.InvokeEndAsyncMethod<UnsubscribeResponse>("EndSubscriptionTermination", asyncResult);
        }

        public SubscriptionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {

        }
    }
}
