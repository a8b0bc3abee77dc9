/*
 * Shifts clock times between the machine's local zone, a named zone and UTC. An id that is blank
 * or not found falls back to the local zone; only GetTimeZoneInfo also tries a display-name match.
 * Each GetTime variant subtracts and adds offset hours and minutes separately, then carries
 * minutes into hours and hours into a day offset.
 */
using System;
using System.Linq;

namespace ExportService.Extensions
{
    public static class TimezoneHelper
    {
        public static DateTimeOffset ConvertDateTimeOffsetToSpecificTZ(this DateTimeOffset localTime, string timezoneId)
        {
            // Keeps the clock ticks of localTime and only swaps in the zone's offset at that
            // instant. 10:00 +01:00 moved to a +03:00 zone becomes 10:00 +03:00, a different
            // instant.
            return new DateTimeOffset(localTime.Ticks, GetTimeZoneInfo(timezoneId).GetUtcOffset(localTime));

        }

        private static TimeZoneInfo GetTimeZoneInfo(string timezoneId)
        {
            TimeZoneInfo tz = TimeZoneInfo.Local;

            if (string.IsNullOrWhiteSpace(timezoneId) == false)
            {
                try
                {
                    tz = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
                }
                catch (TimeZoneNotFoundException)
                {
                    // When the id is not a system zone id, the first zone whose display name
                    // contains the text is used. Any other lookup error keeps the local zone.
                    var specTz = TimeZoneInfo.GetSystemTimeZones().Where(item => item.DisplayName.Contains(timezoneId)).FirstOrDefault();

                    if (specTz != null)
                        tz = specTz;
                }
                catch
                {
                }
            }

            return tz;
        }


        /// <summary>
        /// Moves a time of day from the named zone to the machine's local zone. 08:30 with the
        /// named zone at +02:00 and the machine at +01:00 gives h = 8 - 2 + 1 = 7, so 07:30 with
        /// dayOffset 0.
        /// </summary>
        public static void GetTime(string timezoneId, TimeSpan localTime, out int hour, out int minute, out int dayOffset)
        {
            TimeZoneInfo tzLocal = TimeZoneInfo.Local;
            TimeZoneInfo tzFarm = TimeZoneInfo.Local;

            if (string.IsNullOrWhiteSpace(timezoneId) == false)
            {
                try
                {
                    tzFarm = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
                }
                catch
                {
                }
            }

            dayOffset = 0;
            // Both offsets are read at the current UTC instant, so daylight saving is applied as
            // of now, not as of the target day.
            DateTime dt = DateTime.UtcNow;

            TimeSpan farmOffset = tzFarm.GetUtcOffset(dt);
            TimeSpan localOffset = tzLocal.GetUtcOffset(dt);

            // Offset hours and minutes are subtracted separately, so a +05:30 zone moves the hours
            // by 5 and the minutes by 30.
            int h = localTime.Hours - farmOffset.Hours + localOffset.Hours;
            int m = localTime.Minutes - farmOffset.Minutes + localOffset.Minutes;

            // Minutes out of range borrow or carry one hour, then hours outside 0 to 23 shift by
            // 24 and mark the previous or next day. 00:30 at +02:00 with local +01:00 gives h =
            // -1, hence 23:30 with dayOffset -1.
            if (m >= 60)
            {
                m -= 60;
                h++;
            }
            else if (m < 0)
            {
                m += 60;
                h--;
            }

            if (h >= 24)
            {
                dayOffset += 1;
                h -= 24;
            }
            else if (h < 0)
            {
                dayOffset -= 1;
                h += 24;
            }

            hour = h;
            minute = m;
        }

        /// <summary>
        /// Works like GetTime without the local zone, so the result is the UTC time of day. 01:15
        /// at +05:30 gives h = -4 and m = -15, then 19:45 with dayOffset -1.
        /// </summary>
        public static void GetTimeUtc(string timezoneId, TimeSpan localTime, out int hour, out int minute, out int dayOffset)
        {
            TimeZoneInfo tzFarm = TimeZoneInfo.Local;

            if (string.IsNullOrWhiteSpace(timezoneId) == false)
            {
                try
                {
                    // Unlike GetTimeZoneInfo, an unknown id here keeps the local zone without a
                    // display-name search.
                    tzFarm = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
                }
                catch
                {
                }
            }

            dayOffset = 0;
            DateTime dt = DateTime.UtcNow;

            TimeSpan farmOffset = tzFarm.GetUtcOffset(dt);
            int h = localTime.Hours - farmOffset.Hours;
            int m = localTime.Minutes - farmOffset.Minutes;

            if (m >= 60)
            {
                m -= 60;
                h++;
            }
            else if (m < 0)
            {
                m += 60;
                h--;
            }

            if (h >= 24)
            {
                dayOffset += 1;
                h -= 24;
            }
            else if (h < 0)
            {
                dayOffset -= 1;
                h += 24;
            }

            hour = h;
            minute = m;
        }

        /// <summary>
        /// Converts a local time of day to UTC using the machine's current offset. 23:00 at -05:00
        /// gives h = 28, then 04:00 with dayOffset +1.
        /// </summary>
        public static void GetTimeUtc(TimeSpan localTime, out int hour, out int minute, out int dayOffset)
        {
            TimeZoneInfo tzLocal = TimeZoneInfo.Local;

            dayOffset = 0;

            TimeSpan localUtc = tzLocal.GetUtcOffset(DateTime.UtcNow);
            int h = localTime.Hours - localUtc.Hours;
            int m = localTime.Minutes - localUtc.Minutes;

            if (m >= 60)
            {
                m -= 60;
                h++;
            }
            else if (m < 0)
            {
                m += 60;
                h--;
            }

            if (h >= 24)
            {
                dayOffset += 1;
                h -= 24;
            }
            else if (h < 0)
            {
                dayOffset -= 1;
                h += 24;
            }

            hour = h;
            minute = m;
        }

    }
}
