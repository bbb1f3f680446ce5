/*
 * Client-side IDtm proxy. Properties and methods are forwarded by name to the remote DTM through
 * the base helpers, and disposal comes from RootRemoteProxy. Its four events are held in local
 * delegate fields guarded by one lock. Adding a handler calls CheckKeepAlive, and a removal that
 * leaves that event's field null calls CheckAllowCollection. Incoming events arrive through
 * RaiseEvent, which selects a field by event name and hands it to DoRaiseEvent, while
 * EventsIsRegisted reports whether any field still holds handlers.
 */
using System;

using Fdt;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.ProcessImage;
using Fdt.Frame;
using Fdt.Frame.Storage;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DtmRemoteProxy: RootRemoteProxy, IDtm
  {
    /// <summary>
    /// One lock shared by all four event accessors, so a handler change and the keep-alive or
    /// collection check that follows it run as one step.
    /// </summary>
    readonly object _eventHandlerLock = new object();
    /// <summary>
    /// Backing delegates for the events; null means no handler is subscribed, which is what the
    /// remove accessors and EventsIsRegisted test.
    /// </summary>
    ActiveTypeChangedEventHandler _activeTypeChanged;
    OnlineStateChangedEventHandler _onlineStateChanged;
    DeviceTypeCheckFinishedEventHandler _deviceTypeCheckFinished;
    CommunicationInProgressChangedEventHandler _communicationInProgressChanged;

    public DtmRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
       : base(objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IDtm Members

    #region Events

    event ActiveTypeChangedEventHandler IDtm.ActiveTypeChanged
    {
      add
      {
        lock (_eventHandlerLock)
        {
          _activeTypeChanged += value;
          // Called inside the lock after every add, not just the first one.
          CheckKeepAlive();
        }
      }

      remove
      {
        lock (_eventHandlerLock)
        {
          _activeTypeChanged -= value;

          // Removing a handler that was never added leaves the field as it was; if it was already
          // null, CheckAllowCollection is still called.
          if (_activeTypeChanged == null)
            CheckAllowCollection();
        }
      }
    }

    /// <summary>
    /// Same pattern as ActiveTypeChanged, with its own field but the shared lock.
    /// </summary>
    event OnlineStateChangedEventHandler IDtm.OnlineStateChanged
    {
      add
      {
        lock (_eventHandlerLock)
        {
          _onlineStateChanged += value;
          CheckKeepAlive();
        }
      }

      remove
      {
        lock (_eventHandlerLock)
        {
          _onlineStateChanged -= value;

          if (_onlineStateChanged == null)
            CheckAllowCollection();
        }
      }
    }

    event DeviceTypeCheckFinishedEventHandler IDtm.DeviceTypeCheckFinished
    {
      add
      {
        lock (_eventHandlerLock)
        {
          _deviceTypeCheckFinished += value;
          CheckKeepAlive();
        }
      }

      remove
      {
        lock (_eventHandlerLock)
        {
          _deviceTypeCheckFinished -= value;

          // Only this event's field is tested, so this runs even while other events still have
          // handlers.
          if (_deviceTypeCheckFinished == null)
            CheckAllowCollection();
        }
      }
    }

    event CommunicationInProgressChangedEventHandler IDtm.CommunicationInProgressChanged
    {
      add
      {
        lock (_eventHandlerLock)
        {
          _communicationInProgressChanged += value;
          CheckKeepAlive();
        }
      }

      remove
      {
        lock (_eventHandlerLock)
        {
          _communicationInProgressChanged -= value;

          if (_communicationInProgressChanged == null)
            CheckAllowCollection();
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Every property below passes its own name as a string to InvokePropertyGet, and nothing is
    /// cached, so each read invokes it again.
    /// </summary>
    IDtmInformation IDtm.DtmInformation
    {
      get { return InvokePropertyGet<IDtmInformation>("DtmInformation"); }
    }

    IDtmUiMessaging IDtm.DtmUiMessaging
    {
      get { return InvokePropertyGet<IDtmUiMessaging>("DtmUiMessaging"); }
    }

    IHardwareInformation IDtm.HardwareInformation
    {
      get { return InvokePropertyGet<IHardwareInformation>("HardwareInformation"); }
    }

    IOnlineOperation IDtm.OnlineOperations
    {
      get { return InvokePropertyGet<IOnlineOperation>("OnlineOperations"); }
    }

    IChannels IDtm.Channels
    {
      get { return InvokePropertyGet<IChannels>("Channels"); }
    }

    IDeviceData IDtm.DeviceData
    {
      get { return InvokePropertyGet<IDeviceData>("DeviceData"); }
    }

    IInstanceData IDtm.InstanceData
    {
      get { return InvokePropertyGet<IInstanceData>("InstanceData"); }
    }

    IFunction IDtm.Functions
    {
      get { return InvokePropertyGet<IFunction>("Functions"); }
    }

    ICommandFunction IDtm.CommandFunction
    {
      get { return InvokePropertyGet<ICommandFunction>("CommandFunction"); }
    }

    INetworkData IDtm.NetworkData
    {
      get { return InvokePropertyGet<INetworkData>("NetworkData"); }
    }

    IProcessData IDtm.ProcessData
    {
      get { return InvokePropertyGet<IProcessData>("ProcessData"); }
    }

    IProcessImage IDtm.ProcessImage
    {
      get { return InvokePropertyGet<IProcessImage>("ProcessImage"); }
    }

    IChildDtmEvents IDtm.ChildDtmEvents
    {
      get { return InvokePropertyGet<IChildDtmEvents>("ChildDtmEvents"); }
    }

    IComparison IDtm.Comparison
    {
      get { return InvokePropertyGet<IComparison>("Comparison"); }
    }

    IReporting IDtm.Reporting
    {
      get { return InvokePropertyGet<IReporting>("Reporting"); }
    }

    INetworkInfoValidation IDtm.NetworkInfoValidation
    {
      get { return InvokePropertyGet<INetworkInfoValidation>("NetworkInfoValidation"); }
    }

    IPorts IDtm.Ports
    {
      get { return InvokePropertyGet<IPorts>("Ports"); }
    }

    IDtmMessaging IDtm.DtmMessaging
    {
      get { return InvokePropertyGet<IDtmMessaging>("DtmMessaging"); }
    }

    /// <summary>
    /// Qualified with Dtm.AccessControl because that namespace is not imported in this file.
    /// </summary>
    Dtm.AccessControl.IInstanceCustomConfiguration IDtm.InstanceCustomConfiguration
    {
      get { return InvokePropertyGet<Dtm.AccessControl.IInstanceCustomConfiguration>("InstanceCustomConfiguration"); }
    }

    Dtm.AccessControl.IDeviceCustomConfiguration IDtm.DeviceCustomConfiguration
    {
      get { return InvokePropertyGet<Dtm.AccessControl.IDeviceCustomConfiguration>("DeviceCustomConfiguration"); }
    }

    Version IDtm.FdtVersion
    {
      get { return InvokePropertyGet<Version>("FdtVersion"); }
    }

    Guid IDtm.DtmSystemTag
    {
      get { return InvokePropertyGet<Guid>("DtmSystemTag"); }
    }

    string IDtm.DtmSystemGuiLabel
    {
      get { return InvokePropertyGet<String>("DtmSystemGuiLabel"); }
      // The setter forwards through InvokePropertySet under the same name the getter uses.
      set { InvokePropertySet("DtmSystemGuiLabel", value); }
    }

    TypeInfo IDtm.ActiveType
    {
      get { return InvokePropertyGet<TypeInfo>("ActiveType"); }
    }

    TraceEventType IDtm.TraceLevel
    {
      get { return InvokePropertyGet<TraceEventType>("TraceLevel"); }
      set { InvokePropertySet("TraceLevel", value); }
    }

    #endregion

    /// <summary>
    /// Arguments are passed in the interface's order, and the name string alone selects the remote
    /// member.
    /// </summary>
    void IDtm.Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
    {
      InvokeSynchroneousMethodVoid("Init", dtmRootPath, dtmInitData, dtmSystemTag, userInfo, frame);
    }

    void IDtm.InitData(Guid typeId, IDataset dataset)
    {
      InvokeSynchroneousMethodVoid("InitData", typeId, dataset);
    }

    /// <summary>
    /// Both LoadData overloads send the same name, so only the number and types of the arguments,
    /// three here and two below, tell them apart.
    /// </summary>
    void IDtm.LoadData(IDataset dataset, bool isCloned, FdtList<ChangedTopologyNodes> newChildTopology)
    {
      InvokeSynchroneousMethodVoid("LoadData", dataset, isCloned, newChildTopology);
    }

    void IDtm.LoadData(Guid newTypeId, IDataset dataset)
    {
      InvokeSynchroneousMethodVoid("LoadData", newTypeId, dataset);
    }

    /// <summary>
    /// The progress delegate is passed as an ordinary argument ahead of the callback and state.
    /// </summary>
    IAsyncResult IDtm.BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginConfiguration", progress, callback, asyncState);
    }

    void IDtm.EndConfiguration(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndConfiguration", asyncResult);
    }

    void IDtm.Run()
    {
      InvokeSynchroneousMethodVoid("Run");
    }

    void IDtm.EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode)
    {
      InvokeSynchroneousMethodVoid("EnableCommunication", parentCommunicationChannel, onlineConnectMode);
    }

    void IDtm.DisableCommunication()
    {
      InvokeSynchroneousMethodVoid("DisableCommunication");
    }

    IAsyncResult IDtm.BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginStopCommunication", progress, callback, asyncState);
    }

    void IDtm.EndStopCommunication(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndStopCommunication", asyncResult);
    }

    /// <summary>
    /// deleteInstance goes first, matching the interface's parameter order.
    /// </summary>
    IAsyncResult IDtm.BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginRelease", deleteInstance, progress, callback, asyncState);
    }

    void IDtm.EndRelease(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndRelease", asyncResult);
    }

    IDtmRoleAccess IDtm.GetDtmRoleAccess(Guid roleId)
    {
      // The type arguments are the result type and the type of the single argument.
      return InvokeSynchroneousMethod<IDtmRoleAccess, Guid>("GetDtmRoleAccess", roleId);
    }

    #endregion

    /// <summary>
    /// Maps an incoming event name to its delegate field; any other name, such as
    /// "ProcessImageChanged", returns null and nothing is invoked.
    /// </summary>
    internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
    {
      MulticastDelegate ev;

      switch (eventName)
      {
        case "ActiveTypeChanged":
          // The field is read once into ev without taking the lock, so DoRaiseEvent works on that
          // snapshot, which is null if no handler is attached.
          ev = _activeTypeChanged;
          break;
        case "OnlineStateChanged":
          ev = _onlineStateChanged;
          break;
        case "DeviceTypeCheckFinished":
          ev = _deviceTypeCheckFinished;
          break;
        case "CommunicationInProgressChanged":
          ev = _communicationInProgressChanged;
          break;
        default:
          return null;
      }

      return DoRaiseEvent(ev, parameters);
    }

    /// <summary>
    /// True while at least one of the four events has a handler; the fields are read without taking
    /// the lock.
    /// </summary>
    protected override bool EventsIsRegisted()
    {
      return _activeTypeChanged != null ||
                _onlineStateChanged != null ||
                _deviceTypeCheckFinished != null ||
                _communicationInProgressChanged != null;
    }
  }
}
