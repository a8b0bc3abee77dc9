/*
 * Base type that builds a relative URL with a query string asking for a keyvalue's history between
 * two times, capped at a number of samples. ForWA2 takes a history path from the caller, and
 * ForWA1 fixes the path to wa/1/keyvalues. Callers set Start, End and MaxSamples, then call
 * ToString, which runs the virtual GenerateQuery. Subclasses change the parameter names and add
 * their own parameters.
 */
using System;
using System.Text;

namespace ObbeTix.Tools.QueryFilters
{
    public abstract class IKeyvalueHistoryQueryFilter
    {
        public static IKeyvalueHistoryQueryFilter ForWA2(string histUri)
        {
            return new KeyvalueHistoryQueryWA2Filter(histUri);
        }

        public static IKeyvalueHistoryQueryFilter ForWA1()
        {
            return new KeyvalueHistoryQueryWA1Filter("wa/1/keyvalues");
        }

        public DateTimeOffset? Start { get; set; }

        public DateTimeOffset? End { get; set; }

        public int MaxSamples { get; set; } = 100;

        public string Path { get; protected set; }

        public bool HasValue { get; set; } = true;

        public bool WithColor { get; set; }

        protected string StartQuery { get; set; } = "historystart";

        protected string EndQuery { get; set; } = "historyend";

        protected string MaxSamplesQuery { get; set; } = "historysamples";

        public override string ToString()
        {
            return GenerateQuery();
        }

        /// <summary>
        /// MaxSamples is made positive and zero becomes 1, so -50 asks for 50 samples and 0 asks
        /// for 1.
        /// </summary>
        protected virtual string GenerateQuery()
        {
            int max = Math.Abs(MaxSamples);
            if (max == 0)
                max = 1;

            DateTimeOffset start;
            DateTimeOffset end;
            if (!Start.HasValue && !End.HasValue)
            {
                // neither have been set, use 24 hours from midnight
                DateTimeOffset rightNow = DateTimeOffset.Now;
                // Takes today's local calendar date but uses a zero offset, so the window runs
                // from 00:00:00 to 23:59:59 UTC on that date.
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
                // Here the missing bound is fixed at seven days from the bound that was given.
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
            // Path comes first as {6}. The zzz offset has a literal '+' east of UTC, which a query
            // string reads as a space, so '+01:00' is sent as '%2B01:00'. Negative offsets pass
            // through unchanged.
            query.AppendFormat("{6}?{0}={1}&{2}={3}&{4}={5}",
                StartQuery,
                start.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                EndQuery,
                end.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                MaxSamplesQuery,
                max,
                Path);

            return query.ToString();
        }

        /// <summary>
        /// Reports 2 unless overridden; the WA1 subclass returns 1.
        /// </summary>
        public virtual int Version { get; } = 2;
    }
}
