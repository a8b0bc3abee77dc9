using System.Linq;
using System.Threading.Tasks;

using Quartz;

using ExportService.Services;
using System.Threading;
using System;

namespace ExportService.Jobs
{
    [DisallowConcurrentExecution]
    class MissedScheduleMonitorJob : IJob
    {
        public const string ID = "MissedScheduleMonitorJob-1";
        protected LoggerService Log => LoggerService.Instance;

        public async Task Execute(IJobExecutionContext context)
        {
            // While the queue isn't empty, run the jobs
            while (Core.ExportServer.Instance.DelayedTaskQueue.IsEmpty == false)
            {
                string configId = Core.ExportServer.Instance.DelayedTaskQueue.Peek();
                if (configId == null) {
					// Silently remove the null from the queue and continue
					Core.ExportServer.Instance.DelayedTaskQueue.Dequeue();
					Log.Debug($"cfg is null and queue has = {Core.ExportServer.Instance.DelayedTaskQueue.Count} items");
					continue;
				}
                Log.Debug($"Task to run = {configId}");

                JobKey key = Core.ExportServer.Instance.TriggerJobHistorical(configId);
            
                // Wait for at least 10 seconds for it to start running otherwise it thinks it is done
                Thread.Sleep(TimeSpan.FromSeconds(10));

                // Now check periodically if it is still running
                bool exists = true;
                while (exists == true)
                {
                    exists = (await context.Scheduler.GetCurrentlyExecutingJobs()).Any(x => x.JobDetail.Key.Equals(key));
                    if (exists == false)
                        break;

                    // Wait 1 minute before checking if it is running again
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                }

                Log.Debug($"Removing task {configId}");
                // Now remove the task from the queue
                Core.ExportServer.Instance.DelayedTaskQueue.Dequeue();
            }
            Log.Debug("Stopping the monitor");
        }
    }
}
