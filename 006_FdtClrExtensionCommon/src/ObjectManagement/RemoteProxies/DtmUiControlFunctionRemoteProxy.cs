using Fdt.Dtm.Ui;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Proxy for a DTM user interface function on the other side; its reference is what the host
   /// window there embeds. Dispose releases it.
   /// </summary>
   class DtmUiControlFunctionRemoteProxy : RootRemoteProxy, IDtmUiFunction
   {
      public DtmUiControlFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class DtmUiFunctionNonModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionNonModal
   {
      public DtmUiFunctionNonModalRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }
}
