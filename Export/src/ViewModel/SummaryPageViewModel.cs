/*
 * Shows a read-only summary of the configuration built by the wizard. EnteringPage picks up the
 * shared Configuration when the page is entered moving forward. The name, access, schedule and
 * path properties then format that configuration for display. Those properties dereference config,
 * so they fail with a null reference if read before a forward entry has supplied one. IsValid
 * always returns true, so this page never blocks the wizard.
 */
using System;
using ExportService.Contract;
using Export.Services;
using Export.Model;
using Export.DataAccess;

namespace Export.ViewModel
{
   /// <summary>
   /// View model for the Summary wizard page.
   /// </summary>
   public class SummaryPageViewModel : ConfigWizardPageViewModelBase
   {
      #region Fields

      private Configuration config;
      /// <summary>
      /// The repository reference is taken from App once, when the page model is created.
      /// </summary>
      private WAccessRepository waccessRepository = App.WaccessRepository;

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      public SummaryPageViewModel()
      {
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets the Config.
      /// </summary>
      public Configuration Config
      {
         get
         {
            return config;
         }
         private set
         {
            this.config = value;
         }
      }

      /// <summary>
      /// Get ConfigName
      /// </summary>
      public string ConfigName
      {
         get
         {
            return config.Name;
         }
      }

      /// <summary>
      /// Gets Access Name
      /// </summary>
      public string AccessName
      {
         get
         {
            // Looks up the access entry by the configuration's URL and username; when nothing
            // matches, ?. yields null, so the label is blank instead of throwing.
            return waccessRepository.GetWAccessByUrlUsername(config.WAUrl, config.Username)?.AccessName;
         }
      }

      /// <summary>
      /// Gets Scheduler Name
      /// </summary>
      public string ScheduleName
      {
         get
         {
            // Any schedule type other than None counts as scheduled, matching ScheduleTask below.
            if (config.SchedulerType != ScheduleType.None)
               return Export.Properties.Strings.SummaryPageViewModel_Yes;
            return Export.Properties.Strings.SummaryPageViewModel_No;
         }
      }

      public bool ScheduleTask
      {
         get { return config.SchedulerType != ScheduleType.None; }
      }

      /// <summary>
      /// Gets Schedule Description
      /// </summary>
      public string ScheduleDesc
      {
         get
         {
            if (config.SchedulerType != ScheduleType.None)
            {
               // For Daily at 06:30, Hours 6 and Minutes 30 fill the format. For
               // HourMinutesInterval, the interval's hours and minutes come first, then the start
               // time. Any other scheduled type falls through to an empty string.
               if (config.SchedulerType == ScheduleType.Daily)
                  return string.Format(Export.Properties.Strings.SummaryPageViewModel_ScheduleDescEveryDay, config.SchedulerStartTime.Hours, config.SchedulerStartTime.Minutes);
               else if (config.SchedulerType == ScheduleType.HourMinutesInterval)
                  return string.Format(Export.Properties.Strings.SummaryPageViewModel_ScheduleDescEveryHour, config.IntervalTime.Hours, config.IntervalTime.Minutes, config.SchedulerStartTime.Hours, config.SchedulerStartTime.Minutes);
            }
            return string.Empty;
         }
      }

      /// <summary>
      /// Gets Schedule Path
      /// </summary>
      public string SchedulePath
      {
         get
         {
            // Database destinations are checked first, so they show a connection-style string
            // whether or not a schedule is set. Settings are synced on every read; for example,
            // host db1 and database exp give "Data Sources=db1; Database=exp".
            if (Config.RecordType == DestinationType.MySQL)
            {
               App.MySQLSettings.Sync();
               return string.Format("Data Sources={0}; Database={1}", App.MySQLSettings.Hostname, config.DatabaseName);
            }
            else if (Config.RecordType == DestinationType.SQLServer)
            {
               App.SQLServerSettings.Sync();

               // Writes the server name to the debug log each time this property is read.
               Export.Services.LoggerService.Instance.Debug("Server: " + App.SQLServerSettings.Server);

               return string.Format("Server={0}; Database={1}", App.SQLServerSettings.Server, config.DatabaseName);
            }


            else if (config.SchedulerType != ScheduleType.None)
            {
               return config.CsvDestinationPath;
            }

            return string.Empty;
         }
      }

      public string SchedulePathTo
      {
         get
         {
            // Uses the same order as SchedulePath: any database destination wins over the schedule
            // check.
            if (Config.RecordType != DestinationType.CSV)
               return Export.Properties.Strings.SummaryPageViewModel_SaveFileToDB;

            if (config.SchedulerType != ScheduleType.None)
               return Export.Properties.Strings.SummaryPageViewModel_SaveFileAt;

            return String.Empty;
         }
      }

      /// <summary>
      /// Gets a label to show the Wizard page name.
      /// </summary>
      public override string DisplayLabel
      {
         get { return Properties.Strings.SummaryPageViewModel_DisplayLabel; }
      }

      /// <summary>
      /// Gets a display name for the current page.
      /// </summary>
      public override string DisplayName
      {
         get { return Properties.Strings.SummaryPageViewModel_DisplayName; }
      }

        
      #endregion

      #region Methods

      /// <summary>
      /// True if all the data on this page is valid.
      /// </summary>
      /// <returns></returns>
      internal override bool IsValid()
      {
         return true;
      }

      /// <summary>
      /// Gets the configuration.
      /// </summary>
      /// <param name="sharedObj"></param>
      /// <param name="forward"></param>
      internal override void EnteringPage(object sharedObj, bool forward)
      {
         // Only a forward entry replaces config, so moving back keeps the current one. A shared
         // object that is not a Configuration is ignored.
         if (forward)
         {
            Configuration config = sharedObj as Configuration;
            if (config != null)
            {
               this.Config = config;
            }
         }
      }
      #endregion     
   }
}
