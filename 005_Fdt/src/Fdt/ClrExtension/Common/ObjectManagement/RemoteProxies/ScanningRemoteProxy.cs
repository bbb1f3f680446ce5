/*
 * Proxy for IScanning that forwards a scan request to the remote object by name as Begin, Cancel
 * and End calls, with a progress callback typed to the list of scan results.
 */
using System;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Communication;
using Fdt.Dtm;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class ScanningRemoteProxy : RemoteProxyBase, IScanning
  {
    public ScanningRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IScanning Members

    IAsyncResult IScanning.BeginScanRequest(ScanRequest request, ProgressCallback<FdtList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState)
    {
      // The type arguments are the progress payload type, FdtList<DeviceScanInfo>, and the request
      // type; this is the generic form, unlike the untyped ProgressCallback used by the other
      // proxies.
      return InvokeBeginAsyncMethod<FdtList<DeviceScanInfo>, ScanRequest>("BeginScanRequest", request, progress, callback, asyncState);
    }

    void IScanning.CancelScanRequest(IAsyncResult asyncResult)
    {
      // Takes the IAsyncResult that BeginScanRequest returned.
      InvokeCancelAsyncMethod("CancelScanRequest", asyncResult);
    }

    FdtList<DeviceScanInfo> IScanning.EndScanRequest(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<FdtList<DeviceScanInfo>>("EndScanRequest", asyncResult);
    }

    #endregion
  }
}
