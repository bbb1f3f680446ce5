/*
 * Hosts the application portal as a Windows service. Main hands an instance to the service control
 * manager, and OnStart migrates the database first, opening a WCF host for APServerFunctionService
 * only when migration returns a normal or version-2-updated result. OnStop closes the host and
 * clears the field, so a later start builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceProcess;

using MiroMex.Def;
namespace IQAPWCFService
{
    public class IQAPWCFWindowsService : ServiceBase
    {
        public IQAPWCFWindowsService()
        {
            this.ServiceName = "ELVIVIA iQ AppPortal Service";
        }

        public ServiceHost serviceHost = null;

        public static void Main()
        {
            ServiceBase.Run(new IQAPWCFWindowsService());
        }

        protected override void OnStart(string[] args)
        {
            // If already started, close ServiceHost.
            if (this.serviceHost != null)
            {
                this.serviceHost.Close();
            }
            
            // Migration runs before the host opens, so no request reaches the service until the
            // database outcome is known.
            uint ret = APServerFunctionService.MigrateDB();

            // start service host if can use database
            if((uint)Def.RESULT_CD.NORMAL == ret
                || (uint)Def.RESULT_CD.UPDATE_V2 == ret)
            {
                uint uiServerPort = APServerFunctionService.GetMAPPort();
                string address = string.Format("http://localhost:{0}/ELVIVIAApplicationPortal/service",uiServerPort.ToString());
                var baseAddress = new Uri(address);
                this.serviceHost = new ServiceHost(typeof(APServerFunctionService), baseAddress);
                serviceHost.Open();
            }
            // if cannot used database, stop service.
            else
            {
                // Any other result code stops the service instead of leaving it running with no
                // host.
                if (this.CanStop)
                {
                    this.Stop();
                }
            }
        }
        
        protected override void OnStop()
        {
            if (this.serviceHost != null)
            {
                this.serviceHost.Close();
                this.serviceHost = null;
            }
        }

        /// <summary>
        /// 接続維持メッセージ受信リスト [key:repositoryID][value:keepaliveData]
        /// </summary>
        static public Dictionary<int, MiroMex.Def.common.KeepAliveData> KeepAliveList = new Dictionary<int, MiroMex.Def.common.KeepAliveData>();
    }
}
