/*
 * Lets a remote close-request handler be used locally as a CloseMeRequestHandler delegate.
 * CreateDelegate binds the private Callback, and each call of that delegate goes through the base
 * class's InvokeCallbackVoid with no arguments.
 */
using System;

using Fdt.Dtm.Ui;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// A surrogate for a remote <see cref="CloseMeRequestHandler" />.
   /// </summary>
   class CloseMeRequestHandlerProxy : CallbackProxyBase
   {
        public CloseMeRequestHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      public override Delegate CreateDelegate()
      {
         return new CloseMeRequestHandler(Callback);
      }

      private void Callback()
      {
         this.InvokeCallbackVoid();
      }
   }
}
