/*
 * Adds the IDtmUiFunctionModal interface to the control function proxy without new members, so
 * calls are served by the inherited DtmUiControlFunctionRemoteProxy code.
 */
using Fdt.Dtm.Ui;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   class DtmUiFunctionModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionModal
   {
        public DtmUiFunctionModalRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }
}
