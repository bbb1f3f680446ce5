/*
 * Proxy for IDeviceCustomConfiguration that exposes the Begin/End pairs of ICustomConfiguration
 * and forwards each call to the remote object by method name. A caller starts an operation with a
 * Begin method and passes the returned IAsyncResult to the matching End method.
 */
using System;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.DataAccess;
using Fdt.Frame;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DeviceCustomConfigurationRemoteProxy : RemoteProxyBase, IDeviceCustomConfiguration
  {
    public DeviceCustomConfigurationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IDeviceCustomConfiguration and ICustomConfiguration Members

    IAsyncResult ICustomConfiguration.BeginGetAllDataInfo(AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginGetAllDataInfo", callback, asyncState);
    }

    DataInfo ICustomConfiguration.EndGetAllDataInfo(IAsyncResult asyncResult)
    {
      // The generic argument sets the type the End result is returned as.
      return InvokeEndAsyncMethod<DataInfo>("EndGetAllDataInfo", asyncResult);
    }

    IAsyncResult ICustomConfiguration.BeginEnableParameters(FdtList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState)
    {
      // The id list goes ahead of the callback and state, in the interface's parameter order.
      return InvokeBeginAsyncMethod("BeginEnableParameters", accessibleDataItemIds, callback, asyncState);
    }

    void ICustomConfiguration.EndEnableParameters(IAsyncResult asyncResult)
    {
      // The Void variant is used because EndEnableParameters has no result.
      InvokeEndAsyncMethodVoid("EndEnableParameters", asyncResult);
    }

    #endregion
  }
}
