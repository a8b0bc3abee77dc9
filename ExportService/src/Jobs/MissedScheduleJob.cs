using System;
using System.Linq;

using Quartz;

namespace ExportService.Jobs
{
    class MissedScheduleJob : IJob
    {
        public string CfgId { get; set; }
        private static object crossThreadLock = new object();
        private const string JOBID = "-missed";
        public static string GetKey(string id)
        {
            return id + JOBID;
        }

        public System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {
            return System.Threading.Tasks.Task.Run(() =>
                                {
                                    Core.ExportServer.Instance.DelayedTaskQueue.Enqueue(CfgId);

                                    lock (crossThreadLock)
                                    {
                                        var jobKey = CreateJobMonitor(context.Scheduler).Result;

                                        var jobsTask = context.Scheduler.GetCurrentlyExecutingJobs();
                                        jobsTask.Wait();
                                        // Determine if job is not already being executed
                                        bool exists = jobsTask.Result.Any(x => x.JobDetail.Key.Name == MissedScheduleMonitorJob.ID);
                                        if (exists == false)
                                        {
                                            // Trigger the job to run now
                                            context.Scheduler.TriggerJob(jobKey);
                                        }
                                    }
                                }
                                );
        }

        private async System.Threading.Tasks.Task<JobKey> CreateJobMonitor(IScheduler scheduler)
        {
            // Every job must have a unique name.
            JobKey monitorJobKey = new JobKey(MissedScheduleMonitorJob.ID);

            // If the job detail doesn't already exist, create it.
            if (await scheduler.CheckExists(monitorJobKey) == false)
            {
                // Create the MissedScheduleMonitorJob and provide the identity of this job
                IJobDetail monitorJob = JobBuilder.Create<MissedScheduleMonitorJob>()
                                                                .WithIdentity(monitorJobKey)
                                                                .StoreDurably()
                                                                .Build();

                // Add it to the Scheduler so its associated triggers can run it whenever they trigger.
                await scheduler.AddJob(monitorJob, replace: true, storeNonDurableWhileAwaitingScheduling: true);
            }

            return monitorJobKey;
        }
    }
}
