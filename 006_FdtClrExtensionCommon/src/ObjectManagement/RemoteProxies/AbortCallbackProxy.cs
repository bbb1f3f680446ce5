/*
 * Lets a remote abort callback be used as a local AbortCallback delegate. CreateDelegate binds the
 * private Callback method, which forwards each AbortMessage through the base class's void
 * delegate-invoke path to the proxied object.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Communication;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AbortCallbackProxy : CallbackProxyBase
    {
        public AbortCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        public override Delegate CreateDelegate()
        {
            return new AbortCallback(Callback);
        }

        void Callback(AbortMessage abortMessage)
        {
            InvokeCallbackVoid(abortMessage);
        }
    }
}
