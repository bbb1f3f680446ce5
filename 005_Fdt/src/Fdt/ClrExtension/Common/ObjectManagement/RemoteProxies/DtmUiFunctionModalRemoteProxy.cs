/*
 * Proxy for a modal DTM user interface function. It declares no members of its own, takes all its
 * behavior from DtmUiControlFunctionRemoteProxy, and adds only IDtmUiFunctionModal to the
 * interfaces it implements.
 */
using System.Reflection.Emit;

using Fdt.Dtm.Ui;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.RequestMessages;
using Fdt.ClrExtension.Common.Messages.HandShakeMessages;
using Fdt.ClrExtension.Common.NetPipeCommunication;

using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;


namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmUiFunctionModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionModal
    {
        public DtmUiFunctionModalRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }
    }
}
