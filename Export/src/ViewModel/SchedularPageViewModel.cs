/*
 * Backs the wizard page where an export's schedule and CSV destination folder are edited. Its
 * bindable properties read and write the schedule type, start time, interval and destination path
 * on the held Configuration directly. Because the enabled flags and the daily/hourly choices all
 * derive from the schedule type, each setter re-announces every dependent property. Validation
 * only checks that the destination folder is set and exists, and the folder command lets the user
 * pick that folder.
 */
using ExportService.Contract;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Export.Infrastructure;

namespace Export.ViewModel 
{
	public class SchedularPageViewModel : ConfigWizardPageViewModelBase, IDataErrorInfo
	{
		private ExportService.Contract.Configuration config;
		private WizardEditType operationType;
		private bool iseverydayenabled;
		private bool iseveryhourenabled;
		private RelayCommand foldercommand;

        public SchedularPageViewModel(ExportService.Contract.Configuration cfg, WizardEditType wet)
		{
			this.config = cfg;
            this.operationType = wet;

            // A new export defaults to a daily run at the current time with seconds dropped
            // (14:37:52 becomes 14:37:00) and a one-hour interval. The four-argument TimeSpan
            // takes days, hours, minutes and seconds.
            if(this.operationType == WizardEditType.WET_ADD)
            {
                DateTime now = DateTime.Now;
                this.config.SchedulerStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                this.config.SchedulerType = ScheduleType.Daily;
                this.config.IntervalTime = new TimeSpan(0, 1, 0, 0);
            }

			// For ScheduleType.None the else branch marks the hourly controls enabled, but the
			// enabled getters still report false while nothing is scheduled.
			if (this.config.SchedulerType == ScheduleType.Daily)
			{
				this.IsEveryDayEnabled = true;
				this.IsEveryHourEnabled = false;
			}
			else
			{
				this.IsEveryDayEnabled = false;
				this.IsEveryHourEnabled = true;
			}
			if (string.IsNullOrEmpty(this.config.CsvDestinationPath))
			{
				this.config.CsvDestinationPath = 
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
        }

        public Visibility IsOutputToCSV
        {
            get
            {
                // Hidden rather than Collapsed keeps the CSV controls' space reserved in the
                // layout.
                if(this.Config.RecordType == DestinationType.CSV)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public string Timezone
        {
            get { return this.config.TimeZoneId; }
        }

		public ExportService.Contract.Configuration Config
		{
			get
			{
				return this.config;
			}
			set
			{
				this.config = value;
			}
		}



        public bool IsScheduled
        {
            get
            {
                return this.config.SchedulerType != ScheduleType.None;

            }
            set
            {
				// Turning scheduling on always selects Daily, even if an hourly interval was
				// chosen before. Turning it off only sets None and leaves the stored enabled flags
				// as they were, because their getters mask them.
				if(value == true)
				{
					this.config.SchedulerType = ScheduleType.Daily;
					this.IsEveryDayEnabled = true;
					this.IsEveryHourEnabled = false;
				}
				else
				{
					this.config.SchedulerType = ScheduleType.None;
				}
                // The enabled getters and both choice getters depend on the schedule type, so each
                // one is re-announced for the bindings to refresh.
                OnPropertyChanged(nameof(this.IsScheduled));
				OnPropertyChanged(nameof(this.IsEveryDay));
				OnPropertyChanged(nameof(this.IsEveryHour));
				OnPropertyChanged(nameof(this.IsEveryDayEnabled));
				OnPropertyChanged(nameof(this.IsEveryHourEnabled));
			}
		}

		public bool IsEveryDay
		{
			get
			{
				return this.config.SchedulerType == ScheduleType.Daily;
			}
			set
			{
				// Clearing the daily choice switches to the hourly interval rather than to None;
				// the hourly setter mirrors this.
				this.config.SchedulerType = value == true ? ScheduleType.Daily : ScheduleType.HourMinutesInterval;
				if (this.config.SchedulerType == ScheduleType.Daily)
				{
					this.IsEveryDayEnabled = true;
					this.IsEveryHourEnabled = false;
				}
				else
				{
					this.IsEveryDayEnabled = false;
					this.IsEveryHourEnabled = true;
				}
				OnPropertyChanged(nameof(this.IsEveryHour));
				OnPropertyChanged(nameof(this.IsEveryDay));
				OnPropertyChanged(nameof(this.IsEveryDayEnabled));
				OnPropertyChanged(nameof(this.IsEveryHourEnabled));
				OnPropertyChanged(nameof(this.StartAtEDH));
				OnPropertyChanged(nameof(this.StartAtEDM));
			}
		}

		public bool IsEveryDayEnabled
		{
			get
			{
				// The stored flag only matters while a schedule exists. With ScheduleType.None
				// both enabled properties read false whatever was stored.
				if (!IsScheduled)
				{
					return false;
				}
				return this.iseverydayenabled;
			}
			set
			{
				this.iseverydayenabled = value;
				OnPropertyChanged(nameof(this.IsEveryDayEnabled));
			}
		}

		public bool IsEveryHourEnabled
		{
			get
			{
				if (!IsScheduled)
				{
					return false;
				}
				return this.iseveryhourenabled;
			}
			set
			{
				this.iseveryhourenabled = value;
				OnPropertyChanged(nameof(this.IsEveryHourEnabled));
			}
		}

		public int StartAtEDH
		{
			get
			{
				return this.config.SchedulerStartTime.Hours;
			}
			set
			{
				// Rebuilding the TimeSpan keeps the minutes and clears the seconds. Out-of-range
				// values carry over: setting 25 gives one day and one hour, and the getter then
				// reads 1. StartAtH edits the same start time, but neither property raises the
				// other's change notification.
				this.config.SchedulerStartTime = new TimeSpan(value, this.config.SchedulerStartTime.Minutes, 0);
				OnPropertyChanged(nameof(this.StartAtEDH));
			}
		}

		public int StartAtEDM
		{
			get
			{
				return this.config.SchedulerStartTime.Minutes;
			}
			set
			{
				// Minutes carry into hours the same way: at 09:37, setting 75 yields 10:15, and
				// StartAtEDM then reads 15.
				this.config.SchedulerStartTime = new TimeSpan(this.config.SchedulerStartTime.Hours, value, 0);
				OnPropertyChanged(nameof(this.StartAtEDM));
			}
		}

		public bool IsEveryHour
		{
			get
			{
				return this.config.SchedulerType == ScheduleType.HourMinutesInterval;
			}
			set
			{
				this.config.SchedulerType = value == true ? ScheduleType.HourMinutesInterval : ScheduleType.Daily;
				if (this.config.SchedulerType == ScheduleType.HourMinutesInterval)
				{
					this.IsEveryDayEnabled = false;
					this.IsEveryHourEnabled = true;
				}
				else
				{
					this.IsEveryDayEnabled = true;
					this.IsEveryHourEnabled = false;
				}
				OnPropertyChanged(nameof(this.IsEveryHour));
				OnPropertyChanged(nameof(this.IsEveryDay));
				OnPropertyChanged(nameof(this.IsEveryDayEnabled));
				OnPropertyChanged(nameof(this.IsEveryHourEnabled));
			}
		}

		public int Every
		{
			get
			{
				return this.config.IntervalTime.Hours;
			}
			set
			{
				// Every and EveryMins together form the interval. Each setter keeps the other
				// part, so at 1:30 setting Every to 2 gives 2:30.
				this.config.IntervalTime = new TimeSpan(value, this.config.IntervalTime.Minutes, 0);
				OnPropertyChanged(nameof(this.Every));
			}
		}

		public int EveryMins
		{
			get
			{
				return this.config.IntervalTime.Minutes;
			}
			set
			{
				this.config.IntervalTime = new TimeSpan(this.config.IntervalTime.Hours, value, 0);
				OnPropertyChanged(nameof(this.EveryMins));
			}
		}

		public string ToPath
		{
			get
			{
				return this.config.CsvDestinationPath;
			}
			set
			{
				this.config.CsvDestinationPath = value;

				// An empty or null entry is replaced by the user's Documents folder, so the path
				// bound here is never left blank.
				if (string.IsNullOrEmpty(this.config.CsvDestinationPath))
				{
					this.config.CsvDestinationPath =
						Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}

				OnPropertyChanged(nameof(this.ToPath));
			}
		}

		public int StartAtH
        {
			get
			{
				return this.config.SchedulerStartTime.Hours;
			}
			set
			{
				this.config.SchedulerStartTime = new TimeSpan(value, this.config.SchedulerStartTime.Minutes, 0);
				OnPropertyChanged(nameof(this.StartAtH));
			}
		}

		public int StartAtM
		{
			get
			{
				return this.config.SchedulerStartTime.Minutes;
			}
			set
			{
				this.config.SchedulerStartTime = new TimeSpan(this.config.SchedulerStartTime.Hours, value, 0);
				OnPropertyChanged(nameof(this.StartAtM));
			}
		}

		public ICommand FolderCommand
		{
			get
			{
				if (this.foldercommand == null)
				{
					this.foldercommand = new RelayCommand(() => FolderClick());
				}
				return this.foldercommand;
			}
		}
		public override string DisplayLabel
		{
			get
			{
				return Properties.Strings.SchedularPageViewModel_DisplayLabel;
			}
		}
		public override string DisplayName
		{
			get
			{
				return Properties.Strings.SchedularViewModel_DisplayName;
			}
		}

		string IDataErrorInfo.Error
		{
			get
			{
				return null;
			}
		}

		string IDataErrorInfo.this[string propertyName]
		{
			get
			{
				// The property name is ignored, so every bound property reports the same
				// destination-path error. Requerying afterwards makes WPF re-evaluate CanExecute
				// on commands that may depend on validity.
				string result = this.ValidatePathType();
				CommandManager.InvalidateRequerySuggested();
				return result;
			}
		}

		internal override bool IsValid()
		{
			// An unscheduled page is always valid, so a missing or nonexistent folder only makes
			// the page invalid when a schedule is on.
			if (this.IsScheduled)
			{
				string validationResponse = this.ValidatePathType();
				if (!string.IsNullOrEmpty(validationResponse))
				{
					return false;
				}
			}
			return true;
		}

		private string ValidatePathType()
		{
			// Returns null when the folder exists. A blank path and a path to a folder that does
			// not exist return different messages.
			if (string.IsNullOrEmpty(this.config.CsvDestinationPath))
			{
				return Properties.Strings.ExportFile_MissingPathTo;
			}
			if (!Directory.Exists(this.config.CsvDestinationPath))
			{
				return Properties.Strings.ExportFile_InvalidPathTo;
			}
			return null;
		}

		private void FolderClick()
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			// The dialog opens on the current destination, and the path changes only when the user
			// confirms with OK. Assigning through ToPath applies its Documents fallback.
			folderBrowserDialog.SelectedPath = this.ToPath;
			using (folderBrowserDialog)
			{
				System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					this.ToPath = folderBrowserDialog.SelectedPath;
					OnPropertyChanged(nameof(ToPath));
				}
			}
		}
	}
}
