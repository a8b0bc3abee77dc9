/*
 * Builds the WA2 history query, where the keyvalue is named by the history path given to the
 * constructor. Only the time window, sample cap and two flags are added as parameters. The time
 * and sample rules match the base class, with start, end and max used in place of the WA1 names.
 */
using System;
using System.Text;

namespace ObbeTix.Tools.QueryFilters
{
    public class KeyvalueHistoryQueryWA2Filter : IKeyvalueHistoryQueryFilter
    {
        public KeyvalueHistoryQueryWA2Filter(string path)
        {
            Path = path;
            StartQuery = "start";
            EndQuery = "end";
            MaxSamplesQuery = "max";
        }

        protected override string GenerateQuery()
        {
            // no location, category and name in WA2 - use URI

            int max = Math.Abs(MaxSamples);
            // A negative cap is flipped to positive and 0 becomes 1.
            if (max == 0)
                max = 1;

            DateTimeOffset start;
            DateTimeOffset end;
            if (!Start.HasValue && !End.HasValue)
            {
                // neither have been set, use 24 hours from midnight
                DateTimeOffset rightNow = DateTimeOffset.Now;
                // Midnight of today's local date at UTC offset zero.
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
            query.AppendFormat("{6}?{0}={1}&{2}={3}&{4}={5}",
                StartQuery,
                start.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                EndQuery,
                end.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz").Replace("+", "%2B"),
                MaxSamplesQuery,
                max,
                Path);

            // iscolor is added only when asked for; there is no iscolor=false form.
            if (WithColor)
            {
                query.Append("&iscolor=true");
            }

            // Always written, even when false. bool formats as 'True' or 'False', so the
            // property's default gives '&hasvalue=True'.
            query.Append(string.Format("&hasvalue={0}", HasValue));

            return query.ToString();
        }
    }
}
