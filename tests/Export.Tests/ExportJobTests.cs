using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ExportService.Contract;
using MySql.Data.MySqlClient;
using ObbeTix.Tools2;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// The export jobs as a user runs them: ZenveRix.exe started under mono, configurations and
    /// runs through the WCF operations, data from the WebAccess stand-in, output read back from the
    /// CSV files and the MariaDB tables the runs wrote.
    /// </summary>
    [Collection("service")]
    public class ExportJobTests : IClassFixture<WebAccessStubFixture>, IDisposable
    {
        // AutoEnlist off: under Mono the test thread sees an ambient transaction, and a SERIALIZABLE read would lock the rows the service writes
        internal const string MySqlServer = "Server=127.0.0.1;Port=3306;Uid=export;Pwd=export;AutoEnlist=false;";
        /// <summary>
        /// The longest wait for a run's end notifications, and also for the download message of the
        /// historical run that gets stopped.
        /// </summary>
        static readonly TimeSpan RunTimeout = TimeSpan.FromMinutes(2);

        readonly ExportServiceFixture service;
        readonly WebAccessStubFixture wa;
        /// <summary>
        /// Replaced by Connect, which tests call after every service restart.
        /// </summary>
        IExportV3Services svc;
        Watcher watcher;
        IStatusMessage status;
        /// <summary>
        /// A folder of its own per test instance, so a test's CSV assertions see only the files its
        /// own runs wrote.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "export-jobs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// "job-" plus eight hex digits. It starts every configuration name through Name and is
        /// also the name the status channel registers under.
        /// </summary>
        readonly string prefix = "job-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Every database name handed out by NewDatabase, dropped in Dispose whether or not a run
        /// created it.
        /// </summary>
        readonly List<string> databases = new List<string>();
        /// <summary>
        /// The MySQL settings from before the first Connect. The null check keeps a later reconnect
        /// from saving the test's own settings over them.
        /// </summary>
        DBSetting mysqlBefore;
        /// <summary>
        /// A new status channel carries no registration, so Connect clears this and the next Add
        /// registers again.
        /// </summary>
        bool registered;

        public ExportJobTests(ExportServiceFixture service, WebAccessStubFixture wa)
        {
            this.service = service;
            this.wa = wa;
            Directory.CreateDirectory(folder);
            Connect();
        }

        /// <summary>Opens the channels and gives the service the stand-in's WebAccess system and the MariaDB settings.</summary>
        void Connect()
        {
            (svc as ICommunicationObject)?.Abort();
            (status as ICommunicationObject)?.Abort();
            svc = service.CreateChannel();
            watcher = new Watcher();
            status = service.CreateStatusChannel(watcher);
            registered = false;
            if (!svc.IsWASystemAvailable(wa.Url, wa.User))
            {
                // the client sends the password encrypted
                Assert.True(svc.AddWASystem(new WASystem { Name = "Demo", Url = wa.Url, Username = wa.User, Password = wa.Password.Encrypt() }));
            }
            if (mysqlBefore == null)
                svc.GetServerSettings("MySql", out mysqlBefore);
            // Points MySQL destinations at the local server. FailedRunsEndInTheirStatus overwrites
            // this with an unused port, and Dispose puts back mysqlBefore.
            Assert.True(svc.SaveServerSettings("MySql", new DBSetting { Hostname = "127.0.0.1", Port = "3306", Username = "export", Password = "export" }));
        }

        public void Dispose()
        {
            try
            {
                // Removes only this test's configurations, matched by prefix.
                foreach (var c in svc.GetAllConfigs().Where(c => c.Name.StartsWith(prefix)))
                    svc.RemoveConfig(c.Id);
                if (mysqlBefore != null)
                    svc.SaveServerSettings("MySql", mysqlBefore);
                svc.GetAllWASystem().Where(x => x.Url == wa.Url).ToList().ForEach(x => svc.RemoveWASystem(x));
                if (registered)
                {
                    // the service answers with a disconnect; dropping the channel before it comes stalls its notifications
                    var mark = watcher.Count;
                    status.UnregisterNotification(prefix);
                    // The result is not checked, so at worst Dispose waits the full 20 seconds for
                    // the Disconnect.
                    watcher.WaitFor(mark, n => n.Any(x => x.Type == NotificationType.Disconnect), TimeSpan.FromSeconds(20));
                }
                ((ICommunicationObject)svc).Close();
            }
            catch (CommunicationException)
            {
                ((ICommunicationObject)svc).Abort();
            }
            ((ICommunicationObject)status).Abort();
            // DROP DATABASE IF EXISTS also covers names for which no run ever created a database.
            foreach (var db in databases)
                Sql(null, $"DROP DATABASE IF EXISTS `{db}`");
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        // ---------------------------------------------------------------- helpers

        internal class Watcher : IStatusMessageCallback
        {
            /// <summary>
            /// Every notification of the status channel, in arrival order. It is only touched under
            /// a lock on itself, and Notify pulses waiters on each addition so that WaitFor
            /// re-checks its condition.
            /// </summary>
            readonly List<Notification> all = new List<Notification>();

            public void Notify(Notification msg)
            {
                lock (all) { all.Add(msg); Monitor.PulseAll(all); }
            }

            /// <summary>
            /// Returns a copy of the notifications after the first mark, taken under the lock.
            /// </summary>
            public List<Notification> Since(int mark)
            {
                lock (all) { return all.Skip(mark).ToList(); }
            }

            public int Count { get { lock (all) { return all.Count; } } }

            /// <summary>Waits until the notifications from mark on satisfy done.</summary>
            public bool WaitFor(int mark, Func<List<Notification>, bool> done, TimeSpan timeout)
            {
                var until = DateTime.UtcNow + timeout;
                lock (all)
                {
                    // A mark is the Count taken before an action, so only later notifications are
                    // judged. While the condition fails, Monitor.Wait releases the lock until a
                    // Notify pulses or the time left runs out. With a 20 s timeout and a
                    // notification after 3 s, the condition is re-checked with 17 s left. False
                    // means the deadline passed with the condition unmet.
                    while (!done(all.Skip(mark).ToList()))
                    {
                        var left = until - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                            return false;
                        Monitor.Wait(all, left);
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Prefixes the given word, as in "job-" + eight hex digits + "-csv", so Dispose finds the
        /// configuration by prefix.
        /// </summary>
        string Name(string what) => $"{prefix}-{what}";

        string NewDatabase()
        {
            // Recorded before any run creates the database, so Dispose drops it even when the test
            // fails part way.
            var db = "exporttest_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            databases.Add(db);
            return db;
        }

        /// <summary>
        /// A CSV configuration over the two houses of farm1 with two key values, in UTC and with no
        /// schedule. The path defaults to the test's own folder.
        /// </summary>
        Configuration Csv(string what, CsvOutputOption option, string path = null) => new Configuration
        {
            Name = Name(what),
            WAUrl = wa.Url,
            Username = wa.User,
            TimeZoneId = "UTC",
            SchedulerType = ScheduleType.None,
            RecordType = DestinationType.CSV,
            CsvDestinationPath = path ?? folder,
            CsvFileOutputOption = option,
            CsvFarmLocation =
            {
                new WALocation { Id = "farm1/1", Name = "House 1", Type = LocationType.House },
                new WALocation { Id = "farm1/2", Name = "House 2", Type = LocationType.House }
            },
            CsvKeyValues =
            {
                new KeyInfo { Category = "Climate", Name = "InsideTemperature" },
                new KeyInfo { Category = "BroilerProdCategory", Name = "BirdsAliveAsHatched" }
            }
        };

        Configuration MySql(string what, string database)
        {
            // Starts from the CSV configuration with an empty path and adds WaterPerAnimal and
            // FeedPerAnimal, giving four key values for the database tests.
            var cfg = Csv(what, CsvOutputOption.CreateNew, "");
            cfg.RecordType = DestinationType.MySQL;
            cfg.DatabaseName = database;
            cfg.CsvKeyValues.Add(new KeyInfo { Category = "BroilerProdCategory", Name = "WaterPerAnimal" });
            cfg.CsvKeyValues.Add(new KeyInfo { Category = "BroilerProdCategory", Name = "FeedPerAnimal" });
            return cfg;
        }

        Configuration Add(Configuration cfg)
        {
            // Counted before AddConfig, so that the Refresh caused by the addition can be awaited
            // once a registration exists.
            var mark = watcher.Count;
            Assert.True(svc.AddConfig(cfg));
            // its refresh must not be taken for the end of the next run
            if (registered)
                Assert.True(watcher.WaitFor(mark, n => n.Any(x => x.Type == NotificationType.Refresh), TimeSpan.FromSeconds(20)));
            // Single relies on the prefix making the name unique among all configurations on the
            // service.
            var added = svc.GetAllConfigs().Single(c => c.Name == cfg.Name);
            // The first Add of a test also registers the status channel, using this configuration
            // to provoke a refresh.
            Register(added.Id);
            return added;
        }

        /// <summary>RegisterNotification is one-way: touch the config until a refresh shows it was served.</summary>
        void Register(string id)
        {
            if (registered)
                return;
            var mark = watcher.Count;
            // Registers under the test's prefix; Dispose unregisters the same name.
            status.RegisterNotification(prefix);
            // Runs up to 20 rounds of one second each. Writing back the configuration's current
            // Enabled value changes nothing, but should send a Refresh once the registration has
            // been served.
            for (var i = 0; i < 20 && !watcher.WaitFor(mark, n => n.Any(x => x.Type == NotificationType.Refresh), TimeSpan.FromSeconds(1)); i++)
                svc.SetConfigEnabled(id, svc.GetConfig(id).Enabled);
            Assert.True(watcher.Count > mark, "no refresh after RegisterNotification");
            // let the refreshes of the other touches come in before a run is watched
            while (watcher.WaitFor(watcher.Count, n => n.Any(), TimeSpan.FromSeconds(1))) { }
            registered = true;
        }

        /// <summary>Starts a run and waits for its end: the job's start message and its refresh. Each notification goes out on
        /// its own task, so a run that ends at once may have its refresh come in first; start itself sends
        /// <paramref name="ownRefreshes"/> refreshes of its own.</summary>
        Configuration RunAndWait(Configuration cfg, Action start, int ownRefreshes = 0)
        {
            // Counted before start, so notifications from earlier cannot end the wait.
            var mark = watcher.Count;
            start();
            // Done when this configuration's start message is there and more Refreshes than
            // ownRefreshes have come. With ownRefreshes 2, as for two UpdateConfig calls, the
            // third Refresh is taken as the run's own. On timeout the message lists every
            // notification since the mark.
            Assert.True(watcher.WaitFor(mark, n => n.Any(x => IsStart(x, cfg)) && n.Count(x => x.Type == NotificationType.Refresh) > ownRefreshes, RunTimeout),
                $"{cfg.Name} did not run to its end:\n" + string.Join("\n", watcher.Since(mark).Select(x => $"{x.Type} {x.Message}")));
            // Reads the configuration back, so callers see the service's status and run times
            // after the run.
            return svc.GetConfig(cfg.Id);
        }

        static bool IsStart(Notification n, Configuration cfg) => n.Type == NotificationType.Status && n.Message.StartsWith($"Job: {cfg.Name} is started");

        Configuration Manual(Configuration cfg) => RunAndWait(cfg, () => svc.ExportManual(cfg.Id));

        /// <summary>
        /// Opens a new connection per call, on the server alone when database is null, and binds
        /// the named parameters. It returns every row as an array of its column values. A statement
        /// with no result set, such as CREATE or DROP, gives an empty list.
        /// </summary>
        internal static List<object[]> Sql(string database, string sql, params (string, object)[] args)
        {
            using (var conn = new MySqlConnection(MySqlServer + (database == null ? "" : $"Database={database};")))
            {
                conn.Open();
                using (var cmd = new MySqlCommand(sql, conn))
                {
                    foreach (var (n, v) in args)
                        cmd.Parameters.AddWithValue(n, v);
                    using (var r = cmd.ExecuteReader())
                    {
                        var rows = new List<object[]>();
                        while (r.Read())
                        {
                            var row = new object[r.FieldCount];
                            r.GetValues(row);
                            rows.Add(row);
                        }
                        return rows;
                    }
                }
            }
        }

        /// <summary>
        /// Table and condition go into the SQL text as they are; the COUNT(*) result is converted
        /// to long.
        /// </summary>
        static long Count(string db, string table, string where = "1=1") => Convert.ToInt64(Sql(db, $"SELECT COUNT(*) FROM {table} WHERE {where}")[0][0]);

        /// <summary>
        /// Splits each line at every comma and trims double quotes from both ends of each cell; row
        /// 0 is the header.
        /// </summary>
        static string[][] ReadCsv(string file) => File.ReadAllLines(file).Select(l => l.Split(',').Select(c => c.Trim('"')).ToArray()).ToArray();

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void ManualCsvRunWritesHeaderAndOneRowPerLocation()
        {
            var cfg = Add(Csv("csv", CsvOutputOption.CreateNew));

            var done = Manual(cfg);

            Assert.Equal(ExecuteStatus.OK, done.StatusOfLastRun);
            Assert.NotEqual(default, done.LastSuccessRun);
            // Single: one CreateNew run writes exactly one file into the test's folder.
            var rows = ReadCsv(Directory.GetFiles(folder, "*.csv").Single());
            Assert.Equal(new[] { "date", "time_zone", "location_id", "location_desc", "InsideTemperature", "BirdsAliveAsHatched" }, rows[0]);
            // Column 2 is location_id: one row per configured house, in configuration order.
            Assert.Equal(new[] { "farm1/1", "farm1/2" }, rows.Skip(1).Select(r => r[2]));
            // location_desc joins the WebAccess farm name and the house name with a hyphen.
            Assert.Equal("Demo Farm-House 1", rows[1][3]);
            // values as the stand-in computes them: the latest hourly temperature, the latest daily bird count
            Assert.Matches(@"^\d+(\.\d)?$", rows[1][4]);
            // 19900 - 25 * 19 = 19425 for House 1 and 17950 - 20 * 14 = 17670 for House 2, the
            // counts the other tests use for today.
            Assert.Equal((19900 - 25 * 19).ToString(), rows[1][5]);
            Assert.Equal((17950 - 20 * 14).ToString(), rows[2][5]);
            // the registered client heard the run and was told to refresh after it (RunAndWait waited for that
            // refresh); each notification goes out on its own task, so the run's last status may come after it
            Assert.True(watcher.WaitFor(0, n => n.SkipWhile(x => !IsStart(x, cfg)).Any(x => x.Type == NotificationType.Status && x.Message == $"Job: {cfg.Name}, success"), TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void ManualMySqlRunFillsTheDatabaseAndASecondRunUpdatesIt()
        {
            var db = NewDatabase();
            var cfg = Add(MySql("mysql", db));

            var done = Manual(cfg);

            Assert.Equal(ExecuteStatus.OK, done.StatusOfLastRun);
            // The farm itself is stored as well as its two houses.
            Assert.Equal(new object[] { "farm1", "farm1/1", "farm1/2" }, Sql(db, "SELECT LocationId FROM tbllocations WHERE LocationId IN ('farm1','farm1/1','farm1/2') ORDER BY LocationId").Select(r => r[0]));
            Assert.Equal(4, Count(db, "tblbatches"));
            Assert.Equal(1, Count(db, "tblapplications"));
            Assert.True(Count(db, "tblkeyinfos") >= 5);
            var kv = Count(db, "tblkeyvalues");
            Assert.True(kv >= 7, $"{kv} keyvalues");
            // Value is stored as text: House 2's latest bird count.
            Assert.Equal("17670", Sql(db, "SELECT Value FROM tblkeyvalues WHERE LocationId='farm1/2' AND Name='BirdsAliveAsHatched'").Single()[0]);
            // the cache report of the current batches: birds (a count, no unit) summed per current batch
            // (House 2 has an active and a planned one), feed per animal of farm1/1 to its precision
            var current = Sql(db, "SELECT Name, NoHouse, TotalBirds, AvgFeedBird FROM tblcategoryreport WHERE FarmId='farm1' AND SelectBatch=0 AND Ref=0").Single();
            // TotalBirds is 19425 + 2 * 17670 = 54765: House 1's count once, and House 2's once
            // for each of its two batches.
            Assert.Equal(new object[] { "Batch 2", 2, 19425 + 2 * 17670, "148.5 g" }, current);

            var tables = new[] { "tbllocations", "tblbatches", "tblapplications", "tblkeyinfos", "tblcategoryreport" };
            // Row counts after the first run. The second run must leave them unchanged, so it
            // updates these tables rather than adding rows.
            var snapshot = tables.Select(t => Count(db, t)).ToArray();
            Assert.Equal(ExecuteStatus.OK, Manual(cfg).StatusOfLastRun);
            Assert.Equal(snapshot, tables.Select(t => Count(db, t)).ToArray());
            // the same sample twice is one row (an hourly value may have moved on in between)
            Assert.Empty(Sql(db, "SELECT LocationId, Name FROM tblkeyvalues GROUP BY LocationId, Name, Category, TimeStamp HAVING COUNT(*) > 1"));
            // The daily bird count of House 2 stays one row after two runs.
            Assert.Equal(1, Count(db, "tblkeyvalues", "LocationId='farm1/2' AND Name='BirdsAliveAsHatched'"));
        }

        [Fact]
        public void StoppingTheServiceDuringAHistoricalDatabaseRunEndsItCleanly()
        {
            var cfg = Add(MySql("stop", NewDatabase()));
            var mark = watcher.Count;
            // Where the service's console output stands now, so that only the output of this stop
            // is searched below.
            var seen = service.Output.Length;
            // A 400-day historical run is long enough to still be downloading when the service
            // stops.
            svc.ExportHistorical(cfg.Id, DateTime.Today.AddDays(-400), DateTime.Today.AddDays(-1));
            Assert.True(watcher.WaitFor(mark, n => n.Any(x => x.Message.Contains("starts download")), RunTimeout));

            // Stops and starts the service while the run downloads; Connect then opens channels to
            // the new service.
            service.Restart();
            Connect();
            var output = service.Output.Substring(seen);
            Assert.Contains("ExportService stopped.", output);
            // The service must log its stop, with no unhandled exception in its output.
            Assert.DoesNotContain("Unhandled", output, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void AppendAddsRowsToOneFileAndCreateNewWritesANewFileEachRun()
        {
            var append = Add(Csv("append", CsvOutputOption.Append));
            var appendFolder = Path.Combine(folder, "append");
            Directory.CreateDirectory(appendFolder);
            // The configuration was added with the main folder and is moved here with
            // UpdateConfig. This subfolder then holds only the append file, and the main folder's
            // *.csv count below sees only CreateNew files.
            append.CsvDestinationPath = appendFolder;
            Assert.True(svc.UpdateConfig(append));
            Assert.Equal(ExecuteStatus.OK, Manual(append).StatusOfLastRun);
            Assert.Equal(ExecuteStatus.OK, Manual(append).StatusOfLastRun);
            var rows = ReadCsv(Directory.GetFiles(appendFolder).Single());
            // Two appended runs give the header once plus 2 + 2 rows: 5 lines.
            Assert.Equal(5, rows.Length);
            Assert.Equal("date", rows[0][0]);
            Assert.Equal(new[] { "farm1/1", "farm1/2", "farm1/1", "farm1/2" }, rows.Skip(1).Select(r => r[2]));

            var createNew = Add(Csv("new", CsvOutputOption.CreateNew));
            // This first run's status is not asserted; the file count below covers it.
            Manual(createNew);
            Thread.Sleep(1100); // the file name carries the time to the second
            Assert.Equal(ExecuteStatus.OK, Manual(createNew).StatusOfLastRun);
            var files = Directory.GetFiles(folder, "*.csv");
            Assert.Equal(2, files.Length);
            // Each CreateNew file holds the header and the two house rows.
            Assert.All(files, f => Assert.Equal(3, File.ReadAllLines(f).Length));
        }

        [Fact]
        public void HistoricalCsvRunWritesOneRowPerLocationPerDay()
        {
            var cfg = Add(Csv("hist", CsvOutputOption.CreateNew));
            // Three whole days, from three days ago up to yesterday.
            var from = DateTime.Today.AddDays(-3);

            var done = RunAndWait(cfg, () => svc.ExportHistorical(cfg.Id, from, DateTime.Today.AddDays(-1)));

            Assert.Equal(ExecuteStatus.OK, done.StatusOfLastRun);
            var rows = ReadCsv(Directory.GetFiles(folder, "*.csv").Single());
            Assert.Equal(new[] { "date", "time_zone", "location_id", "location_desc", "InsideTemperature", "BirdsAliveAsHatched" }, rows[0]);
            // 3 days × 2 houses = 6 data rows, grouped by day and in house order within each day.
            Assert.Equal(6, rows.Length - 1);
            for (var day = 0; day < 3; day++)
            {
                Assert.Equal(new[] { "farm1/1", "farm1/2" }, rows.Skip(1 + 2 * day).Take(2).Select(r => r[2]));
                Assert.All(rows.Skip(1 + 2 * day).Take(2), r => Assert.StartsWith(from.AddDays(day).ToString("yyyy-MM-dd"), r[0]));
                Assert.All(rows.Skip(1 + 2 * day).Take(2), r => Assert.NotEqual("", r[4]));
            }
            // the stand-in's bird count of farm1/1 drops by 25 a day, to 19425 today
            Assert.Equal((19425 + 25 * 3).ToString(), rows[1][5]);
            // rows[1] is House 1 three days ago: 19425 + 75 = 19500. rows[5], the first row of the
            // third day, is yesterday's: 19450.
            Assert.Equal((19425 + 25).ToString(), rows[5][5]);
        }

        [Fact]
        public void HistoricalMySqlRunFillsEachDay()
        {
            var db = NewDatabase();
            var cfg = Add(MySql("hist", db));

            // Five days, from today - 5 up to yesterday.
            var done = RunAndWait(cfg, () => svc.ExportHistorical(cfg.Id, DateTime.Today.AddDays(-5), DateTime.Today.AddDays(-1)));

            Assert.Equal(ExecuteStatus.OK, done.StatusOfLastRun);
            Assert.True(Count(db, "tbllocations", "LocationId='farm1/1'") == 1);
            var days = Sql(db, "SELECT DATE(TimeStamp), Value FROM tblkeyvalues WHERE LocationId='farm1/1' AND Name='BirdsAliveAsHatched' ORDER BY TimeStamp");
            // d = 1 gives today - 5 and d = 5 gives yesterday: one bird-count row per day, in
            // order.
            Assert.Equal(Enumerable.Range(1, 5).Select(d => DateTime.Today.AddDays(-6 + d)), days.Select(r => (DateTime)r[0]));
            // The oldest day's count is 19425 + 125 = 19550.
            Assert.Equal((19425 + 25 * 5).ToString(), days[0][1]);
            Assert.Equal(5, Count(db, "tblkeyvalues", "LocationId='farm1/2' AND Name='WaterPerAnimal'"));
            // Two houses over five days give at least ten temperature rows.
            Assert.True(Count(db, "tblkeyvalues", "Name='InsideTemperature'") >= 5 * 2);
        }

        [Fact]
        public void IntervalScheduleRunsByItselfUnlessDisabledAndDailyGetsItsNextRunInItsZone()
        {
            var enabled = Add(Csv("interval", CsvOutputOption.Append));
            // The disabled configuration writes to its own folder, so an empty "off" folder shows
            // it did not run.
            var disabled = Add(Csv("disabled", CsvOutputOption.Append, Path.Combine(folder, "off")));
            Directory.CreateDirectory(Path.Combine(folder, "off"));
            Assert.True(svc.SetConfigEnabled(disabled.Id, false));
            disabled = svc.GetConfig(disabled.Id);

            // every 30 minutes from the next minute (UTC)
            var now = NextMinute();
            foreach (var cfg in new[] { disabled, enabled })
            {
                // Both get the same trigger, starting at the next whole UTC minute and repeating
                // every 30 minutes.
                cfg.SchedulerType = ScheduleType.HourMinutesInterval;
                cfg.SchedulerStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                cfg.IntervalTime = TimeSpan.FromMinutes(30);
            }
            // The two UpdateConfig calls send two Refreshes of their own, hence ownRefreshes 2.
            var done = RunAndWait(enabled, () => { Assert.True(svc.UpdateConfig(disabled)); Assert.True(svc.UpdateConfig(enabled)); }, 2);
            // the disabled one's refresh may come first
            for (var i = 0; i < 100 && done.StatusOfLastRun == ExecuteStatus.NotRunYet; i++)
            {
                // Polls up to 100 × 200 ms = 20 s more while the run has not been recorded.
                Thread.Sleep(200);
                done = svc.GetConfig(enabled.Id);
            }

            Assert.Equal(ExecuteStatus.OK, done.StatusOfLastRun);
            // The run fires no earlier than the start minute, and the next run is one interval
            // later: a start at 10:18 gives 10:48.
            Assert.True(done.LastRun >= new DateTimeOffset(now, TimeSpan.Zero));
            Assert.Equal(done.LastRun, done.LastSuccessRun);
            Assert.Equal(new DateTimeOffset(now.AddMinutes(30), TimeSpan.Zero), done.NextRun);
            // Append mode writes to the configuration's name plus ".CSV" in the folder: a header
            // and two rows.
            Assert.Equal(3, File.ReadAllLines(Path.Combine(folder, enabled.Name + ".CSV")).Length);
            // The service also saves status and run times to status.xml, and the saved values must
            // match what it reports.
            var saved = System.Xml.Linq.XDocument.Load(StatusFile).Root.Elements("config").Single(e => (string)e.Element("Id") == enabled.Id);
            Assert.Equal("OK", (string)saved.Element("StatusOfLastRun"));
            Assert.Equal(done.NextRun, DateTimeOffset.Parse((string)saved.Element("NextRun")));
            Assert.Equal(done.LastRun, DateTimeOffset.Parse((string)saved.Element("LastRun")));

            // the disabled one fired at the same time and did nothing
            var off = svc.GetConfig(disabled.Id);
            // The disabled configuration recorded no run, and no file was written for it.
            Assert.Equal(ExecuteStatus.NotRunYet, off.StatusOfLastRun);
            Assert.Equal(default, off.LastRun);
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "off")));

            // daily at 06:30 in Tokyo (UTC+9, no summer time) is 21:30 UTC
            var daily = Add(Csv("daily", CsvOutputOption.Append));
            daily.SchedulerType = ScheduleType.Daily;
            daily.TimeZoneId = "Asia/Tokyo";
            daily.SchedulerStartTime = new TimeSpan(6, 30, 0);
            Assert.True(svc.UpdateConfig(daily));
            var next = svc.GetConfig(daily.Id).NextRun;
            // 6:30 minus 9 hours is 21:30 UTC on the previous day.
            Assert.Equal(new TimeSpan(21, 30, 0), next.UtcDateTime.TimeOfDay);
            // The next run lies within the coming day.
            Assert.InRange(next - DateTimeOffset.UtcNow, TimeSpan.Zero, TimeSpan.FromDays(1));
        }

        /// <summary>The next whole minute (UTC): a start time already past when the trigger is stored is a misfire (Quartz's RAM store allows 5 s), which moves the first run an interval on.</summary>
        static DateTime NextMinute()
        {
            var now = DateTime.UtcNow;
            // Truncates to the minute and adds one: 10:17:45 gives 10:18:00. At 23:59 the minute
            // count of 60 rolls into the next day.
            return now.Date.AddHours(now.Hour).AddMinutes(now.Minute + 1);
        }

        /// <summary>
        /// The service's saved run status, under the machine-wide application data folder.
        /// </summary>
        static string StatusFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BigFarmNet", "ObbeTixExport", "setting", "status.xml");

        [Fact]
        public void ScheduledDatabaseRunChainsTheMissedScheduleDownloadOfPastDays()
        {
            // the chain waits histStartDelayMinutes after the scheduled run; one minute here
            service.Restart("histStartDelayMinutes", "1");
            try
            {
                // The restart ended the old channels, so they are opened anew.
                Connect();
                var db = NewDatabase();
                var cfg = Add(MySql("chain", db));
                var now = NextMinute();
                cfg.SchedulerType = ScheduleType.HourMinutesInterval;
                cfg.SchedulerStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                // A two-hour interval leaves only the first scheduled run inside the test; the
                // chain does the rest.
                cfg.IntervalTime = TimeSpan.FromHours(2);
                // ownRefreshes 1, for the Refresh caused by the UpdateConfig call itself.
                Assert.Equal(ExecuteStatus.OK, RunAndWait(cfg, () => Assert.True(svc.UpdateConfig(cfg)), 1).StatusOfLastRun);
                // The scheduled run stored only today's bird count.
                Assert.Equal(1, Count(db, "tblkeyvalues", "LocationId='farm1/1' AND Name='BirdsAliveAsHatched'"));

                // MissedScheduleJob -> MissedScheduleMonitorJob -> the autogen historical run fills the past days
                var until = DateTime.UtcNow.AddMinutes(4);
                // Polls every 2 seconds, for up to 4 minutes, until 20 bird-count rows exist.
                while (Count(db, "tblkeyvalues", "LocationId='farm1/1' AND Name='BirdsAliveAsHatched'") < 20 && DateTime.UtcNow < until)
                    Thread.Sleep(2000);
                var days = Sql(db, "SELECT DATE(TimeStamp) FROM tblkeyvalues WHERE LocationId='farm1/1' AND Name='BirdsAliveAsHatched' ORDER BY TimeStamp");
                // d = 0 gives today - 19 and d = 19 gives today: 20 consecutive days ending today.
                Assert.Equal(Enumerable.Range(0, 20).Select(d => DateTime.Today.AddDays(d - 19)), days.Select(r => (DateTime)r[0]));
            }
            finally
            {
                // Configurations are removed before the restart, so the chain's configuration is
                // gone when the service starts again with a delay of 60.
                foreach (var c in svc.GetAllConfigs().Where(c => c.Name.StartsWith(prefix)))
                    svc.RemoveConfig(c.Id);
                service.Restart("histStartDelayMinutes", "60");
                Connect();
            }
        }

        [Fact]
        public void FailedRunsEndInTheirStatus()
        {
            // a CSV folder that does not exist
            var csv = Add(Csv("nofolder", CsvOutputOption.CreateNew, Path.Combine(folder, "missing")));
            // The configured folder does not exist, so the run ends in CSVError.
            Assert.Equal(ExecuteStatus.CSVError, Manual(csv).StatusOfLastRun);

            // a wrong WebAccess password (admin's is empty in the stand-in)
            Assert.True(svc.AddWASystem(new WASystem { Name = "Wrong", Url = wa.Url, Username = "admin", Password = "nope".Encrypt() }));
            try
            {
                var wrong = Csv("password", CsvOutputOption.CreateNew);
                // Runs as admin, whose system was just added with a wrong password.
                wrong.Username = "admin";
                Assert.Equal(ExecuteStatus.WebAccessConnectionError, Manual(Add(wrong)).StatusOfLastRun);
            }
            finally
            {
                svc.GetAllWASystem().Where(x => x.Url == wa.Url && x.Username == "admin").ToList().ForEach(x => svc.RemoveWASystem(x));
            }

            // a WebAccess nobody answers at
            var closed = $"http://127.0.0.1:{ExportServiceFixture.FreePort()}/";
            // The free port has nothing listening on it.
            Assert.True(svc.AddWASystem(new WASystem { Name = "Gone", Url = closed, Username = wa.User, Password = wa.Password.Encrypt() }));
            try
            {
                var gone = Csv("unreachable", CsvOutputOption.CreateNew);
                gone.WAUrl = closed;
                Assert.Equal(ExecuteStatus.WebAccessConnectionError, Manual(Add(gone)).StatusOfLastRun);
            }
            finally
            {
                svc.GetAllWASystem().Where(x => x.Url == closed).ToList().ForEach(x => svc.RemoveWASystem(x));
            }
            // None of the failed CSV runs left a file in the test's folder.
            Assert.Empty(Directory.GetFiles(folder, "*.csv"));

            // a database whose keyvalue table has an older layout (no Color column): the values are not stored
            var old = NewDatabase();
            // The table is created by hand without a Color column, so the service meets an
            // existing table it cannot store its rows in.
            Sql(null, $"CREATE DATABASE `{old}`");
            Sql(old, "CREATE TABLE tblkeyvalues (LocationId NVARCHAR(84) NOT NULL, Name NVARCHAR(84) NOT NULL, Category NVARCHAR(84) NOT NULL, Value NVARCHAR(84), TimeStamp DATETIME)");
            Assert.Equal(ExecuteStatus.GeneralFailureError, Manual(Add(MySql("oldtable", old))).StatusOfLastRun);

            // a database server nobody answers at: MySQL, and SQL Server, which does not run here
            var db = NewDatabase();
            // MySQL settings now point at an unused port; Dispose restores mysqlBefore.
            Assert.True(svc.SaveServerSettings("MySql", new DBSetting { Hostname = "127.0.0.1", Port = ExportServiceFixture.FreePort().ToString(), Username = "export", Password = "export" }));
            Assert.Equal(ExecuteStatus.DBConnectionError, Manual(Add(MySql("nodb", db))).StatusOfLastRun);
            svc.GetServerSettings("SqlServer", out var sqlBefore);
            // No port is set for SQL Server, and the run must still end in DBConnectionError.
            Assert.True(svc.SaveServerSettings("SqlServer", new DBSetting { Hostname = "127.0.0.1", Username = "sa", Password = "export" }));
            try
            {
                var sql = MySql("sqlserver", db);
                sql.RecordType = DestinationType.SQLServer;
                Assert.Equal(ExecuteStatus.DBConnectionError, Manual(Add(sql)).StatusOfLastRun);
            }
            finally
            {
                // Puts back the SQL Server settings read before the change.
                svc.SaveServerSettings("SqlServer", sqlBefore);
            }
        }
    }
}
