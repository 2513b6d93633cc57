/*
 * 服务安装程序：/i、/u 通过 AssemblyInstaller 找到它，安装或卸载名为 torsaLin 的服务。
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace TorsaLin
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            // The service runs under LocalSystem and starts automatically with the system.
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "torsaLin", StartType = ServiceStartMode.Automatic });
        }
    }
}
