/*
 * Proxy for IStaticFunctionInformation that forwards GetStaticFunctions to the remote object by
 * method name.
 */
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.Functions;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class StaticFunctionInformationRemoteProxy : RemoteProxyBase, IStaticFunctionInformation
  {
    public StaticFunctionInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation):
      base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IStaticFunctionInformation Members

    StaticFunctionInfo IStaticFunctionInformation.GetStaticFunctions(Fdt.Dtm.TypeInfo type)
    {
      // The type arguments are the result type and the argument type, the same form DtmRemoteProxy
      // uses for GetDtmRoleAccess.
      return InvokeSynchroneousMethod<StaticFunctionInfo, Dtm.TypeInfo>("GetStaticFunctions", type);
    }

    #endregion
  }
}
