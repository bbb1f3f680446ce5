/*
 * Lets a remote subscription callback be used locally as a SubscriptionCallback delegate.
 * CreateDelegate binds the private Callback, which forwards each TransactionResponse through
 * InvokeCallbackVoid.
 */
using System;

using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Communication;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// A surrogate for a remote <see cref="SubscriptionCallback" />.
   /// </summary>
   class SubscriptionCallbackProxy : CallbackProxyBase
   {
       public SubscriptionCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      public override Delegate CreateDelegate()
      {
         return new SubscriptionCallback(Callback);
      }

      /// <summary>
      /// Passes the response on unchanged as the single argument, typed by the generic argument
      /// TransactionResponse.
      /// </summary>
      private void Callback(TransactionResponse transactionResponse)
      {
         this.InvokeCallbackVoid<TransactionResponse>(transactionResponse);
      }
   }
}
