// A stand-in for the DTM interfaces of the FDT 2 standard assemblies (Fdt.Dtm and its namespaces),
// written for this project because no registry serves them. Only the members that the CLR
// extension's proxies implement are declared; the data types carry no more than a test needs.
using System;
using System.Runtime.Serialization;
using Fdt.Frame;
using Fdt.Frame.Storage;

namespace Fdt.Dtm
{
    public delegate void ActiveTypeChangedEventHandler(TypeInfo activeType);
    public delegate void OnlineStateChangedEventHandler(bool isOnline);
    public delegate void DeviceTypeCheckFinishedEventHandler(bool matches);
    public delegate void CommunicationInProgressChangedEventHandler(bool inProgress);

    public interface IDtm
    {
        event ActiveTypeChangedEventHandler ActiveTypeChanged;
        event OnlineStateChangedEventHandler OnlineStateChanged;
        event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished;
        event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;
        IDtmInformation DtmInformation { get; }
        IDtmUiMessaging DtmUiMessaging { get; }
        IHardwareInformation HardwareInformation { get; }
        IOnlineOperation OnlineOperations { get; }
        Channels.IChannels Channels { get; }
        DataAccess.IDeviceData DeviceData { get; }
        DataAccess.IInstanceData InstanceData { get; }
        Functions.IFunction Functions { get; }
        Functions.ICommandFunction CommandFunction { get; }
        Network.INetworkData NetworkData { get; }
        IO.IProcessData ProcessData { get; }
        ProcessImage.IProcessImage ProcessImage { get; }
        IChildDtmEvents ChildDtmEvents { get; }
        DataAccess.IComparison Comparison { get; }
        IReporting Reporting { get; }
        Network.INetworkInfoValidation NetworkInfoValidation { get; }
        Network.IPorts Ports { get; }
        IDtmMessaging DtmMessaging { get; }
        AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration { get; }
        AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration { get; }
        Version FdtVersion { get; }
        Guid DtmSystemTag { get; }
        string DtmSystemGuiLabel { get; set; }
        TypeInfo ActiveType { get; }
        TraceEventType TraceLevel { get; set; }
        void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame);
        void InitData(Guid typeId, IDataset dataset);
        void LoadData(IDataset dataset, bool isCloned, FdtList<ChangedTopologyNodes> newChildTopology);
        void LoadData(Guid newTypeId, IDataset dataset);
        IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndConfiguration(IAsyncResult asyncResult);
        void Run();
        void EnableCommunication(IO.ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode);
        void DisableCommunication();
        IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndStopCommunication(IAsyncResult asyncResult);
        IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
        IDtmRoleAccess GetDtmRoleAccess(Guid roleId);
    }

    public interface IDtmRoleAccess
    {
        DataAccess.IDeviceData DeviceData { get; }
        DataAccess.IInstanceData InstanceData { get; }
        Functions.IFunction Functions { get; }
        Functions.ICommandFunction CommandFunction { get; }
        Network.INetworkData NetworkData { get; }
        IO.IProcessData ProcessData { get; }
        DataAccess.IComparison Comparison { get; }
        IReporting Reporting { get; }
    }

    public interface IHardwareInformation
    {
        IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelHardwareScan(IAsyncResult asyncResult);
        DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult);
    }

    public interface IScanning
    {
        IAsyncResult BeginScanRequest(Communication.ScanRequest request, ProgressCallback<FdtList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState);
        void CancelScanRequest(IAsyncResult asyncResult);
        FdtList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult);
    }

    public interface IDtmInformation { }
    public interface IDtmUiMessaging { }
    public interface IOnlineOperation { }
    public interface IChildDtmEvents { }
    public interface IReporting { }
    public interface IDtmMessaging { }
    public interface IDtmInfoBuilder { }

    public enum TraceEventType { Error, Warning, Information, Verbose }
    public enum ConnectMode { Online, Offline }

    [DataContract] public class TypeInfo { }
    [DataContract] public class DeviceScanInfo { }

    /// <summary>Names a class in a DTM assembly.</summary>
    [DataContract]
    public class DynamicClassReference
    {
        [DataMember] public Deployment.AssemblyInfo AssemblyInfo { get; set; }
        [DataMember] public string ClassName { get; set; }
    }
}

namespace Fdt.Dtm.Channels
{
    public interface IChannels { }
}

namespace Fdt.Dtm.IO
{
    public interface IProcessData { }
    public interface ICommunicationChannelProxy { }
}

namespace Fdt.Dtm.DataAccess
{
    public delegate void DataInfoChangedEventHandler(DataInfo dataInfo);
    public delegate void ModifiedInDeviceChangedEventHandler(ModificationInDevice modification);

    public interface IData
    {
        event DataInfoChangedEventHandler DataInfoChanged;
        IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGetDataInfo(IAsyncResult asyncResult);
        DataInfo EndGetDataInfo(IAsyncResult asyncResult);
        IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        void CancelRead(IAsyncResult asyncResult);
        FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult);
        IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        void CancelWrite(IAsyncResult asyncResult);
        FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult);
    }

    public interface IDeviceData : IData
    {
        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;
        ModificationInDevice ModifiedInDevice { get; }
    }

    public interface IInstanceData { }
    public interface IComparison { }

    [DataContract] public class DataInfo { }
    [DataContract] public class ReadRequest { [DataMember] public string Id { get; set; } }
    [DataContract] public class WriteRequest { }
    [DataContract] public class ResponseInfo { [DataMember] public string Id { get; set; } [DataMember] public string Value { get; set; } }
    [DataContract] public class IdReference { }
    public enum ModificationInDevice { NotModified, Modified }
}

namespace Fdt.Dtm.AccessControl
{
    public interface ICustomConfiguration
    {
        IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState);
        DataAccess.DataInfo EndGetAllDataInfo(IAsyncResult asyncResult);
        IAsyncResult BeginEnableParameters(FdtList<DataAccess.IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState);
        void EndEnableParameters(IAsyncResult asyncResult);
    }

    public interface IDeviceCustomConfiguration : ICustomConfiguration { }
    public interface IInstanceCustomConfiguration { }
}

namespace Fdt.Dtm.Functions
{
    public delegate void FunctionsChangedEventHandler(FunctionInfo functionInfo);

    public interface IFunction
    {
        event FunctionsChangedEventHandler FunctionsChanged;
        FunctionInfo FunctionInfo { get; }
    }

    public interface IStaticFunctionInformation
    {
        StaticFunctionInfo GetStaticFunctions(TypeInfo type);
    }

    public interface ICommandFunction { }
    public interface IStaticFunction { }

    [DataContract] public class FunctionInfo { }
    [DataContract] public class StaticFunctionInfo { }
    [DataContract] public class UiFunction { }
    [DataContract] public class FunctionResult { }
}

namespace Fdt.Dtm.Network
{
    public delegate void AddressInfoChangedEventHandler(AddressInfo addressInfo);
    public delegate void NetworkDataInfoChangedEventHandler(NetworkDataInfo networkDataInfo);

    public interface INetworkData
    {
        event AddressInfoChangedEventHandler AddressInfoChanged;
        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        FdtList<BusCategory> ActiveProtocols { get; set; }
        AddressInfo GetAddressInfo(Guid protocolId);
        void SetAddressInfo(AddressInfo deviceAddresses);
        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);
        void SetNetworkData(NetworkData networkData);
    }

    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);
        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }

    public interface INetworkInfoValidation { }

    [DataContract] public class AddressInfo { [DataMember] public string Address { get; set; } }
    [DataContract] public class NetworkDataInfo { }
    [DataContract] public class NetworkData { }
    [DataContract] public class PortInfo { }
}

namespace Fdt.Dtm.ProcessImage
{
    public delegate void ProcessImageChangedEventHandler(ProcessImageInfo processImageInfo);

    public interface IProcessImage
    {
        event ProcessImageChangedEventHandler ProcessImageChanged;
        FdtList<BusMasterInfo> BusMasterInfo { get; set; }
        IAsyncResult BeginGetProcessImageInfo(string masterId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGetProcessImageInfo(IAsyncResult asyncResult);
        ProcessImageInfo EndGetProcessImageInfo(IAsyncResult asyncResult);
        IAsyncResult BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndSetProcessImageInfo(IAsyncResult asyncResult);
        void SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked);
    }

    [DataContract] public class BusMasterInfo { }
    [DataContract] public class ProcessImageInfo { }
}

namespace Fdt.Dtm.Ui
{
    /// <summary>A DTM user interface function; the UI class itself implements one of these.</summary>
    public interface IDtmUiFunction { }
    public interface IDtmUiFunctionModal : IDtmUiFunction { }
    public interface IDtmUiFunctionNonModal : IDtmUiFunction { }

    public delegate void CloseMeRequestHandler();
}
