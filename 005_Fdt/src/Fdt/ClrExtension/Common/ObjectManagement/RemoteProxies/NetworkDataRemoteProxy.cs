/*
 * Stands in for a remote INetworkData object. The ActiveProtocols property and the synchronous get
 * and set methods are forwarded by name through RemoteProxyBase helpers, whose generic arguments
 * give the result type followed by the argument type. AddressInfoChanged and
 * NetworkDataInfoChanged are held as local delegates under one lock. CheckKeepAlive runs on each
 * add, and CheckAllowCollection runs when an event loses its last handler. Incoming events are
 * matched by name in RaiseEvent.
 */
using System;

using System.Reflection.Emit;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.RequestMessages;
using Fdt.ClrExtension.Common.Messages.HandShakeMessages;
using Fdt.ClrExtension.Common.NetPipeCommunication;

using Fdt.Dtm.Network;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.KeepAliveManagement;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class NetworkDataRemoteProxy : RemoteProxyBase, INetworkData
    {
        /// <summary>
        /// Shared by both events, so their add and remove bodies never run at the same time.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        private AddressInfoChangedEventHandler _addressInfoChanged;

        event AddressInfoChangedEventHandler INetworkData.AddressInfoChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _addressInfoChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _addressInfoChanged -= value;
                    // Reached only once this event is empty; the other event may still have
                    // handlers.
                    if (_addressInfoChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        private NetworkDataInfoChangedEventHandler _networkDataInfoChanged;

        event NetworkDataInfoChangedEventHandler INetworkData.NetworkDataInfoChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _networkDataInfoChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _networkDataInfoChanged -= value;
                    if (_networkDataInfoChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }


        public NetworkDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {

        }

        Fdt.FdtList<Fdt.BusCategory> INetworkData.ActiveProtocols
        {
            get
            {
                return InvokePropertyGet<Fdt.FdtList<Fdt.BusCategory>>("ActiveProtocols");
            }
            // Both accessors use the same remote property name, and set forwards value with its
            // declared list type.
            set
            {
                InvokePropertySet<Fdt.FdtList<Fdt.BusCategory>>("ActiveProtocols", value);
            }
        }

        Fdt.Dtm.Network.AddressInfo INetworkData.GetAddressInfo(System.Guid protocolId)
        {
            // The protocol id goes as a Guid argument, and the remote AddressInfo comes back typed
            // by the first generic argument.
            return InvokeSynchroneousMethod<AddressInfo, Guid>("GetAddressInfo", protocolId);
        }
        void INetworkData.SetAddressInfo(Fdt.Dtm.Network.AddressInfo deviceAddresses)
        {
            InvokeSynchroneousMethodVoid<Fdt.Dtm.Network.AddressInfo>("SetAddressInfo", deviceAddresses);
        }

        Fdt.Dtm.Network.NetworkDataInfo INetworkData.GetNetworkDataInfo(System.Guid protocolId)
        {
            return InvokeSynchroneousMethod<NetworkDataInfo, Guid>("GetNetworkDataInfo", protocolId);
        }

        void INetworkData.SetNetworkData(Fdt.Dtm.Network.NetworkData networkData)
        {
            InvokeSynchroneousMethodVoid<NetworkData>("SetNetworkData", networkData);
        }

        /// <summary>
        /// Unknown names return null without raising anything. Known names pass the current
        /// delegate, which may be null, together with the parameters to DoRaiseEvent.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate handlers = null;
            switch (eventName)
            {
                case "AddressInfoChanged":
                    handlers = _addressInfoChanged;
                    break;
                case "NetworkDataInfoChanged":
                    handlers = _networkDataInfoChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(handlers, parameters);
        }

        /// <summary>
        /// Reports whether either event still has a subscriber.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _addressInfoChanged != null || _networkDataInfoChanged != null;
        }
    }
}
