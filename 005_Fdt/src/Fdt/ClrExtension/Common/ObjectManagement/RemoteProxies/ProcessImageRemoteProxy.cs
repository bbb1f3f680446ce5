/*
 * Proxy for IProcessImage. The BusMasterInfo property, the Begin/Cancel/End pairs and
 * SetIOSignalInfo are forwarded by name to the remote object. The ProcessImageChanged event is
 * kept in a local delegate field under a lock: adding a handler calls CheckKeepAlive, and a
 * removal that leaves no handler calls CheckAllowCollection. RaiseEvent dispatches incoming
 * "ProcessImageChanged" notifications to that field through DoRaiseEvent and returns null for any
 * other name.
 */
using System;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.ProcessImage;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class ProcessImageRemoteProxy : RemoteProxyBase, IProcessImage
  {
    readonly object _eventHandlerLock = new object();
    /// <summary>
    /// Null when no handler is subscribed; RaiseEvent and EventsIsRegisted both read it.
    /// </summary>
    ProcessImageChangedEventHandler _processImageChanged;

    public ProcessImageRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }


    #region IProcessImage Members

    event ProcessImageChangedEventHandler IProcessImage.ProcessImageChanged
    {
      add
      {
        lock (_eventHandlerLock)
        {
          _processImageChanged += value;
          // Runs after every add while the lock is still held.
          CheckKeepAlive();
        }
      }

      remove
      {
        lock (_eventHandlerLock)
        {
          _processImageChanged -= value;

          // Also reached when the field was already null, because removing from null leaves it
          // null.
          if (_processImageChanged == null)
            CheckAllowCollection();
        }
      }
    }

    FdtList<BusMasterInfo> IProcessImage.BusMasterInfo
    {
      get { return InvokePropertyGet<FdtList<BusMasterInfo>>("BusMasterInfo"); }
      // The setter passes the whole list to InvokePropertySet; the getter fetches a list through
      // its own call.
      set { InvokePropertySet("BusMasterInfo", value); }
    }

    IAsyncResult IProcessImage.BeginGetProcessImageInfo(string masterId, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginGetProcessImageInfo", masterId, progress, callback, asyncState);
    }

    void IProcessImage.CancelGetProcessImageInfo(IAsyncResult asyncResult)
    {
      // Takes the IAsyncResult returned by BeginGetProcessImageInfo and goes through a helper
      // separate from the End path.
      InvokeCancelAsyncMethod("CancelGetProcessImageInfo", asyncResult);
    }

    ProcessImageInfo IProcessImage.EndGetProcessImageInfo(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<ProcessImageInfo>("EndGetProcessImageInfo", asyncResult);
    }

    IAsyncResult IProcessImage.BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // masterId and the description come before the progress delegate, callback and state, in
      // interface order.
      return InvokeBeginAsyncMethod("BeginSetProcessImageInfo", masterId, processImageDescription, progress, callback, asyncState);
    }

    void IProcessImage.EndSetProcessImageInfo(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndSetProcessImageInfo", asyncResult);
    }

    void IProcessImage.SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked)
    {
      InvokeSynchroneousMethodVoid("SetIOSignalInfo", id, frameApplicationTag, isLocked);
    }

    #endregion

    /// <summary>
    /// Only "ProcessImageChanged" is handled; a name such as "OnlineStateChanged" returns null
    /// here.
    /// </summary>
    internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
    {
      MulticastDelegate ev;

      switch (eventName)
      {
        case "ProcessImageChanged":
          ev = _processImageChanged;
          break;
        default:
          return null;
      }

      return DoRaiseEvent(ev, parameters);
    }

    /// <summary>
    /// Reports whether ProcessImageChanged has at least one handler.
    /// </summary>
    protected override bool EventsIsRegisted()
    {
      return _processImageChanged != null;
    }
  }
}
