using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using IQAPWCFService;
using ServerLogic.Tests;
using Xunit;

namespace WCFService.Tests
{
    /// <summary>
    /// Repository 12 (db_fenrevia12, made by ServerFixture at version 1) served by IQAPWCFWindowsService started as
    /// mono-service starts it (OnStart: migrates, then opens the host), with the settings of this assembly's App.config (013's settings on
    /// port 18733, repository 12); the client is a ChannelFactory on BasicHttpBinding as the desktop client uses.
    /// </summary>
    public class ServiceFixture : ServerFixture
    {
        public const uint Repo = 12;
        public readonly IQAPWCFWindowsService Service = new IQAPWCFWindowsService();
        public readonly ChannelFactory<IAPServerFunction> Factory;
        public readonly IAPServerFunction Client;

        public ServiceFixture() : base(Repo, false)
        {
            // mono-service calls OnStart on its main thread, which then only waits for signals: Mono's WCF
            // (TransactionChannelListener.OnOpen) leaves an ambient TransactionScope on the thread that opens
            // the host, in which the fixture's own later database writes would enlist and never commit
            var start = new Thread(() => typeof(ServiceBase).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Service, new object[] { new string[0] }));
            start.Start();
            start.Join();
            Factory = new ChannelFactory<IAPServerFunction>(new BasicHttpBinding { MaxReceivedMessageSize = 10000000 },
                "http://localhost:" + APServerFunctionService.GetMAPPort() + "/ELVIVIAApplicationPortal/service");
            Client = Factory.CreateChannel();
        }

        public override void Dispose()
        {
            Factory.Close();
            typeof(ServiceBase).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Service, null);
            base.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
