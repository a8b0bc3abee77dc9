/*
 * Drives the desktop client's generated WCF proxies, ExportV3ServicesClient and the duplex
 * StatusMessageClient, against the service that ExportServiceFixture starts. Each proxy is built
 * with the net.tcp binding read from the client assembly's .config file and with the fixture's
 * address. The fixture is shared by the whole "service" collection, so configurations and
 * WebAccess systems outlive a test. For that reason each test names what it adds with a fresh
 * GUID, removes it again in a finally block and aborts its proxy. The last three tests leave the
 * service aside and call the client's MySQLDB connection test and its KeyvalueTemplates reading
 * and writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Transactions;
using Export.DataAccess;
using Export.ExportSvc;
using Export.Model;
using ExportService.Contract;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// The desktop client's (002) own WCF proxies against the started service, called as the client
    /// calls them, with the bindings of its App.config on the fixture's run-time ports.
    /// </summary>
    [Collection("service")]
    public class ClientProxyTests
    {
        /// <summary>
        /// Injected by xUnit from the "service" collection. One instance serves every test of the
        /// collection, which is why nothing here assumes an empty service.
        /// </summary>
        private readonly ExportServiceFixture service;

        public ClientProxyTests(ExportServiceFixture service)
        {
            this.service = service;
        }

        // The netTcpBinding section of Export/App.config (Export.exe.config) by the endpoint's binding name:
        // Mono cannot look the endpoint up by name in an assembly of WPF types.
        private static NetTcpBinding ClientBinding(string name)
        {
            // The client assembly's location plus ".config" names the configuration file next to
            // it. OpenMappedExeConfiguration then reads that file rather than the test host's own.
            var file = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = typeof(ExportV3ServicesClient).Assembly.Location + ".config" };
            var group = ServiceModelSectionGroup.GetSectionGroup(System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(file, System.Configuration.ConfigurationUserLevel.None));
            var binding = new NetTcpBinding();
            // ApplyConfiguration copies the named binding's settings onto a fresh NetTcpBinding,
            // so the proxy talks with the client's limits rather than the defaults. These settings
            // include the MaxReceivedMessageSize that the large-reply test checks.
            group.Bindings.NetTcpBinding.Bindings[name].ApplyConfiguration(binding);
            return binding;
        }

        /// <summary>
        /// Each call gives a new proxy on the fixture's run-time export address; the calling test
        /// owns it and aborts it when done.
        /// </summary>
        private ExportV3ServicesClient NewClient() => ExportServiceFixture.Opened(() => new ExportV3ServicesClient(ClientBinding("ExportV3Services"), service.ExportAddress));

        /// <summary>
        /// SchedulerType None keeps the service from running the configuration on its own. One key
        /// value and one farm location make a small configuration, and no run is started from it in
        /// these tests.
        /// </summary>
        private static Configuration NewConfig(string name) => new Configuration
        {
            Name = name,
            WAUrl = "http://127.0.0.1:1/",
            Username = "user",
            TimeZoneId = "UTC",
            SchedulerType = ScheduleType.None,
            RecordType = DestinationType.MySQL,
            DatabaseName = "client_test",
            CsvKeyValues = { new ExportService.Contract.KeyInfo { Name = "Temp", Category = "Climate" } },
            CsvFarmLocation = { new WALocation { Id = "F1", Name = "Farm", Type = LocationType.Farm } }
        };

        /// <summary>
        /// ToList takes the matches before any removal. RemoveConfig is then called once per
        /// configuration of that name, or not at all if the test already removed it.
        /// </summary>
        private static void RemoveByName(ExportV3ServicesClient client, string name) =>
            client.GetAllConfigs().Where(c => c.Name == name).ToList().ForEach(c => client.RemoveConfig(c.Id));

        [Fact]
        public void ClientAddsListsEnablesAndRemovesAConfiguration()
        {
            var client = NewClient();
            // The N format gives 32 hex digits without hyphens, so the name cannot meet a
            // configuration left by another test or run.
            var name = $"client-{Guid.NewGuid():N}";
            try
            {
                // App.CheckConnectionToService opens the client (NewClient), the watchdog calls GetVersion
                Assert.True(client.GetVersion() > 0);
                // ConfigurationRepository.AddConfig / GetConfigs
                Assert.True(client.AddConfig(NewConfig(name)));
                var added = client.GetAllConfigs().Single(c => c.Name == name);
                Assert.Equal((DestinationType.MySQL, "client_test", "Temp"), (added.RecordType, added.DatabaseName, added.CsvKeyValues.Single().Name));
                // MainWindowViewModel passes the config's Id where the contract says configname
                Assert.True(client.SetConfigEnabled(added.Id, false));
                Assert.False(client.GetAllConfigs().Single(c => c.Name == name).Enabled);
                Assert.True(client.RemoveConfig(added.Id));
                Assert.DoesNotContain(client.GetAllConfigs(), c => c.Name == name);
            }
            finally
            {
                // Runs on success too. By then RemoveConfig has already removed the configuration
                // and nothing matches, so the call only matters when an assertion failed earlier.
                RemoveByName(client, name);
                client.Abort();
            }
        }

        [Fact]
        public void ClientListsConfigurationsLargerThanTheDefaultMessageSize()
        {
            // Eight configurations of 150 key values and 40 locations: about 80 KB in one GetAllConfigs reply
            var prefix = $"client-large-{Guid.NewGuid():N}-";
            var client = NewClient();
            var binding = (NetTcpBinding)client.Endpoint.Binding;
            try
            {
                for (int i = 0; i < 8; i++)
                {
                    var config = NewConfig(prefix + i);
                    // Adding 149 to NewConfig's one key value gives the 150 of the comment above;
                    // the 39 locations below likewise make 40.
                    config.CsvKeyValues.AddRange(Enumerable.Range(0, 149).Select(k => new ExportService.Contract.KeyInfo { Name = $"Keyvalue {k}", Category = "Climate" }));
                    config.CsvFarmLocation.AddRange(Enumerable.Range(0, 39).Select(l => new WALocation { Id = $"F1/{l}", Name = $"House {l}", Type = LocationType.House }));
                    Assert.True(client.AddConfig(config));
                }
                var configs = client.GetAllConfigs();
                Assert.Equal(8, configs.Count(c => c.Name.StartsWith(prefix)));
                // Mono's net.tcp transport reads a reply of any size; .NET's refuses one larger than the
                // binding's MaxReceivedMessageSize: measure the reply as the binding's encoder writes it.
                var encoder = binding.CreateBindingElements().Find<MessageEncodingBindingElement>().CreateMessageEncoderFactory().Encoder;
                var reply = new MemoryStream();
                // Rebuilds a message from the list that came back and writes it with the same
                // encoder into memory. Its length then stands for the size of the GetAllConfigs
                // reply.
                encoder.WriteMessage(Message.CreateMessage(encoder.MessageVersion, "GetAllConfigsResponse", configs), reply);
                // 64 * 1024 = 65536 bytes is NetTcpBinding's default MaxReceivedMessageSize.
                // Passing this assert shows the reply is too large for a binding left at its
                // default.
                Assert.True(reply.Length > 64 * 1024, $"the reply is only {reply.Length} bytes");
                // The reply must also fit the limit the client's App.config sets.
                Assert.True(reply.Length <= binding.MaxReceivedMessageSize, $"App.config admits {binding.MaxReceivedMessageSize} bytes, the reply is {reply.Length}");
            }
            finally
            {
                client.Abort();
                // The proxy was aborted first, so cleanup goes through a fresh channel from the
                // fixture.
                var channel = service.CreateChannel();
                channel.GetAllConfigs().Where(c => c.Name.StartsWith(prefix)).ToList().ForEach(c => channel.RemoveConfig(c.Id));
                ((ICommunicationObject)channel).Abort();
            }
        }

        [Fact]
        public void ClientReadsServerSettingsWithTheTypeNamesItSends()
        {
            var client = NewClient();
            try
            {
                // MySqlSettings.Sync / SQLServerSettings.Sync: the sync call with DBServerType.ToString()
                Assert.True(client.GetServerSettings(out var mysql, DBServerType.MySql.ToString()));
                Assert.Equal(DBServerType.MySql, mysql.DatabaseType);
                Assert.True(client.GetServerSettings(out var sql, DBServerType.SqlServer.ToString()));
                Assert.Equal(DBServerType.SqlServer, sql.DatabaseType);
            }
            finally
            {
                client.Abort();
            }
        }

        [Fact]
        public void ClientAddsAWebAccessSystemWithItsPasswordEncrypted()
        {
            var client = NewClient();
            var url = $"http://127.0.0.1:1/{Guid.NewGuid():N}";
            try
            {
                // WAccessRepository.AddWAccess / SyncAndRefresh: the password travels encrypted
                Assert.True(client.AddWASystem(WAccessRepository.Convert(new WAccess { AccessName = "Farm", WAUrl = url, Username = "farmer", Password = "secret" })));
                var listed = client.GetAllWASystem().Single(x => x.Url == url);
                Assert.NotEqual("secret", listed.Password);
                // Converting the listed system back decrypts the password, so the round trip must
                // return the plain "secret".
                var wa = WAccessRepository.Convert(listed);
                Assert.Equal(("Farm", "farmer", "secret"), (wa.AccessName, wa.Username, wa.Password));
                Assert.True(client.RemoveWASystem(WAccessRepository.Convert(wa)));
            }
            finally
            {
                // Removes every system with this test's unique URL, whatever state the test
                // stopped in.
                client.GetAllWASystem().Where(x => x.Url == url).ToList().ForEach(x => client.RemoveWASystem(x));
                client.Abort();
            }
        }

        /// <summary>The callback object as MainWindowViewModel implements it.</summary>
        private class Callback : ExportSvc.IStatusMessageCallback
        {
            /// <summary>
            /// Each event is set on the first Refresh or Disconnect notification. A
            /// ManualResetEventSlim stays set, so a wait that starts after the notification still
            /// returns at once.
            /// </summary>
            public readonly ManualResetEventSlim Refreshed = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Disconnected = new ManualResetEventSlim();

            public void Notify(Notification msg)
            {
                (msg.Type == NotificationType.Refresh ? Refreshed : msg.Type == NotificationType.Disconnect ? Disconnected : null)?.Set();
            }

            public IAsyncResult BeginNotify(Notification msg, AsyncCallback callback, object asyncState)
            {
                // The asynchronous form runs Notify through the delegate's BeginInvoke on a
                // thread-pool thread and returns its IAsyncResult.
                Action<Notification> invoker = m => Notify(m);
                return invoker.BeginInvoke(msg, callback, asyncState);
            }

            public void EndNotify(IAsyncResult result)
            {
            }
        }

        [Fact]
        public void StatusMessageClientIsToldToRefreshAndToDisconnectWhenTheServiceStops()
        {
            var callback = new Callback();
            // MainWindowViewModel.CheckConnectionToMsgService
            var status = ExportServiceFixture.Opened(() => new StatusMessageClient(new InstanceContext(callback), ClientBinding("StatusMessage"), service.StatusAddress));
            var client = NewClient();
            var name = $"client-notify-{Guid.NewGuid():N}";
            try
            {
                // Registers under a random name of its own, apart from the configuration's name.
                status.RegisterNotification($"client-{Guid.NewGuid():N}");
                Assert.True(client.AddConfig(NewConfig(name)));
                var id = client.GetAllConfigs().Single(c => c.Name == name).Id;
                // RegisterNotification is one-way: change the config until the registration has been served
                var enabled = true;
                // Runs up to 20 rounds of one second each. Every round flips Enabled (false, then
                // true, and so on) so that each SetConfigEnabled is a real change. The loop stops
                // as soon as a Refresh has set the event.
                for (int i = 0; i < 20 && !callback.Refreshed.Wait(TimeSpan.FromSeconds(1)); i++)
                {
                    Assert.True(client.SetConfigEnabled(id, enabled = !enabled));
                }
                Assert.True(callback.Refreshed.IsSet, "no refresh notification");

                // A stopping service tells its clients to disconnect (Notify then aborts both proxies)
                service.Restart();
                // Waits up to 20 seconds for the Disconnect notification that the restart should
                // bring.
                Assert.True(callback.Disconnected.Wait(TimeSpan.FromSeconds(20)), "no disconnect when the service stopped");
            }
            finally
            {
                // The old proxy belongs to the stopped service. Cleanup therefore aborts it and
                // removes the configuration through a new proxy on the restarted service.
                client.Abort();
                client = NewClient();
                RemoveByName(client, name);
                client.Abort();
                // Closing a duplex channel waits out its close timeout under Mono
                status.Abort();
            }
        }

        [Fact]
        public void MySqlConnectionTestSucceedsAndReportsAWrongPassword()
        {
            // The settings dialog sets every property; the constructor reads defaults from App (WPF, absent under Mono)
            var db = (MySQLDB)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MySQLDB));
            // GetUninitializedObject skipped the constructor, so every field not set here keeps
            // its default of null or zero.
            db.Hostname = "127.0.0.1";
            db.Port = 3306;
            db.Username = "export";
            db.Password = "export";
            // Mono's WCF client leaves a transaction current on a thread that made a call, and
            // MySql.Data would enlist in it; the client's dialog thread has none.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                Assert.True(db.TestConnection(out var msg), msg);
                // A working login yields a message starting "Connection OK.". The wrong password
                // below must give false and a message containing the server's "Access denied".
                Assert.StartsWith("Connection OK.", msg);

                db.Password = "wrong";
                Assert.False(db.TestConnection(out msg));
                Assert.Contains("Access denied", msg);
            }
        }

        [Fact]
        public void KeyvalueTemplatesAreReadFromTheDataFolder()
        {
            // The client's data folder under the test host (product "testhost")
            var file = Path.Combine(ServiceInfo.DataFolderPath, "setting", "filteredkeyvalues.xml");
            // Keeps any file already there, so the finally block can put it back instead of
            // deleting it.
            var before = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Two template configurations, Broiler with two key infos and Air with one, plus a
            // perday section holding DayNumber.
            File.WriteAllText(file, "<configs><config configname=\"Broiler\"><keyinfo name=\"Temp\" category=\"Climate\" />"
                + "<keyinfo name=\"Weight\" category=\"Animal\" /></config><config configname=\"Air\"><keyinfo name=\"CO2\" category=\"Climate\" /></config>"
                + "<perday><keyinfo name=\"DayNumber\" category=\"LocationCategory\" /></perday></configs>");
            try
            {
                var templates = new KeyvalueTemplates();
                templates.Load();
                // Templates lists the configuration names in file order; the perday section adds
                // no template.
                Assert.Equal(new[] { "Broiler", "Air" }, templates.Templates);
                Assert.Equal(new[] { "Temp/Climate", "Weight/Animal" }, templates.GetKeyinfos("Broiler").Select(k => k.Name + "/" + k.Category));
                // All key infos are those of the templates, in file order; DayNumber from perday
                // is not among them.
                Assert.Equal(new[] { "Temp", "Weight", "CO2" }, templates.GetAllKeyinfos().Select(k => k.Name));
            }
            finally
            {
                // Deletes the written file when none existed before, or else restores the earlier
                // contents.
                if (before == null) File.Delete(file); else File.WriteAllText(file, before);
            }
        }

        [Fact]
        public void SavedKeyvalueTemplateLoadsBack()
        {
            var selected = new List<Model.KeyInfo> { new Model.KeyInfo { Name = "Temp", Category = "Climate" }, new Model.KeyInfo { Name = "Weight", Category = "Animal" } };
            var stream = new MemoryStream();
            KeyvalueTemplates.SaveAsTemplate(stream, selected);
            var loaded = new List<Model.KeyInfo>();
            // ToArray copies the saved bytes into a new stream at position zero, so loading reads
            // the template from its beginning.
            KeyvalueTemplates.LoadFromTemplate(new MemoryStream(stream.ToArray()), loaded);
            Assert.Equal(selected.Select(k => (k.Name, k.Category)), loaded.Select(k => (k.Name, k.Category)));
        }
    }
}
