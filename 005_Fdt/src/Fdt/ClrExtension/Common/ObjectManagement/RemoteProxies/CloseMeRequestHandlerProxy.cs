/*
 * Callback proxy that hands out a CloseMeRequestHandler delegate; invoking that delegate forwards
 * the parameterless void call through InvokeCallbackVoid, inherited from CallbackProxyBase.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;


namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CloseMeRequestHandlerProxy : CallbackProxyBase
    {
        public CloseMeRequestHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Each call returns a new delegate bound to this proxy's Callback.
        /// </summary>
        public override Delegate CreateDelegate()
        {
            return new Fdt.Dtm.Ui.CloseMeRequestHandler(Callback);
        }


        private void Callback()
        {
            InvokeCallbackVoid();
        }
    }
}
