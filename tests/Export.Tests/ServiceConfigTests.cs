/*
 * Round-trips export configurations through the XML files in the data folder's setting subfolder.
 * A configuration with its web-access entry and database login is saved, reloaded by a fresh
 * repository and compared field by field; copy names are checked; and an older config.xml is
 * upgraded by the migration. Each test instance snapshots config.xml and status.xml as raw bytes
 * in its constructor, and Dispose writes them back or deletes files that did not exist before, so
 * the tests can overwrite them freely. The collection attribute groups these tests with others on
 * the same folder, so xUnit does not run them in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExportService.Contract;
using ExportService.Data;
using ExportService.Infrastructure;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// ConfigRepository and MigrationRepository work on config.xml/status.xml in the data folder,
    /// which the code takes from the entry assembly (the test host, see xunit.runner.json).
    /// Each test puts back what was there before.
    /// </summary>
    [Collection("data folder")]
    public class ServiceConfigTests : IDisposable
    {
        /// <summary>
        /// Resolved once from ServiceInfo.DataFolderPath, and used for the snapshot, the writes and
        /// the restore.
        /// </summary>
        private static readonly string SettingFolder = Path.Combine(ServiceInfo.DataFolderPath, "setting");
        private static readonly string ConfigFile = Path.Combine(SettingFolder, "config.xml");
        private static readonly string StatusFile = Path.Combine(SettingFolder, "status.xml");
        /// <summary>
        /// Null means the file did not exist before the test; Restore turns that into deleting
        /// whatever the test created.
        /// </summary>
        private readonly byte[] savedConfig;
        private readonly byte[] savedStatus;

        public ServiceConfigTests()
        {
            // Read as bytes rather than parsed, so the restore reproduces the file exactly,
            // whatever its encoding or formatting.
            savedConfig = File.Exists(ConfigFile) ? File.ReadAllBytes(ConfigFile) : null;
            savedStatus = File.Exists(StatusFile) ? File.ReadAllBytes(StatusFile) : null;
        }

        public void Dispose()
        {
            Restore(ConfigFile, savedConfig);
            Restore(StatusFile, savedStatus);
        }

        /// <summary>
        /// Writes the saved bytes back, or removes the file when nothing was saved. A file that was
        /// absent both before and after is left alone.
        /// </summary>
        private static void Restore(string path, byte[] content)
        {
            if (content != null)
                File.WriteAllBytes(path, content);
            else if (File.Exists(path))
                File.Delete(path);
        }

        [Fact]
        public void SavedConfigurationReloadsWithStatusWASystemsAndEncryptedDbPassword()
        {
            var repo = new ConfigRepository();
            // The GUID suffix keeps the name apart from any configuration already stored in
            // config.xml, so the Single call below finds only this one.
            var name = "cfg-" + Guid.NewGuid().ToString("N");
            // DateTimeOffset equality compares the instant, so the reload is checked for the same
            // point in time rather than the same stored offset.
            var lastRun = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.FromHours(2));
            var cfg = new Configuration
            {
                Name = name,
                WAUrl = "http://127.0.0.1:1/",
                Username = "farmer",
                TimeZoneId = "Europe/Berlin",
                SchedulerType = ScheduleType.HourMinutesInterval,
                SchedulerStartTime = new TimeSpan(6, 30, 0),
                IntervalTime = new TimeSpan(1, 15, 0),
                RecordType = DestinationType.CSV,
                CsvDestinationPath = "/tmp/out",
                CsvFileOutputOption = CsvOutputOption.CreateNew,
                CsvFarmLocation = { new WALocation { Id = "F1.h1", Name = "House 1", Type = LocationType.House } },
                CsvKeyValues = { new KeyInfo { Name = "Temp", Category = "Climate" } },
                LastRun = lastRun,
                StatusOfLastRun = ExecuteStatus.WebAccessConnectionError,
                ModifiedDate = lastRun
            };
            Assert.True(repo.AddConfig(cfg));
            // Seeds the repository's web-access list with an entry whose URL and user match the
            // configuration, so the reload can find it with FindByUrlAndUsername.
            repo.ConfigSettings.WebAccessList.SetData(new[] { new WebAccess { Id = "wa1", Name = "Farm WA", Url = cfg.WAUrl, Username = "farmer", Password = "enc" } });
            repo.UpdateDatabase(new DBSetting { DatabaseType = DBServerType.MySql, Hostname = "127.0.0.1", Port = "3306", Username = "exporter", Password = "s3cret!" });
            Assert.True(repo.SaveConfig());
            // The database password must not appear as plain text in the saved file. The reload
            // below must still return it, so it is stored in a form the repository can turn back.
            Assert.DoesNotContain("s3cret!", File.ReadAllText(ConfigFile));

            // A new repository reads from disk, so nothing can come from the first repository's
            // memory.
            var loaded = new ConfigRepository().LoadConfiguration();

            var back = loaded.Configs.Single(c => c.Name == name);
            Assert.Equal(cfg.Id, back.Id);
            // TypeOfJob was never set on cfg, yet the reloaded configuration carries Normal.
            Assert.Equal(JobType.Normal, back.TypeOfJob);
            Assert.Equal(ScheduleType.HourMinutesInterval, back.SchedulerType);
            Assert.Equal(cfg.SchedulerStartTime, back.SchedulerStartTime);
            Assert.Equal(cfg.IntervalTime, back.IntervalTime);
            Assert.Equal(CsvOutputOption.CreateNew, back.CsvFileOutputOption);
            Assert.Equal("/tmp/out", back.CsvDestinationPath);
            // Assert.Equal on collections compares the location lists item by item.
            Assert.Equal(cfg.CsvFarmLocation, back.CsvFarmLocation);
            // Joining each entry as Category/Name checks both fields and the single-entry count in
            // one assertion.
            Assert.Equal("Climate/Temp", string.Join(",", back.CsvKeyValues.Select(k => k.Category + "/" + k.Name)));
            Assert.Equal(ExecuteStatus.WebAccessConnectionError, back.StatusOfLastRun);
            Assert.Equal(lastRun, back.LastRun);
            Assert.Equal("Farm WA", loaded.WebAccessList.FindByUrlAndUsername(cfg.WAUrl, "farmer").Name);
            Assert.Equal("s3cret!", loaded.MySql.Password);
            Assert.Equal("exporter", loaded.MySql.Username);
        }

        [Fact]
        public void UniqueConfigNameCountsUpCopies()
        {
            var repo = new ConfigRepository();
            var name = "cfg-" + Guid.NewGuid().ToString("N");
            // With no configuration of that name, the first candidate is the base name plus _Copy.
            Assert.Equal(name + "_Copy", repo.GetUniqueConfigName(name));
            repo.AddConfig(new Configuration { Name = name + "_Copy" });
            repo.AddConfig(new Configuration { Name = name + "_Copy1" });
            // _Copy and _Copy1 are taken, so the count goes on to _Copy2. The repository is not
            // saved in this test.
            Assert.Equal(name + "_Copy2", repo.GetUniqueConfigName(name));
        }

        [Fact]
        public void MigrationAddsJobTypeAndCsvOptionTo3xConfigs()
        {
            // The setting folder may not exist on a clean machine, and Save would fail without it.
            Directory.CreateDirectory(SettingFolder);
            // Writes a config.xml in the older layout. Two entries lack JobType and
            // CsvFileOutputOption; the third already has both, and the migration must keep its
            // values.
            new XDocument(new XElement("Configuration",
                Old("old-csv", "CSV"),
                Old("old-mysql", "MySQL"),
                Old("new-csv", "CSV", new XElement("JobType", "Normal"), new XElement("CsvFileOutputOption", "CreateNew")))).Save(ConfigFile);

            new MigrationRepository().MigrateConfig();

            // Keys the migrated entries by Id. ToDictionary also throws if the migration
            // duplicated an entry.
            var configs = XDocument.Load(ConfigFile).Root.Elements("config").ToDictionary(x => x.Element("Id").Value);
            Assert.Equal("Normal", configs["old-csv"].Element("JobType")?.Value);
            // A CSV entry without an output option gets Append.
            Assert.Equal("Append", configs["old-csv"].Element("CsvFileOutputOption")?.Value);
            Assert.Equal("Normal", configs["old-mysql"].Element("JobType")?.Value);
            // A non-CSV entry gets JobType but no CSV output option.
            Assert.Null(configs["old-mysql"].Element("CsvFileOutputOption"));
            Assert.Equal("CreateNew", configs["new-csv"].Element("CsvFileOutputOption").Value);
            // Single fails if JobType was added a second time to an entry that already had it.
            Assert.Single(configs["new-csv"].Elements("JobType"));
            // The migrated file must still load through ConfigRepository with all three entries.
            Assert.Equal(3, new ConfigRepository().LoadConfiguration().Configs.Count);
        }

        /// <summary>
        /// Builds one config element with the fields of the older layout, followed by any extra
        /// elements. XElement adds each element of the params array as a child.
        /// </summary>
        private static XElement Old(string id, string recordType, params XElement[] extra) =>
            new XElement("config",
                new XElement("Id", id),
                new XElement("Name", id),
                new XElement("WAUrl", "http://127.0.0.1:1/"),
                new XElement("Username", "farmer"),
                new XElement("Enabled", "true"),
                new XElement("SchedulerType", "Daily"),
                new XElement("SchedulerStartTime", "06:00"),
                new XElement("IntervalTime", "00:00"),
                new XElement("RecordType", recordType),
                new XElement("TimeZoneId", "Europe/Berlin"),
                new XElement("ModifiedDate", "2020-01-01T00:00:00+00:00"),
                extra);
    }
}
