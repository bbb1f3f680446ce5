// Stand-in for the FDT 1.2 COM interop interfaces of Jigfdt.Fdt100, written for this project.
// The real assembly is the interop library of the FDT 1.2 type library through which a frame
// application (the container) and device drivers (DTMs/BTMs) call each other over COM. Here they are
// plain .NET interfaces holding only the members that FDConfigurator implements and calls.

namespace Jigfdt.Fdt100
{
    /// <summary>Services the frame application offers to a DTM.</summary>
    public interface IFdtContainer
    {
        string GetXmlSchemaPath();
        bool LockDataSet(string systemTag);
        bool SaveRequest(string systemTag);
        bool UnlockDataSet(string systemTag);
    }

    /// <summary>Events a DTM reports to the frame application.</summary>
    public interface IDtmEvents
    {
        void OnApplicationClosed(string invokeId);
        void OnChannelFunctionChanged(string systemTag, string channelPath);
        void OnDownloadFinished(string invokeId, bool success);
        void OnErrorMessage(string systemTag, string errorMessage);
        void OnFunctionChanged(string systemTag);
        void OnInvokedFunctionFinished(string invokeId, bool success);
        void OnNavigation(string systemTag);
        void OnOnlineStateChanged(string systemTag, bool onlineState);
        void OnParameterChanged(string systemTag, string parameter);
        void OnPreparedToRelease(string systemTag);
        void OnPreparedToReleaseCommunication(string systemTag);
        void OnPrint(string systemTag, string functionCall);
        void OnProgress(string systemTag, string title, short percent, bool show);
        void OnScanResponse(string invokeId, string response);
        void OnUploadFinished(string invokeId, bool success);
    }

    public interface IDtmEvents2
    {
        void OnStateChanged(string systemTag, string xmldoc);
    }

    public interface IDtmAuditTrailEvents
    {
        void OnAuditTrailEvent(string systemTag, string logEntry);
        bool OnEndTransaction(string systemTag);
        bool OnStartTransaction(string systemTag);
    }

    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
        bool OpenActiveXControlRequest(string systemTag, string functionCall);
    }

    public interface IFdtActiveX2
    {
        bool CloseChannelActiveXControlRequest(string invokeId);
        bool OpenChannelActiveXControlRequest(string channelPath, string functionCall);
        bool OpenDialogActiveXControlRequest(string systemTag, string functionCall);
        bool OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall);
    }

    public interface IFdtDialog
    {
        string UserDialog(string systemTag, string userMessage);
    }

    public interface IFdtTopology
    {
        string CreateChild(string deviceType, string channelPath);
        bool DeleteChild(string systemTag, string channelPath);
        string GetChildNodes(string systemTag, string channelPath);
        IDtm GetDtmForSystemTag(string systemTag);
        string GetDtmInfoList();
        string GetParentNodes(string systemTag);
        bool MoveChild(string systemTag, string destinationchannelPath);
        bool ReleaseDtmForSystemTag(string systemTag);
    }

    public interface IFdtBtmTopology
    {
        string CreateChild(string deviceType, string channelPath);
        bool DeleteChild(string systemTag, string channelPath);
        string GetChildNodes(string systemTag, string channelPath);
        IBtm GetBtmForSystemTag(string systemTag);
        string GetBtmInfoList();
        string GetParentNodes(string systemTag);
        bool MoveChild(string systemTag, string destinationchannelPath);
        bool ReleaseBtmForSystemTag(string systemTag);
    }

    public interface IDtmRedundancyEvents
    {
        bool OnAddedRedundantChild(string systemTag, string channelPath);
        bool OnRemovedRedundantChild(string systemTag, string channelPath);
    }

    public interface IDtmSingleDeviceDataAccessEvents
    {
        void OnDeviceItemListChanged(string systemTag);
        void OnItemListResponse(string invokeId, string response);
        void OnReadResponse(string invokeId, string response);
        void OnWriteResponse(string invokeId, string response);
    }

    /// <summary>A device driver; the frame hands it the container it is to call.</summary>
    public interface IDtm
    {
        bool Environment(string systemTag, IFdtContainer container);
    }

    /// <summary>A block type manager; FDConfigurator only passes it on.</summary>
    public interface IBtm
    {
    }
}
