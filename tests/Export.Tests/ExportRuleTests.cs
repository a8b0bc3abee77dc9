using System;
using System.IO;
using System.Linq;
using ExportService.CacheReport;
using ExportService.Contract;
using ExportService.Data;
using ExportService.Model;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// Rules the export jobs rest on, against MariaDB and the file system without the service:
    /// database upsert versus insert, the breeder cache report, and the rows of a historical CSV.
    /// </summary>
    public class ExportRuleTests
    {
        [Fact]
        public void DatabaseOutputUpdatesWhatItHasAndInsertsWhatIsNew()
        {
            // A 12-character hex suffix from a new Guid keeps repeated or parallel runs from
            // sharing tables; the same string is dropped in finally.
            var db = "exportrule_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var provider = new MySQLProvider(db, new DBSetting { Hostname = "127.0.0.1", Port = "3306", Username = "export", Password = "export" });
            try
            {
                Assert.Equal(ErrorCode.OK, provider.Validate());
                Assert.True(provider.Begin());
                var t = new DateTimeOffset(2024, 3, 1, 12, 0, 0, TimeSpan.Zero);
                KeyValueData Kv(string value, DateTimeOffset at) => new KeyValueData { LocationId = "F/1", Category = "Climate", Name = "Temp", Value = value, TimeStamp = at };

                // On an empty table the first write reports Inserted.
                Assert.Equal(ErrorCode.Inserted, provider.AddOrUpdateKeyvalue(new[] { Kv("20.5", t) }));
                // The row with the same location, category, name and timestamp t replaces 20.5
                // with 21.5, and the row at t plus one hour is new, so two rows remain rather than
                // three.
                provider.AddOrUpdateKeyvalue(new[] { Kv("21.5", t), Kv("19.0", t.AddHours(1)) });
                Assert.Equal(new[] { "21.5", "19.0" }, ExportJobTests.Sql(db, "SELECT Value FROM tblkeyvalues ORDER BY TimeStamp").Select(r => (string)r[0]));

                BatchData Batch(string state) => new BatchData { BatchId = "b1", Name = "Batch 1", LocationId = "F/1", State = state, DayNo = 3, AnimalArrival = t, GenerationTime = t, FinishTime = t, TimeStamp = t.DateTime };
                provider.AddOrUpdateBatch(new[] { Batch("BatchStarted") });
                // The second call has the same BatchId b1, so it replaces the state instead of
                // adding a row.
                provider.AddOrUpdateBatch(new[] { Batch("BatchFinished") });
                Assert.Equal(new[] { "BatchFinished" }, ExportJobTests.Sql(db, "SELECT State FROM tblbatches").Select(r => (string)r[0]));

                LocationData Loc(string id, string type) => new LocationData { LocationId = id, Name = id, Type = type, ParentId = "F", CreatedDate = t.DateTime };
                // Re-sending F.h1 in the second call leaves three rows; text ordering puts F.h1
                // before F.h10.
                provider.AddOrUpdateLocation(new[] { Loc("F", "Farm"), Loc("F.h1", "House"), Loc("F.h10", "House") });
                provider.AddOrUpdateLocation(new[] { Loc("F.h1", "House") });
                Assert.Equal(new[] { "F", "F.h1", "F.h10" }, ExportJobTests.Sql(db, "SELECT LocationId FROM tbllocations ORDER BY LocationId").Select(r => (string)r[0]));
            }
            finally
            {
                ExportJobTests.Sql(null, $"DROP DATABASE IF EXISTS `{db}`");
            }

            // Port 1 is expected to have nothing listening, so Validate reports ConnectionFailed;
            // this runs after the drop and needs no database.
            var closed = new MySQLProvider(db, new DBSetting { Hostname = "127.0.0.1", Port = "1", Username = "export", Password = "export" });
            Assert.Equal(ErrorCode.ConnectionFailed, closed.Validate());
            // Settings that leave Password unset yield PasswordNull.
            Assert.Equal(ErrorCode.PasswordNull, new MySQLProvider(db, new DBSetting { Hostname = "127.0.0.1", Port = "3306", Username = "export" }).Validate());
        }

        [Fact]
        public void BreederCacheReportTakesTheLatestFinishedBatchOfEachHouse()
        {
            var db = "exportrule_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var provider = new MySQLProvider(db, new DBSetting { Hostname = "127.0.0.1", Port = "3306", Username = "export", Password = "export" });
            try
            {
                Assert.True(provider.Begin());
                // Dates are taken relative to now, so the batches keep the same ages on any run
                // date.
                var now = DateTimeOffset.Now;
                provider.AddOrUpdateLocation(new[] { new LocationData { LocationId = "F", Type = "Farm" }, new LocationData { LocationId = "F.h1", Type = "House", ParentId = "F" } });
                provider.AddOrUpdateApplication(new[] { new ApplicationData { Name = "Breeder", Type = "Breeder", LocationId = "F.h1" } });
                // Worked example: b1 with dayNo 40 and endDaysAgo 100 finishes 100 days ago and
                // arrives 140 days ago; b2 finishes 10 days ago and arrives 30 days ago; TimeStamp
                // is the arrival.
                BatchData Finished(string id, int dayNo, int endDaysAgo) => new BatchData { BatchId = id, Name = id, LocationId = "F.h1", State = "BatchFinished", DayNo = dayNo, AnimalArrival = now.AddDays(-endDaysAgo - dayNo), GenerationTime = now, FinishTime = now.AddDays(-endDaysAgo), TimeStamp = now.AddDays(-endDaysAgo - dayNo).DateTime };
                provider.AddOrUpdateBatch(new[] { Finished("b1", 40, 100), Finished("b2", 20, 10) });
                // Two distinct BatchIds written in one call must stay two rows.
                Assert.Equal(2, provider.GetAllBatches().Count);

                new CacheReportService(provider, "F").ExecuteCacheReport();
                // the previous batch is the latest finished one (20 days), the one before it the older (40 days)
                Assert.Equal(new[] { 20, 40 }, ExportJobTests.Sql(db, "SELECT AvgLastDay FROM tblcategorybreederreport WHERE Ref=0 ORDER BY SelectBatch").Select(r => Convert.ToInt32(r[0])));
            }
            finally
            {
                ExportJobTests.Sql(null, $"DROP DATABASE IF EXISTS `{db}`");
            }
        }

        [Fact]
        public void HistoricalCsvHasOneRowPerLocationPerDayWithTheDaysLatestValue()
        {
            var folder = Path.Combine(Path.GetTempPath(), "csvhist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var cfg = new Configuration
                {
                    Name = "Hist",
                    RecordType = DestinationType.CSV,
                    CsvDestinationPath = folder,
                    CsvFileOutputOption = CsvOutputOption.CreateNew,
                    CsvFarmLocation = { new WALocation { Id = "F", Name = "Farm", Type = LocationType.Farm }, new WALocation { Id = "F/1", Name = "House 1", Type = LocationType.House } },
                    CsvKeyValues = { new KeyInfo { Name = "Temp", Category = "Climate" } }
                };
                // Midnight at +01:00; offsets of 8 and 20 hours fall on 1 March, and 30 hours
                // lands at 06:00 on 2 March.
                var day = new DateTimeOffset(2024, 3, 1, 0, 0, 0, TimeSpan.FromHours(1));
                KeyValueData Kv(string value, double hours) => new KeyValueData { LocationId = "F/1", Category = "Climate", Name = "Temp", Value = value, TimeStamp = day.AddHours(hours) };
                // The separator passed here is the semicolon seen in the expected lines.
                var csv = new CsvProvider(cfg, ";");
                csv.Begin();
                // Values 20 and 22 share 1 March, and the expected row keeps 22, the later one; 23
                // belongs to 2 March.
                csv.AddOrUpdateKeyvalue(new[] { Kv("20", 8), Kv("22", 20), Kv("23", 30) });
                // The range from day to day plus one yields rows for both 1 and 2 March, so the
                // end day is included.
                Assert.True(csv.Final(true, day, day.AddDays(1)));

                // Single also asserts that CreateNew produced exactly one file.
                var lines = File.ReadAllLines(Directory.GetFiles(folder).Single());
                // The farm row has an empty Temp because no value was sent for F; the house
                // description joins the farm and house names with a hyphen.
                Assert.Equal(new[]
                {
                    "\"date\";\"time_zone\";\"location_id\";\"location_desc\";\"Temp\"",
                    "\"2024-03-01 00:00:00\";\"+01:00\";\"F\";\"Farm\";\"\"",
                    "\"2024-03-01 00:00:00\";\"+01:00\";\"F/1\";\"Farm-House 1\";\"22\"",
                    "\"2024-03-02 00:00:00\";\"+01:00\";\"F\";\"Farm\";\"\"",
                    "\"2024-03-02 00:00:00\";\"+01:00\";\"F/1\";\"Farm-House 1\";\"23\"",
                }, lines);
            }
            finally
            {
                // A recursive delete removes the folder together with the written file.
                Directory.Delete(folder, true);
            }
        }
    }
}
