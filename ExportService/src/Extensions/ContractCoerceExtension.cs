/*
 * Converts objects from the web-access tool library into this service's data records, and turns
 * system records into contract objects and back. Each converter throws ArgumentNullException on a
 * null source. Text dates are parsed with a culture fallback, and numeric values are formatted
 * with invariant culture, so stored text always uses a dot as the decimal mark.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExportService.Data;
using ObbeTix.Tools.WAObjects;


namespace ExportService.Extensions
{
    public static class ContractCoerceExtension
    {
        /// <summary>
        /// Copies the five fields one to one. ToContract below is its inverse, so a round trip
        /// yields a WebAccess equal to the original.
        /// </summary>
        public static WebAccess ToData(this Contract.WASystem system)
        {
            if (system == null)
            {
                throw new ArgumentNullException(nameof(system));
            }

            return new WebAccess
            {
                Id = system.Id,
                Name = system.Name,
                Username = system.Username,
                Url = system.Url,
                Password = system.Password
            };
        }

        public static Contract.WASystem ToContract(this WebAccess system)
        {
            if (system == null)
            {
                throw new ArgumentNullException(nameof(system));
            }

            return new Contract.WASystem
            {
                Id = system.Id,
                Name = system.Name,
                Username = system.Username,
                Url = system.Url,
                Password = system.Password
            };
        }

        /// <summary>
        /// CreatedDate falls back to the current local time when no timestamp is passed; Parent
        /// becomes ParentId.
        /// </summary>
        public static LocationData ToData(this WAOLocation waoObject, DateTime? creationTimestamp = null)
        {
            if (waoObject == null)
            {
                throw new ArgumentNullException(nameof(waoObject));
            }

            return new LocationData
            {
                CreatedDate = creationTimestamp ?? DateTime.Now,
                LocationId = waoObject.Id,
                Name = waoObject.Name,
                ParentId = waoObject.Parent,
                Type = waoObject.Type
            };
        }

        public static BatchData ToData(this WAOBatch waoObject)
        {
            if (waoObject == null)
            {
                throw new ArgumentNullException(nameof(waoObject));
            }

            // All four date strings are handled alike. Invariant culture is tried first, then the
            // current culture, and a blank string yields the current local time. If both parses
            // fail, TryParse leaves DateTimeOffset.MinValue.
            DateTimeOffset animalArrivalDate;
            if (string.IsNullOrWhiteSpace(waoObject.AnimalArrival) == false)
            {
                if (DateTimeOffset.TryParse(waoObject.AnimalArrival, CultureInfo.InvariantCulture, DateTimeStyles.None, out animalArrivalDate) == false)
                {
                    DateTimeOffset.TryParse(waoObject.AnimalArrival, CultureInfo.CurrentCulture, DateTimeStyles.None, out animalArrivalDate);
                }
            }
            else
            {
                // DateTime.Now converts implicitly to a DateTimeOffset carrying the machine's
                // local offset.
                animalArrivalDate = DateTime.Now;
            }

            DateTimeOffset finishTime;
            if (string.IsNullOrWhiteSpace(waoObject.EndTime) == false)
            {
                if (DateTimeOffset.TryParse(waoObject.EndTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out finishTime) == false)
                {
                    DateTimeOffset.TryParse(waoObject.EndTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out finishTime);
                }
            }
            else
            {
                finishTime = DateTime.Now;
            }

            DateTimeOffset generationTime;
            if (string.IsNullOrWhiteSpace(waoObject.GenTime) == false)
            {
                if (DateTimeOffset.TryParse(waoObject.GenTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out generationTime) == false)
                {
                    DateTimeOffset.TryParse(waoObject.GenTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out generationTime);
                }
            }
            else
            {
                generationTime = DateTime.Now;
            }

            // StartTime, not GenTime, feeds TimeStamp; GenTime sets GenerationTime above.
            DateTimeOffset timeStamp;
            if (string.IsNullOrWhiteSpace(waoObject.StartTime) == false)
            {
                if (DateTimeOffset.TryParse(waoObject.StartTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp) == false)
                {
                    DateTimeOffset.TryParse(waoObject.StartTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out timeStamp);
                }
            }
            else
            {
                timeStamp = DateTime.Now;
            }

            // TimeStamp keeps only timeStamp.DateTime, the clock time without its offset, as an
            // Unspecified DateTime.
            return new BatchData
            {
                BatchId = waoObject.Id,
                AnimalArrival = animalArrivalDate,
                DayNo = waoObject.DayNo,
                FinishTime = finishTime,
                GenerationTime = generationTime,
                LocationId = waoObject.Location,
                Name = waoObject.Name,
                State = waoObject.State,
                TimeStamp = timeStamp.DateTime
            };
        }

        public static ApplicationData ToData(this WAOApplication waoObject, DateTime? creationTimestamp = null)
        {
            if (waoObject == null)
            {
                throw new ArgumentNullException(nameof(waoObject));
            }

            // Aggregate has no seed, so Locations must hold at least one id or it throws
            // InvalidOperationException. For example, ["a","b","c"] becomes "a,b,c".
            return new ApplicationData
            {
                Name = waoObject.Name,
                LocationId = waoObject.Locations.Aggregate((x, y) => x + "," + y),
                Type = waoObject.Type,
                CreatedDate = creationTimestamp ?? DateTime.Now
            };
        }

        public static KeyValueData ToData(this WAOKeyvalue waoObject)
        {
            if (waoObject == null)
            {
                throw new ArgumentNullException(nameof(waoObject));
            }

            // Timestamp is nullable and must be set here, because .Value on an empty Timestamp
            // throws InvalidOperationException.
            var kv = new KeyValueData()
            {
                Category = waoObject.Category,
                Name = waoObject.Name,
                LocationId = waoObject.Location,
                TimeStamp = waoObject.Timestamp.Value,
                Color = waoObject.Color,
            };

            // A double with ActualPrecision 2 turns 3.14159 into "3.14". Without a precision, 3.5
            // stays "3.5".
            switch (waoObject.ActualValue)
            {
                case double num:
                    if (waoObject.ActualPrecision.HasValue)
                        kv.Value = num.ToString("F" + waoObject.ActualPrecision.ToString(),
                            CultureInfo.InvariantCulture);
                    else
                        kv.Value = num.ToString(CultureInfo.InvariantCulture);                    
                    break;
                default:
                    // Any other value goes through Convert.ToString with invariant culture, and a
                    // null value becomes an empty string.
                    kv.Value = Convert.ToString(waoObject.ActualValue, CultureInfo.InvariantCulture);
                    break;
            }

            return kv;
        }

        /// <summary>
        /// The location comes from the caller, because the key info object supplies none.
        /// </summary>
        public static KeyInfoData ToData(this WAOKeyinfo waoObject, string location, DateTime? creationTimestamp = null)
        {
            if (waoObject == null)
            {
                throw new ArgumentNullException(nameof(waoObject));
            }

            return new KeyInfoData
            {
                CreatedDate = creationTimestamp ?? DateTime.Now,
                Category = waoObject.Category,
                Name = waoObject.Name,
                LocationId = location,
                Advanced = waoObject.Advanced ? 1 : 0,
                Description = waoObject.Description,
                DisplayCategory = waoObject.DisplayCategory,
                DisplayGroup = waoObject.DisplayGroup,
                DisplayName = waoObject.DisplayName,
                Units = waoObject.Units,
                ValueType = waoObject.Type,
                LineColor = waoObject.LineColor,
                LineDraw = waoObject.LineDraw,
                LineType = waoObject.LineType
            };
        }

        /// <summary>
        /// Pairs each historical value with its timestamp, and with its colour when colours exist,
        /// into items that share the history's location, category and name. Zip is deferred, so
        /// items are built only when the result is enumerated.
        /// </summary>
        public static IEnumerable<KeyValueData> ConvertToList(this WAOKeyvalueHistory kvHistory)
        {
            // A missing history, value list or timestamp list gives an empty list instead of null.
            if (kvHistory == null || kvHistory.Values == null || kvHistory.Timestamps == null)
            {
                return new List<KeyValueData>();
            }

            if (kvHistory.Colors == null || kvHistory.Colors.Count <= 0)
            {
                // Zip stops at the shorter sequence: 5 values and 4 timestamps give 4 items. Every
                // value uses the history's Precision, so Precision 2 turns 3.14159 into "3.14".
                return kvHistory.Values.Zip(
                        kvHistory.Timestamps, (x, y) => new KeyValueData { LocationId = kvHistory.Location, Category = kvHistory.Category, Name = kvHistory.Name, Value = x.ToString("F" + kvHistory.Precision.ToString(), CultureInfo.InvariantCulture), TimeStamp = y,  Color = null } );
            }
            else
            {
                // Timestamps and colours are zipped into pairs first, so the shortest of the three
                // lists sets the item count.
                return kvHistory.Values.Zip(
                        kvHistory.Timestamps.Zip(kvHistory.Colors, Tuple.Create), (x, tuple) => new KeyValueData { LocationId = kvHistory.Location, Category = kvHistory.Category, Name = kvHistory.Name, Value = x.ToString("F" + kvHistory.Precision.ToString(), CultureInfo.InvariantCulture), TimeStamp = tuple.Item1, Color = tuple.Item2 } );
            }
        }
    }
}
