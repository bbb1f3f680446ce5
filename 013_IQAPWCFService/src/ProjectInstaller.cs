/*
 * Registers the Windows service at install time: the process installer runs it under the
 * LocalSystem account, and the service installer's name matches the ServiceName set in the
 * service's constructor.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace IQAPWCFService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller process;
        private ServiceInstaller service;

        public ProjectInstaller()
        {
            process = new ServiceProcessInstaller();
            process.Account = ServiceAccount.LocalSystem;
            service = new ServiceInstaller();
            service.ServiceName = "ELVIVIA iQ AppPortal Service";
            //Installers コレクション には、インストールするときに作動させる Installer インスタンスが追加されます。
            base.Installers.Add(process);
            base.Installers.Add(service);
        }
    }
}
