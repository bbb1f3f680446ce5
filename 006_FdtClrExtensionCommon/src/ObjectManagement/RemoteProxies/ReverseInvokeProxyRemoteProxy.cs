using System;
using System.Linq;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Instances of this class represent ReverseInvokeProxy implementations that are state less, i.e.
   /// all requests are forwarded to the remote instance.
   /// </summary>
   class ReverseInvokeProxyRemoteProxy : RemoteProxyBase, IReverseInvokeProxy
   {
        public ReverseInvokeProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      #region IReverseInvokeProxy

      /// <summary>
      /// Used to invoke an async callback other application domain.
      /// </summary>
      public void InvokeAsyncCallback(Guid asyncInvokeId, Boolean isCompleted)
      {
         InvokeSynchroneousMethodVoid<Guid, Boolean>("InvokeAsyncCallback", asyncInvokeId, isCompleted);
      }

      
      /// <summary>
      /// Used to invoke a progress callback other application domain.
      /// </summary>
      public void InvokeProgressCallback(Guid asyncInvokeId, ProgressInfo progressInfo)
      {
         InvokeSynchroneousMethodVoid<Guid, ProgressInfo>("InvokeProgressCallback", asyncInvokeId, progressInfo);
      }


      /// <summary>
      /// Sent as a MethodType.Event call named after the event. Each parameter is wrapped in order,
      /// and null parameters send a null carrier array rather than an empty one.
      /// </summary>
      void IReverseInvokeProxy.OnEventRaised(string eventName, object[] parameters)
      {
         var methodReference = new MethodReference(MethodType.Event, eventName);

         ParameterCarrier[] carriers = null;
         if (parameters != null)
         {
            carriers = parameters.Select(p => ParameterCarrier.Create(p)).ToArray();
         }
         RemoteInvocation.InvokeMethod(ObjectReference, methodReference, carriers);
      }

      #endregion

   }
}
