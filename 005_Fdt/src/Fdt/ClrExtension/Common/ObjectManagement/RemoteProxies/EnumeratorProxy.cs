using System;
using System.Collections;
using System.Collections.Generic;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Represents a remote proxy object of a IEnumerable object within the remote AppDomain.
    /// The implementation is similar to RemoteProxy<T>, but implements methods and properties directly
    /// provided by the framework.
    /// </summary>
    internal class EnumeratorProxy<TKey, TValue> : RemoteProxyBase, IEnumerator<KeyValuePair<TKey, TValue>>
    {

        /// <summary>
        /// Initializes a new instance of the EnumeratorProxy class.
        /// </summary>
        public EnumeratorProxy(ObjectReference objectReference, Interfaces.IManagedObjectTable managedObjectTable, Interfaces.IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Forwards Dispose to the remote enumerator through the IDisposable interface, so the
        /// remote side releases its enumeration state.
        /// </summary>
        void IDisposable.Dispose()
        {
            InvokeSynchroneousMethodVoidOnInterface<IDisposable>("Dispose");
        }

        bool IEnumerator.MoveNext()
        {
            return InvokeSynchroneousMethodOnInterface<bool, IEnumerator>("MoveNext");
        }

        void IEnumerator.Reset()
        {
            InvokeSynchroneousMethodVoidOnInterface<IEnumerator>("Reset");
        }

        /// <summary>
        /// The generic and non-generic Current read the remote property through different calls,
        /// but both convert the result with ProcessCurrent.
        /// </summary>
        KeyValuePair<TKey, TValue> System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>>.Current
        {
            get
            {
                // Call inner property which knows the method by name and hopefully returns
                // a KeyValuePairCarrier within a ParameterCarrier.
                var carrier = InvokePropertyGet<KeyValuePairCarrier>("Current");
                // A null carrier yields a default pair, with a default key and value, rather than
                // an exception.
                if (carrier == null)
                {
                    return new KeyValuePair<TKey, TValue>();
                }
                return ProcessCurrent(carrier);
            }
        }

        object IEnumerator.Current
        {
            get 
            {
                // Call inner property which knows the method by name and hopefully returns
                // a KeyValuePairCarrier within a ParameterCarrier.
                var current = InvokePropertyGetOnInterface<IEnumerator, object>("Current") as KeyValuePairCarrier;
                // Anything that is not a KeyValuePairCarrier, including null, yields null here.
                if (current == null)
                {
                    return null;
                }

                return ProcessCurrent(current);
            }
        }

        /// <summary>
        /// Turns a carrier received from the remote side into a local pair; the key is resolved as
        /// a plain value, and the value only when it is an object reference.
        /// </summary>
        KeyValuePair<TKey, TValue> ProcessCurrent(KeyValuePairCarrier current)
        {
            // TKey is simple type - this is forced by DataContract
            var key = (TKey)ParameterCarrier.Resolve(current.Key);

            // TValue in theory could be also a simple type.
            var value = default(TValue);
            // A value that is null or not an object reference stays default(TValue), so
            // simple-typed values are not carried over.
            var valueParameter = current.Value;
            if (valueParameter != null &&
                valueParameter.IsObjectReference)
            {
                // TValue is a remote object
                var objectReference = valueParameter.ResolveObjectReference();
                // Remote objects are mapped to local proxies through the object table, so repeated
                // reads can reuse one proxy per reference.
                var obj = ManagedObjectTable.GetOrAddRemoteObject(objectReference);
                if (obj != null)
                {
                    value = (TValue)obj;
                }
            }
            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }

}
