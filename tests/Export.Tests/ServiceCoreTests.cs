/*
 * Checks the export core without a server. It covers CSV file naming from a configuration, CSV
 * output across runs and with missing values, the time-zone helpers, and the conversion of WAO
 * keyvalues, histories and batches into data records. CsvConfig builds the shared CSV
 * configuration (one farm location F1 and one Climate/Temp key), which the CSV tests extend. The
 * CSV tests write into a GUID-named temporary folder and delete it in finally. The culture test
 * switches the thread to German formatting and restores the old culture afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ExportService.Contract;
using ExportService.Core;
using ExportService.Data;
using ExportService.Extensions;
using ExportService.Model;
using ObbeTix.Tools.WAObjects;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// Rules of the export service core (003) that need no server.
    /// </summary>
    public class ServiceCoreTests
    {
        /// <summary>
        /// The tests vary the name, folder and output option. Location F1 named Farm 1 is what the
        /// expected row endings quote.
        /// </summary>
        private static Configuration CsvConfig(string name, string folder, CsvOutputOption option) => new Configuration
        {
            Name = name,
            RecordType = DestinationType.CSV,
            CsvDestinationPath = folder,
            CsvFileOutputOption = option,
            CsvFarmLocation = { new WALocation { Id = "F1", Name = "Farm 1", Type = LocationType.Farm } },
            CsvKeyValues = { new KeyInfo { Name = "Temp", Category = "Climate" } }
        };

        [Fact]
        public void AppendFilenameIsFixedAndStripped()
        {
            // Characters not allowed in file names are dropped: from "Farm:A*?<B>|\"" only FarmAB
            // remains.
            var cfg = CsvConfig("Farm:A*?<B>|\"", "/tmp/out", CsvOutputOption.Append);
            // Append yields a fixed name: the folder, a backslash, the stripped name and an
            // upper-case .CSV extension.
            Assert.Equal("/tmp/out\\FarmAB.CSV", MiscHelper.GetFilename(cfg));
            // A second call returns the same name, so the name has no time or counter part and
            // later runs reach the same file.
            Assert.Equal("/tmp/out\\FarmAB.CSV", MiscHelper.GetFilename(cfg));
        }

        [Fact]
        public void CreateNewFilenameIsTimestamped()
        {
            // The folder already ends in a backslash, and the pattern allows only one, so no
            // separator is doubled.
            var name = MiscHelper.GetFilename(CsvConfig("Farm", "/tmp/out\\", CsvOutputOption.CreateNew));
            // Expects the name, an underscore, eight digits, T, six digits and a lower-case .csv
            // extension.
            Assert.Matches(@"^/tmp/out\\Farm_\d{8}T\d{6}\.csv$", name);
        }

        [Fact]
        public void AppendCsvWritesOneHeaderAndAddsARowPerRun()
        {
            var folder = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var cfg = CsvConfig("Farm", folder, CsvOutputOption.Append);
                for (int run = 1; run <= 2; run++)
                {
                    // Each run gets a fresh provider, so the second run must append to the file
                    // the first run created.
                    var csv = new CsvProvider(cfg, ";");
                    Assert.Equal(ErrorCode.OK, csv.Validate());
                    csv.Begin();
                    csv.AddOrUpdateKeyvalue(new[] { new KeyValueData { LocationId = "F1", Category = "Climate", Name = "Temp", Value = "2" + run, TimeStamp = DateTimeOffset.Now } });
                    Assert.True(csv.Final());
                }

                var lines = File.ReadAllLines(Path.Combine(folder, "Farm.CSV"));
                // The file holds one header plus one row per run; the second run adds no second
                // header.
                Assert.Equal(3, lines.Length);
                // The header has four fixed columns, then one column per key name, all quoted and
                // separated by the ';' passed to the provider.
                Assert.Equal("\"date\";\"time_zone\";\"location_id\";\"location_desc\";\"Temp\"", lines[0]);
                // The value is "2" + run: 21 from the first run and 22 from the second.
                Assert.EndsWith(";\"F1\";\"Farm 1\";\"21\"", lines[1]);
                Assert.EndsWith(";\"F1\";\"Farm 1\";\"22\"", lines[2]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CsvRowNamesItsOwnHouseAndTakesTheLatestValueOfAnyDay()
        {
            var folder = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var cfg = CsvConfig("Latest", folder, CsvOutputOption.CreateNew);
                // F1.h1 is a prefix of F1.h10, yet the expected description names House 10 only.
                cfg.CsvFarmLocation.Add(new WALocation { Id = "F1.h1", Name = "House 1", Type = LocationType.House });
                cfg.CsvFarmLocation.Add(new WALocation { Id = "F1.h10", Name = "House 10", Type = LocationType.House });
                cfg.CsvFarmLocation.Add(new WALocation { Id = "F1.h10.s1", Name = "Section 1", Type = LocationType.Section });
                var csv = new CsvProvider(cfg, ";");
                csv.Begin();
                // A value timestamped the previous day still shows in the row.
                csv.AddOrUpdateKeyvalue(new[] { new KeyValueData { LocationId = "F1.h10.s1", Category = "Climate", Name = "Temp", Value = "21", TimeStamp = DateTimeOffset.Now.AddDays(-1) } });
                Assert.True(csv.Final());
                // The last line is the section's row. Its description joins the farm, house and
                // section names with '-'.
                Assert.EndsWith(";\"F1.h10.s1\";\"Farm 1-House 10-Section 1\";\"21\"", File.ReadAllLines(Directory.GetFiles(folder, "Latest_*").Single()).Last());

                // no values at all: the rows are still written, with empty values
                var empty = new CsvProvider(CsvConfig("Empty", folder, CsvOutputOption.CreateNew), ";");
                empty.Begin();
                Assert.True(empty.Final());
                // A second Final with a flag and a date range on the same provider. With the one
                // location F1, the two calls leave a header and two rows.
                Assert.True(empty.Final(true, DateTimeOffset.Now.Date, DateTimeOffset.Now.Date));
                var lines = File.ReadAllLines(Directory.GetFiles(folder, "Empty_*").Single());
                Assert.Equal(3, lines.Length);
                // Every data row ends with the location and an empty quoted value.
                Assert.All(lines.Skip(1), l => Assert.EndsWith(";\"F1\";\"Farm 1\";\"\"", l));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ConvertToZoneKeepsClockTimeAndTakesTheZonesOffset()
        {
            // The same UTC clock time in January and July, so the results show Berlin's +1 winter
            // and +2 summer offsets.
            var winter = new DateTimeOffset(2024, 1, 15, 10, 0, 0, TimeSpan.Zero);
            var summer = new DateTimeOffset(2024, 7, 15, 10, 0, 0, TimeSpan.Zero);
            // The clock time 10:00 is kept and only the offset is replaced, so the result is a
            // different instant from the input.
            Assert.Equal(new DateTimeOffset(2024, 1, 15, 10, 0, 0, TimeSpan.FromHours(1)), winter.ConvertDateTimeOffsetToSpecificTZ("Europe/Berlin"));
            Assert.Equal(new DateTimeOffset(2024, 7, 15, 10, 0, 0, TimeSpan.FromHours(2)), summer.ConvertDateTimeOffsetToSpecificTZ("Europe/Berlin"));

            // An unknown zone id does not throw. The clock time stays and the offset falls back to
            // the machine's local zone.
            var unknown = winter.ConvertDateTimeOffsetToSpecificTZ("No/Such_Zone");
            Assert.Equal(winter.DateTime, unknown.DateTime);
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(winter), unknown.Offset);
        }

        [Fact]
        public void FarmStartTimeConvertsWithADayCarry()
        {
            // Tokyo is UTC+9. 03:30 minus 9 h is 18:30 on the previous day, so day is -1.
            TimezoneHelper.GetTimeUtc("Asia/Tokyo", new TimeSpan(3, 30, 0), out int h, out int m, out int day);
            Assert.Equal((18, 30, -1), (h, m, day));
            // 20:15 minus 9 h is 11:15 on the same day, so there is no carry.
            TimezoneHelper.GetTimeUtc("Asia/Tokyo", new TimeSpan(20, 15, 0), out h, out m, out day);
            Assert.Equal((11, 15, 0), (h, m, day));

            // To the machine's own zone: 03:30 in Tokyo (+9) is 18:30 UTC the day before, plus the local offset.
            var minutes = 18 * 60 + 30 + (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
            // Worked example: on a UTC+1 machine 1110 + 60 = 1170 minutes, which is 19:30 and
            // still day -1. At +5:30 the sum reaches 1440, giving 00:00 on day 0. The offset is
            // taken for the current moment, so daylight saving time counts.
            TimezoneHelper.GetTime("Asia/Tokyo", new TimeSpan(3, 30, 0), out h, out m, out day);
            Assert.Equal((minutes / 60 % 24, minutes % 60, minutes >= 1440 ? 0 : -1), (h, m, day));
        }

        [Fact]
        public void KeyvaluesFormatInvariantWithTheirPrecision()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes a comma as decimal separator, so the dot checks below fail if
            // formatting follows the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var ts = DateTimeOffset.Now;
                WAOKeyvalue Kv(object value, int? precision) => new WAOKeyvalue { Relatedto = "F1.h1", Category = "Climate", Name = "Temp", ActualValue = value, ActualPrecision = precision, Timestamp = ts };
                // Precision 1 rounds 21.456 to 21.5.
                Assert.Equal("21.5", Kv(21.456, 1).ToData().Value);
                // Without a precision, the number is written in full.
                Assert.Equal("1234.5678", Kv(1234.5678, null).ToData().Value);
                // A non-numeric value passes through as text.
                Assert.Equal("On", Kv("On", null).ToData().Value);
                var data = Kv(1.0, 2).ToData();
                // Precision 2 pads 1.0 to 1.00. Relatedto becomes LocationId, and the timestamp
                // carries over unchanged.
                Assert.Equal(("F1.h1", "Climate", "Temp", "1.00", ts), (data.LocationId, data.Category, data.Name, data.Value, data.TimeStamp));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void HistoryBecomesOneKeyvaluePerTimestamp()
        {
            var t0 = new DateTimeOffset(2024, 3, 1, 0, 0, 0, TimeSpan.FromHours(1));
            var history = new WAOKeyvalueHistory
            {
                Relatedto = "F1.h1", Category = "Climate", Name = "Temp", Precision = 1,
                Values = new List<double> { 20.04, 21.06 },
                Timestamps = new List<DateTimeOffset> { t0, t0.AddHours(1) }
            };
            // Values and timestamps are paired by index. Precision 1 turns 20.04 into 20.0 and
            // 21.06 into 21.1.
            Assert.Equal(new[] { "20.0@" + t0, "21.1@" + t0.AddHours(1) }, history.ConvertToList().Select(k => k.Value + "@" + k.TimeStamp));
            // Without Colors, each entry's Color is null.
            Assert.All(history.ConvertToList(), k => Assert.Null(k.Color));

            history.Colors = new List<string> { "red", "green" };
            // Colors are paired with the values by index as well.
            Assert.Equal(new[] { "red", "green" }, history.ConvertToList().Select(k => k.Color));

            history.Values = null;
            // Null Values yields an empty list rather than an exception.
            Assert.Empty(history.ConvertToList());
        }

        [Fact]
        public void BatchTimesParseInvariantAndDefaultToNow()
        {
            // Arrival and start are ISO 8601 strings with an offset, parsed the same way under any
            // culture.
            var batch = new WAOBatch { Id = "b1", Relatedto = "F1.h1", AnimalArrival = "2024-03-01T06:00:00+01:00", StartTime = "2024-03-02T00:00:00+01:00" }.ToData();
            Assert.Equal(new DateTimeOffset(2024, 3, 1, 6, 0, 0, TimeSpan.FromHours(1)), batch.AnimalArrival);
            // TimeStamp comes from StartTime.
            Assert.Equal(new DateTime(2024, 3, 2), batch.TimeStamp);
            // No finish time is given, so FinishTime takes the current time. One minute of slack
            // absorbs the test's run time.
            Assert.True(DateTimeOffset.Now - batch.FinishTime < TimeSpan.FromMinutes(1));
            Assert.Equal("F1.h1", batch.LocationId);
        }
    }
}
