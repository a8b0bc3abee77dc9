/*
 * Drives the running service over WCF through channels from ExportServiceFixture. Configurations
 * and web-access systems are added, changed, copied and removed; database server settings are
 * saved and read back; a registered status client receives notifications; and saved changes are
 * checked after a restart. The tests talk to the same service and its stored data, so each test
 * uses GUID-based names or URLs and removes what it created in finally, also putting back database
 * settings it overwrote. Channels are closed after use, falling back to Abort when Close throws.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ExportService.Contract;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// The service as the program runs it (ZenveRix.exe under mono), called over WCF with the contract.
    /// </summary>
    [Collection("service")]
    public class ServiceHostTests
    {
        private readonly ExportServiceFixture service;

        public ServiceHostTests(ExportServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// The GUID suffix keeps names unique across tests and earlier runs, so cleanup by name or
        /// prefix reaches only this test's entries.
        /// </summary>
        private static string Unique(string name) => $"test-{name}-{Guid.NewGuid():N}";

        /// <summary>
        /// A small CSV configuration with no schedule, in UTC, that AddConfig is expected to
        /// accept.
        /// </summary>
        private static Configuration NewConfig(string name) => new Configuration
        {
            Name = name,
            WAUrl = "http://127.0.0.1:1/",
            Username = "user",
            TimeZoneId = "UTC",
            SchedulerType = ScheduleType.None,
            RecordType = DestinationType.CSV,
            CsvDestinationPath = "/tmp",
            CsvKeyValues = { new KeyInfo { Name = "Temp", Category = "Climate" } },
            CsvFarmLocation = { new WALocation { Id = "F1", Name = "Farm", Type = LocationType.Farm } }
        };

        /// <summary>
        /// Finds an entry by name because AddConfig returns only a bool. Returns null when the name
        /// is absent and throws when it appears twice.
        /// </summary>
        private static Configuration ByName(IExportV3Services svc, string name) => svc.GetAllConfigs().SingleOrDefault(c => c.Name == name);

        private static void Close(object channel)
        {
            // Close can throw on a faulted channel; Abort then releases the channel without the
            // close handshake.
            try { ((ICommunicationObject)channel).Close(); } catch { ((ICommunicationObject)channel).Abort(); }
        }

        [Fact]
        public void ConfigurationsAreAddedUpdatedCopiedEnabledAndRemoved()
        {
            var svc = service.CreateChannel();
            var name = Unique("cfg");
            try
            {
                Assert.True(svc.AddConfig(NewConfig(name)));
                var added = ByName(svc, name);
                Assert.False(string.IsNullOrEmpty(added.Id));
                Assert.Equal("Temp", svc.GetConfig(added.Id).CsvKeyValues.Single().Name);

                // Renames the entry and switches it to a daily schedule at 03:15.
                added.Name = name + "-renamed";
                added.SchedulerType = ScheduleType.Daily;
                added.SchedulerStartTime = new TimeSpan(3, 15, 0);
                Assert.True(svc.UpdateConfig(added));
                var updated = svc.GetConfig(added.Id);
                Assert.Equal(name + "-renamed", updated.Name);
                Assert.Equal(ScheduleType.Daily, updated.SchedulerType);
                // With a daily schedule, the stored configuration has a NextRun set.
                Assert.NotEqual(default(DateTimeOffset), updated.NextRun);

                Assert.True(svc.SetConfigEnabled(added.Id, false));
                Assert.False(svc.GetConfig(added.Id).Enabled);

                var copy = svc.CopyConfig(added.Id);
                // The copy's name is the current name plus _Copy, the same rule that
                // GetUniqueConfigName follows.
                Assert.Equal(name + "-renamed_Copy", copy.Name);
                Assert.NotEqual(added.Id, copy.Id);
                Assert.NotNull(svc.GetConfig(copy.Id));

                // Both removals must succeed. Afterwards the original id yields null, and no name
                // with the prefix remains.
                Assert.True(svc.RemoveConfig(copy.Id));
                Assert.True(svc.RemoveConfig(added.Id));
                Assert.Null(svc.GetConfig(added.Id));
                Assert.DoesNotContain(svc.GetAllConfigs(), c => c.Name.StartsWith(name));
            }
            finally
            {
                // The cleanup runs even after a failed assertion and removes the renamed entry and
                // any copy by prefix.
                svc.GetAllConfigs().Where(c => c.Name.StartsWith(name)).ToList().ForEach(c => svc.RemoveConfig(c.Id));
                Close(svc);
            }
        }

        [Fact]
        public void UnknownIdsAndDuplicateNamesAreRefused()
        {
            var svc = service.CreateChannel();
            var name = Unique("dup");
            var unknown = Guid.NewGuid().ToString();
            try
            {
                Assert.True(svc.AddConfig(NewConfig(name)));
                var second = NewConfig(name);
                // A different Id with the same name: the service refuses it by name.
                second.Id = Guid.NewGuid().ToString();
                Assert.False(svc.AddConfig(second));
                // Only the first entry exists under that name.
                Assert.Single(svc.GetAllConfigs(), c => c.Name == name);

                // Each operation on an id that does not exist reports false or null instead of
                // throwing.
                Assert.False(svc.RemoveConfig(unknown));
                Assert.False(svc.SetConfigEnabled(unknown, true));
                Assert.Null(svc.CopyConfig(unknown));
                var ghost = NewConfig(Unique("ghost"));
                ghost.Id = unknown;
                Assert.False(svc.UpdateConfig(ghost));
                Assert.Null(svc.GetConfig(unknown));
                Assert.False(svc.RemoveWASystem(new WASystem { Id = unknown }));
                Assert.False(svc.UpdateWASystem(new WASystem { Id = unknown, Name = "x" }));
                // Oracle is not a server type the service accepts.
                Assert.False(svc.GetServerSettings("Oracle", out _));
            }
            finally
            {
                svc.GetAllConfigs().Where(c => c.Name == name).ToList().ForEach(c => svc.RemoveConfig(c.Id));
                Close(svc);
            }
        }

        [Fact]
        public void WebAccessSystemsAreAddedUpdatedListedAndRemoved()
        {
            var svc = service.CreateChannel();
            // A GUID path in the URL keeps this system apart from any other registered system.
            var url = $"http://127.0.0.1:1/{Guid.NewGuid():N}";
            try
            {
                // Before the add, the URL and user pair is unknown.
                Assert.False(svc.IsWASystemAvailable(url, "farmer"));
                Assert.True(svc.AddWASystem(new WASystem { Name = "Farm A", Url = url, Username = "farmer", Password = "secret" }));
                Assert.True(svc.IsWASystemAvailable(url, "farmer"));
                var wa = svc.GetAllWASystem().Single(x => x.Url == url);
                Assert.False(string.IsNullOrEmpty(wa.Id));
                // The password reads back as given through the contract.
                Assert.Equal("secret", wa.Password);

                wa.Name = "Farm B";
                Assert.True(svc.UpdateWASystem(wa));
                Assert.Equal("Farm B", svc.GetAllWASystem().Single(x => x.Url == url).Name);

                // Removal takes the system object as read from the list, and the pair is gone
                // afterwards.
                Assert.True(svc.RemoveWASystem(wa));
                Assert.False(svc.IsWASystemAvailable(url, "farmer"));
                Assert.DoesNotContain(svc.GetAllWASystem(), x => x.Url == url);
            }
            finally
            {
                svc.GetAllWASystem().Where(x => x.Url == url).ToList().ForEach(x => svc.RemoveWASystem(x));
                Close(svc);
            }
        }

        [Fact]
        public void DatabaseServerSettingsAreSavedAndReadBack()
        {
            var svc = service.CreateChannel();
            // Reads the current settings of both server types first, so finally can put them back.
            Assert.True(svc.GetServerSettings(DBServerType.MySql.ToString(), out var mysqlBefore));
            Assert.True(svc.GetServerSettings(DBServerType.SqlServer.ToString(), out var sqlBefore));
            try
            {
                // A semicolon in the password checks that such characters come back unchanged. The
                // GUID makes the value differ from any earlier run.
                var password = "p@ss;" + Guid.NewGuid().ToString("N");
                Assert.True(svc.SaveServerSettings("MySql", new DBSetting { Hostname = "127.0.0.1", Port = "3307", Username = "exporter", Password = password }));
                Assert.True(svc.SaveServerSettings("SqlServer", new DBSetting { Hostname = "127.0.0.1", Port = "1434", Username = "sa", Password = password + "2" }));

                Assert.True(svc.GetServerSettings("MySql", out var mysql));
                // DatabaseType was not set on the DBSetting. It comes back matching the type name
                // passed to SaveServerSettings.
                Assert.Equal(("127.0.0.1", "3307", "exporter", password, DBServerType.MySql), (mysql.Hostname, mysql.Port, mysql.Username, mysql.Password, mysql.DatabaseType));
                Assert.True(svc.GetServerSettings("SqlServer", out var sql));
                Assert.Equal(("1434", "sa", password + "2", DBServerType.SqlServer), (sql.Port, sql.Username, sql.Password, sql.DatabaseType));
            }
            finally
            {
                svc.SaveServerSettings("MySql", mysqlBefore);
                svc.SaveServerSettings("SqlServer", sqlBefore);
                Close(svc);
            }
        }

        /// <summary>
        /// The client side of the duplex status contract. Refresh and Disconnect each set their own
        /// event, and any other type is ignored.
        /// </summary>
        private class Callback : IStatusMessageCallback
        {
            public readonly ManualResetEventSlim Refreshed = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Disconnected = new ManualResetEventSlim();
            public void Notify(Notification msg)
            {
                (msg.Type == NotificationType.Refresh ? Refreshed : msg.Type == NotificationType.Disconnect ? Disconnected : null)?.Set();
            }
        }

        [Fact]
        public void RegisteredClientIsToldToRefreshAfterAConfigChange()
        {
            var callback = new Callback();
            // A duplex channel whose Notify calls land in callback.
            var status = service.CreateStatusChannel(callback);
            var svc = service.CreateChannel();
            var name = Unique("notify");
            var client = Unique("client");
            try
            {
                Assert.True(svc.AddConfig(NewConfig(name)));
                var id = ByName(svc, name).Id;
                // RegisterNotification is one-way: change the config until the registration has been served
                status.RegisterNotification(client);
                var enabled = true;
                // Up to 20 rounds: wait one second for a refresh, and if none came, toggle Enabled
                // to cause another change. The loop stops at the first refresh.
                for (int i = 0; i < 20 && !callback.Refreshed.Wait(TimeSpan.FromSeconds(1)); i++)
                {
                    // Enabled alternates false, true, false… so every call is a real change.
                    Assert.True(svc.SetConfigEnabled(id, enabled = !enabled));
                }
                Assert.True(callback.Refreshed.IsSet, "no refresh notification");
                status.UnregisterNotification(client);
                // After UnregisterNotification, the client receives a Disconnect notification.
                Assert.True(callback.Disconnected.Wait(TimeSpan.FromSeconds(20)), "no disconnect after UnregisterNotification");
            }
            finally
            {
                svc.GetAllConfigs().Where(c => c.Name == name).ToList().ForEach(c => svc.RemoveConfig(c.Id));
                Close(svc);
                // Closing a duplex channel waits out its close timeout under Mono
                ((ICommunicationObject)status).Abort();
            }
        }

        [Fact]
        public void SavedChangesShowAfterARestart()
        {
            var name = Unique("restart");
            var url = $"http://127.0.0.1:1/{Guid.NewGuid():N}";
            var svc = service.CreateChannel();
            Assert.True(svc.AddConfig(NewConfig(name)));
            Assert.True(svc.AddWASystem(new WASystem { Name = "Farm R", Url = url, Username = "farmer", Password = "pw" }));
            // A MySQL server without host name is not written to config.xml; it must read back empty
            Assert.True(svc.GetServerSettings("MySql", out var mysqlBefore));
            // Overwrites the MySQL settings; finally puts back the values read just before.
            Assert.True(svc.SaveServerSettings("MySql", new DBSetting { Hostname = "" }));
            Close(svc);

            // After the restart, the configuration, the web-access system and the empty MySQL
            // settings must come back from what the service stored.
            service.Restart();

            svc = service.CreateChannel();
            try
            {
                var cfg = ByName(svc, name);
                Assert.NotNull(cfg);
                // The nested key and location lists also come back after the restart.
                Assert.Equal(("Temp", "F1"), (cfg.CsvKeyValues.Single().Name, cfg.CsvFarmLocation.Single().Id));
                Assert.True(svc.IsWASystemAvailable(url, "farmer"));
                Assert.True(svc.GetServerSettings("MySql", out var mysql));
                Assert.True(string.IsNullOrEmpty(mysql.Hostname));
            }
            finally
            {
                // Puts back the MySQL settings and removes the added entries, also when an
                // assertion failed.
                svc.SaveServerSettings("MySql", mysqlBefore);
                svc.GetAllConfigs().Where(c => c.Name == name).ToList().ForEach(c => svc.RemoveConfig(c.Id));
                svc.GetAllWASystem().Where(x => x.Url == url).ToList().ForEach(x => svc.RemoveWASystem(x));
                Close(svc);
            }
        }
    }
}
