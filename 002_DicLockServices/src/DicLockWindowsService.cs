using System.ServiceProcess;

namespace DicLockServices
{
    /// <summary>
    /// The service that starts the lock server. On Windows it runs as a service, on Linux under
    /// mono-service. The first start argument names the ini file; without one the Configuration
    /// looks in its own places (/etc/opt/tserver on Linux).
    /// </summary>
    public class DicLockWindowsService : ServiceBase
    {
        public DicLockWindowsService()
        {
            this.ServiceName = "DicLockServices";
        }

        public static void Main()
        {
            ServiceBase.Run(new DicLockWindowsService());
        }

        protected override void OnStart(string[] args)
        {
            Configuration.Load(args != null && args.Length > 0 ? args[0] : null);
            DebugTraceService.InitEventLog();
            DebugTraceService.StartTracing();
            Configuration.Instance.LogConfiguration();
            EventReactor.Start();
            LockManager.Start();
            ClientManager.Start();
            ListenManager.Start();
        }

        protected override void OnStop()
        {
            ListenManager.Stop();
            ClientManager.Stop();
            LockManager.Stop();
            EventReactor.Stop();
            DebugTraceService.Stop();
            NetworkDrive.Instance.DisconnectAll();
        }
    }
}
