/*
 * Starts the WPF export client as a single instance and keeps app-wide state in static members:
 * the configuration and WAccess repositories, the MySQL and SQL Server settings, and the service
 * client. RunExportApp decides whether startup is hidden, claims the single-instance slot by the
 * assembly GUID and runs the App. OnStartup then shows the splash screen, wires global exception
 * logging and opens the main window. Connection changes travel through the static
 * ExportServiceOnline and ExportServiceOffline events: CheckConnectionToService opens the client
 * and raises Online, and the App instance answers Online by syncing the repositories and settings.
 * A failure while building the main window ends the process after a warning.
 */
using Microsoft.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Export
{
    public class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Reset to false at the start of every RunExportApp and set to true only when the first
        /// command-line argument is "hide" in any letter case.
        /// </summary>
        public static bool IsOnStartupHide { get; set; } = false;

        /// <summary>
        /// Raised with a null sender by the Notify methods, or with the client as sender when
        /// CheckConnectionToService opens it; only ExportServiceOnline gets a handler here,
        /// attached in OnStartup, so raising it before then syncs nothing.
        /// </summary>
        public static event EventHandler ExportServiceOnline;
        public static event EventHandler ExportServiceOffline;

        public static void NotifyOffline()
        {
            ExportServiceOffline?.Invoke(null, EventArgs.Empty);
        }

        public static void NotifyOnline()
        {
            ExportServiceOnline?.Invoke(null, EventArgs.Empty);
        }

        private static DataAccess.ConfigurationRepository configRepository = new DataAccess.ConfigurationRepository();
        public static DataAccess.ConfigurationRepository ConfigRepository { get { return configRepository; } }
        private static DataAccess.WAccessRepository waccessRepository = new DataAccess.WAccessRepository();
        public static DataAccess.WAccessRepository WaccessRepository { get { return waccessRepository; } }
        public static DataAccess.MySqlSettings MySQLSettings { get; } = new DataAccess.MySqlSettings();
        public static DataAccess.SQLServerSettings SQLServerSettings { get; } = new DataAccess.SQLServerSettings();

        public static bool IsSKOVassembly { get; set; }

        /// <summary>
        /// Picks one of two localized names by IsSKOVassembly, so the flag must be set before the
        /// name is first used in a log line or message.
        /// </summary>
        public static string DisplayName
        {
            get
            {
                return IsSKOVassembly ? Export.Properties.Strings.MainWindowViewModel_DisplayName : Export.Properties.Strings.MainWindowViewModel_DisplayNameBD;
            }
        }

        /// <summary>
        /// Only CheckConnectionToService replaces this or sets it to null, so callers must expect
        /// null after a failed connection attempt.
        /// </summary>
        public static ExportSvc.ExportV3ServicesClient ExportSvcClient { get; private set; }

        static Views.MainWindow mainwin;

        public static void RunExportApp()
        {
            IsOnStartupHide = false;

            System.Reflection.Assembly ourAssembly = System.Reflection.Assembly.GetEntryAssembly();
            // Fallback key, used only when the entry assembly carries no GuidAttribute.
            string guid = ourAssembly.GetType().GUID.ToString();
            object[] attrs = ourAssembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true);
            string[] argumentsList = Environment.GetCommandLineArgs();

            if (attrs.Length > 0)
            {
                guid = (attrs[0] as System.Runtime.InteropServices.GuidAttribute).Value;
            }

            // Element 0 of GetCommandLineArgs is the program itself, so the first user argument is
            // at index 1; for example "Export.exe HIDE" lowers to "hide" and sets the flag.
            if (argumentsList.Count() > 1 && argumentsList[1].ToLower() == "hide")
            {
                IsOnStartupHide = true;
            }

            try
            {
                // Only the first process gets true and goes on to build and run the App; a later
                // process logs an error and returns.
                if (SingleInstance<App>.InitializeAsFirstInstance(guid))
                {

                    // force using specific them we want. (ie. Office theme on all Windows) Not hook on OS theme.
                    DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName = "Office2007Black";

                    try
                    {
                        var application = new App();

                        application.Run();
                    }
                    finally
                    {
                        // Releases the single-instance claim after Run returns or throws, so the
                        // next start can become the first instance.
                        SingleInstance<App>.Cleanup();
                    }
                }
                else
                {
                    var msg = String.Format("Another Instance of {0} GUI is Running.", App.DisplayName);
                    Export.Services.LoggerService.Instance.Error(msg);
                }
            }
            catch (Exception ex)
            {
                string message = String.Format("Another Instance of {0} GUI is Running.", App.DisplayName);
                Export.Services.LoggerService.Instance.Error(message, ex);
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static void LogHandledException(string header, Exception e)
        {
            Export.Services.LoggerService.Instance.Error(String.Format("[Handled Exception ({0})]", header), e);
        }

        #region ISingleInstanceApp

        /// <summary>
        /// The passed arguments are not read; setting Topmost to true and then false brings the
        /// existing main window to the front without leaving it pinned above other windows, and the
        /// method always returns true.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            MainWindow.Topmost = true;
            MainWindow.Show();
            MainWindow.Topmost = false;
            MainWindow.Show();
            return true;
        }
        #endregion

        internal static bool CheckConnectionToService()
        {
            bool isconnectionsuccessful = false;
            try
            {
                // The client is rebuilt when it is missing or in any state other than Created,
                // Opened or Opening. For example, a Faulted client is replaced, the new one is
                // opened, Online is raised and the method returns true.
                if (ExportSvcClient == null ||
                    ExportSvcClient.State != System.ServiceModel.CommunicationState.Created &&
                ExportSvcClient.State != System.ServiceModel.CommunicationState.Opened &&
                ExportSvcClient.State != System.ServiceModel.CommunicationState.Opening)
                {
                    ExportSvcClient = new ExportSvc.ExportV3ServicesClient();
                }
                if (ExportSvcClient.State != System.ServiceModel.CommunicationState.Opened)
                {
                    // Online is raised only when Open is called here, so a client that is already
                    // open returns true without syncing again.
                    ExportSvcClient.Open();
                    ExportServiceOnline?.Invoke(ExportSvcClient, EventArgs.Empty);
                }

                isconnectionsuccessful = true;
            }
            catch (Exception ex1)
            {
                LogHandledException("App.CheckConnectionToService()", ex1);
                // Dropping the client makes the next call start from a fresh one, and the method
                // then returns false.
                ExportSvcClient = null;
            }
            return isconnectionsuccessful;
        }

        #region Startup

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // No App.xaml: the styles the views name by StaticResource are merged here.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Export;component/src/Resource/Styles.xaml", UriKind.Relative) });

            DevExpress.Xpf.Core.ClearAutomationEventsHelper.IsEnabled = false;

            // Set the System.Windows.Threading.Dispatcher.UnhandledException event to the Dispatcher instance of the main UI thread.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            // Both dispatcher handlers mark the exception handled, so exceptions on the UI thread
            // are logged and the app keeps running instead of ending.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            // Exceptions from other threads cannot be marked handled; this handler logs them and
            // asks the application to shut down when the runtime reports termination.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //
            // Splash Screen
            //
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // With ShutdownMode set to OnExplicitShutdown just above, closing the splash or the
            // main window does not end the app; only an explicit Shutdown or Environment.Exit
            // does. The splash variant follows the same IsSKOVassembly choice as the display name.
            if (IsSKOVassembly)
            {
                DevExpress.Xpf.Core.DXSplashScreen.Show<Views.SplashScreen>();
            }
            else
            {
                DevExpress.Xpf.Core.DXSplashScreen.Show<Views.SplashScreenBD>();
            }

            var ourAssembly = System.Reflection.Assembly.GetEntryAssembly();
            Version ver = ourAssembly.GetName().Version;
            var copyright = System.Diagnostics.FileVersionInfo.GetVersionInfo(ourAssembly.Location).LegalCopyright;
            string header = String.Format("{0} Version {1} {2}", App.DisplayName, ver.ToString(), copyright);

            Export.Services.LoggerService.Instance.Info(String.Format("/****** Application [{0}] ** Startup [PId:{1}] ****/", header, System.Diagnostics.Process.GetCurrentProcess().Id));
            try
            {
                // Attached before the main window is created, so any Online event raised from here
                // on runs the sync.
                ExportServiceOnline += App_ExportServiceOnline;
                
                try
                {
                    // A failure to hook session switching is logged and does not stop startup.
                    Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                }
                catch( Exception ex )
                {
                    Export.Services.LoggerService.Instance.Error("Failed to attach to SessionSwitch event.", ex);
                }

                mainwin = new Views.MainWindow();
                mainwin.Show();
            }
            catch (Exception ex1)
            {
                LogHandledException("OnStartup(StartupEventArgs e)", ex1);
                // Any exception while creating or showing the main window is treated as a lost
                // service, and the process exits.
                App_ExportServiceDisconnected();
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // The static SystemEvents event would otherwise keep a reference to this App
                // instance.
                Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            }
            catch (Exception ex)
            {
                Export.Services.LoggerService.Instance.Error("Failed to detach SessionSwitch event", ex);
            }

            Export.Services.LoggerService.Instance.Info(String.Format("/****** Application [{0}] ** Exit [PId:{1}] ****/", App.DisplayName, System.Diagnostics.Process.GetCurrentProcess().Id));

            base.OnExit(e);
        }
        private void App_ExportServiceOnline(object sender, EventArgs e)
        {
            try
            {
                // Runs in the order WAccess, MySQL, SQL Server; an exception in one step is logged
                // and the remaining steps are skipped.
                waccessRepository.SyncAndRefresh();
                MySQLSettings.Sync();
                SQLServerSettings.Sync();
            }
            catch (Exception ex)
            {
                LogHandledException("App_ExportServiceOnline", ex);
            }
        }

        /// <summary>
        /// Fires on lock, unlock and user switches alike, because the reason is not checked; it
        /// expects the main window's DataContext to be a MainWindowViewModel, and the cast throws
        /// otherwise.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            // Refreshing Service Info on mainwindow after session switch
            ((Export.ViewModel.MainWindowViewModel)MainWindow.DataContext).NotifyRefresh();
        }

        private void App_ExportServiceDisconnected()
        {
            // A splash that is still showing is closed first so that only the warning is left on
            // screen. Cleanup is called here because Environment.Exit ends the process at once,
            // without running the finally block in RunExportApp.
            if (DevExpress.Xpf.Core.DXSplashScreen.IsActive)
            {
                DevExpress.Xpf.Core.DXSplashScreen.Close();
            }

            MessageBox.Show(Export.Properties.Strings.MainWindowViewModel_ExportService_Disconnected, "Export", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            SingleInstance<App>.Cleanup();
            Environment.Exit(0);
        }
        #endregion

        #region Global Error Handling

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogUnhandledException("Application.DispatcherUnhandledException", e.Exception);
            e.Handled = true;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogUnhandledException("AppDomain.UnhandledException", (Exception)e.ExceptionObject);
            if (e.IsTerminating)
            {
                Current.Shutdown();
            }
        }

        void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogUnhandledException("Dispatcher.UnhandledException", e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Shared by all three global handlers; the header names the event that caught the
        /// exception, and the "[Unhandled Exception" prefix sets these entries apart from the ones
        /// LogHandledException writes.
        /// </summary>
        void LogUnhandledException(string header, Exception e)
        {
            Export.Services.LoggerService.Instance.Error(String.Format("[Unhandled Exception ({0})]", header), e);
        }
        #endregion
    }
}
