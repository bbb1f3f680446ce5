using System;
using System.Threading;

using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm.Network;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Calls are forwarded to the remote object by member name. Event handlers are kept locally and
   /// invoked through RaiseEvent.
   /// </summary>
   class NetworkDataRemoteProxy : RemoteProxyBase, INetworkData
   {
       #region Constructors

      public NetworkDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

       #endregion


       #region Fields
       
      // These are the function which this proxy provides to the DTM container
      AddressInfoChangedEventHandler _addressInfoChanged;
      /// <summary>
      /// Both handler lists are only changed while _eventHandlerLock is held.
      /// </summary>
      NetworkDataInfoChangedEventHandler _networkDataInfoChanged;

      /// <summary>
      /// A lock object for synchronizing changes of the event handler lists.
      /// </summary>
      readonly object _eventHandlerLock = new object();

       #endregion


       #region INetworkData

      /// <summary>
      /// Event that with appropriate args is fired when the address information for a managed network is changed. To subscribe to (resp. unsubscribe from) this event use the the
      /// C# add (resp. remove) accessors or the Visual Basic addressinfoChanged and RemoveHandler statements respectively with an instance of type Fdt.Dtm.Network.AddressInfoChangedEventHandler.
      /// </summary>
      /// <remarks>
      /// <para>FDT V2.0:</para>Protocols may change the address information of one or
      /// more managed networks at runtime, for example if the address assignment (= AddressingMode) is performed by DHCP.<para>
      /// Not supported for externally managed networks.</para>
      /// </remarks>
      event AddressInfoChangedEventHandler INetworkData.AddressInfoChanged
      {
         add
         {
            // With the lockTaken flag, finally releases the lock only if Enter actually acquired
            // it.
            bool lockTaken = false;
            try
            {
               Monitor.Enter(_eventHandlerLock, ref lockTaken);
               _addressInfoChanged += value;
               // Runs under the lock after every add, so it sees the list that includes the new
               // handler.
               CheckKeepAlive();
            }
            finally
            {
               if (lockTaken)
               {
                  Monitor.Exit(_eventHandlerLock);
               }
            }
         }
         remove
         {
            bool lockTaken = false;
            try
            {
               Monitor.Enter(_eventHandlerLock, ref lockTaken);
               _addressInfoChanged -= value;
               // This runs only when this list is empty. The other event may still have handlers,
               // and EventsIsRegisted checks for that.
               if (_addressInfoChanged == null)
               {
                  CheckAllowCollection();
               }
            }
            finally
            {
               if (lockTaken)
               {
                  Monitor.Exit(_eventHandlerLock);
               }
            }
         }
      }


      /// <summary>
      /// Event that with appropriate args is fired when the network data (address information) for a managed network is changed. To subscribe to (resp. unsubscribe from)
      /// this event use the C# add (resp. remove) accessors or the Visual Basic addressinfoChanged and RemoveHandler statements respectively with an instance of type Fdt.Dtm.Network.NetworkDataInfoChangedEventHandler.
      /// </summary>
      /// <remarks>
      /// <para>FDT V2.0:</para>Protocols may change the address information of one or
      /// more managed networks at runtime, for example if the address assignment (= AddressingMode) is performed by DHCP.<para>
      /// Not supported for externally managed networks.</para>
      /// </remarks>
      event NetworkDataInfoChangedEventHandler INetworkData.NetworkDataInfoChanged
      {
         add
         {
            bool lockTaken = false;
            try
            {
               Monitor.Enter(_eventHandlerLock, ref lockTaken);
               _networkDataInfoChanged += value;
               CheckKeepAlive();
            }
            finally
            {
               if (lockTaken)
               {
                  Monitor.Exit(_eventHandlerLock);
               }
            }
         }
         remove
         {
            bool lockTaken = false;
            try
            {
               Monitor.Enter(_eventHandlerLock, ref lockTaken);
               _networkDataInfoChanged -= value;
               if (_networkDataInfoChanged == null)
               {
                  CheckAllowCollection();
               }
            }
            finally
            {
               if (lockTaken)
               {
                  Monitor.Exit(_eventHandlerLock);
               }
            }
         }
      }


      Fdt.FdtList<Fdt.BusCategory> INetworkData.ActiveProtocols
      {
         get
         {
            return InvokePropertyGet<Fdt.FdtList<Fdt.BusCategory>>("ActiveProtocols");
         }
         set
         {
            InvokePropertySet<Fdt.FdtList<Fdt.BusCategory>>("ActiveProtocols", value);
         }
      }


      /// <summary>
      /// The generic arguments are the return type first, then the argument type.
      /// </summary>
      AddressInfo INetworkData.GetAddressInfo(Guid protocolId)
      {
         return InvokeSynchroneousMethod<AddressInfo, Guid>("GetAddressInfo", protocolId);
      }


      void INetworkData.SetAddressInfo(AddressInfo deviceAddresses)
      {
         InvokeSynchroneousMethodVoid<AddressInfo>("SetAddressInfo", deviceAddresses);
      }


      NetworkDataInfo INetworkData.GetNetworkDataInfo(Guid protocolId)
      {
         return InvokeSynchroneousMethod<NetworkDataInfo, Guid>("GetNetworkDataInfo", protocolId);
      }


      void INetworkData.SetNetworkData(NetworkData networkData)
      {
         InvokeSynchroneousMethodVoid<NetworkData>("SetNetworkData", networkData);
      }

       #endregion


       #region RemoteProxyBase

      /// <summary>
      /// eventName must match the remote event name exactly. Unknown names return null instead of
      /// throwing, and a known event with no handlers passes a null delegate.
      /// </summary>
      internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
      {
         Delegate @delegate;
         switch (eventName)
         {
            case "AddressInfoChanged":
               // The field is read without the lock. Delegates are immutable, so this snapshot
               // cannot change during the raise.
               @delegate = _addressInfoChanged;
               break;
            case "NetworkDataInfoChanged":
               @delegate = _networkDataInfoChanged;
               break;
            default:
               return null;
         }

         return RemoteProxyBase.DoRaiseEvent(@delegate, parameters);
      }


      /// <summary>
      /// True while either event has at least one handler.
      /// </summary>
      protected override bool EventsIsRegisted()
      {
         return _addressInfoChanged != null || _networkDataInfoChanged != null;
      }

       #endregion

   }
}
