namespace Export.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The texts and tray icons of the client (Strings.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Export.Properties.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string AddCommandToolTip => ResourceManager.GetString("AddCommandToolTip", resourceCulture);
        internal static string CSV => ResourceManager.GetString("CSV", resourceCulture);
        internal static string ConfigNamePageViewModel_ConfigNameExist => ResourceManager.GetString("ConfigNamePageViewModel_ConfigNameExist", resourceCulture);
        internal static string ConfigNamePageViewModel_DisplayLabel => ResourceManager.GetString("ConfigNamePageViewModel_DisplayLabel", resourceCulture);
        internal static string ConfigNamePageViewModel_DisplayName => ResourceManager.GetString("ConfigNamePageViewModel_DisplayName", resourceCulture);
        internal static string ConfigWizardView_DisplayName => ResourceManager.GetString("ConfigWizardView_DisplayName", resourceCulture);
        internal static string ConfigWizardView_DisplayNameBD => ResourceManager.GetString("ConfigWizardView_DisplayNameBD", resourceCulture);
        internal static string Config_Error_InvalidWAUrl => ResourceManager.GetString("Config_Error_InvalidWAUrl", resourceCulture);
        internal static string Config_Error_MissingAccessName => ResourceManager.GetString("Config_Error_MissingAccessName", resourceCulture);
        internal static string Config_Error_MissingUserName => ResourceManager.GetString("Config_Error_MissingUserName", resourceCulture);
        internal static string Config_Error_MissingWebExplorer => ResourceManager.GetString("Config_Error_MissingWebExplorer", resourceCulture);
        internal static string CopySelectedRowsCommandToolTip => ResourceManager.GetString("CopySelectedRowsCommandToolTip", resourceCulture);
        internal static string EditSelectedRowsCommandToolTip => ResourceManager.GetString("EditSelectedRowsCommandToolTip", resourceCulture);
        internal static string ExportFile_InvalidPathTo => ResourceManager.GetString("ExportFile_InvalidPathTo", resourceCulture);
        internal static string ExportFile_MissingPathTo => ResourceManager.GetString("ExportFile_MissingPathTo", resourceCulture);
        internal static string ExportSelectedRowsCommandToolTip => ResourceManager.GetString("ExportSelectedRowsCommandToolTip", resourceCulture);
        internal static string HistoricalExportCommandToolTip => ResourceManager.GetString("HistoricalExportCommandToolTip", resourceCulture);
        internal static string HistoricalExportView_DateFrom => ResourceManager.GetString("HistoricalExportView_DateFrom", resourceCulture);
        internal static string HistoricalExportView_DateMessage => ResourceManager.GetString("HistoricalExportView_DateMessage", resourceCulture);
        internal static string HistoricalExportView_DateMessage1 => ResourceManager.GetString("HistoricalExportView_DateMessage1", resourceCulture);
        internal static string HistoricalExportView_DateTo => ResourceManager.GetString("HistoricalExportView_DateTo", resourceCulture);
        internal static string KeyvaluesPageViewModel_DisplayLabel => ResourceManager.GetString("KeyvaluesPageViewModel_DisplayLabel", resourceCulture);
        internal static string KeyvaluesPageViewModel_LoadingKeyvalueList => ResourceManager.GetString("KeyvaluesPageViewModel_LoadingKeyvalueList", resourceCulture);
        internal static string KeyvaluesViewModel_DisplayName => ResourceManager.GetString("KeyvaluesViewModel_DisplayName", resourceCulture);
        internal static string LocationPageViewModel_DisplayLabel => ResourceManager.GetString("LocationPageViewModel_DisplayLabel", resourceCulture);
        internal static string LocationPageViewModel_DisplayLabel_MySQL => ResourceManager.GetString("LocationPageViewModel_DisplayLabel_MySQL", resourceCulture);
        internal static string LocationPageViewModel_DisplayName => ResourceManager.GetString("LocationPageViewModel_DisplayName", resourceCulture);
        internal static string MainWindowViewModel_Closing => ResourceManager.GetString("MainWindowViewModel_Closing", resourceCulture);
        internal static string MainWindowViewModel_ClosingBD => ResourceManager.GetString("MainWindowViewModel_ClosingBD", resourceCulture);
        internal static string MainWindowViewModel_CopyConfigErrorMessage => ResourceManager.GetString("MainWindowViewModel_CopyConfigErrorMessage", resourceCulture);
        internal static string MainWindowViewModel_CopyConfigMessage => ResourceManager.GetString("MainWindowViewModel_CopyConfigMessage", resourceCulture);
        internal static string MainWindowViewModel_DisplayName => ResourceManager.GetString("MainWindowViewModel_DisplayName", resourceCulture);
        internal static string MainWindowViewModel_DisplayNameBD => ResourceManager.GetString("MainWindowViewModel_DisplayNameBD", resourceCulture);
        internal static string MainWindowViewModel_EditSelectedClickMessage => ResourceManager.GetString("MainWindowViewModel_EditSelectedClickMessage", resourceCulture);
        internal static string MainWindowViewModel_Exiting => ResourceManager.GetString("MainWindowViewModel_Exiting", resourceCulture);
        internal static string MainWindowViewModel_ExitingBD => ResourceManager.GetString("MainWindowViewModel_ExitingBD", resourceCulture);
        internal static string MainWindowViewModel_ExportErrorMessage => ResourceManager.GetString("MainWindowViewModel_ExportErrorMessage", resourceCulture);
        internal static string MainWindowViewModel_ExportMessage => ResourceManager.GetString("MainWindowViewModel_ExportMessage", resourceCulture);
        internal static string MainWindowViewModel_ExportService_Connected => ResourceManager.GetString("MainWindowViewModel_ExportService_Connected", resourceCulture);
        internal static string MainWindowViewModel_ExportService_Disconnected => ResourceManager.GetString("MainWindowViewModel_ExportService_Disconnected", resourceCulture);
        internal static string MainWindowViewModel_ExportService_Disconnected_Msg => ResourceManager.GetString("MainWindowViewModel_ExportService_Disconnected_Msg", resourceCulture);
        internal static string MainWindowViewModel_HistoricalExportMessage => ResourceManager.GetString("MainWindowViewModel_HistoricalExportMessage", resourceCulture);
        internal static string MainWindowViewModel_RemoveConfigMessage => ResourceManager.GetString("MainWindowViewModel_RemoveConfigMessage", resourceCulture);
        internal static string MainWindowViewModel_RemoveSelectedClickMessage => ResourceManager.GetString("MainWindowViewModel_RemoveSelectedClickMessage", resourceCulture);
        internal static string MainWindow_Balloon_Click => ResourceManager.GetString("MainWindow_Balloon_Click", resourceCulture);
        internal static string MainWindow_Field_Database => ResourceManager.GetString("MainWindow_Field_Database", resourceCulture);
        internal static string MainWindow_Field_Name => ResourceManager.GetString("MainWindow_Field_Name", resourceCulture);
        internal static string MainWindow_Field_RunScheduled => ResourceManager.GetString("MainWindow_Field_RunScheduled", resourceCulture);
        internal static string MainWindow_Field_SaveFileAt => ResourceManager.GetString("MainWindow_Field_SaveFileAt", resourceCulture);
        internal static string MainWindow_Field_WebAccess => ResourceManager.GetString("MainWindow_Field_WebAccess", resourceCulture);
        internal static string MainWindow_Field_WebAccessUrl => ResourceManager.GetString("MainWindow_Field_WebAccessUrl", resourceCulture);
        internal static string MySQL_DB => ResourceManager.GetString("MySQL_DB", resourceCulture);
        internal static string MySQL_DB_ConnectionError => ResourceManager.GetString("MySQL_DB_ConnectionError", resourceCulture);
        internal static string MySQL_DB_InvalidDBName => ResourceManager.GetString("MySQL_DB_InvalidDBName", resourceCulture);
        internal static string MySQL_DB_InvalidDBNameLength => ResourceManager.GetString("MySQL_DB_InvalidDBNameLength", resourceCulture);
        internal static string MySQL_DB_TestingConnection => ResourceManager.GetString("MySQL_DB_TestingConnection", resourceCulture);
        internal static string NoConfigurationSelectedToolTip => ResourceManager.GetString("NoConfigurationSelectedToolTip", resourceCulture);
        internal static string RemoveSelectedRowsCommandToolTip => ResourceManager.GetString("RemoveSelectedRowsCommandToolTip", resourceCulture);
        internal static string SQLServer => ResourceManager.GetString("SQLServer", resourceCulture);
        internal static string SQLServer_DB_ConnectionError => ResourceManager.GetString("SQLServer_DB_ConnectionError", resourceCulture);
        internal static string SQLServer_TestingConnection => ResourceManager.GetString("SQLServer_TestingConnection", resourceCulture);
        internal static string SchedularPageViewModel_DisplayLabel => ResourceManager.GetString("SchedularPageViewModel_DisplayLabel", resourceCulture);
        internal static string SchedularViewModel_DisplayName => ResourceManager.GetString("SchedularViewModel_DisplayName", resourceCulture);
        internal static string SummaryPageViewModel_DisplayLabel => ResourceManager.GetString("SummaryPageViewModel_DisplayLabel", resourceCulture);
        internal static string SummaryPageViewModel_DisplayName => ResourceManager.GetString("SummaryPageViewModel_DisplayName", resourceCulture);
        internal static string SummaryPageViewModel_No => ResourceManager.GetString("SummaryPageViewModel_No", resourceCulture);
        internal static string SummaryPageViewModel_SaveFileAt => ResourceManager.GetString("SummaryPageViewModel_SaveFileAt", resourceCulture);
        internal static string SummaryPageViewModel_SaveFileToDB => ResourceManager.GetString("SummaryPageViewModel_SaveFileToDB", resourceCulture);
        internal static string SummaryPageViewModel_ScheduleDescEveryDay => ResourceManager.GetString("SummaryPageViewModel_ScheduleDescEveryDay", resourceCulture);
        internal static string SummaryPageViewModel_ScheduleDescEveryHour => ResourceManager.GetString("SummaryPageViewModel_ScheduleDescEveryHour", resourceCulture);
        internal static string SummaryPageViewModel_Yes => ResourceManager.GetString("SummaryPageViewModel_Yes", resourceCulture);
        internal static string TrayMenu_Exit => ResourceManager.GetString("TrayMenu_Exit", resourceCulture);
        internal static string TrayMenu_Hide => ResourceManager.GetString("TrayMenu_Hide", resourceCulture);
        internal static string TrayMenu_OnStartup => ResourceManager.GetString("TrayMenu_OnStartup", resourceCulture);
        internal static string TrayMenu_Show => ResourceManager.GetString("TrayMenu_Show", resourceCulture);
        internal static string WAPageViewModel_DelWA_Delete => ResourceManager.GetString("WAPageViewModel_DelWA_Delete", resourceCulture);
        internal static string WAPageViewModel_DelWA_MessageTitle => ResourceManager.GetString("WAPageViewModel_DelWA_MessageTitle", resourceCulture);
        internal static string WAPageViewModel_DelWA_WAInUse => ResourceManager.GetString("WAPageViewModel_DelWA_WAInUse", resourceCulture);
        internal static string WAPageViewModel_DisplayLabel => ResourceManager.GetString("WAPageViewModel_DisplayLabel", resourceCulture);
        internal static string WAPageViewModel_DisplayLabelBD => ResourceManager.GetString("WAPageViewModel_DisplayLabelBD", resourceCulture);
        internal static string WAPageViewModel_DisplayName => ResourceManager.GetString("WAPageViewModel_DisplayName", resourceCulture);
        internal static string WAPageViewModel_Offline => ResourceManager.GetString("WAPageViewModel_Offline", resourceCulture);
        internal static string WAPageViewModel_Online => ResourceManager.GetString("WAPageViewModel_Online", resourceCulture);
        internal static string WAPageViewModel_Searching => ResourceManager.GetString("WAPageViewModel_Searching", resourceCulture);
        internal static string WAPageViewModel_WrongUsernamePassword => ResourceManager.GetString("WAPageViewModel_WrongUsernamePassword", resourceCulture);
        internal static System.Drawing.Icon Program_Program => ((System.Drawing.Icon)(ResourceManager.GetObject("Program_Program", resourceCulture)));
        internal static System.Drawing.Icon Program_ProgramBD => ((System.Drawing.Icon)(ResourceManager.GetObject("Program_ProgramBD", resourceCulture)));
    }
}
