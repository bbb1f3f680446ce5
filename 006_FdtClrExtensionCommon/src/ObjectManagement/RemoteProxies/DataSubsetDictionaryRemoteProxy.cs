/*
 * Implements IDataSubsetDictionary for a dictionary on the other side of the remote invocation
 * channel. The indexer, both Add overloads, Remove, Clear, ContainsKey and GetEnumerator each
 * forward to a synchronous remote call with the same member name and return its converted result.
 * TryGetValue builds its call by hand because the value of its out parameter comes back in the
 * result's by-ref parameter list rather than as the return value.
 */
using System.Collections;
using System.Collections.Generic;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Frame.Storage;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DataSubsetDictionaryRemoteProxy : RemoteProxyBase, IDataSubsetDictionary
    {
        public DataSubsetDictionaryRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IDataSubset IDataSubsetDictionary.this[string key]
        {
            get { return InvokeSynchroneousMethod<IDataSubset, string>("get_Item", key); }
        }

        IEnumerator<KeyValuePair<string, IDataSubset>> IEnumerable<KeyValuePair<string, IDataSubset>>.GetEnumerator()
        {
            // The enumerator is requested through the generic IEnumerable interface method on the
            // remote object.
            return InvokeSynchroneousMethodOnInterface<IEnumerator<KeyValuePair<string, IDataSubset>>, IEnumerable<KeyValuePair<string, IDataSubset>>>("GetEnumerator");
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The cast to the generic interface sends the non-generic call through the explicit
            // implementation above, so both calls use the same remote GetEnumerator.
            return ((IEnumerable<KeyValuePair<string, IDataSubset>>)this).GetEnumerator();
        }

        IDataSubset IDataSubsetDictionary.Add(string key, byte[] data)
        {
            return InvokeSynchroneousMethod<IDataSubset, string, byte[]>("Add", key, data);
        }

        IDataSubset IDataSubsetDictionary.Add(string key, byte[] data, string descriptor)
        {
            return InvokeSynchroneousMethod<IDataSubset, string, byte[], string>("Add", key, data, descriptor);
        }

        bool IDataSubsetDictionary.Remove(string key)
        {
            return InvokeSynchroneousMethod<bool, string>("Remove", key);
        }

        void IDataSubsetDictionary.Clear()
        {
            InvokeSynchroneousMethodVoid("Clear");
        }

        bool IDataSubsetDictionary.ContainsKey(string key)
        {
            return InvokeSynchroneousMethod<bool, string>("ContainsKey", key);
        }

        bool IDataSubsetDictionary.TryGetValue(string key, out IDataSubset dataSubset)
        {
            // The out value is set to null first, so it is defined even when the reply has no
            // by-ref parameters.
            dataSubset = null;

            // The second slot is null because the out parameter sends no value. It keeps the
            // carrier list the same length as the two-entry type list below.
            var parameterCarriers = new ParameterCarrier[]
            {
                ManagedObjectTable.WrapArgument(key),
                null
            };
            // The call is described as an interface method by its name plus the string and
            // IDataSubset parameter types.
            var methodReference = new MethodReference(MethodType.InterfaceMethod, "TryGetValue", new[] { typeof(string).AssemblyQualifiedName, typeof(IDataSubset).AssemblyQualifiedName });
            var result = RemoteInvocation.InvokeMethod(ObjectReference, methodReference, parameterCarriers);

            var retVal = ProcessReturnValue<bool>(result.ReturnValue);
            if (result.ByRefParameters != null)
            {
                // The out value is read from the first by-ref entry and converted in the same way
                // as a return value.
                dataSubset = ProcessReturnValue<IDataSubset>(result.ByRefParameters[0]);
            }

            return retVal;
        }
    }
}
