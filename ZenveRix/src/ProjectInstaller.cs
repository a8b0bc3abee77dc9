/*
 * Installs the program as a Windows service. The RunInstaller attribute lets the install tooling
 * find this class, and the constructor adds a process installer and a service installer to
 * Installers.
 */
using ExportService.Data;
using System.Configuration.Install;

namespace ZenveRix
{
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller process;
        private System.ServiceProcess.ServiceInstaller service;
        private System.ComponentModel.IContainer components;

        public ProjectInstaller()
        {
            // Installer for service process
            process = new System.ServiceProcess.ServiceProcessInstaller
            {
                Account = System.ServiceProcess.ServiceAccount.LocalSystem
            };


            // The service names and description come from ServiceInfo. Automatic start with
            // DelayedAutoStart starts the service shortly after boot.
            service = new System.ServiceProcess.ServiceInstaller
            {
                ServiceName = ServiceInfo.ServiceName,
                DisplayName = ServiceInfo.ServiceName,
                Description = ServiceInfo.ServiceDescription,
                DelayedAutoStart = true,
                StartType = System.ServiceProcess.ServiceStartMode.Automatic
            };

            Installers.AddRange(new System.Configuration.Install.Installer[] { process, service });
        }

        protected override void Dispose(bool disposing)
        {
            // The null check covers the case where components was never created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
