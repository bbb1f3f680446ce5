using System;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.Channels;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.Ui;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   // Proxies for the interfaces that the DTM and frame proxies hand across (as property values and
   // arguments) and whose members no caller in the extension uses: they carry the reference and
   // the interface, and give it back when they are passed on.

   class DtmInformationRemoteProxy : RemoteProxyBase, IDtmInformation
   {
      /// <summary>
      /// Every proxy here needs a constructor of exactly (ObjectReference, IManagedObjectTable,
      /// IGenericInvocation): RemoteProxyFactory builds them through Activator.CreateInstance with
      /// those three arguments, and any other shape throws MissingMethodException at run time, not
      /// at compile time.
      /// </summary>
      public DtmInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   /// <summary>
   /// A new interface needs both a class here and an entry in RemoteProxyFactory.ProxyTypes;
   /// without the entry the factory throws NotSupportedException for that interface.
   /// </summary>
   class DtmUiMessagingRemoteProxy : RemoteProxyBase, IDtmUiMessaging
   {
      public DtmUiMessagingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class OnlineOperationRemoteProxy : RemoteProxyBase, IOnlineOperation
   {
      public OnlineOperationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ChildDtmEventsRemoteProxy : RemoteProxyBase, IChildDtmEvents
   {
      public ChildDtmEventsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ReportingRemoteProxy : RemoteProxyBase, IReporting
   {
      public ReportingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class DtmMessagingRemoteProxy : RemoteProxyBase, IDtmMessaging
   {
      public DtmMessagingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ChannelsRemoteProxy : RemoteProxyBase, IChannels
   {
      public ChannelsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ProcessDataRemoteProxy : RemoteProxyBase, IProcessData
   {
      public ProcessDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class CommunicationChannelProxyRemoteProxy : RemoteProxyBase, ICommunicationChannelProxy
   {
      public CommunicationChannelProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class InstanceDataRemoteProxy : RemoteProxyBase, IInstanceData
   {
      public InstanceDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ComparisonRemoteProxy : RemoteProxyBase, IComparison
   {
      public ComparisonRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class InstanceCustomConfigurationRemoteProxy : RemoteProxyBase, IInstanceCustomConfiguration
   {
      public InstanceCustomConfigurationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class CommandFunctionRemoteProxy : RemoteProxyBase, ICommandFunction
   {
      public CommandFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class NetworkInfoValidationRemoteProxy : RemoteProxyBase, INetworkInfoValidation
   {
      public NetworkInfoValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class TopologyRemoteProxy : RemoteProxyBase, ITopology
   {
      public TopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class TraceRemoteProxy : RemoteProxyBase, ITrace
   {
      public TraceRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class ProcessImageValidationRemoteProxy : RemoteProxyBase, IProcessImageValidation
   {
      public ProcessImageValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class PhysicalTopologyRemoteProxy : RemoteProxyBase, IPhysicalTopology
   {
      public PhysicalTopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   class DatasetRemoteProxy : RemoteProxyBase, IDataset
   {
      public DatasetRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   /// <summary>
   /// Keyed by the exact interface: a reference naming an interface derived from IDataSubset finds
   /// no entry and is refused, even though this class would fit.
   /// </summary>
   class DataSubsetRemoteProxy : RemoteProxyBase, IDataSubset
   {
      public DataSubsetRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }
   }

   /// <summary>
   /// A surrogate for a remote <see cref="CancelEventHandler" /> (the cancel callback of
   /// IFrameUi.ShowProgress).
   /// </summary>
   class CancelEventHandlerProxy : CallbackProxyBase
   {
      public CancelEventHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
         : base(objectReference, managedObjectTable, remoteInvocation)
      {
      }

      /// <summary>
      /// The factory maps CancelEventHandler to this class, so what it creates is this surrogate;
      /// the delegate local code calls is the one made here.
      /// </summary>
      public override Delegate CreateDelegate()
      {
         // The method group conversion compiles only while InvokeCallbackVoid's parameters fit
         // CancelEventHandler's (object, EventArgs) shape.
         return new CancelEventHandler(InvokeCallbackVoid);
      }
   }
}
