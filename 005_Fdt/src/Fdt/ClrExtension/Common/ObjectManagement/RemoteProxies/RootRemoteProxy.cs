/*
 * Abstract base that gives a proxy an explicit IDisposable.Dispose which calls DisposeRemoteProxy
 * instead of sending Dispose as a named remote method; DtmRemoteProxy derives from it.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  abstract class RootRemoteProxy : RemoteProxyBase, IDisposable
  {
    protected RootRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
       : base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      DisposeRemoteProxy();
    }

    #endregion

  }
}
