/*
 * Hosts the export service as a lazily created singleton that owns a Quartz scheduler, the
 * app.config settings and the connected status clients. InitAsync must run first: it creates the
 * data folder, migrates and loads settings and configurations, starts the scheduler, and registers
 * a durable export job, a historical job and, for scheduled configs, a daily cron or
 * fixed-interval trigger. Jobs are keyed by configuration id in a group named after the record
 * type, which is how the stop, manual and historical trigger methods find them again. Status,
 * error and refresh messages go out to registered callbacks on a background task. ShutdownAsync
 * interrupts jobs, stops the scheduler and disconnects every client.
 */
using ExportService.Contract;
using ExportService.Data;
using ExportService.Extensions;
using ExportService.Infrastructure;
using ExportService.Jobs;
using ExportService.Model;
using ExportService.Services;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

namespace ExportService.Core
{
    /// <summary>
    /// Export service process, which run jobs for data export
    /// </summary>
    internal class ExportServer
    {
        /// <summary>
        /// Null until InitAsync assigns it; each method that schedules or triggers a job
        /// dereferences it, so those methods may only be called after InitAsync.
        /// </summary>
        private IScheduler scheduler;
        /// <summary>
        /// Guards notify; registration, removal, NotifyClients, its background continuation and the
        /// shutdown notification all take this same lock.
        /// </summary>
        private readonly object notifyLock = new object();
        /// <summary>
        /// Set only by the Lazy factory to the data folder path; InitAsync creates the directory if
        /// it is absent.
        /// </summary>
        private string baseFolder = string.Empty;
        /// <summary>
        /// Filled by LoadGlobalSettings with app.config values typed as bool, int or string, and
        /// read only through TryGetSetting.
        /// </summary>
        private Dictionary<string, object> globalSettings = new Dictionary<string, object>(4);
        /// <summary>
        /// Callback registrations by client name; a new registration under an existing name
        /// replaces the old entry.
        /// </summary>
        private Dictionary<string, IStatusMessageCallback> notify = new Dictionary<string, IStatusMessageCallback>();

        /// <summary>
        /// Lazy creates one instance on the first access to Instance, with baseFolder already set
        /// before any caller sees it.
        /// </summary>
        private static Lazy<ExportServer> instance = new Lazy<ExportServer>(() => new ExportServer { baseFolder = ServiceInfo.DataFolderPath });

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static ExportServer Instance { get { return instance.Value; } }

        /// <summary>
        /// Configuration repository
        /// </summary>
        public ConfigRepository Configs { get; } = new ConfigRepository();

        /// <summary>
        /// Get an output provider to output data to, which can be use to generate extra information
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        public ISourceProvider GetOutputProvider(ExportService.Contract.Configuration cfg)
        {
            // Chooses the provider by destination type; the two database types get the config's
            // database name plus their own shared server settings from the config repository.
            var type = cfg.RecordType;
            switch (type)
            {
                case DestinationType.CSV:
                    //Use it to support CSV file for localized number regions
                    string listSeparator = string.Empty;
                    // If listSeparator is missing or not stored as a string, the empty default is
                    // kept and the CSV provider receives an empty separator.
                    TryGetSetting<string>("listSeparator", out listSeparator, string.Empty);
                    return new CsvProvider(cfg, listSeparator);
                case DestinationType.SQLServer:
                    return new SQLServerProvider(cfg.DatabaseName, Configs.ConfigSettings.SqlServer);
                case DestinationType.MySQL:
                    return new MySQLProvider(cfg.DatabaseName, Configs.ConfigSettings.MySql);
                // Any other destination type gets a provider that does nothing, rather than an
                // exception.
                default:
                    return new NullSourceProvider();
            }
        }

        /// <summary>
        /// Add a new schedule and execute it based on its definition
        /// </summary>
        /// <param name="cfg"></param>
        public async void AddNewSchedule(Contract.Configuration cfg)
        {
            // Full-download configs are rejected before anything is stored in the scheduler; since
            // the method is async void, callers cannot await it or observe this exception
            // directly.
            if (cfg.TypeOfJob == JobType.FullDownload)
            {
                throw new NotSupportedException();
            }

            //Create job
            var jobKey = await AddJob(cfg);
            // The historical job is stored even for configs without a schedule, so the historical
            // trigger methods can find it by key when no trigger follows.
            await AddHistoricalJob(cfg);

            //Scheduler time as the next start time (for the time belt)
            if (cfg.SchedulerType == ScheduleType.None)
            {
                // Unscheduled configs keep only their stored durable jobs, which TriggerJob can
                // still fire manually.
                LoggerService.Instance.Info($"Trigger not created as the config {cfg.Name}[{cfg.Id}] does not specify any");
                return;
            }

            //Create daily trigger or interval trigger
            var trigger = CreateTrigger(cfg, jobKey);

            // AddJob has already stored the job, so the trigger only references it through ForJob;
            // afterwards NextRun is set from the trigger's next UTC fire time, which CreateTrigger
            // reads on later calls for interval schedules.
            await scheduler.ScheduleJob(trigger).ConfigureAwait(false);

            //Next run
            cfg.NextRun = trigger.GetNextFireTimeUtc().Value;
        }

        /// <summary>
        /// Stop an current scheduled job
        /// </summary>
        /// <param name="cfg"></param>
        public async Task StopSchedule(Contract.Configuration cfg)
        {
            // Rebuilds the key AddJob used (config id, record type as group); deleting a Quartz
            // job also removes its triggers, which is what stops the schedule.
            var jk = new Quartz.JobKey(cfg.Id, cfg.RecordType.ToString());
            if (await scheduler.CheckExists(jk))
            {
                await scheduler.DeleteJob(jk);
                LoggerService.Instance.Info("Job stopped, " + jk);
            }

            // The missed-schedule job has its own derived key and is removed too; the historical
            // job is not touched here and stays stored.
            jk = new Quartz.JobKey(MissedScheduleJob.GetKey(cfg.Id), cfg.RecordType.ToString());
            if (await scheduler.CheckExists(jk))
            {
                await scheduler.DeleteJob(jk);
                LoggerService.Instance.Info("Missed job deleted, " + jk);
            }
        }

        /// <summary>
        /// Manual trigger to run a job
        /// </summary>
        /// <param name="configId"></param>
        public void TriggerJob(string configId)
        {
            var cfg = Configs.GetConfig(configId);
            if (cfg != null)
            {
                var jobKey = new Quartz.JobKey(cfg.Id, cfg.RecordType.ToString());
                // The Forced entry goes into the data this one run receives, marking it as a
                // manual run rather than one fired by the job's trigger.
                var data = new JobDataMap
                {
                    { "Forced", ForcedTriggerOption.Manual }
                };
                // Wait blocks the caller until Quartz has accepted the one-off trigger, not until
                // the job finishes.
                scheduler.TriggerJob(jobKey, data).Wait();
            }
            else
            {
                LoggerService.Instance.Error("There is no configuration with the id=" + configId);
            }
        }

        /// <summary>
        /// Fires the stored historical job once for an explicit range; from and to reach the job as
        /// RangeStart and RangeEnd, together with the manual Forced flag.
        /// </summary>
        public void TriggerJobHistorical(string configId, DateTimeOffset from, DateTimeOffset to)
        {
            var cfg = Configs.GetConfig(configId);
            if (cfg != null)
            {
                var jobKey = new Quartz.JobKey(DataDownloadHistoricalJob.GetKey(cfg.Id), cfg.RecordType.ToString());
                var data = new JobDataMap
                {
                    { "Forced", ForcedTriggerOption.Manual },
                    { "RangeStart", from },
                    { "RangeEnd", to }
                };
                scheduler.TriggerJob(jobKey, data).Wait();
            }
            else
            {
                LoggerService.Instance.Error("There is no configuration with the id=" + configId);
            }
        }

        /// <summary>
        /// Intialize the service
        /// </summary>
        /// <returns></returns>
        public async Task InitAsync()
        {
            if (!Directory.Exists(baseFolder))
            {
                Directory.CreateDirectory(baseFolder);
            }

            try
            {
                //Do upgrade if needed
                LoggerService.Instance.Debug("Checking whether upgrade is required");
                // Migration runs before any loading, so LoadConfiguration below reads whatever the
                // migration left behind.
                ConfigUpgrader.UpgradeFromV3();

                LoggerService.Instance.Debug("Load settings and configurations");
                // Load configuration
                LoadGlobalSettings();
                // Settings are loaded before scheduling because provider creation and the
                // missed-schedule delay read them through TryGetSetting; configs must be loaded
                // before StartExistingSchedules enumerates them.
                Configs.LoadConfiguration();

                LoggerService.Instance.Debug("Starts scheduler");
                // construct a scheduler factory
                NameValueCollection props = new NameValueCollection { { "quartz.serializer.type", "json" } };
                // The factory properties select Quartz's JSON serializer for job data.
                StdSchedulerFactory factory = new StdSchedulerFactory(props);

                // get a scheduler
                scheduler = await factory.GetScheduler();
                // The scheduler field is assigned and started before the two calls below, which
                // both use it.
                await scheduler.Start();

                LoggerService.Instance.Debug("Starts scheduling jobs");
                // StartFixesJob and AddNewSchedule are async void, so InitAsync can complete
                // before their scheduler calls finish, and exceptions raised inside them do not
                // reach the catch blocks here.
                StartFixesJob();
                // and start it off
                StartExistingSchedules();
            }
            catch (SchedulerException ex)
            {
                LoggerService.Instance.Error("Failure occured starting the scheduler", ex);
                // Both handlers log and rethrow, so the caller still receives the original
                // exception; scheduler failures differ only in the logged text.
                throw;
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error("Failure occured starting the server", ex);
                throw;
            }
        }

        public async Task ShutdownAsync()
        {
            // Pending delayed work is dropped before any job is interrupted.
            DelayedTaskQueue.Clear();
            if (scheduler != null)
            {
                if (!scheduler.IsShutdown)
                {
                    LoggerService.Instance.Info("Shutting down...");
                    var groupNames = await scheduler.GetJobGroupNames();
                    foreach (var name in groupNames)
                    {
                        // GroupContains matches every group whose name contains this one, so when
                        // group names overlap, a key can be interrupted more than once.
                        var matcher = GroupMatcher<JobKey>.GroupContains(name);
                        var jobKeys = await scheduler.GetJobKeys(matcher);
                        foreach (var key in jobKeys)
                        {
                            LoggerService.Instance.Debug($"Stopping {key} ...");
                            // Interrupt asks the currently executing instances of this job to
                            // stop.
                            await scheduler.Interrupt(key);
                        }
                    }
                    // Shutdown without arguments does not wait for running jobs to complete.
                    await scheduler.Shutdown();
                    LoggerService.Instance.Info("Shutting down completed");
                }
            }

            // Clients are told to disconnect only after the scheduler has stopped; a client that
            // throws is logged, the rest are still notified, and the registry is then emptied.
            lock (notifyLock)
            {
                // Notify subscriber
                foreach (KeyValuePair<string, IStatusMessageCallback> co in notify)
                {
                    Console.WriteLine(co.Value.ToString());
                    try
                    {
                        co.Value.Notify(new Contract.Notification(NotificationType.Disconnect, string.Empty));
                    }
                    catch (Exception e)
                    {
                        LoggerService.Instance.Warn($"Failed to notify client, '{co.Key}'", e);
                    }
                }
                notify.Clear();
            }
        }

        /// <summary>
        /// Try to retrieve a setting from the config, fail to load the default value otherwise
        /// </summary>
        public bool TryGetSetting<T>(string key, out T value, T def = default)
        {
            // value starts at the default, so every false return leaves def in it, including a
            // failed cast.
            value = def;
            if (globalSettings.ContainsKey(key))
            {
                var result = globalSettings.TryGetValue(key, out object ov);
                try
                {
                    // This is an unboxing cast, so the stored type must match T exactly: a setting
                    // "10" is stored as int 10, and TryGetSetting<string> for it returns false
                    // with the default.
                    value = (T)ov;
                }
                catch
                {
                    return false;
                }
                // True only when the key exists and the cast succeeded.
                return result;
            }
            return false;
        }

        public void AddNotificationClient(string name, IStatusMessageCallback client)
        {
            lock (notifyLock)
            {
                if (notify.ContainsKey(name))
                {
                    // Re-registering under an existing name replaces the callback without
                    // notifying the old one.
                    notify[name] = client;
                }
                else
                {
                    notify.Add(name, client);
                }
            }
        }

        public void RemoveNotificationClient(string name)
        {
            lock (notifyLock)
            {
                if (notify.ContainsKey(name))
                {
                    // The client receives a Disconnect message before its entry is removed;
                    // removing an unknown name does nothing.
                    notify[name].Notify(new Contract.Notification(NotificationType.Disconnect, string.Empty));
                }
                notify.Remove(name);
            }
        }

        /// <summary>
        /// Notify the client to reload configurations
        /// </summary>
        public void RefreshClient()
        {
            // RefreshOnly is a predefined notification from the contract; it goes through the same
            // background delivery as status and error messages.
            NotifyClients(Contract.Notification.RefreshOnly);
        }

        /// <summary>
        /// Sends a status message to all registered clients without waiting for delivery.
        /// </summary>
        public void SendMessage(string message)
        {
            NotifyClients(new Contract.Notification(NotificationType.Status, message));
        }

        /// <summary>
        /// Sends an error message the same way as SendMessage, with the error notification type.
        /// </summary>
        public void SendError(string message)
        {
            NotifyClients(new Contract.Notification(NotificationType.Error, message));
        }

        #region ** Private methods

        /// <summary>
        /// Notify a step has been finished to client(s)
        /// </summary>
        /// <param name="notification"></param>
        private void NotifyClients(Contract.Notification notification)
        {
            lock (notifyLock)
            {
                ConcurrentBag<string> clientToRemove = new ConcurrentBag<string>();
                // The snapshot is copied under the lock, so the background loop never enumerates
                // the live dictionary while other threads change it.
                var clients = new List<KeyValuePair<string, IStatusMessageCallback>>(notify);

                // Delivery runs on the thread pool, so the caller returns without waiting for any
                // client call.
                Task.Run(() =>
                {
                    foreach (KeyValuePair<string, IStatusMessageCallback> co in clients)
                    {
                        try
                        {
                            co.Value.Notify(notification);
                        }
                        catch (TimeoutException se)
                        {
                            LoggerService.Instance.Warn($"Timeout trying to notify client, '{co.Key}'", se);
                            // Timeouts and aborted channels mark the client for removal; any other
                            // exception is only logged and the client stays registered.
                            clientToRemove.Add(co.Key);
                        }
                        catch (CommunicationObjectAbortedException ce)
                        {
                            LoggerService.Instance.Warn($"Communication error with client, '{co.Key}'", ce);
                            clientToRemove.Add(co.Key);
                        }
                        catch (Exception e)
                        {
                            LoggerService.Instance.Warn($"Failed to notify client, '{co.Key}'", e);
                        }
                    }
                }).ContinueWith((t) =>
                {
                    if (clientToRemove.Count > 0)
                    {
                        LoggerService.Instance.Info($"Removing failed clients, count = {clientToRemove.Count}");
                    }
                    // The continuation runs whether or not the loop faulted and retakes the lock
                    // to drop the marked names; a client re-registered meanwhile under the same
                    // name is removed as well.
                    lock (notifyLock)
                    {
                        foreach (var key in clientToRemove)
                        {
                            notify.Remove(key);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Load settings in the app.config
        /// </summary>
        private void LoadGlobalSettings()
        {
            if (ConfigurationManager.AppSettings.HasKeys())
            {
                foreach (var k in ConfigurationManager.AppSettings.AllKeys)
                {
                    // A failure on one key, such as Add on a key already in globalSettings, is
                    // swallowed so the remaining keys still load.
                    try
                    {
                        var val = ConfigurationManager.AppSettings[k];

                        // Each value gets the type of the first parse that succeeds: "true"
                        // becomes bool, "60" becomes int 60, and anything else, such as ";", stays
                        // a string.
                        if (bool.TryParse(val, out bool bv))
                        {
                            globalSettings.Add(k, bv);
                        }
                        else if (int.TryParse(val, out int iv))
                        {
                            globalSettings.Add(k, iv);
                        }
                        else
                        {
                            globalSettings.Add(k, val);
                        }
                        LoggerService.Instance.Debug($"Loaded setting {k}");
                    }
                    catch { }
                }
            }
        }

        private void StartExistingSchedules()
        {
            //Start existing configs
            foreach (var cfg in Configs.GetAllConfigs())
            {
                // Each config is scheduled in turn without awaiting, because AddNewSchedule is
                // async void.
                AddNewSchedule(cfg);
            }
        }

        /// <summary>
        /// Create a trigger key which is unique based on name and config id
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        private static TriggerKey GenTriggerKey(Contract.Configuration cfg)
        {
            // Example: a daily config named Sales with id 7 gets trigger "dailytrigger-Sales" in
            // group "7"; every other schedule type falls through to the manualtrigger prefix.
            if (cfg.SchedulerType == ScheduleType.Daily)
            {
                return new Quartz.TriggerKey("dailytrigger-" + cfg.Name, cfg.Id);
            }
            else if (cfg.SchedulerType == ScheduleType.HourMinutesInterval)
            {
                return new Quartz.TriggerKey("intervaltrigger-" + cfg.Name, cfg.Id);
            }
            return new Quartz.TriggerKey("manualtrigger-" + cfg.Name, cfg.Id);
        }

        /// <summary>
        /// Construct a daily trigger
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="jobKey"></param>
        private static ITrigger CreateTrigger(Contract.Configuration cfg, JobKey jobKey)
        {
            // today is the local date, while the interval StartAt below is built with a zero
            // offset, that is, as UTC.
            var today = DateTime.Now.Date;

            int startHour;
            int startMinute;
            // Only interval triggers use the seconds; the daily cron trigger is built from hour
            // and minute alone.
            int startSecond = cfg.SchedulerStartTime.Seconds;
            var year = today.Year;
            var month = today.Month;
            var day = today.Day;

            LoggerService.Instance.Debug($"SchedulerStartTime = {cfg.SchedulerStartTime}");
            // For daily schedules, TimezoneHelper turns the configured start time in the config's
            // time zone into the cron hour and minute; its day output is discarded.
            if (cfg.SchedulerType == ScheduleType.Daily)
            {
                //For daily we can use time belts
                TimezoneHelper.GetTime(cfg.TimeZoneId, cfg.SchedulerStartTime, out startHour, out startMinute, out _);
                LoggerService.Instance.Debug($"After conversion {startHour}:{startMinute} to timezone = {cfg.TimeZoneId}");
            }
            else
            {
                // MinValue means NextRun was never set, so the configured start time is converted
                // instead.
                if (cfg.NextRun != DateTimeOffset.MinValue)
                {
                    LoggerService.Instance.Debug($"Next run difference: {cfg.NextRun - DateTimeOffset.UtcNow}, configured interval={cfg.IntervalTime} ");
                    // If the next run is further away than one interval, today's date is combined
                    // with NextRun's time of day; otherwise NextRun's full date and time are used.
                    // Example: with a 1 h interval, NextRun 3 h ahead takes the first branch and
                    // NextRun 20 min ahead takes the second.
                    if ((cfg.NextRun - DateTimeOffset.UtcNow) > cfg.IntervalTime)
                    {
                        //We need to adjust the date because the reset time is smaller than the interval, means missing
                        //Basically quartz will consider this is a missing job and continue to the next one immediately
                        startHour = cfg.NextRun.Hour;
                        startMinute = cfg.NextRun.Minute;
                        startSecond = cfg.NextRun.Second;
                    }
                    else
                    {
                        // adjust based on the date the job should start
                        year = cfg.NextRun.Year;
                        month = cfg.NextRun.Month;
                        day = cfg.NextRun.Day;
                        startHour = cfg.NextRun.Hour;
                        startMinute = cfg.NextRun.Minute;
                        startSecond = cfg.NextRun.Second;
                    }
                }
                else
                {
                    //For simple trigger, we cannot use the belt because it is not a daily trigger
                    TimezoneHelper.GetTimeUtc(cfg.TimeZoneId, cfg.SchedulerStartTime, out startHour, out startMinute, out int dayOffset);
                    //Need to schedule for the next day if it is earlier than the current time
                    var startDate = today.AddDays(dayOffset);
                    // GetTimeUtc yields the UTC hour and minute plus a day offset; adding that
                    // offset to today moves the start to another date when needed, e.g. an offset
                    // of 1 gives tomorrow's date.
                    year = startDate.Year;
                    month = startDate.Month;
                    day = startDate.Day;
                }

                LoggerService.Instance.Debug($"After conversion {startHour}:{startMinute} to timezone = {cfg.TimeZoneId}");
            }

            var key = GenTriggerKey(cfg);
            ITrigger trigger;
            if (cfg.SchedulerType == ScheduleType.Daily)
            {
                // The cron trigger fires every day at startHour:startMinute; FireAndProceed makes
                // a missed fire run once as soon as possible and then continue on the daily times.
                trigger = TriggerBuilder.Create()
               .WithIdentity(key)
               .ForJob(jobKey)
               .WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(startHour, startMinute).WithMisfireHandlingInstructionFireAndProceed()) // execute the job to run daily at starttime or at the earliest if missing time
               .Build();
                LoggerService.Instance.Debug($"Daily trigger created {key} for {jobKey} at {startHour}:{startMinute}");
            }
            else
            {
                // The simple trigger starts at the computed UTC instant and repeats every
                // IntervalTime with no end count.
                trigger = TriggerBuilder.Create()
               .WithIdentity(key)
               .ForJob(jobKey)
               .StartAt(new DateTimeOffset(year, month, day, startHour, startMinute, startSecond, new TimeSpan()))
               .WithSimpleSchedule(x => x
                   .WithInterval(cfg.IntervalTime)
                   .RepeatForever())
               .Build();
                LoggerService.Instance.Debug($"Interval trigger created {key} for {jobKey} starts at {startHour}:{startMinute}, interval {cfg.IntervalTime}");
            }

            return trigger;
        }

        /// <summary>
        /// Generate a job key to find an existing job and if not found create one
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        private async Task<JobKey> AddJob(Contract.Configuration cfg)
        {
            // Same key scheme as StopSchedule and TriggerJob; a job already stored is left
            // unchanged and only its key is returned.
            var jobKey = new Quartz.JobKey(cfg.Id, cfg.RecordType.ToString());
            // Create job to do data export
            IJobDetail job = null;
            if (!await scheduler.CheckExists(jobKey).ConfigureAwait(false))
            {
                switch (cfg.RecordType)
                {
                    // CSV and the two database types get their own job classes; any other record
                    // type creates no job, yet its key is still returned.
                    case DestinationType.CSV:
                        // StoreDurably keeps the job stored while it has no trigger, which
                        // unscheduled configs and manual triggering rely on; CfgId carries the
                        // config id in the job's data.
                        job = JobBuilder.Create<CsvOutputDLJob>()
                            .WithIdentity(jobKey)
                            .UsingJobData("CfgId", cfg.Id)
                            .StoreDurably()
                            .Build();
                        break;
                    case DestinationType.MySQL:
                    case DestinationType.SQLServer:
                        job = JobBuilder.Create<DBOutputDLJob>()
                            .WithIdentity(jobKey)
                            .UsingJobData("CfgId", cfg.Id)
                            .StoreDurably()
                            .Build();
                        break;
                }
            }
            if (job != null)
            {
                // Replace is true, but this line runs only for newly built jobs, since job stays
                // null when the key already exists.
                await scheduler.AddJob(job, true, true).ConfigureAwait(false);
            }
            return jobKey;
        }

        /// <summary>
        /// Generate a job key to find an existing job and if not found create one
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        private async Task<JobKey> AddHistoricalJob(Contract.Configuration cfg)
        {
            // Mirrors AddJob, using the historical job classes and the key derived by
            // DataDownloadHistoricalJob.GetKey.
            var jobKey = new Quartz.JobKey(DataDownloadHistoricalJob.GetKey(cfg.Id), cfg.RecordType.ToString());
            // Create job to do data export
            IJobDetail job = null;
            if (!await scheduler.CheckExists(jobKey).ConfigureAwait(false))
            {
                switch (cfg.RecordType)
                {
                    case DestinationType.CSV:
                        job = JobBuilder.Create<CsvOutputHistoricalDLJob>()
                            .WithIdentity(jobKey)
                            .UsingJobData("CfgId", cfg.Id)
                            .StoreDurably()
                            .Build();
                        break;
                    case DestinationType.MySQL:
                    case DestinationType.SQLServer:
                        job = JobBuilder.Create<DBOutputHistoricalDLJob>()
                            .WithIdentity(jobKey)
                            .UsingJobData("CfgId", cfg.Id)
                            .StoreDurably()
                            .Build();
                        break;
                }
            }
            if (job != null)
            {
                await scheduler.AddJob(job, true, true).ConfigureAwait(false);
            }
            return jobKey;
        }

        /// <summary>
        /// Generate a job key to find an existing job and if not found create one
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        private async Task<JobKey> AddMissedScheduleJob(Contract.Configuration cfg)
        {
            // The key comes from MissedScheduleJob.GetKey, the same key StopSchedule deletes.
            var jobKey = new Quartz.JobKey(MissedScheduleJob.GetKey(cfg.Id), cfg.RecordType.ToString());
            IJobDetail job = null;
            // Create job to do data export
            if (!await scheduler.CheckExists(jobKey).ConfigureAwait(false))
            {
                switch (cfg.RecordType)
                {
                    // CSV configs get no missed-schedule job; only the key is returned.
                    case DestinationType.CSV:
                        //do not support csv
                        break;
                    case DestinationType.MySQL:
                    case DestinationType.SQLServer:
                        job = JobBuilder.Create<MissedScheduleJob>()
                            .WithIdentity(jobKey)
                            .UsingJobData("CfgId", cfg.Id)
                            .StoreDurably()
                            .Build();
                        break;
                }
            }
            if (job != null)
            {
                await scheduler.AddJob(job, true, true).ConfigureAwait(false);
            }
            return jobKey;
        }
        #endregion

        /// <summary>
        /// Task queue for delayed work
        /// </summary>
        internal UniqueWorkQueue DelayedTaskQueue { get; } = new UniqueWorkQueue();

        /// <summary>
        /// Trigger a job to run immediately, no specified time range is used means 24 hours
        /// </summary>
        /// <param name="configId"></param>
        /// <returns></returns>
        internal JobKey TriggerJobHistorical(string configId)
        {
            // Unlike the public overload, this passes no range and marks the run Autogen; it
            // returns the job key, or null for an unknown id, without waiting for the job to
            // finish.
            var cfg = Configs.GetConfig(configId);
            if (cfg != null)
            {
                var jobKey = new Quartz.JobKey(DataDownloadHistoricalJob.GetKey(cfg.Id), cfg.RecordType.ToString());
                var data = new JobDataMap
                {
                    { "Forced", ForcedTriggerOption.Autogen }
                };
                scheduler.TriggerJob(jobKey, data).Wait();
                return jobKey;
            }
            else
            {
                LoggerService.Instance.Error("There is no configuration with the id=" + configId);
            }

            return null;
        }

        /// <summary>
        /// This job runs almost immediately for missing schedule, but the next fire time is configured to 
        /// this missing job so we can use it to pull the data from last fired to this point.
        /// </summary>
        /// <param name="configId"></param>
        /// <param name="startTime"></param>
        internal async void TriggerMissedScheduleJobDelayed(string configId, DateTimeOffset startTime)
        {
            var cfg = Configs.GetConfig(configId);
            if(cfg != null)
            {
                var jobkey = await AddMissedScheduleJob(cfg);
                // One trigger per config name and id; if it already exists nothing new is
                // scheduled, so repeated calls do not add more triggers.
                var tgKey = new TriggerKey("missedScheduleTrigger-" + cfg.Name, cfg.Id);
                if (!await scheduler.CheckExists(tgKey))
                {
                    //wait for 1 hour before historical
                    TryGetSetting<int>("histStartDelayMinutes", out int delayMinutes, 60);
                    // The delay comes from histStartDelayMinutes and is 60 minutes when that
                    // setting is missing or not an int. Example: startTime 23:30 with the default
                    // gives a daily start time of 00:30.
                    var delayTime = TimeSpan.FromMinutes(delayMinutes);
                    var histFireTime = startTime.Add(delayTime);

                    // A daily-interval schedule in UTC: the job fires at histFireTime's hour and
                    // minute every 24 hours, and FireAndProceed runs a missed fire once as soon as
                    // possible.
                    var trigger = TriggerBuilder.Create()
                        .WithIdentity(tgKey)
                        .ForJob(jobkey)
                        .WithDailyTimeIntervalSchedule(x => x
                        .StartingDailyAt(TimeOfDay.HourAndMinuteOfDay(histFireTime.Hour, histFireTime.Minute))//save to start from the time when the missing job is finished
                        .WithIntervalInHours(24)
                        .InTimeZone(TimeZoneInfo.Utc)
                        .OnEveryDay()
                        .WithMisfireHandlingInstructionFireAndProceed())
                        .WithPriority(50)//not important, only run once, it is ok to be last.
                        .Build();
                    var dttm = await scheduler.ScheduleJob(trigger).ConfigureAwait(false);
                    LoggerService.Instance.Debug($"Missed schedule created: {cfg.Name} at {dttm.ToString()}");
                }
            }
            else
            {
                LoggerService.Instance.Error("There is no configuration with the id= " + configId);
            }
        }

        /// <summary>
        /// Start the fixes job to fix issues for the current version if any
        /// </summary>
        private async void StartFixesJob()
        {
            // Fixed key kvfix in group fixes; the job is not durable, and passing true for
            // storeNonDurableWhileAwaitingScheduling is what lets AddJob store it without a
            // trigger.
            var jobKey = new Quartz.JobKey("kvfix", "fixes");
            IJobDetail job = JobBuilder.Create<KeyvalueFixJob>()
                .WithIdentity(jobKey)
                .Build();
            await scheduler.AddJob(job, true, true).ConfigureAwait(false);

            // Fired once immediately; having no trigger of its own, it runs only this once on each
            // InitAsync.
            await scheduler.TriggerJob(jobKey);
        }
    }

    /// <summary>
    /// Misc helper methods
    /// </summary>
    public class MiscHelper
    {
        /// <summary>
        /// Get number of decimals from a number
        /// </summary>
        public static int GetNumDecimal(string snum)
        {
            // Counts the characters after the first dot. Example: "12.345" gives index 2 and 6 - 3
            // = 3; "12" and "12." both give 0.
            int i = snum.IndexOf('.');
            if (i < 0)
            {
                return 0;
            }
            return snum.Length - (i + 1);
        }

        /// <summary>
        /// Get the configured output filename
        /// </summary>
        public static string GetFilename(Contract.Configuration config)
        {
            string filename = config.Name;

            // Each of these characters is removed from the config name, e.g. "a:b?" becomes "ab".
            filename = filename.Replace(@"\", string.Empty);
            filename = filename.Replace(":", string.Empty);
            filename = filename.Replace("*", string.Empty);
            filename = filename.Replace("?", string.Empty);
            filename = filename.Replace("\"", string.Empty);
            filename = filename.Replace("<", string.Empty);
            filename = filename.Replace(">", string.Empty);
            filename = filename.Replace("|", string.Empty);

            // Append mode uses a fixed name with the record type as extension, e.g. Sales.CSV when
            // RecordType is CSV, so every run targets the same file; otherwise a local-time stamp
            // and .csv give a new name each second.
            if (config.CsvFileOutputOption == CsvOutputOption.Append)
            {
                filename = $"{filename}.{config.RecordType}";
            }
            else
            {
                DateTime time = DateTime.Now;
                filename += time.ToString("_yyyyMMddTHHmmss");
                filename += ".csv";
            }
            // A missing trailing backslash is appended to config.CsvDestinationPath itself, which
            // changes the passed config; a null or empty path leaves the filename relative.
            if (!string.IsNullOrEmpty(config.CsvDestinationPath) && config.CsvDestinationPath[config.CsvDestinationPath.Length - 1] != '\\')
            {
                config.CsvDestinationPath += @"\";
            }

            filename = $"{config.CsvDestinationPath}{filename}";

            return filename;
        }
    }
}
