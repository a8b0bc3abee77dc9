// ReSharper disable InconsistentNaming

using DevExpress.Xpf.Grid;
using Export.DataAccess;
using Export.ExportSvc;
using Export.Infrastructure;
using Export.Model;
using Export.Properties;
using Export.Services;
using Export.Views;
using ExportService.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Export.ViewModel
{
    /// <summary>
    /// Backs the main window of an export configuration tool. It lists configurations from a
    /// repository and runs add, edit, copy, remove, enable, manual export and historical export
    /// actions through the export service client held by App. A dispatcher timer re-checks that
    /// client and a duplex status-message client, reconnects when either is down, and switches
    /// between 5 and 30 second intervals when the connection goes down or comes back. Connection
    /// state and the selected row decide which commands are available and what their tooltips say.
    /// The service calls Notify on this object to reload the list, set the status text or drop the
    /// connections. Most actions end by refilling the single bound collection through
    /// GetConfigData.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, ExportSvc.IStatusMessageCallback
    {
        #region Fields

        /// <summary>
        /// The window this view model drives. AboutClick, AddNewClick and the dialog-opening
        /// methods cast it to MainWindow, so it must be that concrete type when they run.
        /// </summary>
        private Export.Services.IMainWindow mainWindow;
        private RelayCommand closecommand;
        private RelayCommand addcommand;
        private RelayCommand aboutcommand;
        private RelayCommand logcommand;
        private RelayCommand servicelogcommand;
        private RelayCommand helpcommand;
        private RelayCommand exitcommand;
        private RelayCommand mysqlsettingscommand;
        private RelayCommand sqlserversettingscommand;
        private RelayCommand<object> editselectedrowscommand;
        private RelayCommand<object> removeselectedrowscommand;
        private RelayCommand<object> exportselectedrowscommand;
        private RelayCommand<object> copyselectedrowscommand;
        private RelayCommand<object> historicalexportcommand;
        /// <summary>
        /// Shared repositories taken from App when the instance is built; every list refresh and
        /// configuration change goes through them.
        /// </summary>
        private ConfigurationRepository configRepository = App.ConfigRepository;
        private WAccessRepository waccessRepository = App.WaccessRepository;
        /// <summary>
        /// Duplex client for the status-message channel, with this object as its callback target.
        /// CheckConnectionToMsgService recreates it when it is null or Faulted, Closed or Closing,
        /// and sets it to null after a failed open.
        /// </summary>
        private StatusMessageClient client;
        /// <summary>
        /// The one collection bound to the grid. GetConfigData clears and refills this same
        /// instance instead of replacing it, so bindings stay attached.
        /// </summary>
        private ObservableCollection<Configdataitem> configdata = new ObservableCollection<Configdataitem>();
        private string statusbartext = string.Empty;
        /// <summary>
        /// Periodic connection check. Its interval is set to 5 seconds after an online-to-offline
        /// change and to 30 seconds after an offline-to-online change.
        /// </summary>
        private DispatcherTimer connectionTimer;
        private bool connectionToService;            // Holds status of connection to Export service
        private bool connectionToMsgService;         // Holds status of connection to Export service message interface
        /// <summary>
        /// Kept as a field so NotifyErrorMessage can compare the current status text with it and
        /// raise OnServiceErrorMsg only once while the service stays disconnected.
        /// </summary>
        private readonly string msgExportServiceDisconnected = Strings.MainWindowViewModel_ExportService_Disconnected;
        #endregion

        #region Public Methods
        public MainWindowViewModel(IMainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            this.statusbartext = String.Empty;

            // Connects first, so connectionToService is set and the list is already loaded when
            // connected, before the status message and the timer depend on that state.
            ConnectToExportSvc();

            if (connectionToService)
            {
                NotifyStatusMessage(Strings.MainWindowViewModel_ExportService_Connected);
            }

            // The timer ticks on the dispatcher of the thread that builds this object, so build it
            // on the UI thread; the ticks then update bound properties there. It starts at 5
            // seconds, and RefreshUI_Tick changes the interval only when it sees the connection
            // state change.
            this.connectionTimer = new DispatcherTimer(TimeSpan.FromSeconds(5), DispatcherPriority.Normal, RefreshUI_Tick, Dispatcher.CurrentDispatcher);
            this.connectionTimer.Start();
        }
        #endregion

        #region Public Properties

        public ObservableCollection<Configdataitem> ConfigData
        {
            get
            {
                return configdata;
            }
        }

        private Configdataitem selectedItem;
        public Configdataitem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Only a real change raises notifications. The tooltips are refreshed because the
                // selection-dependent ones switch between the no-selection text and the command's
                // own text.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    RefreshCommandToolTips();
                }
            }
        }

        public string StatusBarText
        {
            get { return statusbartext; }
            set { if (statusbartext != value) { statusbartext = value; OnPropertyChanged("StatusBarText"); } }
        }

        /// <summary>
        /// Chosen by App.IsSKOVassembly. HelpPng, HelpBigPng, DisplayName and AboutClick switch on
        /// the same flag between two sets of images, names and dialogs.
        /// </summary>
        public string IconName
        {
            get
            {
                if (App.IsSKOVassembly)
                {
                    return "../Images/Icons/Program_Program.ico";
                }
                else
                {
                    return "../Images/Icons/Program_ProgramBD.ico";
                }
            }
        }

        public string HelpPng
        {
            get
            {
                if (App.IsSKOVassembly)
                {
                    return "../Images/Icons/Program_Program-16x16.png";
                }
                else
                {
                    return "../Images/Icons/Program_ProgramBD-16x16.png";
                }
            }
        }

        public string HelpBigPng
        {
            get
            {
                if (App.IsSKOVassembly)
                {
                    return "../Images/Icons/Program_Program-32x32.png";
                }
                else
                {
                    return "../Images/Icons/Program_ProgramBD-32x32.png";
                }
            }
        }
        public override string DisplayName
        {
            get
            {
                if (App.IsSKOVassembly)
                {
                    return Strings.MainWindowViewModel_DisplayName;
                }
                else
                {
                    return Strings.MainWindowViewModel_DisplayNameBD;
                }

            }
        }
        /// <summary>
        /// Each command is created on the first get and then cached, so bindings always get the
        /// same instance. Commands built without a can-execute delegate stay enabled.
        /// </summary>
        public RelayCommand LogCommand
        {
            get
            {
                return logcommand ?? (logcommand = new RelayCommand(() => LogClick()));
            }
        }

        public RelayCommand ServiceLogCommand
        {
            get
            {
                return servicelogcommand ?? (servicelogcommand = new RelayCommand(() => ServiceLogClick()));
            }
        }

        public RelayCommand AboutCommand
        {
            get
            {
                return aboutcommand ?? (aboutcommand = new RelayCommand(() => AboutClick()));
            }
        }

        public RelayCommand AddCommand
        {
            get
            {
                // Available only while connected. AddNewClick repeats the check itself and shows a
                // message when disconnected.
                return addcommand ?? (addcommand = new RelayCommand(() => AddNewClick(), () => IsConnectedToService));
            }
        }

        public RelayCommand HelpCommand
        {
            get
            {
                return helpcommand ?? (helpcommand = new RelayCommand(() => HelpClick()));
            }
        }

        public RelayCommand MySQLSettingsCommand
        {
            get
            {
                return mysqlsettingscommand ?? (mysqlsettingscommand = new RelayCommand(() => MySQLSettingsClick()));
            }
        }

        public RelayCommand SQLServerSettingsCommand
        {
            get
            {
                return sqlserversettingscommand ?? (sqlserversettingscommand = new RelayCommand(() => SQLServerSettingsClick()));
            }
        }

        public RelayCommand<object> EditSelectedRowsCommand
        {
            get
            {
                // Edit, remove, export, historical export and copy all share
                // IsConnectedAndConfigurationSelected. That check ignores the command parameter
                // and looks only at connection state and SelectedItem.
                return editselectedrowscommand ?? (editselectedrowscommand = new RelayCommand<object>(EditSelectedClick, IsConnectedAndConfigurationSelected));
            }
        }

        public RelayCommand<object> RemoveSelectedRowsCommand
        {
            get
            {
                return removeselectedrowscommand ?? (removeselectedrowscommand = new RelayCommand<object>(RemoveSelectedClick, IsConnectedAndConfigurationSelected));
            }
        }

        public RelayCommand<object> ExportSelectedRowsCommand
        {
            get
            {
                return exportselectedrowscommand ?? (exportselectedrowscommand = new RelayCommand<object>(ExportSelectedClick, IsConnectedAndConfigurationSelected));
            }
        }

        public RelayCommand<object> HistoricalExportCommand
        {
            get
            {
                return historicalexportcommand ?? (historicalexportcommand = new RelayCommand<object>(HistoricalExportSelectedClick, IsConnectedAndConfigurationSelected));
            }
        }

        public RelayCommand<object> CopySelectedRowsCommand
        {
            get
            {
                return copyselectedrowscommand ?? (copyselectedrowscommand = new RelayCommand<object>(CopySelectedClick, IsConnectedAndConfigurationSelected));
            }
        }

        public RelayCommand CloseCommand
        {
            get
            {
                return closecommand ?? (closecommand = new RelayCommand(() => CloseClick()));
            }
        }

        public RelayCommand ExitCommand
        {
            get { return exitcommand ?? (exitcommand = new RelayCommand(() => ExitClick())); }
        }

        /// <summary>
        /// The tooltip properties have no backing fields. RefreshCommandToolTips raises change
        /// notifications for them so bindings read the current text again.
        /// </summary>
        public string AddCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.AddCommandToolTip);
            }
        }

        public string EditSelectedRowsCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.EditSelectedRowsCommandToolTip, true);
            }
        }

        public string RemoveSelectedRowsCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.RemoveSelectedRowsCommandToolTip, true);
            }
        }

        public string ExportSelectedRowsCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.ExportSelectedRowsCommandToolTip, true);
            }
        }

        public string CopySelectedRowsCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.CopySelectedRowsCommandToolTip, true);
            }
        }

        public string HistoricalExportCommandToolTip
        {
            get
            {
                return GetCommandToolTip(Strings.HistoricalExportCommandToolTip, true);
            }
        }

        /// <summary>
        /// Picks the tooltip in priority order: the disconnected message first, then, for
        /// selection-dependent commands, the no-selection message, and otherwise the command's own
        /// text. Example: with the service up and no row selected, the edit tooltip shows the
        /// no-selection text while Add shows its own text.
        /// </summary>
        private string GetCommandToolTip(string commandToolTip, bool configurationMustBeSelected = false)
        {
            if (!IsConnectedToService)
            {
                return Strings.MainWindowViewModel_ExportService_Disconnected_Msg;
            }
            else if (configurationMustBeSelected && SelectedItem == null)
            {
                return Strings.NoConfigurationSelectedToolTip;
            }
            else
            {
                return commandToolTip;
            }
        }

        /// <summary>
        /// Applies a change to a configuration's Enabled flag. It returns false when the argument
        /// is not a Configdataitem or when the service is disconnected.
        /// </summary>
        public bool EnableCheckClick(object obj)
        {
            var cfg = obj as Configdataitem;

            if (cfg != null)
            {
                if (!IsConnectedToService)
                {
                    MessageBox.Show(Strings.MainWindowViewModel_ExportService_Disconnected_Msg, Strings.MainWindowViewModel_ExportService_Disconnected, MessageBoxButton.OK, MessageBoxImage.Hand);
                    // While disconnected, the item's flag is inverted back so the row shows its
                    // previous Enabled value, and nothing is sent to the service.
                    cfg.Enabled = !cfg.Enabled;
                    return false;
                }

                // SetConfigData reloads the list, which replaces every item object, so the old
                // selection reference is no longer in the collection. The row is found again by
                // WAURL and ConfigName and reselected; the selection is cleared when nothing
                // matches.
                Configdataitem selectedItemBeforeSave = this.SelectedItem;

                SetConfigData(cfg);

                Configdataitem itemToSelect = null;
                if (selectedItemBeforeSave != null)
                    itemToSelect = this.configdata.FirstOrDefault(config => config.WAURL == selectedItemBeforeSave.WAURL && config.ConfigName.Equals(selectedItemBeforeSave.ConfigName));

                this.SelectedItem = itemToSelect;

                return true;
            }

            return false;
        }

        /// <summary>
        /// OnServiceErrorMsg is raised by NotifyErrorMessage and OnServiceNotification by
        /// NotifyStatusMessage; both carry the message text.
        /// </summary>
        public event ServiceNotificationEventHandler OnServiceErrorMsg;
        public event ServiceNotificationEventHandler OnServiceNotification;

        public void NotifyStatusMessage(string message)
        {
            // A message equal to this exact text is dropped: the status bar is not updated and no
            // event is raised.
            if (!message.Equals("ExportV3Services.GetAllConfig()"))
            {
                this.StatusBarText = message;
                OnServiceNotification?.Invoke(new ServiceNotificationEventArgs(message));
            }
        }

        // Called from base class when app is shutting down
        // ReSharper disable once RedundantOverriddenMember
        protected override void OnDispose()
        {
            // Unregistering and closing are best-effort. Any failure is logged as a warning, and
            // the base disposal always runs in the finally block.
            try
            {
                // Deregister callback interface used to push notifications
                client?.UnregisterNotification(App.DisplayName);
                client?.Close();
            }
            catch (Exception e)
            {
                LoggerService.Instance.Warn("Failed when trying to unregister notification callback", e);
            }
            finally
            {
                base.OnDispose();
            }
        }
        #endregion

        #region Private Methods
        private void SetConnectedMessage()
        {
            NotifyStatusMessage(Strings.MainWindowViewModel_ExportService_Connected);
        }

        /// <summary>
        /// Called on timer tick, every 5 seconds if disconnected, every 30 seconds if connected.
        /// Verifies connection state.
        /// </summary>
        private void RefreshUI_Tick(object sender, EventArgs e)
        {
            // Despite its name, prevconnectionstate is true when the service was disconnected
            // before this tick. The transition checks below rely on this inverted meaning.
            bool prevconnectionstate = !this.connectionToService;
            // processConRes ends false when a reconnect attempt is needed. That is always the case
            // while disconnected, and also when either check fails while connected.
            bool processConRes = true;

            if (!this.connectionToService)
            {
                processConRes = false;
            }
            else
            {
                if (!IsServiceRunning())
                {
                    // Only the first failing check is logged, so a tick where both checks fail
                    // writes a single line.
                    if (processConRes)
                    {
                        LoggerService.Instance.Info("RefreshUI_Tick: IsServiceRunning() returned false");
                    }
                    processConRes = false;
                }
                if (!IsMsgServiceRunning())
                {
                    if (processConRes)
                    {
                        LoggerService.Instance.Info("RefreshUI_Tick: IsMsgServiceRunning() returned false");
                    }
                    processConRes = false;
                }
            }

            if (!processConRes)
            {
                LoggerService.Instance.Info("RefreshUI_Tick: Calling ConnectToExportSvc()");
                // Reconnecting resets connectionToService and reloads the list when it succeeds.
                ConnectToExportSvc();
            }

            // Example: the service was connected on the previous tick, so prevconnectionstate is
            // false. If the check fails and the reconnect fails too, this branch tells App the
            // service is offline, drops the interval to 5 seconds and refreshes the command state.
            if (!this.connectionToService)
            {
                if (!prevconnectionstate)
                {
                    App.NotifyOffline();
                    this.connectionTimer.Interval = TimeSpan.FromSeconds(5);
                    RefreshCommandState();
                    LoggerService.Instance.Info("RefreshUI_Tick: Online -> Offline");
                }
                // Runs on every disconnected tick. NotifyErrorMessage raises its event only when
                // the status text is not already the disconnected text, so repeated ticks do not
                // repeat the event.
                NotifyErrorMessage("MainWindowViewModel", null);
            }
            else
            {
                // Only a tick that finds the service back after a disconnected spell switches to
                // 30 seconds and posts the connected message; staying connected changes nothing
                // here.
                if (prevconnectionstate)
                {
                    App.NotifyOnline();
                    this.connectionTimer.Interval = TimeSpan.FromSeconds(30);
                    SetConnectedMessage();
                    RefreshCommandState();
                    LoggerService.Instance.Info("RefreshUI_Tick: Offline -> Online");
                }
            }
        }

        private void RefreshCommandState()
        {
            // Asks the WPF CommandManager to raise RequerySuggested, so commands hooked to it
            // check their can-execute state again. The tooltips are refreshed alongside because
            // they depend on the same connection state.
            CommandManager.InvalidateRequerySuggested();
            RefreshCommandToolTips();
        }

        private void RefreshCommandToolTips()
        {
            OnPropertyChanged("AddCommandToolTip");
            OnPropertyChanged("EditSelectedRowsCommandToolTip");
            OnPropertyChanged("RemoveSelectedRowsCommandToolTip");
            OnPropertyChanged("ExportSelectedRowsCommandToolTip");
            OnPropertyChanged("CopySelectedRowsCommandToolTip");
            OnPropertyChanged("HistoricalExportCommandToolTip");
        }

        /// <summary>
        /// This method verifies that the service interface to the message (or callback) messages is
        /// running.
        /// </summary>
        /// <returns>True if service is running; otherwise false.</returns>
        private bool IsMsgServiceRunning()
        {
            // Checks only the local channel state of the status-message client and sends nothing
            // over it. A null client counts as not running.
            if (this.client == null)
                return false;

            if (this.client.State == CommunicationState.Faulted || this.client.State == CommunicationState.Closed ||
                this.client.State == CommunicationState.Closing)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method verifies that the Export service is running.
        /// </summary>
        /// <returns>True if service is running; otherwise false.</returns>
        private bool IsServiceRunning()
        {
            // A null service client counts as not running.
            if (App.ExportSvcClient == null)
                return false;

            // The GetVersion call is only a probe, and any exception is swallowed. The result is
            // read from the channel state afterwards, because a failed WCF call can leave the
            // channel Faulted; only Faulted, Closed and Closing count as down.
            try
            {
                // Opening and closing the channel after calling has a state
                // of closed will throw an exception
                App.ExportSvcClient.GetVersion();
            }
            catch
            {
                // do nothing
            }

            // Check for connection problem
            if (App.ExportSvcClient.State == CommunicationState.Faulted || App.ExportSvcClient.State == CommunicationState.Closed ||
                App.ExportSvcClient.State == CommunicationState.Closing)
            {
                LoggerService.Instance.Info($"IsServiceRunning: App.ExportSvcClient.State = {App.ExportSvcClient.State}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reflects only the service connection from the last ConnectToExportSvc; the
        /// message-channel state is not part of it.
        /// </summary>
        public bool IsConnectedToService
        {
            get { return connectionToService; }
        }

        private bool IsConnectedAndConfigurationSelected(object parameter)
        {
            return IsConnectedToService && SelectedItem != null;
        }

        /// <summary>
        /// This method verifies that the Export service is running, by calling
        /// the CheckConnectionToService() method in App class.
        /// </summary>
        private void ConnectToExportSvc()
        {
            // App.CheckConnectionToService decides the service connection. The list is loaded only
            // when that succeeds, and before connectionToService is updated.
            bool connStatusToSvc = App.CheckConnectionToService();
            LoggerService.Instance.Info($"ConnectToExportSvc: connStatus = {connStatusToSvc}");

            if (connStatusToSvc)
            {
                GetConfigData();
            }
            this.connectionToService = connStatusToSvc;

            // Also verify the service interface to the message (or callback) messages is
            // running
            bool connStatusToMsg = CheckConnectionToMsgService();
            this.connectionToMsgService = connStatusToMsg;

            LoggerService.Instance.Info($"ConnectToExportSvc: connectionToService = {this.connectionToService} connectionToMsgService = {this.connectionToMsgService}");
        }
        
        private bool CheckConnectionToMsgService()
        {
            bool bRet = false;

            try
            {
                // A new client is built only when none exists or the current one is Faulted,
                // Closed or Closing; a Created, Opening or Opened client is reused. Passing this
                // as the InstanceContext makes this object the target of the service's callbacks.
                if (this.client == null || this.client.State != CommunicationState.Created && this.client.State != CommunicationState.Opened && this.client.State != CommunicationState.Opening)
                {
                    this.client = new StatusMessageClient(new InstanceContext(this));
                }


                // Open and RegisterNotification run together, so each newly opened client is
                // registered; a client that is already opened is not registered again.
                if (this.client.State != CommunicationState.Opened)
                {
                    this.client.Open();
                    this.client.RegisterNotification(App.DisplayName);
                }

                bRet = true;

            }
            catch (Exception ex)
            {
                // On failure the client is discarded, so the next call builds a new one instead of
                // reusing a channel in an unknown state.
                App.LogHandledException("App.CheckConnectionToService()", ex);
                this.client = null;
            }

            return bRet;
        }

        /// <summary>
        /// Each configuration is paired with the WAccess record found by its WAUrl and Username.
        /// The Select is lazy, so those repository lookups run inside the loop below, after the
        /// collection has been cleared.
        /// </summary>
        private ObservableCollection<Configdataitem> GetConfigData()
        {
            // Get Export configurations.
            IEnumerable<Configdataitem> export_configs = configRepository.GetConfigs().
                Select(cn => new Configdataitem(cn, waccessRepository.GetWAccessByUrlUsername(cn.WAUrl, cn.Username)));

            // Clear existing configuration data.
            configdata.Clear();
            
            // Convert Export configurations and add to the collection.
            foreach (Configdataitem cfg in export_configs)
            {
                configdata.Add(cfg);
            }

            // Returns the same instance held in the field; the callers here ignore the return
            // value and rely on the field.
            return configdata;
        }

        /// <summary>
        /// Called when Log button is clicked.
        /// </summary>
        private void LogClick()
        {
            // The path is built from the data folder as applog\Export.Log and opened in Notepad.
            // If Notepad cannot be started, the exception is logged and its message is shown.
            string filename = DataAccess.ServiceInfo.DataFolderPath + "\\applog" + "\\" + "Export.Log";
            try
            {
                Process.Start("notepad.exe", filename);
            }
            catch (Exception e)
            {
                App.LogHandledException("LogClick()", e);
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Called when Service Log button is clicked.
        /// </summary>
        private void ServiceLogClick()
        {
            // Same as LogClick, but for the service log in the log subfolder.
            string filename = DataAccess.ServiceInfo.DataFolderPath + "\\log" + "\\" + "ExportService.Log";
            try
            {
                Process.Start("notepad.exe", filename);
            }
            catch (Exception e)
            {
                App.LogHandledException("ServiceLogClick()", e);
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Called when About Button is clicked.
        /// </summary>
        private void AboutClick()
        {
            // The about dialog is chosen by the same assembly flag as the icons. Both branches
            // need mainWindow to be a MainWindow for the owner cast.
            if (App.IsSKOVassembly)
            {
                About aboutWindow = new About((MainWindow)this.mainWindow);
                aboutWindow.ShowDialog();
            }
            else
            {
                AboutBD aboutWindow = new AboutBD((MainWindow)this.mainWindow);
                aboutWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Called to open help index.
        /// </summary>
        private void HelpClick()
        {
            // The window is passed through an as-cast to a Windows Forms Control, so the helper
            // receives null when the window is not such a control.
            HelpProvider.ShowHelpDocument(this.mainWindow as System.Windows.Forms.Control);
        }

        /// <summary>
        /// Called when Add Button is clicked.
        /// </summary>
        private void AddNewClick()
        {
            if (!this.connectionToService)
            {
                MessageBox.Show(Strings.MainWindowViewModel_ExportService_Disconnected_Msg, Strings.MainWindowViewModel_ExportService_Disconnected, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The wait cursor is set before the wizard opens and cleared in finally, so it is
            // reset even when the dialog or the save throws.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                ConfigWizardDialog dlg = new ConfigWizardDialog(null, WizardEditType.WET_ADD)
                { Owner = (MainWindow)this.mainWindow };
                bool? result = dlg.ShowDialog();

                // Only a true dialog result saves; a false or null result leaves the repository
                // unchanged.
                if (result.HasValue && result.Value)
                {
                    // Save config
                    SaveConfig(dlg, WizardEditType.WET_ADD, string.Empty);

                    // Update Config item list
                    GetConfigData();
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// Called when Edit Selected Button (on context menu) is clicked.
        /// </summary>
        private void EditSelectedClick(object obj)
        {
            if (!this.connectionToService)
            {
                MessageBox.Show(Strings.MainWindowViewModel_ExportService_Disconnected_Msg, Strings.MainWindowViewModel_ExportService_Disconnected, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                Configdataitem configItem = obj as Configdataitem;
                // The command parameter is expected to be the row's Configdataitem. A null item,
                // or one with an empty ConfigName, shows a message instead of opening the wizard.
                if (configItem != null && !string.IsNullOrEmpty(configItem.ConfigName))
                {
                    // The stored configuration is read again by ID. Its name is captured before
                    // the wizard runs so that SaveConfig can tell a rename from an unchanged name.
                    Configuration config = configRepository.GetConfig(configItem.ID);
                    string oldConfigName = config.Name;

                    ConfigWizardDialog dlg = new ConfigWizardDialog(config, WizardEditType.WET_EDIT)
                    { Owner = (MainWindow)this.mainWindow };
                    bool? result = dlg.ShowDialog();

                    if (result.HasValue && result.Value)
                    {
                        // Save config
                        SaveConfig(dlg, WizardEditType.WET_EDIT, oldConfigName);
                    }

                    // The list is reloaded whether the wizard was confirmed or cancelled.
                    GetConfigData();

                    return;
                }

                MessageBox.Show(Strings.MainWindowViewModel_EditSelectedClickMessage, DisplayName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Pushes an item's Enabled flag to the service. When disconnected, it shows a message and
        /// does nothing else.
        /// </summary>
        private void SetConfigData(Configdataitem citem)
        {
            if (!this.connectionToService)
            {
                MessageBox.Show(Strings.MainWindowViewModel_ExportService_Disconnected_Msg, Strings.MainWindowViewModel_ExportService_Disconnected, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Configuration config = configRepository.GetConfig(citem.ID);

            // The repository's ServiceStatus after the read picks the status text: the
            // disconnected text when false, the connected text otherwise.
            if (!configRepository.ServiceStatus)
            {
                NotifyErrorMessage(Strings.MainWindowViewModel_ExportService_Disconnected, null);

            }
            else
            {
                SetConnectedMessage();
            }

            // Apartly from updating the entire config, also carry out enabled explicitly to keep the Export
            // service up-to-date
            if (config != null)
            {
                // The flag is set on the fetched Configuration and sent to the service with
                // SetConfigEnabled. A service failure goes to NotifyErrorMessage, which also sets
                // the disconnected status text. The list is reloaded either way, but only when a
                // configuration with that ID was found.
                try
                {
                    config.Enabled = citem.Enabled;
                    App.ExportSvcClient.SetConfigEnabled(citem.ID, citem.Enabled);
                }
                catch (Exception e)
                {
                    NotifyErrorMessage("SetConfigData()", e);
                }

                GetConfigData();
            }
        }

        private void SaveConfig(ConfigWizardDialog dlg, WizardEditType wet, string oldConfigName)
        {
            // Pickup the config from wizard
            ConfigWizardViewModel cwvm = dlg.ConfigWizardViewModelObject;
            // The configuration to save is the wizard view model's ActiveConfig. Adds go straight
            // to the repository; edits are first checked for a name clash.
            Configuration config = cwvm.ActiveConfig;

            if (wet == WizardEditType.WET_ADD)
            {
                configRepository.AddConfig(config);
            }
            else
            {
                // Check for active config names with same name and verify the Config Name.
                if (configRepository.GetConfigs().Exists(x => x.Name == config.Name) && config.Name != oldConfigName)
                {
                    MessageBox.Show($"Cannot rename config name from [{oldConfigName}] to [{config.Name}]. Config with the same name exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    GetConfigData();
                    return;
                }

                configRepository.UpdateConfigs(config);
            }

            GetConfigData();
        }

        /// <summary>
        /// Called when RemoveSelectedRowsCommand (on context menu) is clicked.
        /// </summary>
        private void RemoveSelectedClick(object obj)
        {
            Configdataitem configItem = obj as Configdataitem;
            // Unlike copy, remove receives the Configdataitem itself as its parameter. A null
            // item, or one with an empty ID, gets the error message.
            if (configItem != null && !string.IsNullOrEmpty(configItem.ID))
            {
                if (MessageBox.Show(string.Format(Strings.MainWindowViewModel_RemoveConfigMessage, configItem.ConfigName), DisplayName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The list is reloaded only when the repository reports that the removal
                        // succeeded. Exceptions go to NotifyErrorMessage, which logs them and
                        // switches the status bar to the disconnected text.
                        if (configRepository.RemoveConfig(configItem.ID))
                        {
                            GetConfigData();
                        }
                    }
                    catch (Exception e)
                    {
                        NotifyErrorMessage("RemoveSelectedClick()", e);
                    }
                }
            }
            else
            {
                MessageBox.Show(Strings.MainWindowViewModel_RemoveSelectedClickMessage, DisplayName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Called when HistoricalExportSelectedClick (on context menu) is clicked.
        /// </summary>
        private void HistoricalExportSelectedClick(object obj)
        {
            Configdataitem configItem = obj as Configdataitem;

            // A null parameter shows the export error message with an empty configuration name and
            // stops.
            if (configItem == null)
            {
                MessageBox.Show(string.Format(Strings.MainWindowViewModel_ExportErrorMessage, configItem?.ConfigName), DisplayName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // An item with an empty ID skips the dialog and shows the historical-export message
            // instead.
            if (!string.IsNullOrEmpty(configItem.ID))
            {
                HistoricalExportView histExportDialog = new HistoricalExportView(configItem) { Owner = (MainWindow)this.mainWindow };
                bool? results = histExportDialog.ShowDialog();

                if (results.HasValue && results.Value)
                {
                    // The date range is read from the dialog's DataContext, which must be a
                    // HistoricalExportViewModel, and only after the dialog returned true.
                    DateTime dfrom = ((HistoricalExportViewModel)(histExportDialog.DataContext)).DateFrom;
                    DateTime dto = ((HistoricalExportViewModel)(histExportDialog.DataContext)).DateTo;

                    LoggerService.Instance.Info(string.Format("[{0}] Start of MANUAL HISTORICAL Execution.", configItem.ConfigName));

                    try
                    {
                        // Start and end are logged around the service call. A failure is logged as
                        // an error and reported, and the finally block reloads the list and clears
                        // any wait cursor either way.
                        App.ExportSvcClient.ExportHistorical(configItem.ID, dfrom, dto);

                        LoggerService.Instance.Info(string.Format("[{0}] End of MANUAL HISTORICAL Execution.", configItem.ConfigName));
                    }
                    catch (Exception e)
                    {
                        NotifyErrorMessage("HistoricalExportSelectedClick()", e);
                        LoggerService.Instance.Error(string.Format("[{0}] MANUAL HISTORICAL Execution failed.", configItem.ConfigName), e);
                    }
                    finally
                    {
                        GetConfigData();
                        Mouse.OverrideCursor = null;
                    }
                }

                return;
            }
            
            Mouse.OverrideCursor = null;
            MessageBox.Show(Strings.MainWindowViewModel_HistoricalExportMessage, DisplayName, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Called when ExportSelectedRowsCommand (on context menu) is clicked.
        /// </summary>
        private void ExportSelectedClick(object obj)
        {
            Configdataitem configItem = obj as Configdataitem;

            if (configItem == null)
            {
                MessageBox.Show(string.Format(Strings.MainWindowViewModel_ExportErrorMessage, configItem?.ConfigName), DisplayName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Only items with an ID are exported. The start line is logged before the call, and
            // the end line only after the call returns.
            if (!string.IsNullOrEmpty(configItem.ID))
            {
                LoggerService.Instance.Info(string.Format("[{0}] Start of MANUAL DB Execution.", configItem.ConfigName));

                try
                {
                    // This code will block until execution of the Export has completed :(
                    App.ExportSvcClient.ExportManual(configItem.ID);

                    LoggerService.Instance.Info(string.Format("[{0}] End of MANUAL DB Execution.", configItem.ConfigName));
                }
                catch (Exception e)
                {
                    LoggerService.Instance.Error(string.Format("[{0}] MANUAL DB Execution Failed.", configItem.ConfigName), e);
                    NotifyErrorMessage("ExportSelectedClick()", e);
                }
                finally
                {
                    // Reloading in finally picks up whatever the service changed, whether the
                    // export succeeded or failed.
                    GetConfigData();
                    Mouse.OverrideCursor = null;
                }

                return;
            }
            
            Mouse.OverrideCursor = null;
            MessageBox.Show(Strings.MainWindowViewModel_ExportMessage, DisplayName, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Called when CopySelectedClick (on context menu) is clicked.
        /// </summary>
        private void CopySelectedClick(object obj)
        {
            if (!this.connectionToService)
            {
                MessageBox.Show(Strings.MainWindowViewModel_ExportService_Disconnected_Msg, Strings.MainWindowViewModel_ExportService_Disconnected, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // This command receives the grid's TableView rather than a row, and reads the selected
            // row from its DataControl. A parameter of any other type leaves configItem null and
            // shows the copy error.
            TableView tableView = obj as TableView;

            Configdataitem configItem = tableView?.DataControl.SelectedItem as Configdataitem;

            if (configItem != null && !string.IsNullOrEmpty(configItem.ID))
            {
                if (MessageBox.Show(string.Format(Strings.MainWindowViewModel_CopyConfigMessage, configItem.ConfigName), DisplayName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Copies only when the configuration still exists in the repository; the
                    // reload that follows then includes the copy.
                    if (configRepository.GetConfig(configItem.ID) != null)
                    {
                        configRepository.CopyConfig(configItem.ID);
                        GetConfigData();

                        // Experimental code to try to scroll the GridView to move to the new (copied) record created at the end of the list,
                        // selecting the new record as well and making sure a valid record is focused when the copy command was selected using
                        // the context menu.
                        try
                        {
                            GridControl grid = tableView.Grid;
                            // Example: after a copy that brings the repository to 4
                            // configurations, VisibleRowCount is 4 and the row at visible index 3
                            // is selected and focused. When the two counts differ or the handle is
                            // negative, the selection is left unchanged.
                            int lastVisibleIndex = grid.VisibleRowCount;
                            int lastHandle = grid.GetRowHandleByVisibleIndex(lastVisibleIndex - 1);

                            if (lastVisibleIndex == this.configRepository.Configs.Count && lastHandle >= 0)
                            {
                                // BeginSelection and EndSelection wrap the unselect and select, so
                                // the grid applies them as one selection change.
                                tableView.DataControl.BeginSelection();

                                tableView.DataControl.UnselectAll();
                                tableView.DataControl.SelectItem(lastHandle);
                                tableView.FocusedRowHandle = lastHandle;

                                tableView.DataControl.EndSelection();
                            }
                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(Strings.MainWindowViewModel_CopyConfigErrorMessage, DisplayName,
                MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Called when close window button is clicked.
        /// </summary>
        private void CloseClick()
        {
            this.mainWindow.Close();
        }

        /// <summary>
        /// Called when exit / close only button is clicked.
        /// </summary>
        private void ExitClick()
        {
            // The flag is set before Shutdown, so any code that reads it during shutdown sees
            // true.
            MainWindow.IsShuttingDown = true;
            Application.Current.Shutdown();
            return;
        }

        /// <summary>
        /// Called when MySQLSettingsCommand button is clicked.
        /// </summary>
        private void MySQLSettingsClick()
        {
            // Opens a modal settings dialog owned by the main window; its result is not used here.
            Window wDlg = new SettingsMySQLView();
            wDlg.Owner = (MainWindow)this.mainWindow;

            wDlg.ShowDialog();
        }

        /// <summary>
        /// Called when SQLServerSettingsCommand button is clicked.
        /// </summary>
        private void SQLServerSettingsClick()
        {
            Window wDlg = new SettingsSQLServerView();
            wDlg.Owner = (MainWindow)this.mainWindow;

            wDlg.ShowDialog();
        }

        #endregion

        #region Service Status methods
        public void NotifyErrorMessage(string msg, Exception e)
        {
            // When an exception is given, it is logged with msg as context; msg itself is never
            // shown.
            if (e != null)
            {
                App.LogHandledException(msg, e);
            }

            // The status bar always ends up showing the disconnected text. OnServiceErrorMsg fires
            // only when the text was something else, so repeated calls raise it once until another
            // message replaces the text.
            if (StatusBarText != msgExportServiceDisconnected)
            {
                StatusBarText = msgExportServiceDisconnected;

                OnServiceErrorMsg?.Invoke(new ServiceNotificationEventArgs(msgExportServiceDisconnected));
            }
        }

        public void Notify(Notification msg)
        {
            switch (msg.Type)
            {
                // Service callback. Refresh reloads the list, while Status and Error both just
                // replace the status text.
                case NotificationType.Refresh:
                    GetConfigData();
                    break;

                case NotificationType.Status:
                    StatusBarText = msg.Message;
                    break;

                case NotificationType.Error:
                    StatusBarText = msg.Message;
                    break;

                // Disconnect aborts the callback client and closes the shared service client. The
                // next timer tick then finds the service client Closed, treats the service as down
                // and tries to reconnect.
                case NotificationType.Disconnect:
                    // Must be sure that we shut down callback interface from client and
                    // that client only close its connection.
                    try
                    {
                        this.client?.Abort();
                        App.ExportSvcClient.Close();
                    }
                    catch (Exception e)
                    {
                        LoggerService.Instance.Warn("Failed when trying to abort notification callback", e);
                    }
                    break;

                // Any other notification type clears the status bar.
                default:
                    StatusBarText = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Runs Notify asynchronously through the delegate's BeginInvoke, on a thread-pool thread,
        /// for the asynchronous form of the callback contract.
        /// </summary>
        public IAsyncResult BeginNotify(Notification msg, AsyncCallback callback, object asyncState)
        {
            Action<Notification> invoker = (m) =>
            {
                this.Notify(m);
            };

            return invoker.BeginInvoke(msg, callback, asyncState);
        }

        /// <summary>
        /// Gets the same delegate back from the AsyncResult and calls EndInvoke. This completes the
        /// call and rethrows any exception that Notify raised.
        /// </summary>
        public void EndNotify(IAsyncResult result)
        {
            ((Action<Notification>)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        public void NotifyRefresh()
        {
            // Reloads the list without touching the status text.
            GetConfigData();
        }

        #endregion
    }
}
