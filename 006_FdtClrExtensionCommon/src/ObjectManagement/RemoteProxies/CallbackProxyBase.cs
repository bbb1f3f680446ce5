/*
 * Base for proxies that stand for a remote delegate. Subclasses supply CreateDelegate, and their
 * callback methods call the protected helpers here. Each helper builds a DelegateInvoke method
 * reference with no method name and sends it through RemoteInvocation to the proxied
 * ObjectReference.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal abstract class CallbackProxyBase : RemoteProxyBase
    {
        public abstract Delegate CreateDelegate();

        protected CallbackProxyBase(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        protected void InvokeCallbackVoid<TArg>(TArg arg)
        {
            var parameterCarriers = new ParameterCarrier[]
            {
                ManagedObjectTable.WrapArgument(arg)
            };
            // The parameter type list holds only TArg's assembly-qualified name, which matches the
            // single wrapped argument.
            var methodReference = new MethodReference(MethodType.DelegateInvoke, null, new[] { typeof(TArg).AssemblyQualifiedName });
            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, parameterCarriers);
        }

        protected void InvokeCallbackVoid()
        {
            // With no arguments, both the type list and the carrier list are null.
            var methodReference = new MethodReference(MethodType.DelegateInvoke, null, null);
            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);
        }

        protected TResult InvokeCallback<TResult>()
        {
            var methodReference = new MethodReference(MethodType.DelegateInvoke, null, null);
            var result = RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);

            // The remote return value is converted to TResult by the base class's
            // ProcessReturnValue.
            return ProcessReturnValue<TResult>(result.ReturnValue);
        }
    }
}
