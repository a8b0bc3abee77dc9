using ExportService.Core;
using ExportService.Data;
using ExportService.Services;
using Mono.Unix;
using Mono.Unix.Native;
using System;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;

namespace ExportService
{
    /// <summary>
    /// The export service: starts the export server and hosts the WCF services of the contract
    /// (endpoints in the exe's App.config).
    /// </summary>
    public class ExportMainService : ServiceBase
    {
        private ServiceHost host;

        public ExportMainService()
        {
            ServiceName = ServiceInfo.ServiceName;
        }

        /// <summary>
        /// Runs the service under the service manager, or in the foreground until Ctrl+C (or
        /// SIGTERM under Mono) when started from a terminal.
        /// </summary>
        public static void RunService(string[] args)
        {
            var service = new ExportMainService();
            // Mono reports UserInteractive false even on a terminal; under Mono a service is hosted
            // by mono-service.exe, which is then the first command-line argument.
            bool isMono = Type.GetType("Mono.Runtime") != null;
            bool foreground = Environment.UserInteractive || isMono && !Environment.GetCommandLineArgs()[0].EndsWith("mono-service.exe", StringComparison.OrdinalIgnoreCase);
            if (!foreground)
            {
                ServiceBase.Run(service);
                return;
            }

            service.OnStart(args);
            Console.WriteLine($"{service.ServiceName} is running, data folder {ServiceInfo.DataFolderPath}. Press Ctrl+C to stop.");
            if (isMono)
            {
                WaitForUnixSignal();
            }
            else
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            service.OnStop();
            Console.WriteLine($"{service.ServiceName} stopped.");
        }

        private static void WaitForUnixSignal()
        {
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
        }

        protected override void OnStart(string[] args)
        {
            ExportServer.Instance.InitAsync().Wait();
            host = new ServiceHost(typeof(ExportV3Service));
            host.Open();
            LoggerService.Instance.Info($"{ServiceName} started");
        }

        protected override void OnStop()
        {
            try
            {
                // Registered clients are told before their sessions close
                ExportServer.Instance.ShutdownAsync().Wait();
                host?.Close();
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Warn("Failure occured stopping the service", ex);
                host?.Abort();
            }
            LoggerService.Instance.Info($"{ServiceName} stopped");
        }
    }
}
