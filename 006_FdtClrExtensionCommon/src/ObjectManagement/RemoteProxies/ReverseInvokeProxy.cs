using System;
using System.Collections.Generic;

using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Lives beside one proxy and takes the calls back from the side that runs its asynchronous
   /// calls and raises its events: completion and progress go to the waiting async result proxy,
   /// events to the proxy's handlers.
   /// </summary>
   class ReverseInvokeProxy : IReverseInvokeProxy
   {
      readonly RemoteProxyBase _owner;
      readonly Dictionary<Guid, AsyncResultRemoteProxy> _asyncResults = new Dictionary<Guid, AsyncResultRemoteProxy>();

      public ReverseInvokeProxy(RemoteProxyBase owner)
      {
         _owner = owner;
      }

      public void AddAsyncResultProxy(AsyncResultRemoteProxy asyncResultProxy)
      {
         lock (_asyncResults)
         {
            _asyncResults.Add(asyncResultProxy.ObjectReference.Id, asyncResultProxy);
         }
      }

      /// <summary>
      /// A completed call is forgotten before its callback runs.
      /// </summary>
      public void InvokeAsyncCallback(Guid asyncInvokeId, Boolean isCompleted)
      {
         AsyncResultRemoteProxy asyncResult;
         lock (_asyncResults)
         {
            asyncResult = _asyncResults[asyncInvokeId];
            if (isCompleted)
            {
               _asyncResults.Remove(asyncInvokeId);
            }
         }
         asyncResult.Complete(isCompleted);
      }

      public void InvokeProgressCallback(Guid asyncInvokeId, ProgressInfo progressInfo)
      {
         AsyncResultRemoteProxy asyncResult;
         lock (_asyncResults)
         {
            asyncResult = _asyncResults[asyncInvokeId];
         }
         asyncResult.ReportProgress(progressInfo);
      }

      public void OnEventRaised(string eventName, object[] parameters)
      {
         _owner.RaiseEvent(eventName, parameters);
      }
   }
}
