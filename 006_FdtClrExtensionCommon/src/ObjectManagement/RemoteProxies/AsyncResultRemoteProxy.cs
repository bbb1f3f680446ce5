using System;
using System.Threading;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// The caller's IAsyncResult of a remote Begin call. It is handed back to the End call as a
   /// reference to the real IAsyncResult on the other side, and is completed through the reverse
   /// invoke proxy.
   /// </summary>
   class AsyncResultRemoteProxy : RemoteProxyBase, IAsyncResult
   {
      readonly ManualResetEvent _completedEvent = new ManualResetEvent(false);
      AsyncParameters _asyncParameters = new AsyncParameters();

      public AsyncResultRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      public void Configure(AsyncParameters asyncParameters)
      {
         _asyncParameters = asyncParameters;
      }

      public bool IsCompleted { get; private set; }

      public WaitHandle AsyncWaitHandle
      {
         get { return _completedEvent; }
      }

      public object AsyncState
      {
         get { return _asyncParameters.AsyncState; }
      }

      public bool CompletedSynchronously
      {
         get { return false; }
      }

      internal void Complete(bool isCompleted)
      {
         IsCompleted = isCompleted;
         _completedEvent.Set();
         if (_asyncParameters.Callback != null)
         {
            _asyncParameters.Callback(this);
         }
      }

      internal void ReportProgress(ProgressInfo progressInfo)
      {
         if (_asyncParameters.Progress != null)
         {
            _asyncParameters.Progress.DynamicInvoke(progressInfo, _asyncParameters.AsyncState);
         }
      }
   }
}

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal
{
   /// <summary>
   /// The caller's callbacks and state of one asynchronous call; they stay on the caller's side.
   /// </summary>
   class AsyncParameters
   {
      public Delegate Progress { get; set; }

      public AsyncCallback Callback { get; set; }

      public object AsyncState { get; set; }
   }
}
