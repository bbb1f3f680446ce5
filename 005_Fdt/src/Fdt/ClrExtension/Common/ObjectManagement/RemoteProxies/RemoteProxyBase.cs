/*
 * Forwards method calls, property gets and sets, and Begin-style asynchronous calls from a local
 * proxy to a target object in the broker process, which is identified by an ObjectReference. Each
 * call builds a MethodReference, either directly or through a ParameterAssembler that wraps the
 * arguments via the managed object table. It sends that reference through IGenericInvocation and
 * then checks the returned InvokeResult for a remote exception before turning any return value
 * back into a local object. Asynchronous calls and event wiring share one reverse invoke proxy per
 * instance. That proxy is created lazily, registered in the object table and announced to the
 * broker, and only then is its id stamped on outgoing calls. A static list guarded by a lock holds
 * strong references to proxies that have been marked to stay alive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.PassThroughInvocation;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;
using Fdt.ClrExtension.Exceptions;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal abstract class RemoteProxyBase : IPassThroughInvoker
    {
        /// <summary>
        /// Keyed by the proxy's GetHashCode and filled only by CheckKeepAlive, while entries are
        /// removed only by CheckAllowCollection. SortedList.Add throws ArgumentException when the
        /// key is already present, so each instance relies on _keptAlive to be added at most once.
        /// </summary>
        private static readonly SortedList<int, RemoteProxyBase> KeepAliveProxies =
            new SortedList<int, RemoteProxyBase>();

        /// <summary>
        /// Every read and write of KeepAliveProxies in this class happens inside a lock on this
        /// object.
        /// </summary>
        private static readonly object KeepAliveLock = new object();

        /// <summary>
        /// These are reserved method names sent by ConnectRemoteEvents and CreateReverseInvokeProxy
        /// in place of names of members on the target.
        /// </summary>
        internal const string MethodConnectRemoteEvents = "#ConnectRemoteEvents";
        internal const string MethodRegistReverseInvokeProxy = "#RegistReverseInvokeProxy";

        /// <summary>
        /// _keptAlive is true exactly while this instance has been added to KeepAliveProxies and
        /// not yet removed. _eventsInited is never reset, so ConnectRemoteEvents is sent at most
        /// once per instance even if the proxy leaves and re-enters the keep-alive list.
        /// </summary>
        private bool _keptAlive;
        private bool _eventsInited;

        /// <summary>
        /// _reverseInvokeProxy is created on the first asynchronous call or event connection.
        /// _reverseInvokeProxyId holds the Id of the ObjectReference the table assigned to it and
        /// is stamped on every later Begin call and on the event connection.
        /// </summary>
        private ReverseInvokeProxy _reverseInvokeProxy;
        private Guid _reverseInvokeProxyId;

        /// <summary>Creates a new RemoteProxyBase object and initializes it with the specified information.</summary>
        /// <param name="objectReference">An ObjectReference object that uniquely identifies the object in the broker process.</param>
        /// <param name="managedObjectTable">The object table used for converting references to object instances and vice versa.</param>
        /// <param name="remoteInvocation">The invocation mechanism that should be used for communication with the target object in the broker process.</param>
        protected RemoteProxyBase(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
        {
            // No argument is checked here. Both flags start false, so the proxy stays out of the
            // keep-alive list and no remote events are connected until CheckKeepAlive runs.
            ManagedObjectTable = managedObjectTable;
            ObjectReference = objectReference;
            RemoteInvocation = remoteInvocation;
            _keptAlive = false;
            _eventsInited = false;
        }

        /// <summary>Gets the object information table.</summary>
        internal IManagedObjectTable ManagedObjectTable { get; private set; }

        /// <summary>Gets the object information object for this object instance.</summary>
        internal ObjectReference ObjectReference { get; private set; }

        /// <summary>Gets the object that can be used for invoking methods on the corresponding target object in the broker process.</summary>
        internal IGenericInvocation RemoteInvocation { get; private set; }

        /// <summary>Invokes the specified method on the target object in the broker process with optional parameters.</summary>
        /// <param name="method">The method to invoke in the broker process.</param>
        /// <param name="parameterCarriers">An enumeration of parameter carriers.</param>
        /// <param name="reverseRemoteProxy">The instance of the object that needs to be kept alive for reverse invocation or null if no object needs to be kept alive.</param>
        /// <returns>The object that represents the result of the pass through invocation.</returns>
        PassThroughResult IPassThroughInvoker.PassThroughInvoke(MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers, object reverseRemoteProxy)
        {
            // A null method fails fast, before anything is registered or sent.
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            // The reverse object is registered under method.ReverseObjectReference before the
            // remote call is made. The cast requires the table to be the concrete
            // ManagedObjectTable type; any other implementation throws InvalidCastException here.
            if (reverseRemoteProxy != null)
            {
                ((ManagedObjectTable)ManagedObjectTable).AddLocalObject(reverseRemoteProxy, method.ReverseObjectReference);
            }
            // The raw InvokeResult is handed to PassThroughResultBuilder and does not go through
            // CheckInvokeResultForException as the Invoke helpers below do.
            InvokeResult invokeResult = RemoteInvocation.InvokeMethod(ObjectReference, method, parameterCarriers);
            var builder = new PassThroughResultBuilder((ManagedObjectTable)ManagedObjectTable);
            PassThroughResult result = builder.Build(invokeResult);
            return result;
        }

        /// <summary>Signals to the target object in the broker process that this side of the pass through invocation is disposing.</summary>
        void IPassThroughInvoker.PassThroughDispose()
        {
            // This only tells the broker to dispose the target. Unlike DisposeRemoteProxy, it
            // leaves this proxy's entry in the local object table.
            RemoteInvocation.InvokeDispose(ObjectReference);
        }

        /// <summary>
        /// Returns a snapshot taken under the lock. Callers can enumerate it without holding
        /// KeepAliveLock, and later adds or removes do not change it. Entries come in ascending
        /// order of their hash-code keys.
        /// </summary>
        internal static ReadOnlyCollection<RemoteProxyBase> GetKeepAliveProxies()
        {
            ReadOnlyCollection<RemoteProxyBase> proxies;

            lock (KeepAliveLock)
            {
                proxies = new ReadOnlyCollection<RemoteProxyBase>(new List<RemoteProxyBase>(KeepAliveProxies.Values));
            }
            return proxies;
        }

        /// <summary>
        /// The base implementation handles no event name and returns null. Derived proxies may
        /// override it and can dispatch through DoRaiseEvent.
        /// </summary>
        internal virtual InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// A null handler means no subscribers and still yields an empty InvokeResult. Otherwise
        /// each delegate in the invocation list is called in order with the same parameters array,
        /// so three subscribers mean three DynamicInvoke calls. Handler return values are
        /// discarded. An exception from one handler, wrapped by DynamicInvoke in
        /// TargetInvocationException, stops the remaining handlers and propagates to the caller.
        /// </summary>
        protected static InvokeResult DoRaiseEvent(Delegate handler, object[] parameters)
        {
            if (handler == null)
            {
                return new InvokeResult();
            }
            Delegate[] invocationList = handler.GetInvocationList();
            foreach (Delegate delegateInstance in invocationList)
            {
                delegateInstance.DynamicInvoke(parameters);
            }
            return new InvokeResult();
        }

        /// <summary>
        /// The base returns false, which lets CheckAllowCollection release the proxy. An override
        /// that returns true keeps the proxy in KeepAliveProxies.
        /// </summary>
        protected virtual bool EventsIsRegisted()
        {
            return false;
        }

        /// <summary>
        /// The broker is told first and the local table entry is removed second. If InvokeDispose
        /// throws, the removal is not reached and the entry stays in the table.
        /// </summary>
        protected void DisposeRemoteProxy()
        {
            RemoteInvocation.InvokeDispose(ObjectReference);

            // Remove object from our object table
            ManagedObjectTable.RemoveObject(ObjectReference);
        }

        /// <summary>
        /// This does nothing while the proxy is already kept alive. On the first call it connects
        /// remote events before adding itself to the static list, and that connection may create
        /// the reverse invoke proxy and make two remote calls. If ConnectRemoteEvents throws,
        /// neither flag is set and nothing is added, so the next call repeats the whole sequence.
        /// </summary>
        protected void CheckKeepAlive()
        {
            if (_keptAlive == false)
            {
                if (_eventsInited == false)
                {
                    ConnectRemoteEvents();
                    _eventsInited = true;
                }
                lock (KeepAliveLock)
                {
                    KeepAliveProxies.Add(GetHashCode(), this);
                }
                _keptAlive = true;
            }
        }

        /// <summary>
        /// This is a no-op unless the proxy is currently kept alive. It releases the proxy only
        /// when EventsIsRegisted reports false. _eventsInited is left true, so a later
        /// CheckKeepAlive re-adds the proxy without sending ConnectRemoteEvents again.
        /// </summary>
        protected void CheckAllowCollection()
        {
            if (_keptAlive == false)
            {
                return;
            }
            if (EventsIsRegisted() == false)
            {
                lock (KeepAliveLock)
                {
                    KeepAliveProxies.Remove(GetHashCode());
                }
                _keptAlive = false;
            }
        }

        #region Synchronous method invocation

        /// <summary>
        /// The argument-less form builds its MethodReference directly and sends a null parameter
        /// list instead of using a ParameterAssembler.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid(string methodName)
        {
            var method = new MethodReference(MethodType.Invoke, methodName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            ProcessInvokeResult(result);
        }

        /// <summary>
        /// The typed overloads all follow one pattern. ParameterAssembler wraps each argument
        /// through the object table in the order of the Add calls, so argument positions match the
        /// target signature. The null interface type means the member is looked up on the target's
        /// own type.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid<TArg1>(string methodName, TArg1 arg1)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1);
            InvokeSynchroneousMethodVoid(assembler);
        }

        /// <summary>
        /// Add returns the assembler itself, which is what allows the chained calls here and in
        /// every overload below.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2>(string methodName, TArg1 arg1, TArg2 arg2)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, TArg7 arg7)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, TArg7 arg7, TArg8 arg8)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8);
            InvokeSynchroneousMethodVoid(assembler);
        }

        /// <summary>
        /// Ten arguments are wrapped in order; the steps are the same as in the shorter overloads.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, TArg7 arg7, TArg8 arg8, TArg9 arg9, TArg10 arg10)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(arg10);
            InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10, TArg11>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, TArg7 arg7, TArg8 arg8, TArg9 arg9, TArg10 arg10, TArg11 arg11)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(arg10).Add(arg11);
            InvokeSynchroneousMethodVoid(assembler);
        }

        /// <summary>
        /// Same as the void form, but the InvokeResult goes through the generic
        /// ProcessInvokeResult. A result that carries no return value yields default(TReturnValue).
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethod<TReturnValue>(string methodName)
        {
            var method = new MethodReference(MethodType.Invoke, methodName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            return ProcessInvokeResult<TReturnValue>(result);
        }

        /// <summary>
        /// The returning overloads assemble their arguments exactly as the void ones do and differ
        /// only in converting the return carrier to TReturnValue.
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1>(string methodName, TArg1 arg1)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2>(string methodName, TArg1 arg1, TArg2 arg2)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3, TArg4>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3, TArg4, TArg5>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }
        #endregion

        #region Asynchronous method invocation

        /// <summary>
        /// Begin calls use MethodType.BeginInvoke. The callback and state always go through
        /// AddAsync, after every ordinary argument, and the returned IAsyncResult is the local
        /// AsyncResultRemoteProxy created by the private overload.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod(string methodName, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// Arguments are added first and AddAsync last, the same order used by every Begin
        /// overload.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(string methodName, TArg1 arg1, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2>(string methodName, TArg1 arg1, TArg2 arg2, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2, TArg3>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2, TArg3, TArg4>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// In the progress variants, AddProgress comes after the ordinary arguments and before
        /// AddAsync in every overload.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod(string methodName, ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(string methodName, TArg1 arg1, ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2>(string methodName, TArg1 arg1, TArg2 arg2, ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// The ten ordinary arguments are added in order, then the progress callback, then the
        /// async callback and state.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10>(string methodName, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, TArg7 arg7, TArg8 arg8, TArg9 arg9, TArg10 arg10, ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(arg10).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// This has the same layout as the non-generic progress overload but takes the typed
        /// ProgressCallback&lt;TResponse&gt;.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TResponse, TArg1>(string methodName, TArg1 arg1, ProgressCallback<TResponse> progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TResponse, TArg1, TArg2>(string methodName, TArg1 arg1, TArg2 arg2, ProgressCallback<TResponse> progressCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).Add(arg2).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// The abort callback is added as an ordinary argument between the progress callback and
        /// AddAsync.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(string methodName, TArg1 arg1, ProgressCallback progressCallback, Communication.AbortCallback abortCallback, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.BeginInvoke, methodName, null);
            assembler.Add(arg1).AddProgress(progressCallback).Add(abortCallback).AddAsync(callback, asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// The subscription callback sits in the same slot as the abort callback in the previous
        /// overload: after progress and before AddAsync.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(string methodName, TArg1 arg1, ProgressCallback progressCallback, Communication.SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState)
        {
            var assembler =
                new ParameterAssembler(ManagedObjectTable,
                                       MethodType.BeginInvoke,
                                       methodName,
                                       null);
            assembler.Add(arg1).AddProgress(progressCallback).Add(subscriptionCallback).AddAsync(
                callback,
                asyncState);
            return InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// Nothing here is asynchronous on this side. The IAsyncResult returned by a Begin call is
        /// passed as the single argument of a synchronous call to the named method, and any remote
        /// exception is rethrown here.
        /// </summary>
        protected void InvokeEndAsyncMethodVoid(string name, IAsyncResult asyncResult)
        {
            InvokeSynchroneousMethodVoid(name, asyncResult);
        }

        /// <summary>
        /// This matches InvokeEndAsyncMethodVoid, except that the remote return value is converted
        /// to TResult, or default(TResult) when none is returned.
        /// </summary>
        protected TResult InvokeEndAsyncMethod<TResult>(string name, IAsyncResult asyncResult)
        {
            TResult result = InvokeSynchroneousMethod<TResult, IAsyncResult>(name, asyncResult);
            return result;
        }

        /// <summary>
        /// Cancel uses the same path as a void End: one synchronous call that carries the
        /// IAsyncResult as its only argument.
        /// </summary>
        protected void InvokeCancelAsyncMethod(string name, IAsyncResult asyncResult)
        {
            InvokeSynchroneousMethodVoid(name, asyncResult);
        }
        #endregion

        #region Interface method invocation

        /// <summary>
        /// The interface type name lets the broker find an explicitly implemented interface member;
        /// a remote exception in the result is rethrown here.
        /// </summary>
        protected void InvokeSynchroneousMethodVoidOnInterface<TInterface>(string methodName)
        {
            // The fourth MethodReference argument carries the interface's assembly-qualified name.
            // The parameter type list stays null.
            var method = new MethodReference(MethodType.Invoke, methodName, null, typeof(TInterface).AssemblyQualifiedName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            ProcessInvokeResult(result);
        }

        protected TReturnValue InvokeSynchroneousMethodOnInterface<TReturnValue, TInterface>(string methodName)
        {
            // Without arguments, the MethodReference is built directly with the interface name, as
            // in the void form above.
            var method = new MethodReference(MethodType.Invoke, methodName, null, typeof(TInterface).AssemblyQualifiedName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference,method,null);
            return ProcessInvokeResult<TReturnValue>(result);
        }

        protected TReturnValue InvokeSynchroneousMethodOnInterface<TReturnValue, TInterface, TArg1>(string methodName, TArg1 arg1)
        {
            // With arguments, the interface is passed to ParameterAssembler as a Type instead of
            // as a name string.
            var assembler = new ParameterAssembler(ManagedObjectTable, MethodType.Invoke, methodName, typeof(TInterface));
            assembler.Add(arg1);
            return InvokeSynchroneousMethod<TReturnValue>(assembler);
        }
        #endregion

        #region Property handling
        /// <summary>
        /// A property read is sent as MethodType.Get with no parameter types and no interface name.
        /// Its value is converted like a method return value and falls back to
        /// default(TPropertyType) when none comes back.
        /// </summary>
        protected TPropertyType InvokePropertyGet<TPropertyType>(string propertyName)
        {
            var method = new MethodReference(MethodType.Get, propertyName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            return ProcessInvokeResult<TPropertyType>(result);
        }

        /// <summary>
        /// Same as InvokePropertyGet, but the interface's assembly-qualified name is sent so the
        /// getter is resolved on that interface.
        /// </summary>
        protected TPropertyType InvokePropertyGetOnInterface<TInterface, TPropertyType>(string propertyName)
        {
            var method = new MethodReference(MethodType.Get, propertyName, null, typeof(TInterface).AssemblyQualifiedName);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            return ProcessInvokeResult<TPropertyType>(result);
        }

        protected void InvokePropertySet<TPropertyType>(string propertyName, TPropertyType value)
        {
            // The property type name is sent so the broker can pick the setter when the name alone
            // is ambiguous; a remote exception in the result is rethrown here.
            var method = new MethodReference(MethodType.Set, propertyName, new[] { typeof(TPropertyType).AssemblyQualifiedName });
            // The new value is wrapped by the object table and sent as the only parameter carrier
            // of the Set call.
            ParameterCarrier parameterCarrier = ManagedObjectTable.WrapArgument(value);
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, new[] { parameterCarrier });
            ProcessInvokeResult(result);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// An object-reference carrier becomes a local proxy through GetOrAddRemoteObject. Any
        /// other carrier is resolved to its value. A mismatched TReturnValue throws
        /// InvalidCastException at the cast, and a null value cast to a value type throws
        /// NullReferenceException. A null carrier gives default(TReturnValue).
        /// </summary>
        protected TReturnValue ProcessReturnValue<TReturnValue>(ParameterCarrier returnValueCarrier)
        {
            if (returnValueCarrier == null)
            {
                return default(TReturnValue);
            }
            var returnValue = returnValueCarrier.IsObjectReference
                                  ? ManagedObjectTable.GetOrAddRemoteObject(returnValueCarrier.ResolveObjectReference())
                                  : ParameterCarrier.Resolve(returnValueCarrier);
            return (TReturnValue)returnValue;
        }

        /// <summary>
        /// The void form only looks for a remote exception; any return value in the result is
        /// ignored.
        /// </summary>
        private static void ProcessInvokeResult(InvokeResult invocationResult)
        {
            CheckInvokeResultForException(invocationResult);
        }

        /// <summary>
        /// There are three outcomes. With no remote exception, the method returns normally. If the
        /// remote exception cannot be rebuilt locally, a ClrExtensionException quoting the remote
        /// type and message is thrown with no inner exception. Otherwise the rebuilt exception is
        /// wrapped in a ClrExtensionException and rethrown as the remote type where possible.
        /// </summary>
        private static void CheckInvokeResultForException(InvokeResult invocationResult)
        {
            if (invocationResult.Exception == null)
            {
                return;
            }
            Exception originalException = null;
            // The code treats a null result from Resolve as an exception that could not be
            // reconstructed in this process.
            Exception exception = ExceptionInfo.Resolve(invocationResult.Exception);
            if (exception == null)
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture,
                    "The target object in the surrogate process has thrown an exception which cannot be deserialized in the calling process.\n"+
                    "Exception Type : {0}\nException Message : {1}",
                    invocationResult.Exception.ExceptionType,
                    invocationResult.Exception.Message);
                originalException = new ClrExtensionException(message);
            }
            else
            {
                string message =
                    "The target object in the surrogate process has thrown an exception. "+
                    "See the inner exception for information about the original cause of the problem.";
                // ownException keeps the rebuilt remote exception as its inner exception. It
                // becomes the inner exception of the rethrown copy, or is thrown itself as the
                // fallback.
                Exception ownException = new ClrExtensionException(message, exception);

                // For example, a rebuilt InvalidOperationException with message m is rethrown as
                // new InvalidOperationException(m, ownException). Callers can then catch the same
                // type the target threw, with the chain running to ClrExtensionException and then
                // to the rebuilt original.
                Type exceptionType = exception.GetType();
                Type[] constructorSig = { typeof(string), typeof(Exception) };
                // GetConstructor with this signature finds only a public instance constructor
                // taking (string, Exception). Types without one skip straight to the fallback.
                var constructor = exceptionType.GetConstructor(constructorSig);
                if (constructor != null)
                {
                    try
                    {
                        originalException = (Exception)constructor.Invoke(new object[] { exception.Message, ownException });
                    }
                    catch (Exception)
                    {
                        // A constructor that throws is treated like a missing one, so the fallback
                        // below still applies.
                        originalException = null;
                    }
                }
                // The fallback throws the ClrExtensionException wrapper itself, so the caller
                // always gets an exception carrying the remote cause.
                if (originalException == null)
                {
                    originalException = ownException;
                }
            }
            // The thrown exception's stack trace starts in this process; the remote details
            // survive only through the message and inner exceptions.
            throw originalException;
        }

        private TReturnValue ProcessInvokeResult<TReturnValue>(InvokeResult invocationResult)
        {
            // The exception check runs first, so a failed remote call never produces a return
            // value. A missing ReturnValue carrier gives default(TReturnValue).
            CheckInvokeResultForException(invocationResult);
            ParameterCarrier returnValueCarrier = invocationResult.ReturnValue;
            if (returnValueCarrier != null)
            {
                return ProcessReturnValue<TReturnValue>(returnValueCarrier);
            }
            return default(TReturnValue);
        }

        private void InvokeSynchroneousMethodVoid(ParameterAssembler assembler)
        {
            // The assembler supplies both the MethodReference, with its method type and any
            // interface, and the wrapped parameter carriers, in the order they were added.
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, assembler.MethodReference, assembler.Parameters);
            ProcessInvokeResult(result);
        }

        private TReturnValue InvokeSynchroneousMethod<TReturnValue>(ParameterAssembler assembler)
        {
            // This is the returning counterpart of the helper above; conversion goes through the
            // generic ProcessInvokeResult.
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, assembler.MethodReference, assembler.Parameters);
            return ProcessInvokeResult<TReturnValue>(result);
        }

        private IAsyncResult InvokeBeginAsyncMethod(ParameterAssembler assembler)
        {
            // The reverse invoke proxy must exist before any Begin call because its id is stamped
            // on the outgoing MethodReference.
            if (_reverseInvokeProxy == null)
            {
                CreateReverseInvokeProxy();
            }
            // The local async result proxy is created, configured and registered with the reverse
            // invoke proxy before the call is sent, since the MethodReference carries its
            // ObjectReference to the broker. If the Begin call returns without a remote exception,
            // this same proxy is returned to the caller as the IAsyncResult.
            AsyncResultRemoteProxy asyncResultProxy = CreateAsyncCallbackProxy(assembler.AsyncParameters);
            MethodReference method = assembler.MethodReference;
            method.AsyncResultReference = asyncResultProxy.ObjectReference;
            method.ReverseInvokeProxyId = _reverseInvokeProxyId;
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, assembler.Parameters);
            ProcessInvokeResult(result);
            return asyncResultProxy;
        }

        private AsyncResultRemoteProxy CreateAsyncCallbackProxy(AsyncParameters asyncParameters)
        {
            // A fresh ObjectReference typed as IAsyncResult is resolved through the table. The
            // cast requires the table to produce an AsyncResultRemoteProxy for it; any other type
            // throws InvalidCastException.
            var asyncResultReference = new ObjectReference(typeof(IAsyncResult));
            var asyncResultProxy = (AsyncResultRemoteProxy)ManagedObjectTable.GetOrAddRemoteObject(asyncResultReference);
            asyncResultProxy.Configure(asyncParameters);
            // The reverse invoke proxy keeps track of this async result proxy alongside any others
            // created by earlier Begin calls on this instance.
            _reverseInvokeProxy.AddAsyncResultProxy(asyncResultProxy);
            return asyncResultProxy;
        }

        private void ConnectRemoteEvents()
        {
            // Event connection also depends on the reverse invoke proxy, so it is created here if
            // no Begin call has created it yet.
            if (_reverseInvokeProxy == null)
            {
                CreateReverseInvokeProxy();
            }
            // The reserved MethodConnectRemoteEvents name is sent with no arguments. Its only
            // payload is the reverse invoke proxy id, and a remote exception is rethrown through
            // ProcessInvokeResult.
            var method = new MethodReference(MethodType.Invoke, MethodConnectRemoteEvents);
            method.ReverseInvokeProxyId = _reverseInvokeProxyId;
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            ProcessInvokeResult(result);
        }

        private void CreateReverseInvokeProxy()
        {
            // Creation happens at most once per instance. Both callers test _reverseInvokeProxy
            // for null first, so this throw is reached only if that check is skipped.
            if (_reverseInvokeProxy != null)
            {
                throw new InvalidOperationException("The reverse invoke proxy already created.");
            }
            // The reverse proxy is registered in the local table under IReverseInvokeProxy, and
            // the Id of the returned reference becomes _reverseInvokeProxyId.
            _reverseInvokeProxy = new ReverseInvokeProxy(this);
            ObjectReference objectReference = ManagedObjectTable.AddLocalObject<IReverseInvokeProxy>(_reverseInvokeProxy);
            _reverseInvokeProxyId = objectReference.Id;

            // The broker learns about the reverse proxy through the reserved
            // MethodRegistReverseInvokeProxy call, which carries its reference in
            // ReverseObjectReference. Both fields are assigned before this call, so they stay set
            // even if the call throws.
            var method = new MethodReference(MethodType.Invoke, MethodRegistReverseInvokeProxy);
            method.ReverseObjectReference = objectReference;
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, method, null);
            ProcessInvokeResult(result);
        }
        #endregion
    }
}
