/*
 * Builds the WA1 history query, where the keyvalue is chosen by location, category and name
 * parameters on the fixed wa/1/keyvalues path. It repeats the base rules for the sample cap and
 * for the default, seven-day and explicit time windows. It writes the three selectors before the
 * time and sample parameters. HasValue and WithColor are not written into this query.
 */
using System;
using System.Net;
using System.Text;

namespace ObbeTix.Tools.QueryFilters
{
    public class KeyvalueHistoryQueryWA1Filter : IKeyvalueHistoryQueryFilter
    {
        /// <summary>
        /// Overrides the base default of 2.
        /// </summary>
        public override int Version
        {
            get
            {
                return 1;
            }
        }

        public string Location { get; set; }

        public string Category { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The three parameter names set here equal the base defaults, so only Path changes the
        /// output.
        /// </summary>
        public KeyvalueHistoryQueryWA1Filter(string path)
        {
            Path = path;
            StartQuery = "historystart";
            EndQuery = "historyend";
            MaxSamplesQuery = "historysamples";
        }

        protected override string GenerateQuery()
        {
            // Same clamp as the base: the absolute value, with 0 raised to 1.
            int max = Math.Abs(MaxSamples);
            if (max == 0)
                max = 1;

            DateTimeOffset start;
            DateTimeOffset end;
            if (!Start.HasValue && !End.HasValue)
            {
                // neither have been set, use 24 hours from midnight
                DateTimeOffset rightNow = DateTimeOffset.Now;
                // Midnight of today's local date at a zero offset, ending one second before the
                // next midnight.
                start = new DateTimeOffset(rightNow.Year,
                    rightNow.Month,
                    rightNow.Day,
                    0,
                    0,
                    0,
                    TimeSpan.Zero);

                end = start.AddDays(1).AddSeconds(-1);
            }
            else if (!Start.HasValue && End.HasValue)
            {
                // from n days back to end
                end = End.Value;
                start = end.AddDays(-7);
            }
            else if (Start.HasValue && !End.HasValue)
            {
                // from start to n days ahead
                start = Start.Value;
                end = start.AddDays(7);
            }
            else
            {
                // both are set
                start = Start.Value;
                end = End.Value;
            }

            var query = new StringBuilder();
            // Location, Category and Name go in URL-encoded, and a null gives an empty
            // value, e.g. wa/1/keyvalues?location=&category=...&historysamples=100.
            query.AppendFormat("{0}?location={1}&category={2}&name={3}&{4}={5}&{6}={7}&{8}={9}",
                Path,
                WebUtility.UrlEncode(Location),
                WebUtility.UrlEncode(Category),
                WebUtility.UrlEncode(Name),
                StartQuery,
                start.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                EndQuery,
                end.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                MaxSamplesQuery,
                max);

            return query.ToString();
        }
    }
}
