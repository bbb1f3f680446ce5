/*
 * Implements IAuditTrail for the calling side by forwarding Notify to the remote object by method
 * name through the base class helpers.
 */
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class AuditTrailRemoteProxy : RemoteProxyBase, IAuditTrail
  {
    public AuditTrailRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IAuditTrail Members

    void IAuditTrail.Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
    {
      // The member is named by a string, so renaming the interface method does not change what is
      // invoked remotely.
      InvokeSynchroneousMethodVoid("Notify", auditTrailNotifications, description, isOnlineNotification);
    }

    #endregion
  }
}
