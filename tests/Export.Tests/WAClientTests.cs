/*
 * Runs WAClient against a WebAccess stub that WebAccessStubFixture starts once for the whole class
 * and serves from its farm.json. Each test builds its own client, either directly or through
 * NewClient, which logs in as the fixture's user, and disposes it at the end, so no client state
 * is shared between tests. The tests cover connection and login failures, the conversion of
 * location ids from dotted query form to slash paths, applications, batches, keyinfos, keyvalue
 * filtering, and history cut to a time range and thinned. The expected counts, ids and values all
 * come from farm.json.
 */
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using Xunit;

namespace Export.Tests
{
    /// <summary>006's WAClient against the running WebAccess stand-in and its farm.json.</summary>
    public class WAClientTests : IClassFixture<WebAccessStubFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once per class and passes the same instance to each test's
        /// constructor.
        /// </summary>
        readonly WebAccessStubFixture wa;

        public WAClientTests(WebAccessStubFixture wa)
        {
            this.wa = wa;
        }

        [Fact]
        public async Task QueryInfoReadsVersionAndFarmNameAsAdminWithoutPassword()
        {
            using (var client = new WAClient { WAVersion = 1 })
            {
                // The test expects the client to accept a bare "localhost:port" with no scheme and
                // no trailing slash.
                client.SetBaseAddress(wa.Url.Replace("http://", string.Empty).TrimEnd('/'));
                Assert.True(await client.TestConnectionAsync());
                // This logs in as admin with an empty password.
                client.SetAuth("admin", new SecureString());

                Assert.True(await client.QueryInfoAsync());
                // QueryInfoAsync replaces the WAVersion of 1 set above with the version the server
                // reports.
                Assert.Equal(2, client.WAVersion);
                Assert.Equal(wa.FarmName, client.FarmName);
            }
        }

        [Fact]
        public async Task UnreachableHostGivesFalseWithConnectFailure()
        {
            using (var client = new WAClient())
            {
                // FreePort returns a port that nothing listens on, so the connection is refused
                // and the client records ConnectFailure.
                client.SetBaseAddress($"http://localhost:{ExportServiceFixture.FreePort()}/");
                Assert.False(await client.TestConnectionAsync());
                Assert.Equal(WebExceptionStatus.ConnectFailure, client.LastExceptionCode);
                // After the failure, the later calls return false or null and do not throw.
                Assert.False(await client.QueryInfoAsync());
                Assert.Null(await client.GetLocationsAsync());
            }
        }

        [Fact]
        public async Task WrongPasswordFailsWithUnauthorized()
        {
            using (var client = wa.NewClient(wa.User, "wrong"))
            {
                Assert.False(await client.QueryInfoAsync());
                // LastStatusCode keeps the 401 from the failing call.
                Assert.Equal(HttpStatusCode.Unauthorized, client.LastStatusCode);
                Assert.Null(await client.GetLocationsAsync());
                Assert.Equal(HttpStatusCode.Unauthorized, client.LastStatusCode);
            }
        }

        [Fact]
        public async Task LocationsGetConvertedIdsAndKeepTheQueryIds()
        {
            using (var client = wa.NewClient())
            {
                var locations = await client.GetLocationsAsync();

                // Ids are converted from the dotted query form to slash paths with numbers, e.g.
                // the section farm1.h1.s1 becomes farm1/1/1. The list comes in the order farm,
                // house 1, its section, house 2.
                Assert.Equal(new[] { "farm1", "farm1/1", "farm1/1/1", "farm1/2" }, locations.Select(l => l.Id));
                var farm = locations[0];
                Assert.Equal(("Farm", null, wa.FarmName), (farm.Type, farm.Parent, farm.Name));
                // Children keep the dotted query ids, unlike Id.
                Assert.Equal(new[] { "farm1.h1", "farm1.h2" }, farm.Children);
                var section = locations.Single(l => l.Type == "Section");
                // Parent is in the converted form, and ParentIdForWAQuery keeps the original id.
                Assert.Equal(("farm1.h1.s1", "farm1/1", "farm1.h1", wa.FarmId), (section.IdForWAQuery, section.Parent, section.ParentIdForWAQuery, section.Farm));
            }
        }

        [Fact]
        public async Task ApplicationsAndBatchesNameConvertedLocations()
        {
            using (var client = wa.NewClient())
            {
                var application = Assert.Single(await client.GetApplicationsAsync());
                Assert.Equal(("Broiler", wa.FarmId), (application.Type, application.Origin));
                Assert.Equal(new[] { "farm1/1", "farm1/2" }, application.Locations);
                // Each application carries both forms of its locations: converted in Locations and
                // dotted in LocationsForWAQuery.
                Assert.Equal(new[] { "farm1.h1", "farm1.h2" }, application.LocationsForWAQuery);

                Assert.Equal(4, (await client.GetBatchesAsync()).Count);
                // The dotted location id limits the result to that house's batches, two of the
                // four in total.
                var batches = await client.GetBatchesAsync("farm1.h2");
                Assert.Equal(new[] { "b3", "b4" }, batches.Select(b => b.Id));
                Assert.All(batches, b => Assert.Equal(("farm1/2", "farm1.h2"), (b.Location, b.RelatedtoIdForWAQuery)));
                Assert.Equal(("BatchAnimalsArrived", 15), (batches[0].State, batches[0].DayNo));
                Assert.Null(batches[0].EndTime);
                // AnimalArrival is a string, and the stub puts the arrival 15 days before local
                // midnight today, which matches DayNo 15.
                Assert.Equal(DateTime.Today.AddDays(-15), DateTimeOffset.Parse(batches[0].AnimalArrival).LocalDateTime);
            }
        }

        [Fact]
        public async Task KeyinfosCarryDisplayAndLine()
        {
            using (var client = wa.NewClient())
            {
                var keyinfos = await client.GetKeyinfosAsync();

                Assert.Equal(5, keyinfos.Count);
                // A keyinfo's Id is Category/Name.
                var temperature = keyinfos.Single(k => k.Id == "Climate/InsideTemperature");
                Assert.Equal(("Climate", "InsideTemperature", "Inside temperature", "Temperature"),
                    (temperature.Category, temperature.Name, temperature.DisplayName, temperature.DisplayGroup));
                Assert.Equal(("Actual", "Double", "#FF0000", "Solid", "Line"),
                    (temperature.Type, temperature.ValueType, temperature.LineColor, temperature.LineDraw, temperature.LineType));
            }
        }

        [Fact]
        public async Task KeyvaluesFollowLocationCategoryNameAndHasValueFilters()
        {
            using (var client = wa.NewClient())
            {
                Assert.Equal(11, (await client.GetKeyvaluesAsync()).Count);

                var filter = KeyvalueQueryFilter.ForWA2();
                filter.Locations.Add("farm1.h1");
                filter.Locations.Add("farm1.h1.s1");
                filter.Category.Add("Climate");
                filter.HasValue = true;
                var climate = await client.GetKeyvaluesAsync(filter);
                // Both the house and its section are asked for. HasValue true drops the section's
                // humidity, which has no value, and the results come back with converted
                // locations.
                Assert.Equal(new[] { "farm1/1 Climate/InsideTemperature", "farm1/1 Climate/Humidity", "farm1/1/1 Climate/InsideTemperature" },
                    climate.Select(k => $"{k.Location} {k.Category}/{k.Name}"));
                var humidity = climate[1];
                Assert.Equal(("farm1.h1", "%", 0), (humidity.RelatedtoIdForWAQuery, humidity.ActualUnit, humidity.ActualPrecision));
                // ActualDisplay is the value, a space, and then the unit.
                Assert.Equal($"{humidity.ActualValue} %", humidity.ActualDisplay);
                Assert.True(humidity.Timestamp > DateTimeOffset.Now.AddHours(-2));
                Assert.True(humidity.SupportsHistorical);

                filter.Name.Add("Humidity");
                filter.Name.Add("FeedPerAnimal");
                // Several names and several categories widen the match within their group, while
                // location, category and name still narrow the result together.
                filter.Category.Add("BroilerProdCategory");
                filter.HasValue = false;
                var named = await client.GetKeyvaluesAsync(filter);
                // With HasValue false, the section's humidity, which has no value, comes back as
                // well. A keyvalue's Id is location.category.name in dotted form.
                Assert.Equal(new[] { "farm1.h1.Climate.Humidity", "farm1.h1.BroilerProdCategory.FeedPerAnimal", "farm1.h1.s1.Climate.Humidity" }, named.Select(k => k.Id));
                Assert.Null(named[2].ActualValue);
                Assert.False(named[2].SupportsHistorical);
            }
        }

        [Fact]
        public async Task KeyvalueHistoryIsCutToTheRangeAndThinned()
        {
            using (var client = wa.NewClient())
            {
                var filter = KeyvalueQueryFilter.ForWA2();
                filter.Locations.Add("farm1.h1");
                filter.Name.Add("WaterPerAnimal");
                var keyvalue = Assert.Single(await client.GetKeyvaluesAsync(filter));

                // one sample a day at 00:00 UTC, rising by 12 ml a day
                var today = new DateTimeOffset(DateTime.UtcNow.Date, TimeSpan.Zero);
                var query = keyvalue.GetHistoricalQuery(false);
                query.Start = today.AddDays(-5);
                query.End = DateTimeOffset.UtcNow;
                var history = await client.GetKeyvaluesHistoryAsync(query);
                Assert.Equal(("farm1/1", "BroilerProdCategory", "WaterPerAnimal", "ml"), (history.Relatedto, history.Category, history.Name, history.Unit));
                // The range from today-5 to now holds six daily samples at days -5 through 0, with
                // both ends included.
                Assert.Equal(Enumerable.Range(-5, 6).Select(d => today.AddDays(d)), history.Timestamps);
                // The difference between each pair of neighbouring values is 12, five differences
                // from six samples.
                Assert.Equal(Enumerable.Range(1, 5).Select(_ => 12.0), history.Values.Zip(history.Values.Skip(1), (a, b) => b - a));
                Assert.Equal(keyvalue.ActualValue, Convert.ToInt64(history.Values.Last()));
                // Colors stay null while WithColor is not set.
                Assert.Null(history.Colors);

                query.MaxSamples = 4;
                query.WithColor = true;
                history = await client.GetKeyvaluesHistoryAsync(query);
                // With six samples and MaxSamples 4, the first and last are kept along with days
                // -3 and -2.
                Assert.Equal(new[] { -5, -3, -2, 0 }.Select(d => today.AddDays(d)), history.Timestamps);
                Assert.Equal(4, history.Colors.Count);

                query.MaxSamples = 1;
                query.Start = today.AddDays(-3);
                query.End = today.AddDays(-2).AddSeconds(-1);
                // End is one second before day -2, so only the day -3 sample lies in the range.
                Assert.Equal(new[] { today.AddDays(-3) }, (await client.GetKeyvaluesHistoryAsync(query)).Timestamps);

                // A history path for an unknown location yields null rather than an exception.
                Assert.Null(await client.GetKeyvaluesHistoryAsync(IKeyvalueHistoryQueryFilter.ForWA2("wa/2/keyvalues/locations/unknown/history")));
            }
        }
    }
}
