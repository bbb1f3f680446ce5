/*
 * Owns one side-by-side UI RPC session. Start creates the surrogate manager, a service host that
 * replies through the given transporter, and a managed object table over that host, and then
 * publishes itself as the static instance. HandleRequest deserializes an incoming XML request,
 * lets the service host answer it, and returns the serialized response. Stop disposes the table
 * before the surrogate manager and clears the static instance.
 */
using System;
using Fdt.ClrExtension.Common.Common;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Fdt.ClrExtension.Common.SxSUiControl
{
    internal class SxSUiRpcManager
    {
        /// <summary>
        /// Set only at the end of Start and cleared by Stop, so GetInstance returns null until a
        /// Start has finished and again after Stop.
        /// </summary>
        private static SxSUiRpcManager _theInstance;

        #region lifetime

        public SxSSurrogateManager SurrogateManager { get; private set; }
        public ManagedObjectTable ObjectTable { get; private set; }

        private SxSUiSurrogateManagerServiceHost _serviceHost;

        public static SxSUiRpcManager GetInstance()
        {
            return _theInstance;
        }

        public void Start(string serializedInteractionManagerConfiguration, ISxSTransporter callback)
        {
            SurrogateManager = new SxSSurrogateManager();

            _serviceHost = new SxSUiSurrogateManagerServiceHost(callback, SurrogateManager);
            ObjectTable = new ManagedObjectTable(_serviceHost);

            // The surrogate manager receives the host and the table before it is initialized with
            // the configuration string.
            SurrogateManager.Setup(_serviceHost, ObjectTable);
            SurrogateManager.Initialize(serializedInteractionManagerConfiguration);
            // Publishing comes last, so an exception during setup leaves the static instance
            // unchanged.
            _theInstance = this;
        }

        public void Stop()
        {
            if (ObjectTable != null)
            {
                ObjectTable.Dispose();
                ObjectTable = null;
            }

            if (SurrogateManager != null)
            {
                SurrogateManager.Dispose();
                SurrogateManager = null;
            }

            _theInstance = null;
        }

        #endregion

        public string HandleRequest(string requestXml, string requestType)
        {
            // requestType is an assembly-qualified type name, such as the one the service host
            // sends with its own requests. Type.GetType returns null for a name it cannot resolve.
            var type = Type.GetType(requestType);
            var request = DataContractHelper.Deserialize<TransporterRequest>(type, requestXml);

            // Requires a prior Start, because _serviceHost is assigned only there.
            var response = _serviceHost.HandleRequest(request);

            var responseXml = DataContractHelper.Serialize(response);

            return responseXml;
        }
    }
}
