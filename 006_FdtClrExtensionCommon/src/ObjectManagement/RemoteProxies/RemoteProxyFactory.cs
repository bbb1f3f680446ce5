using System;
using System.Collections.Generic;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.Channels;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.ProcessImage;
using Fdt.Dtm.Ui;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.Ui;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
   /// <summary>
   /// Creates the proxy for a remote object from the interface (or delegate type) its reference
   /// names.
   /// </summary>
   internal static class RemoteProxyFactory
   {
      /// <summary>
      /// Looked up by the exact Type parsed from the reference, so base or derived interfaces do
      /// not match each other. Delegate types such as AbortCallback are keys too; they map to
      /// callback surrogates, not delegates.
      /// </summary>
      static readonly Dictionary<Type, Type> ProxyTypes = new Dictionary<Type, Type>
      {
         { typeof(IDtm), typeof(DtmRemoteProxy) },
         { typeof(IDtmRoleAccess), typeof(DtmRoleAccessRemoteProxy) },
         { typeof(IDeviceData), typeof(DeviceDataRemoteProxy) },
         { typeof(IDeviceCustomConfiguration), typeof(DeviceCustomConfigurationRemoteProxy) },
         { typeof(IFunction), typeof(FunctionRemoteProxy) },
         { typeof(IStaticFunctionInformation), typeof(StaticFunctionInformationRemoteProxy) },
         { typeof(IHardwareInformation), typeof(HardwareInformationRemoteProxy) },
         { typeof(IScanning), typeof(ScanningRemoteProxy) },
         { typeof(INetworkData), typeof(NetworkDataRemoteProxy) },
         { typeof(IPorts), typeof(PortsRemoteProxy) },
         { typeof(IProcessImage), typeof(ProcessImageRemoteProxy) },
         { typeof(ISubscription), typeof(SubscriptionRemoteProxy) },
         { typeof(IFrame), typeof(FrameRemoteProxy) },
         { typeof(IFrameUi), typeof(FrameUiRemoteProxy) },
         { typeof(IProgressUi), typeof(ProgressUiRemoteProxy) },
         { typeof(IAuditTrail), typeof(AuditTrailRemoteProxy) },
         { typeof(IDtmProxy), typeof(DtmProxyRemoteProxy) },
         { typeof(IDtmProxyRoleAccess), typeof(DtmProxyRoleAccessRemoteProxy) },
         { typeof(IDataSubsetDictionary), typeof(DataSubsetDictionaryRemoteProxy) },
         { typeof(IDataSubset), typeof(DataSubsetRemoteProxy) },
         { typeof(IDtmUiFunction), typeof(DtmUiControlFunctionRemoteProxy) },
         { typeof(IDtmUiFunctionModal), typeof(DtmUiFunctionModalRemoteProxy) },
         { typeof(IDtmUiFunctionNonModal), typeof(DtmUiFunctionNonModalRemoteProxy) },
         { typeof(IReverseInvokeProxy), typeof(ReverseInvokeProxyRemoteProxy) },
         { typeof(IAsyncResult), typeof(AsyncResultRemoteProxy) },
         { typeof(AbortCallback), typeof(AbortCallbackProxy) },
         { typeof(SubscriptionCallback), typeof(SubscriptionCallbackProxy) },
         { typeof(CloseMeRequestHandler), typeof(CloseMeRequestHandlerProxy) },
         { typeof(CancelEventHandler), typeof(CancelEventHandlerProxy) },
         { typeof(IDtmInformation), typeof(DtmInformationRemoteProxy) },
         { typeof(IDtmUiMessaging), typeof(DtmUiMessagingRemoteProxy) },
         { typeof(IOnlineOperation), typeof(OnlineOperationRemoteProxy) },
         { typeof(IChildDtmEvents), typeof(ChildDtmEventsRemoteProxy) },
         { typeof(IReporting), typeof(ReportingRemoteProxy) },
         { typeof(IDtmMessaging), typeof(DtmMessagingRemoteProxy) },
         { typeof(IChannels), typeof(ChannelsRemoteProxy) },
         { typeof(IProcessData), typeof(ProcessDataRemoteProxy) },
         { typeof(ICommunicationChannelProxy), typeof(CommunicationChannelProxyRemoteProxy) },
         { typeof(IInstanceData), typeof(InstanceDataRemoteProxy) },
         { typeof(IComparison), typeof(ComparisonRemoteProxy) },
         { typeof(IInstanceCustomConfiguration), typeof(InstanceCustomConfigurationRemoteProxy) },
         { typeof(ICommandFunction), typeof(CommandFunctionRemoteProxy) },
         { typeof(INetworkInfoValidation), typeof(NetworkInfoValidationRemoteProxy) },
         { typeof(ITopology), typeof(TopologyRemoteProxy) },
         { typeof(ITrace), typeof(TraceRemoteProxy) },
         { typeof(IProcessImageValidation), typeof(ProcessImageValidationRemoteProxy) },
         { typeof(IPhysicalTopology), typeof(PhysicalTopologyRemoteProxy) },
         { typeof(IDataset), typeof(DatasetRemoteProxy) }
      };

      /// <summary>
      /// An enumerator of key/value pairs gets an EnumeratorProxy of the same key and value types;
      /// any other type without a proxy class is refused.
      /// </summary>
      public static object CreateRemoteProxy(ObjectReference reference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      {
         Type interfaceType = TypeParser.GetType(reference.ImplementedInterface);
         Type proxyType;
         if (!ProxyTypes.TryGetValue(interfaceType, out proxyType))
         {
            // For IEnumerator<KeyValuePair<string, int>> pairType is KeyValuePair<string, int>;
            // for a non-generic interface it is null.
            Type pairType = interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerator<>)
               ? interfaceType.GetGenericArguments()[0] : null;
            // IEnumerator<string>, a non-enumerator generic and any unmapped non-generic type all
            // end here.
            if (pairType == null || !pairType.IsGenericType || pairType.GetGenericTypeDefinition() != typeof(KeyValuePair<,>))
            {
               throw new NotSupportedException("No remote proxy for " + interfaceType.FullName + ".");
            }
            // GetGenericArguments gives [TKey, TValue] in order, so KeyValuePair<string, int>
            // yields EnumeratorProxy<string, int>.
            proxyType = typeof(EnumeratorProxy<,>).MakeGenericType(pairType.GetGenericArguments());
         }
         // Picks the public constructor matching these three arguments; the proxy classes are
         // internal, but their constructors must be public.
         return Activator.CreateInstance(proxyType, reference, managedObjectTable, remoteInvocation);
      }
   }
}
