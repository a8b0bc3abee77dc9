/*
 * Builds a display row for one export configuration from a Configuration and its WAccess, turning
 * run times, status and schedule into ready-made strings. All values are computed once in the
 * constructor, so later changes to the source objects do not show. ToolTipText joins a header
 * block with a schedule block. The header holds the name, the database for non-CSV targets, and
 * the web access name and URL. The schedule block holds the CSV save path, whether the
 * configuration runs on a schedule, the schedule description and the time zone.
 */
using ExportService.Contract;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace Export.Model
{
    public class Configdataitem
    {
        /// <summary>
        /// Times are shown in the machine's local time with this 24-hour pattern, down to the
        /// minute.
        /// </summary>
        private const string DATETIMEFORMAT = "yyyy-MM-dd HH:mm";
        public Configdataitem(Configuration config, WAccess access)
        {
            ID = config.Id;

            // Any scheduler type other than None counts as scheduled; this drives NextRun,
            // ScheduleVisible and the schedule part of the tooltip.
            IsScheduled = config.SchedulerType != ExportService.Contract.ScheduleType.None;
            Enabled = config.Enabled;

            ConfigName = config.Name;
            ReportType = config.RecordType.ToString();

            // A null access leaves AccessName and WAURL null, which print as empty text in the
            // tooltip.
            AccessName = access?.AccessName;
            WAURL = access?.WAUrl;


            // DateTimeOffset.MinValue stands for a run that never happened and shows as an empty
            // string.
            if (config.LastSuccessRun != DateTimeOffset.MinValue) {
                LastOKRun = config.LastSuccessRun.LocalDateTime.ToString(DATETIMEFORMAT);
            } else {
                LastOKRun = string.Empty;
            }

            if (config.LastRun != DateTimeOffset.MinValue) {
                LastRun = config.LastRun.LocalDateTime.ToString(DATETIMEFORMAT);
            } else {
                LastRun = string.Empty;
            }

            // A next run is shown only for scheduled configurations, even when NextRun holds a
            // time.
            if (IsScheduled && config.NextRun != DateTimeOffset.MinValue) {
                NextRun = config.NextRun.LocalDateTime.ToString(DATETIMEFORMAT);
            } else {
                NextRun = string.Empty;
            }

            // A status of NotRunYet shows as empty.
            StatusofLastRun = config.StatusOfLastRun == ExecuteStatus.NotRunYet ? string.Empty : config.StatusOfLastRun.ToString();

            if (IsScheduled)
            {
                // Hidden, unlike Collapsed, keeps the element's layout space when the
                // configuration is unscheduled.
                ScheduleVisible = System.Windows.Visibility.Visible;
            }
            else
            {
                ScheduleVisible = System.Windows.Visibility.Hidden;
            }

            var interDbName = string.Empty;
            var schedule = new StringBuilder();

            if (config.RecordType == DestinationType.CSV)
            {
                // CSV targets leave the database out of the header, and their schedule block
                // starts with the destination path.
                interDbName = $"{Properties.Strings.MainWindow_Field_Name}: {ConfigName}\n{Properties.Strings.MainWindow_Field_WebAccess}: {AccessName}\n{Properties.Strings.MainWindow_Field_WebAccessUrl}: {WAURL}";

                schedule.AppendFormat("\n{0}: {1}", Properties.Strings.MainWindow_Field_SaveFileAt, config.CsvDestinationPath);
            }
            else
            {
                interDbName = $"{Properties.Strings.MainWindow_Field_Name}: {ConfigName}\n{Properties.Strings.MainWindow_Field_Database}: {config.DatabaseName}\n{Properties.Strings.MainWindow_Field_WebAccess}: {AccessName}\n{Properties.Strings.MainWindow_Field_WebAccessUrl}: {WAURL}";
            }

            if (IsScheduled)
            {
                string executionSchedule = string.Empty;

                // The format arguments are the start time's Hours then Minutes; for the interval
                // text they are interval Hours, interval Minutes, start Hours, start Minutes, so a
                // 1:30 interval from 08:00 passes 1, 30, 8, 0.
                if (config.SchedulerType == ExportService.Contract.ScheduleType.Daily)
                {
                    // Run Daily
                    executionSchedule = string.Format(Properties.Strings.SummaryPageViewModel_ScheduleDescEveryDay, config.SchedulerStartTime.Hours, config.SchedulerStartTime.Minutes);
                }
                else
                {
                    // Every scheduler type other than Daily (and None, which never gets
                    // here) is described as an interval starting at SchedulerStartTime.
                    executionSchedule = string.Format(Properties.Strings.SummaryPageViewModel_ScheduleDescEveryHour, config.IntervalTime.Hours, config.IntervalTime.Minutes, config.SchedulerStartTime.Hours, config.SchedulerStartTime.Minutes);
                }

                if (!string.IsNullOrEmpty(executionSchedule))
                {
                    schedule.AppendFormat("\n{0}: {1}, {2}", Properties.Strings.MainWindow_Field_RunScheduled, Properties.Strings.SummaryPageViewModel_Yes, executionSchedule);

                    try
                    {
                        // TimeZoneId is first tried as a system zone id. If no zone has that id,
                        // the first zone whose display name contains it is used, and nothing is
                        // added when none matches. Any other failure, such as a null id or an
                        // invalid zone, falls back to the UTC display name.
                        var currentTimeZone = TimeZoneInfo.FindSystemTimeZoneById(config.TimeZoneId);

                        if (currentTimeZone != null) {
                            schedule.AppendFormat("\n{0}", currentTimeZone.DisplayName);
                        }
                    } 
                    catch (TimeZoneNotFoundException)
                    {
                        var simTimeZone = TimeZoneInfo.GetSystemTimeZones().Where(item => item.DisplayName.Contains(config.TimeZoneId)).FirstOrDefault();

                        if (simTimeZone != null)
                        {
                            schedule.AppendFormat("\n{0}", simTimeZone.DisplayName);
                        }

                    }
                    catch { schedule.AppendFormat("\n{0}", TimeZoneInfo.Utc.DisplayName); }
                }
            }
            else
            {
                schedule.AppendFormat("\n{0}: {1}", Properties.Strings.MainWindow_Field_RunScheduled, Properties.Strings.SummaryPageViewModel_No);
            }

            ToolTipText = interDbName + schedule.ToString();

        }

        public bool IsScheduled { get; set; }

        public bool Enabled { get; set; }

        public string ConfigName { get; set; }

        public string AccessName { get; set; }

        public string ReportType { get; set; }

        public Visibility ScheduleVisible { get; set; }

        public string LastOKRun { get; set; }

        public string LastRun { get; set; }

        public string NextRun { get; set; }

        public string StatusofLastRun { get; set; }

        public string WAURL { get; set; }

        public string ToolTipText { get; set; }

        /// <summary>
        /// Only this class can set it; it carries the configuration's Id for code in the same
        /// assembly.
        /// </summary>
        internal string ID { get; private set; }
    }
}
