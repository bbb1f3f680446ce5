/*
 * Stands in for a remote IDeviceData object. Each property read and asynchronous data call becomes
 * a by-name invocation through the RemoteProxyBase helpers, and the Begin, Cancel and End steps of
 * each operation map to methods of the same name. The two events are kept as local delegates under
 * one lock: adding a handler calls CheckKeepAlive, and removing an event's last handler calls
 * CheckAllowCollection. Events from the far side arrive through RaiseEvent, which picks the
 * delegate by event name and invokes it through DoRaiseEvent.
 */
using System;

using System.Reflection.Emit;

using Fdt.ClrExtension.Common.Messages;

using Fdt.Dtm.DataAccess;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;


namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DeviceDataRemoteProxy : RemoteProxyBase, IDeviceData
    {

        /// <summary>
        /// One lock guards both event fields, so add and remove for either event, and their
        /// keep-alive checks, never run concurrently.
        /// </summary>
        private readonly object _eventHandlerLock = new object();


        private DataInfoChangedEventHandler _dataInfoChanged;

        event DataInfoChangedEventHandler IData.DataInfoChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged += value;
                    // Runs inside the lock, after the new handler is already part of the delegate.
                    CheckKeepAlive();
                }                
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged -= value;
                    // Reached only when this event has no handlers left; the other event may still
                    // have some, which EventsIsRegisted reports.
                    if (_dataInfoChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        private ModifiedInDeviceChangedEventHandler _modifiedInDeviceChanged;

        event ModifiedInDeviceChangedEventHandler IDeviceData.ModifiedInDeviceChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged -= value;
                    if (_modifiedInDeviceChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }


        public DeviceDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {

        }


        ModificationInDevice IDeviceData.ModifiedInDevice
        {
            get
            {
                return InvokePropertyGet<ModificationInDevice>("ModifiedInDevice");
            }
        }


        IAsyncResult IData.BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetDataInfo", progress, callback, asyncState);
        }

        void IData.CancelGetDataInfo(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelGetDataInfo", asyncResult);
        }

        DataInfo IData.EndGetDataInfo(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DataInfo>("EndGetDataInfo", asyncResult);
        }
        /// <summary>
        /// The generic arguments give the progress result type and then the request list type;
        /// requests, progress, callback and state are passed on in that order.
        /// </summary>
        IAsyncResult IData.BeginRead(Fdt.FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<FdtList<ResponseInfo>, FdtList<ReadRequest>>("BeginRead", readRequests, progress, callback, asyncState);
        }

        void IData.CancelRead(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelRead", asyncResult);
        }

        Fdt.FdtList<ResponseInfo> IData.EndRead(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FdtList<ResponseInfo>>("EndRead", asyncResult);
        }

        IAsyncResult IData.BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<FdtList<ResponseInfo>, FdtList<WriteRequest>>("BeginWrite", writeRequests, progress, callback, asyncState);
        }

        void IData.CancelWrite(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelWrite", asyncResult);
        }

        Fdt.FdtList<ResponseInfo> IData.EndWrite(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FdtList<ResponseInfo>>("EndWrite", asyncResult);
        }

        /// <summary>
        /// An event name this proxy does not declare returns null. For a known name, the current
        /// delegate goes to DoRaiseEvent with the raw parameters, and that delegate is null when
        /// nobody has subscribed.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate handlers = null;
            switch (eventName)
            {
                case "DataInfoChanged":
                    handlers = _dataInfoChanged;
                    break;
                case "ModifiedInDeviceChanged":
                    handlers = _modifiedInDeviceChanged;
                    break;
                
                default:
                    return null;
            }
            return DoRaiseEvent(handlers, parameters);
        }

        /// <summary>
        /// True while either event has at least one handler.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _dataInfoChanged != null || _modifiedInDeviceChanged != null;
        }
    }
}
