/*
 * Implements IFunction for a function object on the other side of the remote invocation channel,
 * and keeps FunctionsChanged subscribers locally. Under one lock, adding a handler calls
 * CheckKeepAlive, and removing the last handler calls CheckAllowCollection. RaiseEvent maps an
 * event name to the stored delegate and hands it to DoRaiseEvent. FunctionInfo is a plain remote
 * property get.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.Functions;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class FunctionRemoteProxy : RemoteProxyBase, IFunction
    {
        private FunctionsChangedEventHandler _functionsChanged;

        /// <summary>
        /// Makes each handler change and its keep-alive check happen together, so two threads
        /// cannot interleave a subscribe with the final unsubscribe.
        /// </summary>
        private readonly Object _eventHandlerLock = new Object();

        public FunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        event FunctionsChangedEventHandler IFunction.FunctionsChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    this._functionsChanged += value;
                    
                    CheckKeepAlive();
                 }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    this._functionsChanged -= value;

                    // Collection is allowed only when no handlers remain. Removing one handler out
                    // of several leaves the keep-alive state as it is.
                    if (this._functionsChanged == null)
                    {
                        CheckAllowCollection();
                    }

                }

            }
        }

        FunctionInfo IFunction.FunctionInfo
        {
            get { return InvokePropertyGet<FunctionInfo>("FunctionInfo"); }
        }

        internal override InvokeResult RaiseEvent(String eventName, object[] parameters)
        {

            Delegate delegateToInvoke = null;

            switch (eventName)
            {
                
                case "FunctionsChanged":
                    // The delegate field is read once here, so handlers added or removed after
                    // this point do not affect this raise.
                    delegateToInvoke = _functionsChanged;
                    break;
                default:
                    // Unknown event names return null and nothing is invoked.
                    return null;
            }

            return DoRaiseEvent(delegateToInvoke, parameters);

        }

        /// <summary>
        /// Reports whether any FunctionsChanged handler is currently attached.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _functionsChanged != null;
        }
    }
}
