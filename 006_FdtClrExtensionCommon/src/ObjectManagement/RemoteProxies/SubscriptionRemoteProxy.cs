/*
 * Exposes ISubscription over a remote instance without keeping local state. Each Begin method
 * passes the interface method's name, request, progress, any subscription callback, completion
 * callback and state to InvokeBeginAsyncMethod. Each End method hands its IAsyncResult to
 * InvokeEndAsyncMethod, which yields the typed response. An End call takes the IAsyncResult
 * returned by its matching Begin call.
 */
using System;

using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Communication;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Instances of this class represent Subscription implementations that are state less, i.e.
   /// all requests are forwarded to the remote instance.
   /// </summary>
   class SubscriptionRemoteProxy : RemoteProxyBase, ISubscription
   {
      public SubscriptionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      #region ISubscription

      /// <summary>
      /// The subscription callback sits between progress and completion callback, following the
      /// interface order; only initialization carries one.
      /// </summary>
      IAsyncResult ISubscription.BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState)
      {
         return InvokeBeginAsyncMethod<SubscribeRequest>("BeginSubscriptionInitialization", request, progress, subscriptionCallback, callback, asyncState);
      }


      SubscribeResponse ISubscription.EndSubscriptionInitialization(IAsyncResult asyncResult)
      {
         return InvokeEndAsyncMethod<SubscribeResponse>("EndSubscriptionInitialization", asyncResult);
      }


      /// <summary>
      /// Termination has no subscription callback, so the base receives one argument fewer.
      /// </summary>
      IAsyncResult ISubscription.BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
      {
         return InvokeBeginAsyncMethod<UnsubscribeRequest>("BeginSubscriptionTermination", request, progress, callback, asyncState);
      }


      UnsubscribeResponse ISubscription.EndSubscriptionTermination(IAsyncResult asyncResult)
      {
         return InvokeEndAsyncMethod<UnsubscribeResponse>("EndSubscriptionTermination", asyncResult);
      }

      #endregion

   }


}
