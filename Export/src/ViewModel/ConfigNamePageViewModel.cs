using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ExportService.Contract;
using System.ComponentModel;
using DevExpress.Xpf.Scheduler.Drawing;
using System.Text.RegularExpressions;
using Export.Model;
using Export.DataAccess;

namespace Export.ViewModel
{
   /// <summary>
   /// View model for the config name wizard page.
   /// </summary>
   public class ConfigNamePageViewModel : ConfigWizardPageViewModelBase, IDataErrorInfo
   {
      #region Fields

      ConfigurationRepository configRepository = App.ConfigRepository;
      private Configuration config;
      private WizardEditType operationType;
      private string oldConfigName;
      private string configName;

      private bool showWaitIndicator;
      private string waitingText; // text under the waiting indicator

      private string error;
      private Dictionary<string, string> errors = new Dictionary<string, string>(); // last error of each property
      private Visibility visible;
      private List<String> outputType;

      /// <summary>
      /// The names of the time zones supported by this application.
      /// </summary>
      private static List<NamedElement> timeZoneList = new List<NamedElement>();

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="cfg">The wizard configuration stored while in view.</param>
      /// <param name="wet">The kind of edit, new or existing configuration.</param>
      public ConfigNamePageViewModel(Configuration cfg, WizardEditType wet)
      {
         this.config = cfg;
         this.operationType = wet;
         this.visible = Visibility.Visible;
         this.configName = cfg.Name;
         this.oldConfigName = cfg.Name;
      }

      #endregion

      #region Events

      public event OnRequestRemovePageMySQL RequestRemovePageforMySQL;

      public delegate void OnRequestRemovePageMySQL();

      public event OnRequestAddPageMySQL RequestAddPageforMySQL;

      public delegate void OnRequestAddPageMySQL();


      #endregion

      #region Properties


      public static int LocalTZIndex { get; set; } = -1;

      /// <summary>
      /// list to store time zones
      /// </summary>
      public static List<NamedElement> TimeZoneList
      {
         get { return timeZoneList; }
         set { timeZoneList = value; }
      }

      /// <summary>
      /// Gets a value indicating whether the IsVisible.
      /// </summary>
      public Visibility IsVisible
      {
         get { return visible; }
         set { this.visible = value; }
      }

      public Visibility IsNotVisible
      {
         get
         {
            if (this.visible == Visibility.Visible)
            {
               return Visibility.Hidden;
            }
            else
            {
               return Visibility.Visible;
            }
         }
      }

      /// <summary>
      /// Gets the Config.
      /// </summary>
      public Configuration Config
      {
         get
         {
            return config;
         }

         set
         {
            this.config = value;
         }
      }

      /// <summary>
      /// Gets or sets the configName.
      /// </summary>
      public string ConfigName
      {
         get { return this.configName; }
         set
         {
            if (value != this.configName)
            {
               this.configName = value;
               OnPropertyChanged("ConfigName");
            }
         }
      }

      /// <summary>
      /// Gets or sets the boolean to show the waiting indicator.
      /// </summary>
      public bool ShowWaitIndicator
      {
         get
         {
            return this.showWaitIndicator;
         }
         set
         {
            if (value != this.showWaitIndicator)
            {
               this.showWaitIndicator = value;
               OnPropertyChanged("ShowWaitIndicator");
            }
         }
      }

      /// <summary>
      /// Gets or sets the waiting text.
      /// </summary>
      public string WaitingText
      {
         get { return this.waitingText; }
         set
         {
            if (value != this.waitingText)
            {
               this.waitingText = value;
               OnPropertyChanged("WaitingText");
            }
         }
      }

      /// <summary>
      /// Gets the DatabaseName for specified configuration.
      /// </summary>
      public string DatabaseName
      {
         get { return config.DatabaseName; }
         set
         {
            if (value != config.DatabaseName)
            {
               config.DatabaseName = value;
               this.OnPropertyChanged("DatabaseName");
            }
         }
      }

      /// <summary>
      /// Gets the old configuration name.
      /// </summary>
      public string OldConfigName
      {
         get { return oldConfigName; }
      }
             

      /// <summary>
      /// Gets or sets a value indicating whether this is to Append To File.
      /// </summary>
      public bool IsAppendToFile
      {
  
            get
            {            
               return this.Config.CsvFileOutputOption == CsvOutputOption.Append;
            }
            set
            {
               this.Config.CsvFileOutputOption = value ? CsvOutputOption.Append : CsvOutputOption.CreateNew;
               this.OnPropertyChanged("IsAppendToFile");
            }
         
      }

      /// <summary>
      /// Gets or sets a value indicating whether this is to New File.
      /// </summary>
      public bool IsNewToFile
      {
         
         
            get
            {
               return this.Config.CsvFileOutputOption == CsvOutputOption.CreateNew;
            }
            set
            {
               this.Config.CsvFileOutputOption = value ? CsvOutputOption.CreateNew : CsvOutputOption.Append;
               this.OnPropertyChanged("IsNewToFile");
            }
         
      }

      public TimeZoneInfo TimeZone
      {
         get
         {            
               if (string.IsNullOrEmpty(Config.TimeZoneId))
                  return TimeZoneInfo.Local;
               return TimeZoneInfo.FindSystemTimeZoneById(Config.TimeZoneId);            
         }
         set
         {
            if (value == null)
               value = TimeZone;

            Config.TimeZoneId = value.Id;
            OnPropertyChanged("TimeZone");
         }
      }

   
      public ReadOnlyCollection<TimeZoneInfo> TimeZoneType
      {
         get
         {
            ReadOnlyCollection<TimeZoneInfo> allTimeZones = TimeZoneInfo.GetSystemTimeZones();
            return allTimeZones;
         }
      }

      /// <summary>
      /// Gets or sets the Report (Output Type)
      /// </summary>
      public string Report
      {
         get
         {
            string value = Properties.Strings.CSV;

            if (this.Config != null)
            {
               switch (this.OutputType)
               {
                     case DestinationType.CSV:
                        value = Export.Properties.Strings.CSV;
                        break;
                     case DestinationType.SQLServer:
                        value = Export.Properties.Strings.SQLServer;
                        break;
                     case DestinationType.MySQL:
                        value = Export.Properties.Strings.MySQL_DB;
                        break;
               }

               if (this.config.RecordType != DestinationType.CSV)
               {
                  visible = Visibility.Hidden;

                  if (RequestRemovePageforMySQL != null)
                        RequestRemovePageforMySQL();
               }
               else
               {
                  visible = Visibility.Visible;

                  if (RequestAddPageforMySQL != null)
                        RequestAddPageforMySQL();
               }
            }
            OnPropertyChanged("IsVisible");
            OnPropertyChanged("IsNotVisible");
            OnPropertyChanged("DatabaseName");
            OnPropertyChanged("TimeZone");

            return value;
         }
         set
         {
            if (value == null)
            {
               return;
            }

            if (value == Properties.Strings.CSV)
            {
               this.OutputType = DestinationType.CSV;
            }
            else if (value == Properties.Strings.MySQL_DB)
            {
               this.OutputType = DestinationType.MySQL;
            }
            else if (value == Properties.Strings.SQLServer)
            {
               this.OutputType = DestinationType.SQLServer;
            }

            this.OnPropertyChanged("Report");

            if (this.config.RecordType == DestinationType.CSV)
            {
               if (RequestAddPageforMySQL != null)
                     RequestAddPageforMySQL();
            }
            else
            {
               if (RequestRemovePageforMySQL != null)
                     RequestRemovePageforMySQL();
            }

         }
      }

      public DestinationType OutputType
      {
         get
         {
            return this.config.RecordType;
         }
         set
         {
            this.config.RecordType = value;
            this.OnPropertyChanged("OutputType");
         }
      }

      /// <summary>
      /// Gets the output type for the specified configuration.
      /// </summary>
      public List<string> ReportType
      {
         get
         {
            if (this.outputType == null)
            {
               this.outputType = new List<string>();

               this.outputType.Add(Properties.Strings.CSV);
               this.outputType.Add(Properties.Strings.MySQL_DB);
               this.outputType.Add(Properties.Strings.SQLServer);
            }
            return this.outputType;
         }
      }

      public override string DisplayLabel
      {
         get { return Properties.Strings.ConfigNamePageViewModel_DisplayLabel; }
      }

      public override string DisplayName
      {
         get { return Properties.Strings.ConfigNamePageViewModel_DisplayName; }
      }

      /// <summary>
      /// This property must be here to support the IDataErrorInfo interface.
      /// </summary>
      string IDataErrorInfo.Error
      {
         get { return this.error; }
      }

      /// <summary>
      /// Allows data entry errors to be reported back to the UI.
      /// </summary>
      /// <param name="propertyName">Name of the property being queried.</param>
      /// <returns>Error message or null if there are no errors.</returns>
      string IDataErrorInfo.this[string propertyName]
      {
         get
         {
            this.error = null;

            if (propertyName == "ConfigName")
            {
               if (string.IsNullOrEmpty(this.error))
               {
                  this.error = ValidateConfigName();
               }
            }

            if (propertyName == "DatabaseName")
            {
               if (string.IsNullOrEmpty(this.error))
               {
                  this.error = ValidateDatabaseName();
               }
            }
            if (propertyName == "Report")
            {
               if (string.IsNullOrEmpty(this.error))
               {
                  this.error = ValidateReport();
               }
            }

            this.errors[propertyName] = this.error;

            // Ask WPF to fetch data from the view mode again. This lets
            // us display error message, and disable the OK button.
            CommandManager.InvalidateRequerySuggested();

            return this.error;
         }
      }

      #endregion

      #region Methods

      internal override void PriorMoveToNextPage(object cfg)
      {
         Configuration config = cfg as Configuration;

         if (config != null)
         {
            this.config.Name = this.configName;

            //if the ReportType is not CSV then get the time zone configs
            if (this.OutputType != DestinationType.CSV)
            {
               if (this.operationType == WizardEditType.WET_EDIT)
               {
                  config.SchedulerType = this.config.SchedulerType;
                  config.SchedulerStartTime = this.config.SchedulerStartTime;
                  config.IntervalTime = this.config.IntervalTime;
               }
            }
         }

      }

      /// <summary>
      /// True if all the data on this page is valid.
      /// </summary>
      /// <returns></returns>
      internal override bool IsValid()
      {
         bool isValid = false;
         if (!String.IsNullOrWhiteSpace(ConfigName) && this.errors.Values.All(String.IsNullOrWhiteSpace))
         {
            //if only it is a csv file
            if (this.OutputType == DestinationType.CSV)
            {
               isValid = true;
            }
            else
            {
               //if it is a database then it should have a database name
               if (!String.IsNullOrWhiteSpace(DatabaseName))
               {
                  isValid = true;
               }
            }
         }

         return isValid;
      }

      /// <summary>
      /// Validates the ConfigName
      /// </summary>
      /// <returns></returns>
      private string ValidateConfigName()
      {
         string message = null;
         if (this.operationType == WizardEditType.WET_ADD)
         {
            if (configRepository.ContainsConfig(this.ConfigName))
            {
               message = Export.Properties.Strings.ConfigNamePageViewModel_ConfigNameExist;
            }
         }
         else
         {
            if ((this.ConfigName != this.OldConfigName) && (configRepository.ContainsConfig(this.ConfigName, this.config)))
            {
               message = Export.Properties.Strings.ConfigNamePageViewModel_ConfigNameExist;
            }
         }
         return message;
      }

      /// <summary>
      /// Validates the Database Name
      /// </summary>
      /// <returns></returns>
      private string ValidateDatabaseName()
      {
         string message = null;
         if ((this.OutputType != DestinationType.CSV) && (this.operationType == WizardEditType.WET_ADD))
         {
            if (!TestValidDatabaseName())
            {
               message = Export.Properties.Strings.MySQL_DB_InvalidDBName;
            }
            else
            {
               if (this.DatabaseName.Length > 64)
               {
                  message = Export.Properties.Strings.MySQL_DB_InvalidDBNameLength;
               }
            }
         }
         return message;
      }

      private string ValidateReport()
      {
         if (this.OutputType == DestinationType.MySQL)
         {
            try
            {
               WaitingText = Properties.Strings.MySQL_DB_TestingConnection;
               ShowWaitIndicator = true;
               if (!TestMySQLConnection())
               {
                  //unable to connect to the mysql
                  return Properties.Strings.MySQL_DB_ConnectionError;
               }
            }
            finally
            {
               ShowWaitIndicator = false;
            }
         }
         else if (this.OutputType == DestinationType.SQLServer)
         {
            try
            {
               WaitingText = Properties.Strings.SQLServer_TestingConnection;
               ShowWaitIndicator = true;
               if (!TestMSSQLConnection())
               {
                  //unable to connect to the sql server
                  return Properties.Strings.SQLServer_DB_ConnectionError;
               }
            }
            finally
            {
               ShowWaitIndicator = false;
            }
         }
         return null;
      }

      /// <summary>
      /// Method to Test MySQL Database Connection
      /// </summary>
      /// <returns></returns>
      private bool TestMySQLConnection()
      {
         bool value = false;

         MySQLDB mySQLDB = new MySQLDB();
         string error;
         value = mySQLDB.TestConnection(out error);

         return value;
      }

      /// <summary>
      /// Method to Test SQL Server Database Connection
      /// </summary>
      /// <returns></returns>
      private bool TestMSSQLConnection()
      {
         SQLServer sqlServer = new SQLServer();
         string error;
         return sqlServer.TestConnection(out error);
      }

      /// <summary>
      /// Method to Test MySQL Database Name if it is a Valid Name
      /// </summary>
      /// <returns></returns>
      private bool TestValidDatabaseName()
      {
         if (this.DatabaseName == null)
            return false;

         Regex regexSpecialCharacter = new Regex("^[a-zA-Z0-9$_]*$");
         return regexSpecialCharacter.IsMatch(this.DatabaseName);
      }      

      #endregion


   }
}
