/*
 * Implements IFrame for a frame on the other side of the remote invocation channel. Each property
 * does a remote property get of the same name on every read. Nothing is stored locally, so the UI,
 * topology, trace and other objects returned come from a fresh call each time and are converted by
 * the base class's return-value handling.
 */
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Frame;
using Fdt.Frame.Ui;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class FrameRemoteProxy : RemoteProxyBase, IFrame
    {
        public FrameRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IFrameUi IFrame.FrameUi
        {
            get { return InvokePropertyGet<IFrameUi>("FrameUi"); }
        }

        ITopology IFrame.Topology
        {
            get 
            {
                return InvokePropertyGet<ITopology>("Topology"); 
            }
        }

        ITrace IFrame.Trace
        {
            get { return InvokePropertyGet<ITrace>("Trace"); }
        }

        IAuditTrail IFrame.AuditTrail
        {
            get { return InvokePropertyGet<IAuditTrail>("AuditTrail"); }
        }

        IProcessImageValidation IFrame.ProcessImageValidation
        {
            get { return InvokePropertyGet<IProcessImageValidation>("ProcessImageValidation"); }
        }

        IPhysicalTopology IFrame.PhysicalTopology
        {
            get { return InvokePropertyGet<IPhysicalTopology>("PhysicalTopology"); }
        }

        System.Version IFrame.FdtVersion
        {
            // The version is fetched remotely as well, so it is not a value fixed in this process.
            get { return InvokePropertyGet<System.Version>("FdtVersion"); }
        }
    }
}
