/*
 * Implements IAuditTrail for an object on the other side of the remote invocation channel. Notify
 * does no local work: it passes the notification list, the description and the online flag to the
 * base class as a synchronous void call named Notify.
 */
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AuditTrailRemoteProxy : RemoteProxyBase, IAuditTrail
    {
        public AuditTrailRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        void IAuditTrail.Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            InvokeSynchroneousMethodVoid<FdtList<AuditTrailNotification>, string, bool>("Notify", auditTrailNotifications, description, isOnlineNotification);
        }
    }
}
