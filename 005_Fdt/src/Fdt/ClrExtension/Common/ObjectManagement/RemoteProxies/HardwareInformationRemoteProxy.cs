using System;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  /// <summary>
  /// Proxy for a remote IHardwareInformation; the scan is asynchronous and can be cancelled.
  /// </summary>
  class HardwareInformationRemoteProxy : RemoteProxyBase, IHardwareInformation
  {
    public HardwareInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IHardwareInformation Members

    IAsyncResult IHardwareInformation.BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // protocolId selects which protocol the remote side scans; progress is reported untyped.
      return InvokeBeginAsyncMethod("BeginHardwareScan", protocolId, progress, callback, asyncState);
    }

    void IHardwareInformation.CancelHardwareScan(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelHardwareScan", asyncResult);
    }

    DeviceScanInfo IHardwareInformation.EndHardwareScan(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<DeviceScanInfo>("EndHardwareScan", asyncResult);
    }

    #endregion
  }
}
