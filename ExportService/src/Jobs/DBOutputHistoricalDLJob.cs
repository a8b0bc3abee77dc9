/*
 * Two Quartz jobs that fill gaps in exported keyvalue history and repair stored values.
 * DBOutputHistoricalDLJob first loads locations, keyinfos, batches and keyvalues through WAClient.
 * It takes its date range either from the manual trigger or from the latest batches, then checks
 * the database for calendar days with no stored value. Finder tasks queue one-day queries into
 * histQueryFilters while a download thread runs them and appends results to waHistory, and an
 * upload thread writes that list to the provider in chunks. The flags smartCheckEnqueueFinished
 * and historicalDownloadFinished tell each thread when its input is complete. KeyvalueFixJob is a
 * one-time pass, guarded by a marker file, that rewrites comma-decimal values with dots.
 */
using ExportService.Contract;
using ExportService.Core;
using ExportService.Data;
using ExportService.Extensions;
using ExportService.Model;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using Quartz;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ExportService.Jobs
{
	public sealed class DBOutputHistoricalDLJob : DataDownloadHistoricalJob
	{
		const int Interval = 7;
		const int SamplesPerDay = 10;

		/// <summary>
		/// Manual runs must carry both range bounds; MinValue on either means unset and fails with
		/// Hist_InvalidDateRange. Missed-schedule runs compute the range in
		/// CheckDateRangeFromLast2Batches instead. DownloadWAData must succeed first on both paths,
		/// because it fills waLocationData, batchData and keyvalueData, which everything later
		/// reads.
		/// </summary>
		protected override async Task<WAJobStatus> MainExecution()
		{
			// Read once per run; findMissingDays uses it to decide whether each queued query asks
			// for color data.
			ExportServer.Instance.TryGetSetting("downloadColorInformation", out downloadColorInformation, false);

			CurrentProvider.Begin();
			bool forcedHistoryDownload = false;
			if (Forced == ForcedTriggerOption.Manual)
			{
				forcedHistoryDownload = true;
				if (RangeStart == DateTimeOffset.MinValue || RangeEnd == DateTimeOffset.MinValue)
				{
					return WAJobStatus.Hist_InvalidDateRange;
				}

				RangeEnd = RangeEnd.ConvertDateTimeOffsetToSpecificTZ(CurrentConfig.TimeZoneId);
				RangeStart = RangeStart.ConvertDateTimeOffsetToSpecificTZ(CurrentConfig.TimeZoneId);

				histMsgHeader = $"Historical download ({CurrentConfig.Name})";

				var dw = await DownloadWAData();
				if (dw != WAJobStatus.OK)
					return dw;

				// Locations are stamped with the trigger time converted to local time before being
				// written.
				var locations = waLocationData.Select(x => x.ToData(Context.FireTimeUtc.LocalDateTime));
				Log.Debug($"{CurrentConfig.Name}, adding/updating locations in database");
				CurrentProvider.AddOrUpdateLocation(locations);
			}
			else
			{
				forcedHistoryDownload = false;

				histMsgHeader = $"Missed schedule download ({CurrentConfig.Name})";

				// If the setting is absent, the check defaults to enabled, so only an explicit
				// false cancels the run.
				if (!ExportServer.Instance.TryGetSetting("alwaysPerformMissedScheduleCheck", out bool _shouldPerformMissedSchedulingCheck, false))
				{
					_shouldPerformMissedSchedulingCheck = true;
				}
				if (!_shouldPerformMissedSchedulingCheck)
				{
					Log.Info($"{histMsgHeader}, cancelled due to overriding global setting");
					return WAJobStatus.OK;
				}

				var dw = await DownloadWAData();
				if (dw != WAJobStatus.OK)
					return dw;

				if (!CheckDateRangeFromLast2Batches())
				{
					return WAJobStatus.Hist_NoBatchData;
				}
			}

			Log.Info($"{histMsgHeader} starts, {RangeStart} - {RangeEnd}");
			Log.Info($"{histMsgHeader}, Current time: {Context.FireTimeUtc.LocalDateTime} .... UTC: {Context.FireTimeUtc}");

			NotifyUI($"Job: {CurrentConfig.Name}, retrieving data from {RangeStart} to {RangeEnd}");

			try
			{
				historicalDownloadFinished = false;
				// Cancellation is rethrown to the scheduler, and any other failure becomes
				// Hist_DownloadFailed. Either way, the finally block closes the provider with the
				// final range.
				await SmartCheckAndDownload(forcedHistoryDownload);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception e)
			{
				Log.Error($"{histMsgHeader} ends with error, {e.Message}", e);
				return WAJobStatus.Hist_DownloadFailed;
			}
			finally
			{
				Log.Info(histMsgHeader + " completed");
				CurrentProvider.Final(true, RangeStart, RangeEnd);
			}

			return WAJobStatus.OK;
		}

		bool historicalDownloadFinished = false; // download 之後的 upload thread 判斷用
		/// <summary>
		/// Filled concurrently by the per-location finder tasks and drained by the download thread.
		/// </summary>
		ConcurrentQueue<IKeyvalueHistoryQueryFilter> histQueryFilters = new ConcurrentQueue<IKeyvalueHistoryQueryFilter>();
		/// <summary>
		/// Incremented with Interlocked because several finder tasks run at once; it is also the
		/// denominator in the progress messages.
		/// </summary>
		int totalQueriesForMissingData = 0;
		/// <summary>
		/// The download thread exits only when this is true and both the queue and its in-flight
		/// tasks are empty.
		/// </summary>
		bool smartCheckEnqueueFinished = true;
		/// <summary>
		/// Holds the exception of a faulted download task; a later fault overwrites an earlier one.
		/// It is rethrown after both threads are joined.
		/// </summary>
		Exception downloadFailure;
		string histMsgHeader = string.Empty;
		bool downloadColorInformation = false;

		/// <summary>
		/// Download tasks append here, and the upload thread reads it by position, tracking its own
		/// offset.
		/// </summary>
		ThreadSafeList<KeyValueData> waHistory = new ThreadSafeList<KeyValueData>();
		IEnumerable<BatchData> batchData;
		IEnumerable<WAOKeyvalue> keyvalueData = Enumerable.Empty<WAOKeyvalue>();
		IEnumerable<WAOLocation> waLocationData = Enumerable.Empty<WAOLocation>();
		List<string> availableFarms = new List<string>();

		/// <summary>
		/// Keeps each timestamp's own date but sets the time to 23:50, so 08:05 on a day becomes
		/// 23:50 on that same day.
		/// </summary>
		private static void changePerDayToYesterdayValue(IEnumerable<KeyValueData> keyvalues)
		{
			foreach (var keyvalue in keyvalues)
			{
				keyvalue.TimeStamp = keyvalue.TimeStamp.Date.Add(new TimeSpan(23, 50, 0));
			}
		}

		/// <summary>
		/// When historicalDownloadDailyFill is absent it defaults to true; when it is false, only
		/// manual runs continue. Providers that cannot be queried end the method silently. Both
		/// worker threads are started before enqueuing so downloads begin while missing days are
		/// still being found.
		/// </summary>
		async Task SmartCheckAndDownload(bool forcedHistoryDownload)
		{

			if (!ExportServer.Instance.TryGetSetting("historicalDownloadDailyFill", out bool fillDaily, false))
			{
				fillDaily = true;
			}

			if (!fillDaily && !forcedHistoryDownload)
			{
				Log.Info($"{histMsgHeader}, waiting for all enqueuing jobs");
				return;
			}

			if (!(CurrentProvider is IDBQueryable dbQuery)) return;

			NotifyUI($"Job: {CurrentConfig.Name}, checking for missing data in date range");

			DateTimeOffset endDate = RangeEnd;
			DateTimeOffset startDate = RangeStart;

			Thread downloadThread = null;
			Thread uploadThread = null;
			try
			{
				historicalDownloadFinished = false;
				smartCheckEnqueueFinished = false;

				uploadThread = new Thread(UploadToDB);
				uploadThread.Start();

				downloadThread = new Thread(DownloadFromSiteDayByDay);
				downloadThread.Start();

				// The Select is lazy, so the finder tasks only start when Task.WhenAll enumerates
				// them, giving one task per filtered location.
				var findingTasks = waLocationData.Select(async (location) =>
				{
					await Task.Run(() => findMissingDays(dbQuery, location.Id, startDate, endDate, forcedHistoryDownload));

				});

				Log.Debug($"{histMsgHeader}, waiting for all enqueuing jobs");
				await Task.WhenAll(findingTasks);
				smartCheckEnqueueFinished = true;   // set true for downloading thread to know there's no more enqueuing to process
				Log.Debug($"Missed schedule, total jobs: {totalQueriesForMissingData}");

				NotifyUI($"Job: {CurrentConfig.Name}, total number of missing data = {totalQueriesForMissingData}");

				Log.Info($"{histMsgHeader}, waiting for all downloading jobs");
				// The download thread is joined before the finished flag is set, so the uploader
				// cannot stop while results are still arriving.
				downloadThread.Join();  // download thread should finish its processing
				historicalDownloadFinished = true;

				NotifyUI($"Job: {CurrentConfig.Name}, all data has been retrieved. Finishing writing data to database...");

				Log.Info($"{histMsgHeader}, waiting for all upload jobs");
				uploadThread.Join();
				// Cancellation and a stored download fault are both checked only after the two
				// joins, so neither thread is left running when the exception leaves.
				Context.CancellationToken.ThrowIfCancellationRequested();
				if (downloadFailure != null) throw downloadFailure;

				NotifyUI($"Job: {CurrentConfig.Name}, all data has been saved to database");
			}
			catch (Exception e)
			{
				historicalDownloadFinished = true;
				Log.Error($"{histMsgHeader}, failed when performing download", e);
				throw;
			}
			finally
			{
				// Both flags are forced true so each loop can reach its exit. Queued queries and
				// pending history are discarded so the joins below do not wait on leftover work.
				historicalDownloadFinished = true;
				smartCheckEnqueueFinished = true;
				if (downloadThread != null && downloadThread.IsAlive)
				{
					if (histQueryFilters.Count > 0)
					{
						Log.Debug($"{histMsgHeader}, cleaning up downloading jobs");
						while (histQueryFilters.TryDequeue(out IKeyvalueHistoryQueryFilter q)) ;
					}

					Log.Debug($"{histMsgHeader}, waiting for download thread to exit");
					downloadThread.Join();
				}

				if (uploadThread != null && uploadThread.IsAlive)
				{
					if (waHistory.Count > 0)
					{
						Log.Debug($"{histMsgHeader}, cleaning up uploading jobs");
						waHistory.Clear();
					}

					Log.Debug($"{histMsgHeader}, waiting for upload thread to end");
					uploadThread.Join();
				}
			}
		}

		/// <summary>
		/// Handles each keyvalue whose location starts with locationId and supports history.
		/// Keyvalues with a failed database read are skipped. Keyvalues with no stored rows are
		/// skipped unless the last argument is true, which is the case on manual runs. Every
		/// calendar day in the inclusive range with no stored row gets one query. Example: for days
		/// 1 to 3 where the database holds day 2, queries are queued for days 1 and 3.
		/// </summary>
		void findMissingDays(IDBQueryable dbQuery, string locationId, DateTimeOffset startDate, DateTimeOffset endDate, bool processKeyvaluesWithoutValuesInDatabase)
		{
			foreach (var keyvalueInfo in keyvalueData.Where(o => o.Location.StartsWith(locationId) && o.SupportsHistorical))
			{
				List<KeyValueData> dbKeyvalues = null;
				if (dbQuery.GetKeyvalues(locationId, keyvalueInfo.Category, keyvalueInfo.Name, ref dbKeyvalues) != ErrorCode.OK)
				{
					continue;
				}

				if (dbKeyvalues.Count == 0 && !processKeyvaluesWithoutValuesInDatabase)
				{
					continue;
				}

				for (var dt = startDate.Date; dt <= endDate.Date; dt += TimeSpan.FromDays(1))
				{
					var found = false;
					foreach (var kv in dbKeyvalues)
					{
						if (kv.TimeStamp.Date == dt.Date)
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						// MaxSamples is 1 and the window runs from midnight to 23:59:59, so each
						// query covers exactly one day.
						var hq = keyvalueInfo.GetHistoricalQuery(false);
						hq.MaxSamples = 1;

						// dt comes from startDate.Date and carries no offset, so its ticks are
						// paired with the start's offset to build the day's local midnight.
						DateTimeOffset targetDate = new DateTimeOffset(dt.Ticks, startDate.Offset);
						hq.Start = targetDate;
						hq.End = targetDate + new TimeSpan(0, 23, 59, 59);
						if (downloadColorInformation)
						{
							// Color is requested only when the server reports version 2 or higher.
							hq.WithColor = WAClient.WAVersion >= 2 ? true : false;
						}

						histQueryFilters.Enqueue(hq);
						Interlocked.Increment(ref totalQueriesForMissingData);
					}
				}
			}
		}

		/// <summary>
		/// A null or empty response adds nothing. Results are grouped by location, category, name
		/// and date, and only the latest sample of each group is kept. Keyvalues listed in
		/// PerdayKeyvalue then get the 23:50 timestamp. Exceptions are not caught here; they fault
		/// the task, and the download thread records that fault.
		/// </summary>
		async Task downloadPerDay(IKeyvalueHistoryQueryFilter filter)
		{
			WAOKeyvalueHistory res = await WAClient.GetKeyvaluesHistoryAsync(filter);
			if (res == null) return;

			var output = res.ConvertToList();

			if (output == null || output.Count() == 0) return;
			
			Context.CancellationToken.ThrowIfCancellationRequested();

			// only fetch most recent data from the day
			List<KeyValueData> newOutput = new List<KeyValueData>();
			var queriedDataLists = output.GroupBy(s => new { locationId = s.LocationId, category = s.Category, name = s.Name, datestamp = s.TimeStamp.Date });
			foreach (var dataList in queriedDataLists)
			{
				KeyValueData mostRecentDataFromDayList = dataList.OrderByDescending(d => d.TimeStamp).FirstOrDefault();
				newOutput.Add(mostRecentDataFromDayList);
			}

			if (Configs.ConfigSettings.PerdayKeyvalue.Any(kv => { return kv.Category == res.Category && kv.Name == res.Name; }))
				changePerDayToYesterdayValue(newOutput);

			waHistory.Add(newOutput);
		}

		/// <summary>
		/// Keeps at most 50 downloads in flight. When the queue is empty or the limit is reached,
		/// it blocks on WaitAny and removes one completed task, recording a fault if that task
		/// failed. doneTasks counts dequeue attempts and feeds the n/total progress message.
		/// </summary>
		void DownloadFromSiteDayByDay()
		{
			var tasks = new List<Task>();
			var doneTasks = 0;
			while (true)
			{
				if (Context.CancellationToken.IsCancellationRequested) break;
				if (smartCheckEnqueueFinished && histQueryFilters.Count == 0 && tasks.Count == 0) break;

				if (histQueryFilters.Count > 0 && tasks.Count < 50)
				{
					doneTasks++;
					if (histQueryFilters.TryDequeue(out IKeyvalueHistoryQueryFilter filter))
					{
						tasks.Add(downloadPerDay(filter));
						NotifyUI($"Job: {CurrentConfig.Name}, starts download ({doneTasks}/{totalQueriesForMissingData})");
					}
				}
				else
				{
					var taskPos = Task.WaitAny(tasks.ToArray());
					if (taskPos != -1)
					{
						if (tasks[taskPos].IsFaulted) downloadFailure = tasks[taskPos].Exception;
						tasks.RemoveAt(taskPos);
					}
				}
			}

			// Set here as well, so the uploader can finish even if the caller has not reached its
			// own assignment yet.
			historicalDownloadFinished = true;
		}

		/// <summary>
		/// count is how many items of waHistory are already uploaded. Each pass takes at most 100
		/// new items starting at that offset; with 250 pending, the passes take 100, 100 and 50.
		/// The loop ends on cancellation, or once downloads are finished and count has caught up.
		/// When idle it yields instead of waiting.
		/// </summary>
		void UploadToDB()
		{
			var count = 0;
			while (true)
			{
				if (Context.CancellationToken.IsCancellationRequested) break;
				var totalData = waHistory.Count;

				if (historicalDownloadFinished && count >= totalData) break;
				if (totalData > count)
				{
					var dataTakeSize = ((totalData - count) > 100) ? 100 : totalData - count;
					var chunk = waHistory.Take(count, dataTakeSize);
					UploadHistory(chunk, count, totalData);
					count += dataTakeSize;
					NotifyUI($"Job: {CurrentConfig.Name}, saving to database ({count}/{totalData})");
				}
				else
				{
					Thread.Yield();
				}
			}
		}

		/// <summary>
		/// Errors are logged, not rethrown, so one bad chunk does not stop the upload loop. The
		/// warning names the chunk by its first item and a 1-based position.
		/// </summary>
		void UploadHistory(IEnumerable<KeyValueData> keyvalues, int index, int total)
		{
			try
			{
				ErrorCode errorCode = CurrentProvider.AddOrUpdateKeyvalue(keyvalues);
				string keyName = keyvalues.First().Name;
				string locName = keyvalues.First().LocationId;
				if (!DBJobHelper.IsStored(errorCode))
				{
					Log.Warn($"History upload FAILED for {keyName} {index+1}/{total} {locName}");
				}
			}
			catch (Exception e)
			{
				Log.Error("History uploaded with msg: " + e.Message, e);
			}
		}

		/// <summary>
		/// For each filtered location, takes the two batches with the latest AnimalArrival and sets
		/// RangeStart to the earliest arrival among them. It returns false when no batch matches.
		/// An unfinished batch ends at arrival plus DayNo days, and a finished batch ends at
		/// FinishTime. Only the offset of that end is used below.
		/// </summary>
		bool CheckDateRangeFromLast2Batches()
		{
			List<BatchData> filtered = new List<BatchData>();
			foreach (var loc in waLocationData)
			{
				var filterOut = batchData.Where(b => b.LocationId == loc.Id)
					.OrderByDescending(b => b.AnimalArrival).Take(2);
				filtered.AddRange(filterOut);
			}

			if (filtered.Count == 0)
			{
				Log.Info($"Job: {CurrentConfig.Name}, no batches found!");
				return false;
			}

			var start = DateTimeOffset.MaxValue;
			var end = DateTimeOffset.MinValue;

			foreach (var batch in filtered)
			{
				if (batch.AnimalArrival < start) start = batch.AnimalArrival;

				if (batch.State != "BatchFinished")
				{
					var ending = batch.AnimalArrival.AddDays(batch.DayNo);
					if (ending > end) end = ending;
				}
				else if (batch.FinishTime > end)      // batch finished
				{
					end = batch.FinishTime;
				}
			}

			Log.Debug($"Last 2 batch starts at, {start}");
			RangeStart = start;
			// Today's local date minus one second gives yesterday at 23:59:59, paired with the
			// offset of the latest batch end.
			RangeEnd = new DateTimeOffset(DateTimeOffset.Now.Date.AddSeconds(-1), end.Offset);

			return true;

		}

		/// <summary>
		/// Fetches locations, keyinfos, batches, the selected keyvalues and then all keyvalues, in
		/// that order. Each null response returns its own error status, and cancellation is checked
		/// after each fetch.
		/// </summary>
		private async Task<WAJobStatus> DownloadWAData()
		{
			var localFireDT = Context.FireTimeUtc.LocalDateTime;

			// download locations
			Log.Debug($"{histMsgHeader}, {CurrentConfig.Name}, getting locations");
			var waLocation = await WAClient.GetLocationsAsync();
			if (waLocation == null)
			{
				Log.Warn($"{histMsgHeader}, {CurrentConfig.Name}, downloading locations failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
				return WAJobStatus.LocationError;
			}
			Context.CancellationToken.ThrowIfCancellationRequested();

			UpdateAllLocationsList(waLocation);

			waLocationData = waLocation;
			// Farms are taken from the full location list before the config filter, so keyinfo
			// rows are built for every farm, not just the exported ones.
			availableFarms = waLocationData.Where(x => x.Type.ToLowerInvariant() == "farm").Select(x => x.Id).ToList();
			waLocationData = DBJobHelper.FilterLocation(CurrentConfig, waLocationData);

			bool addUnits = false;

			// download keyinfos
			Log.Debug($"{histMsgHeader}, {CurrentConfig.Name}, getting keyinfos");
			var waKeyinfo = await WAClient.GetKeyinfosAsync();
			if (waKeyinfo == null)
			{
				Log.Warn($"{histMsgHeader}, {CurrentConfig.Name}, downloading keyinfo failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
				return WAJobStatus.KeyinfoError;
			}
			Context.CancellationToken.ThrowIfCancellationRequested();
			Log.Debug($"{histMsgHeader}, {CurrentConfig.Name}, keyinfos downloaded!");



			var keyinfos = new List<KeyInfoData>();
			// Each keyinfo is copied once per farm; two farms with 30 keyinfos give 60 rows.
			foreach (var farm in availableFarms)
			{
				var tmp = waKeyinfo.Select(x => x.ToData(farm, localFireDT));
				keyinfos = keyinfos.Concat(tmp).ToList();
			}
			// One keyinfo without Units is enough to trigger the units update at the end.
			if (keyinfos.Any(x => string.IsNullOrEmpty(x.Units)))
			{
				addUnits = true;
			}

			// download batches
			Log.Debug($"Job: {CurrentConfig.Name}, getting batches");
			var waBatch = await WAClient.GetBatchesAsync();
			if (waBatch == null)
			{
				Log.Warn($"Job-main: {CurrentConfig.Name}, downloading batch failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
				return WAJobStatus.BatchesError;
			}
			Context.CancellationToken.ThrowIfCancellationRequested();
			Log.Debug($"Job: {CurrentConfig.Name}, batch downloaded!");

			batchData = waBatch.Select(x => x.ToData());

			// download desired keyvalues

			Log.Debug($"{histMsgHeader}, {CurrentConfig.Name}, getting keyvalues based on locations");

			// Combines every configured filtered keyvalue list with the CSV keyvalues and removes
			// duplicates; the result decides which series findMissingDays examines.
			var kv = Configs.ConfigSettings.FilteredKeyvalue.Values.SelectMany(x => x).Distinct();

			if (CurrentConfig.CsvKeyValues?.Count > 0)
			{
				kv = kv ?? new List<KeyInfo>();
				kv = kv.Concat(CurrentConfig.CsvKeyValues);
			}

			keyvalueData = await GetSelectedKeyvalues(waLocationData.ToList(), kv.Distinct().ToList(), false);

			// This full keyvalue list is used only for the units update.
			var waKeyvalues = await WAClient.GetKeyvaluesAsync();
			
			if (waKeyvalues == null)
			{
				Log.Warn($"{histMsgHeader}, {CurrentConfig.Name}, downloading keyvalues failed! - [{WAClient.LastStatusCode}] {WAClient.LastServerMessage}");
				return WAJobStatus.KeyvalueError;
			}
			Context.CancellationToken.ThrowIfCancellationRequested();


			Log.Debug($"{histMsgHeader}, {CurrentConfig.Name}, formatting keyvalues");
			if (addUnits)
			{
				await DBJobHelper.UpdateUnitsPropertyInKeyInfo(localFireDT, keyinfos, waKeyvalues, CurrentProvider);
			}

			return WAJobStatus.OK;
		}

	}
	/// <summary>
	/// Runs once: an existing kvfixed marker in the setting folder ends it at once. For each
	/// queryable database name, it loads all keyvalues. Values that contain a comma and parse as
	/// numbers under da-DK formatting have their commas replaced by dots and are written back, so
	/// "12,5" becomes "12.5". Afterwards it writes the marker and deletes itself from the
	/// scheduler.
	/// </summary>
	[DisallowConcurrentExecution]
	public sealed class KeyvalueFixJob : IJob
	{
		public async Task Execute(IJobExecutionContext context)
		{
			string fixedpath = System.IO.Path.Combine(ServiceInfo.DataFolderPath + @"\setting", "kvfixed");
			if (System.IO.File.Exists(fixedpath)) return;

			var logger = Services.LoggerService.Instance;

			logger.Debug("Begin fixing database keyvalues");
			var culture = System.Globalization.CultureInfo.GetCultureInfo("da-DK");
			if (culture == null)
			{
				logger.Error("Could not create da-DK culture as number format provider!");
				return;
			}

			var handledDB = new List<string>();

			var configs = ExportServer.Instance.Configs.GetAllConfigs();
			foreach (var config in configs)
			{
				var provider = ExportServer.Instance.GetOutputProvider(config);
				if (provider is IDBQueryable queryable && (!handledDB.Contains(config.DatabaseName)))
				{
					List<KeyValueData> kvs = new List<KeyValueData>();
					if (queryable.GetKeyvalues(string.Empty, string.Empty, string.Empty, ref kvs) == ErrorCode.OK)
					{
						var collection = kvs.Where(kv => kv.Value.Contains(","));
						var changedCollection = new List<KeyValueData>();
						foreach (var kv in collection)
						{
							double d;
							if (double.TryParse(kv.Value, System.Globalization.NumberStyles.Number, culture, out d))
							{
								kv.Value = kv.Value.Replace(",", ".");
								changedCollection.Add(kv);
							}
						}

						provider.AddOrUpdateKeyvalue(changedCollection);
						// A database is marked handled only after a successful read, so configs
						// that share a database name are processed once.
						handledDB.Add(config.DatabaseName);
						logger.Info($"Fixed DB {config.DatabaseName}");
					}
				}
			}
			try
			{
				// A failure here is only logged, and the job is still deleted below. Without the
				// marker, a later run would repeat the scan.
				System.IO.File.Create(fixedpath).Close();
			}
			catch (Exception e)
			{
				logger.Error($"Failed to generate kvfixed on setting folder!", e);
			}

			await context.Scheduler.DeleteJob(context.JobDetail.Key);
			logger.Debug("Completed fixing database keyvalues");
		}
	}
}
