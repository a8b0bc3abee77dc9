/*
 * Checks the extension methods and query filters behind the export client: that string encryption
 * round-trips, that text-to-int parsing signals failure with -1, that JSON integers too large for
 * an int survive conversion, and that keyvalue and history filters build their query strings,
 * including parameter order, repeated keys, escaping and the derived time window.
 */
using System;
using System.Linq;
using ExportService.Contract;
using Newtonsoft.Json.Linq;
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools2;
using Xunit;

namespace Export.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void EncryptDecryptRoundTrip()
        {
            var secret = "pa55;word";
            var crypted = secret.Encrypt();
            Assert.NotEqual(secret, crypted);
            Assert.Equal(secret, crypted.Decrypt());
            // The empty string is the one input expected to come back from Encrypt unchanged.
            Assert.Equal(string.Empty, string.Empty.Encrypt());
        }

        [Fact]
        public void AsIntGivesMinusOneForTextThatIsNoNumber()
        {
            // -1 is the failure value for both non-numeric text and null, so a real 0 is still
            // told apart.
            Assert.Equal(-1, "abc".AsInt());
            Assert.Equal(-1, ((string)null).AsInt());
            Assert.Equal(0, "0".AsInt());
        }

        [Fact]
        public void ToNetObjectKeepsLargeIntegers()
        {
            // 1700000000000 is above int.MaxValue (2,147,483,647), and Assert.Equal compares the
            // boxed objects, so the result must be a long with this value.
            Assert.Equal(1700000000000L, JToken.Parse("1700000000000").ToNetObject());
        }

        [Fact]
        public void KeyvalueQueryFilterRepeatsParametersAndJoinsGroups()
        {
            var filter = KeyvalueQueryFilter.ForWA2();
            // With no entries set, the filter writes nothing at all, not even the '?'.
            Assert.Equal(string.Empty, filter.ToString());
            filter.Locations.Add("F.h1");
            filter.Locations.Add("F.h2");
            filter.Name.Add("Temp");
            filter.HasValue = true;
            // Each list entry becomes its own repeated parameter, Locations go out as relatedto,
            // and the bool is written in its .NET form "True".
            Assert.Equal("?relatedto=F.h1&relatedto=F.h2&name=Temp&hasvalue=True", filter.ToString());

            var wa1 = KeyvalueQueryFilter.ForWA1();
            wa1.Category.Add("Climate");
            wa1.Name.Add("Feed & Water");
            // Values are form-encoded: the spaces become '+' and the '&' becomes %26, so it is not
            // read as a parameter separator.
            Assert.Equal("?category=Climate&name=Feed+%26+Water", wa1.ToString());
        }

        [Fact]
        public void HistoryFiltersBuildTheTimeWindow()
        {
            var start = new DateTimeOffset(2024, 1, 15, 0, 0, 0, TimeSpan.FromHours(1));
            var wa2 = IKeyvalueHistoryQueryFilter.ForWA2("wa/2/history/1");
            wa2.Start = start;
            wa2.MaxSamples = 0;
            // End is unset, so it becomes Start plus seven days. A MaxSamples of 0 is written as
            // max=1, and the '+' of the offset is escaped as %2B.
            Assert.Equal("wa/2/history/1?start=2024-01-15T00:00:00%2B01:00&end=2024-01-22T00:00:00%2B01:00&max=1&hasvalue=True",
                wa2.ToString());

            var wa1 = new KeyvalueHistoryQueryWA1Filter("wa/1/keyvalues") { Location = "F", Category = "C", Name = "N", End = start, MaxSamples = -5 };
            // Here only End is set, so historystart comes out as End minus seven days, and a
            // MaxSamples of -5 is written as 5.
            Assert.Equal("wa/1/keyvalues?location=F&category=C&name=N&historystart=2024-01-08T00:00:00%2B01:00&historyend=2024-01-15T00:00:00%2B01:00&historysamples=5",
                wa1.ToString());

            wa1.Category = "Feed & Water";
            wa1.Name = "A+B#1";
            // '+' and '#' are escaped to %2B and %23, so the server does not read them as a space
            // or as the start of a fragment.
            Assert.StartsWith("wa/1/keyvalues?location=F&category=Feed+%26+Water&name=A%2BB%231&", wa1.ToString());
        }

        [Fact]
        public void WALocationsCompareByValue()
        {
            var a = new WALocation { Id = "F.h1", Name = "House 1", Type = LocationType.House };
            var b = new WALocation { Id = "F.h1", Name = "House 1", Type = LocationType.House };
            // Distinct relies on Equals and GetHashCode, so these two separately built locations
            // collapse to one only if WALocation compares them by value.
            Assert.Single(new[] { a, b }.Distinct());
        }
    }
}
