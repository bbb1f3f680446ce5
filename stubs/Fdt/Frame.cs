// A stand-in for the frame interfaces of the FDT 2 standard assemblies (Fdt.Frame and its
// namespaces), written for this project because no registry serves them. Only the members that
// the CLR extension's proxies implement are declared.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame.Storage;
using Fdt.Frame.Ui;

namespace Fdt.Frame
{
    public interface IFrame
    {
        IFrameUi FrameUi { get; }
        ITopology Topology { get; }
        ITrace Trace { get; }
        IAuditTrail AuditTrail { get; }
        IProcessImageValidation ProcessImageValidation { get; }
        IPhysicalTopology PhysicalTopology { get; }
        Version FdtVersion { get; }
    }

    public interface IAuditTrail
    {
        void Notify(FdtList<AuditTrail.AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
    }

    public interface IDtmProxy
    {
        Guid DtmSystemTag { get; }
        string DtmSystemGuiLabel { get; }
        TypeInfo DtmType { get; }
        IInstanceData InstanceData { get; }
        IDeviceData DeviceData { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IHardwareInformation HardwareInformation { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
        IPorts Ports { get; }
        IDtmMessaging DtmMessaging { get; }
        IDtmProxyRoleAccess GetDtmProxyRoleAccess(Guid roleId);
    }

    public interface IDtmProxyRoleAccess
    {
        IDeviceData DeviceData { get; }
        IInstanceData InstanceData { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
    }

    public interface ITopology { }
    public interface ITrace { }
    public interface IProcessImageValidation { }
    public interface IPhysicalTopology { }

    [DataContract] public class UserInfo { }
    [DataContract] public class ChangedTopologyNodes { }
}

namespace Fdt.Frame.AuditTrail
{
    [DataContract] public class AuditTrailNotification { }
}

namespace Fdt.Frame.Storage
{
    public interface IDataset { }

    public interface IDataSubset { }

    public interface IDataSubsetDictionary : IEnumerable<KeyValuePair<string, IDataSubset>>
    {
        IDataSubset this[string key] { get; }
        IDataSubset Add(string key, byte[] data);
        IDataSubset Add(string key, byte[] data, string descriptor);
        bool Remove(string key);
        void Clear();
        bool ContainsKey(string key);
        bool TryGetValue(string key, out IDataSubset dataSubset);
    }
}

namespace Fdt.Frame.Ui
{
    public delegate void CancelEventHandler();

    public interface IFrameUi
    {
        MessageBoxResult ShowMessageBox(string messageBoxText);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);
        IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState);
        void EndOpenDtmUi(IAsyncResult asyncResult);
        IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);
        void EndCloseDtmUi(IAsyncResult asyncResult);
        IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState);
        FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult);
    }

    public interface IProgressUi
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }
}
