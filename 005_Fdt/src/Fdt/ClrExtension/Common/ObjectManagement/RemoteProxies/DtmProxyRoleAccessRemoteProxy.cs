/*
 * Proxy for a DTM role-access object: each property getter fetches the named data-access interface
 * from the remote object, and Dispose is itself forwarded as a named remote call.
 */
using System;


using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Network;
using Fdt.Dtm.IO;
using Fdt.Dtm;
using Fdt.Frame;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DtmProxyRoleAccessRemoteProxy : RemoteProxyBase, IDtmProxyRoleAccess, IDisposable
  {
    public DtmProxyRoleAccessRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IDtmProxyRoleAccess Members

    /// <summary>
    /// Nothing is cached here, so each read of these properties calls InvokePropertyGet again.
    /// </summary>
    IDeviceData IDtmProxyRoleAccess.DeviceData
    {
      get { return InvokePropertyGet<IDeviceData>("DeviceData"); }
    }

    IInstanceData IDtmProxyRoleAccess.InstanceData
    {
      get { return InvokePropertyGet<IInstanceData>("InstanceData"); }
    }

    INetworkData IDtmProxyRoleAccess.NetworkData
    {
      get { return InvokePropertyGet<INetworkData>("NetworkData"); }
    }

    IProcessData IDtmProxyRoleAccess.ProcessData
    {
      get { return InvokePropertyGet<IProcessData>("ProcessData"); }
    }

    IComparison IDtmProxyRoleAccess.Comparison
    {
      get { return InvokePropertyGet<IComparison>("Comparison"); }
    }

    IReporting IDtmProxyRoleAccess.Reporting
    {
      get { return InvokePropertyGet<IReporting>("Reporting"); }
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Unlike RootRemoteProxy, which calls DisposeRemoteProxy, this sends "Dispose" to the remote
    /// object as an ordinary void method call.
    /// </summary>
    void IDisposable.Dispose()
    {
      InvokeSynchroneousMethodVoid("Dispose");
    }

    #endregion
  }
}
