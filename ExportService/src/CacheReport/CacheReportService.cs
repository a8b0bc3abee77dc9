/*
 * Builds cached comparison reports for one farm and writes them back through the database
 * provider. ExecuteCacheReport loads the farm's locations, batches, key information and key values
 * for a name list chosen by farm type. Air-clean farms get a yearly conductivity summary for the
 * current year and the two before it. Broiler and breeder farms get production-versus-reference
 * rows for the current, previous and second-previous batches. Most metrics take one reading per
 * batch, found by walking back day by day to the latest positive value, then sum or average those
 * readings over houses and format them with a precision from key information. Daily-gain figures
 * instead use the rate between the first and last readings of each batch window.
 */
using ExportService.Core;
using ExportService.Data;
using ExportService.Model;
using ExportService.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ExportService.CacheReport
{
    /// <summary>
    /// Bound to one farm and one provider at construction. ExecuteCacheReport is its one public
    /// method and does all of the work.
    /// </summary>
    public class CacheReportService
    {
        /// <summary>
        /// Minimum DayNo a finished batch needs to count as a previous batch. GetBatchCat uses it
        /// for its first tier, and GetCategoryReport uses it in the previous and second-previous
        /// filters.
        /// </summary>
        private const int BatchMinDayNo = 10;

        /// <summary>
        /// Set by casting the constructor argument with 'as', so a provider of another type leaves
        /// it null. Every database call in ExecuteCacheReport goes through this field, so those
        /// calls need the cast to have succeeded.
        /// </summary>
        private DbProvider dbProvider;

        /// <summary>
        /// Key value names fetched for broiler farms, and also for farms of type None or any
        /// unlisted type. GetCategoryReport matches each name against a production or a reference
        /// category before using it.
        /// </summary>
        private readonly List<string> broilerFilteredKeyvalue = new List<string>() {
            "BirdsAliveAsHatched",
            "BroilerGroupWeightAsHatched",
            "WeightAsHatched",
            "FeedPerAnimal",
            "FeedPerBirdBtnAsHatched",
            "WaterPerAnimal",
            "WaterPerBirdBtnAsHatched",
            "BroilerGroupFcr",
            "FCRAsHatched",
            "BroilerGroupPef",
            "PEFAsHatched",
            "BroilerGroupMortalityAsHatched",
            "MortalityAsHatched",
            };
        /// <summary>
        /// Key value names fetched for breeder farms. GetCategoryReport reads the first eleven from
        /// BreederProdCategory and the last nine from BreederReferenceCategory.
        /// </summary>
        private readonly List<string> breederFilteredKeyvalue = new List<string>() {
            "BirdsAliveFemale",
            "BirdsAliveMale",
            "HenHousedPerDay",
            "HenHousedPerWeek",
            "EggsPerBirdPerWeek",
            "BreederGroupWeightFemale",
            "BreederGroupWeightMale",
            "FeedPerAnimalFemale",
            "FeedPerAnimalMale",
            "BreederGroupMortalityFemale",
            "BreederGroupMortalityMale",
            "HenDayPerDayFemale",
            "HenDayPerWeekFemale",
            "EggsPerBirdPerWeekFemale",
            "WeightFemale",
            "WeightMale",
            "FeedPerBirdPerDayFemale",
            "FeedPerBirdPerDayMale",
            "MortalityFemale",
            "MortalityMale"
        };
        /// <summary>
        /// Names fetched for air-clean farms. GetBioReport reads both of them under category "Bio".
        /// </summary>
        private readonly List<string> airCleanFilteredKeyvalue = new List<string>() {
            "Conductivity1",
            "Conductivity2"
        };

        /// <summary>
        /// Farm identifier. It is passed to the provider queries and stamped on every report
        /// record, and ExecuteCacheReport keeps only locations whose LocationId contains it as a
        /// substring.
        /// </summary>
        private string currentFarm = string.Empty;

        public CacheReportService(ISourceProvider prov, string farm)
        {
            // 'as' yields null instead of throwing when prov is not a DbProvider.
            dbProvider = prov as DbProvider;
            currentFarm = farm;
        }

        /// <summary>
        /// Returns the shared LoggerService instance on every access. Nothing is cached in this
        /// class.
        /// </summary>
        protected LoggerService Log
        {
            get
            {
                return LoggerService.Instance;
            }
        }

        /// <summary>
        /// Runs the whole report for currentFarm. It picks key value names by farm type, loads the
        /// data, splits batches into current, previous and second-previous sets, builds the rows
        /// and stores them. It returns early with nothing stored when the farm name is empty or the
        /// locations cannot be read.
        /// </summary>
        public void ExecuteCacheReport()
        {
            // Logged before the empty check, so an empty farm name still writes this line, with a
            // blank name.
            Log.Debug(string.Format("Creating cache report for {0}", currentFarm));
            if (string.IsNullOrEmpty(currentFarm))
                return;
            List<LocationData> locations = new List<LocationData>();
            // GetLocations fills the list by ref and reports success through its ErrorCode; any
            // code other than OK ends the run.
            if(dbProvider.GetLocations(string.Empty, ref locations) != ErrorCode.OK)
            {
                Log.Error(string.Format("{0}: Failed to get locations from database", currentFarm));
                return;
            }
            // Contains is a substring test, so any location id that includes the farm id matches.
            // The result is lazy and is re-evaluated each time it is enumerated.
            IEnumerable<LocationData> locationlist = locations.Where(x => x.LocationId.Contains(currentFarm));
            FarmApplicationType farmAppType = dbProvider.GetFarmApplicationType(currentFarm);
            List<string> filteredkeyvalues = null;

            // None and unlisted types fall back to the broiler names. GetCategoryReport builds no
            // rows for them, and neither store call at the end runs for them.
            switch(farmAppType)
            {
                case FarmApplicationType.Broiler:
                    {
                        filteredkeyvalues = broilerFilteredKeyvalue;
                        break;
                    }
                case FarmApplicationType.Breeder:
                    {
                        filteredkeyvalues = breederFilteredKeyvalue;
                        break;
                    }
                case FarmApplicationType.AirClean:
                    {
                        filteredkeyvalues = airCleanFilteredKeyvalue;
                        break;
                    }
                case FarmApplicationType.None:
                default:
                    filteredkeyvalues = broilerFilteredKeyvalue;
                    break;
            }

            // Only values whose names are in the chosen list are returned. The broiler and breeder
            // branches of GetCategoryReport then split them further by category.
            List<CategoryKeyvalueData> keyvalues = dbProvider.GetCategoryKeyValue(filteredkeyvalues, currentFarm);
            List<BatchData> batches = dbProvider.GetAllBatchesByLocation(currentFarm);
            // Current batches are those arrived, planned or started, sorted by location and then
            // by newest arrival. The sequence is lazy, so the filter runs again at each Count()
            // and each enumeration.
            IOrderedEnumerable<BatchData> currentbatch = batches.Where(x =>
                    x.State.Equals("BatchAnimalsArrived")
                || x.State.Equals("BatchPlanned")
                || x.State.Equals("BatchStarted"))
                .OrderBy(y => y.LocationId).ThenByDescending(z => z.AnimalArrival);
            // Each GetBatchCat call builds its own list with ToList. The second list can therefore
            // be trimmed by RemoveFirstBatch without changing this one.
            List<BatchData> prevbatch = GetBatchCat(batches, BatchMinDayNo);
            List<BatchData> prev2ndbatch = GetBatchCat(batches, BatchMinDayNo);
            // House locations, matched case-insensitively on Type. RemoveFirstBatch considers only
            // these locations.
            List<LocationData> housedistlist = locationlist.Where(x => x.Type.ToLowerInvariant() == "house").ToList();
            // Drops each house's newest batch from the copy, because GetBatchCat puts each
            // location's newest batch first. Example: house H1 with finished batches ending in
            // March and January keeps only the January batch.
            prev2ndbatch = RemoveFirstBatch(prev2ndbatch, housedistlist);
            KeyInformationRepository repo = new KeyInformationRepository();
            // Key information supplies the display precision per name, category and unit to every
            // formatting helper below.
            List<KeyInformationData> keyinformation = repo.LoadKeyInfo();

            // The air-clean path uses only the key values and key information, not the batch sets
            // built above.
            if (farmAppType == FarmApplicationType.AirClean)
            {
                List<CategoryReportBioData> biodatalist = GetBioReport(keyvalues, keyinformation);
                if (biodatalist != null)
                    dbProvider.AddOrUpdateCategoryBioReport(biodatalist);
            }
            else
            {
                // Rows from all three batch sets go into one list and one store call.
                // GetCategoryReport reads the first element of its batch input, so each call is
                // guarded by a non-empty check.
                List<CategoryReportData> reportdata = new List<CategoryReportData>();
                if (currentbatch != null && currentbatch.Count() > 0)
                {
                    reportdata.AddRange(GetCategoryReport(keyinformation, currentbatch, keyvalues, locationlist, filteredkeyvalues, farmAppType, BatchType.currentbatch));
                }
                if (prevbatch != null && prevbatch.Count() > 0)
                {
                    reportdata.AddRange(GetCategoryReport(keyinformation, prevbatch, keyvalues, locationlist, filteredkeyvalues, farmAppType, BatchType.prevbatch));
                }
                if(prev2ndbatch != null && prev2ndbatch.Count() > 0)
                {
                    reportdata.AddRange(GetCategoryReport(keyinformation, prev2ndbatch, keyvalues, locationlist, filteredkeyvalues, farmAppType, BatchType.prev2ndbatch));
                }
                // Only broiler and breeder farms are stored here; every other type reaches neither
                // call.
                if (farmAppType == FarmApplicationType.Broiler)
                    dbProvider.AddOrUpdateCategoryBroilerReport(reportdata);
                else if (farmAppType == FarmApplicationType.Breeder)
                    dbProvider.AddOrUpdateCategoryBreederReport(reportdata);
            }
            Log.Debug("ExecuteCacheReport: End.");
        }


        /// <summary>
        /// Builds at most one bio record for each of three years: the current year and the two
        /// before it. Each record holds the number of systems with readings and two conductivity
        /// strings. Years come from DateTime.Now, so the local clock decides which three years are
        /// covered.
        /// </summary>
        private List<CategoryReportBioData> GetBioReport(List<CategoryKeyvalueData> keyvalues, List<KeyInformationData> keyinformation)
        {
            List<CategoryReportBioData> biodatalist = new List<CategoryReportBioData>();
            int[] reportyear = new int[3];
            int[] numofsystems = new int[3];
            // Index 0 must be the current year. The fallback branch below reuses numofsystems[0],
            // which is filled on the first pass.
            reportyear[0] = DateTime.Now.Year;
            reportyear[1] = DateTime.Now.Year - 1;
            reportyear[2] = DateTime.Now.Year - 2;
            for (int j = 0; j < 3; j++)
            {
                // Year window from 1 January 00:00:00 to 31 December 23:59:59.
                DateTime sd = new DateTime(reportyear[j], 1, 1, 0, 0, 0);
                DateTime fd = new DateTime(reportyear[j], 12, 31, 23, 59, 59);
                // The same Bio subset is built on every pass; it does not depend on j.
                var biokeyvalues = keyvalues.Where(x => x.Category == "Bio").ToList();
                // the air cleaning systems (locations) with values in the report year
                numofsystems[j] = biokeyvalues.Where(x => x.KvTimeStamp >= sd && x.KvTimeStamp <= fd).Select(x => x.LocationId).Distinct().Count();
                string conductivity1 = string.Empty;
                string conductivity2 = string.Empty;
                        
                // The list has no location filter. GetAllHouseKY therefore returns a single
                // reading across all systems: the latest positive one found walking back from 31
                // December.
                List<CategoryKeyvalueData> kvlist = keyvalues.Where(x => x.Name == "Conductivity1" && x.Category == "Bio").ToList();
                if (kvlist != null)
                {
                    conductivity1 = GetAllHouseKY(kvlist, keyinformation, KeyInformationData.WeekCalcType.Average, sd, fd);
                }
                List<CategoryKeyvalueData> kvlist2 = keyvalues.Where(x => x.Name == "Conductivity2" && x.Category == "Bio").ToList();
                if (kvlist2 != null)
                {
                    conductivity2 = GetAllHouseKY(kvlist2, keyinformation, KeyInformationData.WeekCalcType.Average, sd, fd);
                }

                // A year with readings gets a record carrying its own system count.
                if (biokeyvalues.Count > 0 && numofsystems[j] > 0)
                {
                    CategoryReportBioData biodata = new CategoryReportBioData(currentFarm, reportyear[j], DateTime.Now, numofsystems[j], conductivity1, conductivity2);
                    biodatalist.Add(biodata);
                }
                else if (biokeyvalues.Count > 0 && numofsystems[j] <= 0 && numofsystems[0] > 0)
                {
                    // A year with no readings still gets a record when the current year has
                    // systems, and it uses the current year's count. For example, counts {3, 0, 2}
                    // give records with 3, 3 and 2 systems. The conductivity strings for that year
                    // are empty, because no reading falls in its window. The first pass can never
                    // take this branch.
                    CategoryReportBioData biodata = new CategoryReportBioData(currentFarm, reportyear[j], DateTime.Now, numofsystems[0], conductivity1, conductivity2);
                    biodatalist.Add(biodata);
                }
            }
            return biodatalist;
        }
        /// <summary>
        /// Produces two rows for one batch set: production first, then reference. It does this only
        /// for broiler and breeder farms; other types return an empty list. batchData must be
        /// non-empty, because the header fields are read from its first element.
        /// </summary>
        private List<CategoryReportData> GetCategoryReport(List<KeyInformationData> keyinformation, IEnumerable<BatchData> batchData, List<CategoryKeyvalueData> keyvalues, IEnumerable<LocationData> locations, List<string> filteredKeyvalues, FarmApplicationType appType, BatchType batchType)
        {
            List<CategoryReportData> reportdata = new List<CategoryReportData>();
            List<BatchData> batches = new List<BatchData>();
            // For current batches, every batch whose location is a house is kept.
            if (batchType == BatchType.currentbatch)
                batches = batchData.Where(x => locations.Any(y => y.Type.ToLowerInvariant() == "house" && y.LocationId == x.LocationId)).ToList();
            else if (batchType == BatchType.prevbatch)
            {
                // Previous set: house batches that are finished and have DayNo of at least
                // BatchMinDayNo, sorted newest finish first.
                List<BatchData> prevb = batchData.Where(x => locations.Any(y => y.Type.ToLowerInvariant() == "house" && y.LocationId == x.LocationId) && x.DayNo >= BatchMinDayNo && x.State.Equals("BatchFinished")).OrderByDescending(z => z.FinishTime).ToList();
                // Latest FinishTime for each location.
                var latestBatches = prevb.GroupBy(x => x.LocationId).Select(g => new { LocationId = g.Key, FinishTime = g.Max(x => x.FinishTime) });
                // Pairs each batch with every per-location maximum and keeps the batches that
                // match their own location's latest finish. This gives one batch per house, or
                // more when two batches share that finish time. Matches are copied into new
                // BatchData objects that carry only the listed fields.
                batches = prevb.SelectMany(x => latestBatches, (x, y) => new
                {
                    x,
                    y
                }).Where(b => b.x.LocationId == b.y.LocationId && b.x.FinishTime == b.y.FinishTime)
                .Select(b => new BatchData()
                {
                    BatchId = b.x.BatchId,
                    DayNo = b.x.DayNo,
                    Name = b.x.Name,
                    LocationId = b.x.LocationId,
                    TimeStamp = b.x.TimeStamp,
                    AnimalArrival = b.x.AnimalArrival,
                    FinishTime = b.x.FinishTime,
                    GenerationTime = b.x.GenerationTime,
                    State = b.x.State
                }).ToList();
            }
            else if (batchType == BatchType.prev2ndbatch)
            {
                // Same selection as the previous set. RemoveFirstBatch has already removed each
                // house's newest batch, so the latest finish left for each house is taken here.
                List<BatchData> prevb = batchData.Where(x => locations.Any(y => y.Type.ToLowerInvariant() == "house" && y.LocationId == x.LocationId) && x.DayNo >= BatchMinDayNo && x.State.Equals("BatchFinished")).OrderByDescending(z => z.FinishTime).ToList();
                var latestBatches = prevb.GroupBy(x => x.LocationId).Select(g => new { LocationId = g.Key, FinishTime = g.Max(x => x.FinishTime) });
                batches = prevb.SelectMany(x => latestBatches, (x, y) => new
                {
                    x,
                    y
                }).Where(b => b.x.LocationId == b.y.LocationId && b.x.FinishTime == b.y.FinishTime)
                .Select(b => new BatchData()
                {
                    BatchId = b.x.BatchId,
                    DayNo = b.x.DayNo,
                    Name = b.x.Name,
                    LocationId = b.x.LocationId,
                    TimeStamp = b.x.TimeStamp,
                    AnimalArrival = b.x.AnimalArrival,
                    FinishTime = b.x.FinishTime,
                    GenerationTime = b.x.GenerationTime,
                    State = b.x.State
                }).ToList();
            }
            // hl.Count is reported as the house count, including houses with no batch in this set.
            List<LocationData> hl = locations.Where(x => x.Type.ToLowerInvariant() == "house").ToList();
            // The header date, name and end time come from the first element of the unfiltered
            // input, not from the filtered batches. For current batches, that element is the
            // newest arrival in the lowest-sorted location.
            List<BatchData> bl = batchData.ToList();

            // Each metric below is one string built from the filtered batches. An empty string
            // means no usable reading was found.
            if (appType == FarmApplicationType.Broiler)
            {
                string weight = string.Empty;
                string refWeight = string.Empty;
                string dailyGain = string.Empty;
                string refDailyGain = string.Empty;
                string feed = string.Empty;
                string refFeed = string.Empty;
                string water = string.Empty;
                string refWater = string.Empty;
                string fcr = string.Empty;
                string refFcr = string.Empty;
                string pef = string.Empty;
                string refPef = string.Empty;
                string mortality = string.Empty;
                string refMortality = string.Empty;
                // Defaults to -1 until the count is parsed below.
                int birdsAlive = -1;

                var key1 = keyvalues.Where(x => x.Name == "BirdsAliveAsHatched" && x.Category == "BroilerProdCategory");
                var key2 = keyvalues.Where(x => x.Name == "BroilerGroupWeightAsHatched" && x.Category == "BroilerProdCategory");
                var key3 = keyvalues.Where(x => x.Name == "WeightAsHatched" && x.Category == "BroilerReferenceCategory");

                var key4 = keyvalues.Where(x => x.Name == "FeedPerAnimal" && x.Category == "BroilerProdCategory");
                var key5 = keyvalues.Where(x => x.Name == "FeedPerBirdBtnAsHatched" && x.Category == "BroilerReferenceCategory");
                var key6 = keyvalues.Where(x => x.Name == "WaterPerAnimal" && x.Category == "BroilerProdCategory");
                var key7 = keyvalues.Where(x => x.Name == "WaterPerBirdBtnAsHatched" && x.Category == "BroilerReferenceCategory");
                var key8 = keyvalues.Where(x => x.Name == "BroilerGroupFcr" && x.Category == "BroilerProdCategory");
                var key9 = keyvalues.Where(x => x.Name == "FCRAsHatched" && x.Category == "BroilerReferenceCategory");
                var key10 = keyvalues.Where(x => x.Name == "BroilerGroupPef" && x.Category == "BroilerProdCategory");
                var key11 = keyvalues.Where(x => x.Name == "PEFAsHatched" && x.Category == "BroilerReferenceCategory");
                // Unlike the other keys, mortality is matched by name alone, in any category.
                var key12 = keyvalues.Where(x => x.Name == "BroilerGroupMortalityAsHatched");
                var key13 = keyvalues.Where(x => x.Name == "MortalityAsHatched" && x.Category == "BroilerReferenceCategory");

                if (key1 != null)
                {
                    // Bird counts are summed over houses (Accumulate). Int32.TryParse writes 0
                    // into birdsAlive when the text fails to parse, for example when it has
                    // decimals or a units suffix. A trailing space alone is accepted.
                    Int32.TryParse(GetAllHouseKYonBatch(key1, batches, keyinformation, KeyInformationData.WeekCalcType.Accumulate), out birdsAlive);
                }
                if (key2 != null)
                {
                    // Weight is the average over houses of each batch's latest positive reading.
                    // dailyGain instead averages each house's per-day rate from first to last
                    // reading, computed by GetAllHouseKYonBatch_FL.
                    weight = GetAllHouseKYonBatch(key2, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                    dailyGain = GetAllHouseKYonBatch_FL(key2, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key3 != null)
                {
                    refWeight = GetAllHouseKYonBatch(key3, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                    refDailyGain = GetAllHouseKYonBatch_FL(key3, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key4 != null)
                {
                    feed = GetAllHouseKYonBatch(key4, batches, keyinformation, KeyInformationData.WeekCalcType.Average);                  
                }
                if (key5 != null)
                {
                    refFeed = GetAllHouseKYonBatch(key5, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key6 != null)
                {
                    water = GetAllHouseKYonBatch(key6, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key7 != null)
                {
                    refWater = GetAllHouseKYonBatch(key7, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key8 != null)
                {
                    fcr = GetAllHouseKYonBatch(key8, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key9 != null)
                {
                    refFcr = GetAllHouseKYonBatch(key9, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key10 != null)
                {
                    pef = GetAllHouseKYonBatch(key10, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key11 != null)
                {
                    refPef = GetAllHouseKYonBatch(key11, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if(key12 != null)
                {
                    mortality = GetAllHouseKYonBatch(key12, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key13 != null)
                {
                    refMortality = GetAllHouseKYonBatch(key13, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }

                // Production row: header from bl[0], and an end time that is FinishTime for a
                // finished batch and TimeStamp otherwise. It also carries the house count, the
                // average DayNo of the filtered batches, the bird count and the production values.
                CategoryReportData tr11 = new CategoryReportData(currentFarm, batchType, ReferenceOption.no, bl[0].TimeStamp.Date, bl[0].Name, ((bl[0].State == "BatchFinished") ? bl[0].FinishTime.DateTime : bl[0].TimeStamp), hl.Count, GetAverageLastDay(batches), birdsAlive, weight, dailyGain, feed, water, fcr, pef, mortality);
                reportdata.Add(tr11);

                // The reference row shares the header, average day and bird count, but carries the
                // reference values.
                CategoryReportData tr12 = new CategoryReportData(currentFarm, batchType, ReferenceOption.yes, bl[0].TimeStamp.Date, bl[0].Name, ((bl[0].State == "BatchFinished") ? bl[0].FinishTime.DateTime : bl[0].TimeStamp), hl.Count, GetAverageLastDay(batches), birdsAlive, refWeight, refDailyGain, refFeed, refWater, refFcr, refPef, refMortality);
                reportdata.Add(tr12);
            }
            else if(appType == FarmApplicationType.Breeder)
            {
                // Breeder rows follow the broiler pattern, with separate female and male values.
                string henHoused = string.Empty;
                string refHenHoused = string.Empty;
                string weightFemale = string.Empty;
                string eggsPerBird = string.Empty;
                string refEggsPerBird = string.Empty;
                string refWeightFemale = string.Empty;
                string weightMale = string.Empty;
                string henWeek = string.Empty;
                string refWeightMale = string.Empty;
                string refHenWeek = string.Empty;
                string feedFemale = string.Empty;
                string refFeedFemale = string.Empty;
                string refFeedMale = string.Empty;
                string feedMale = string.Empty;
                string mortalityFemale = string.Empty;
                string mortalityMale = string.Empty;
                string refMortalityFemale = string.Empty;
                string refMortalityMale = string.Empty;
                int birdsAliveFemale = -1;
                int birdsAliveMale = -1;
                // key1 to key11 are production keys and key12 to key20 are reference keys. Each
                // production metric is paired below with its reference counterpart.
                var key1 = keyvalues.Where(x => x.Name == "BirdsAliveFemale" && x.Category == "BreederProdCategory");
                var key2 = keyvalues.Where(x => x.Name == "BirdsAliveMale" && x.Category == "BreederProdCategory");
                var key3 = keyvalues.Where(x => x.Name == "HenHousedPerDay" && x.Category == "BreederProdCategory");
                var key4 = keyvalues.Where(x => x.Name == "HenHousedPerWeek" && x.Category == "BreederProdCategory");
                var key5 = keyvalues.Where(x => x.Name == "EggsPerBirdPerWeek" && x.Category == "BreederProdCategory");
                var key6 = keyvalues.Where(x => x.Name == "BreederGroupWeightFemale" && x.Category == "BreederProdCategory");
                var key7 = keyvalues.Where(x => x.Name == "BreederGroupWeightMale" && x.Category == "BreederProdCategory");
                var key8 = keyvalues.Where(x => x.Name == "FeedPerAnimalFemale" && x.Category == "BreederProdCategory");
                var key9 = keyvalues.Where(x => x.Name == "FeedPerAnimalMale" && x.Category == "BreederProdCategory");
                var key10 = keyvalues.Where(x => x.Name == "BreederGroupMortalityFemale" && x.Category == "BreederProdCategory");
                var key11 = keyvalues.Where(x => x.Name == "BreederGroupMortalityMale" && x.Category == "BreederProdCategory");
                var key12 = keyvalues.Where(x => x.Name == "HenDayPerDayFemale" && x.Category == "BreederReferenceCategory");
                var key13 = keyvalues.Where(x => x.Name == "HenDayPerWeekFemale" && x.Category == "BreederReferenceCategory");
                var key14 = keyvalues.Where(x => x.Name == "EggsPerBirdPerWeekFemale" && x.Category == "BreederReferenceCategory");
                var key15 = keyvalues.Where(x => x.Name == "WeightFemale" && x.Category == "BreederReferenceCategory");
                var key16 = keyvalues.Where(x => x.Name == "WeightMale" && x.Category == "BreederReferenceCategory");
                var key17 = keyvalues.Where(x => x.Name == "FeedPerBirdPerDayFemale" && x.Category == "BreederReferenceCategory");
                var key18 = keyvalues.Where(x => x.Name == "FeedPerBirdPerDayMale" && x.Category == "BreederReferenceCategory");
                var key19 = keyvalues.Where(x => x.Name == "MortalityFemale" && x.Category == "BreederReferenceCategory");
                var key20 = keyvalues.Where(x => x.Name == "MortalityMale" && x.Category == "BreederReferenceCategory");

                if (key1 != null)
                {
                    // Female and male counts are summed over houses. As with broilers, a failed
                    // parse writes 0 over the -1 default.
                    Int32.TryParse(GetAllHouseKYonBatch(key1, batches, keyinformation, KeyInformationData.WeekCalcType.Accumulate), out birdsAliveFemale);
                }
                if (key2 != null)
                {
                    Int32.TryParse(GetAllHouseKYonBatch(key2, batches, keyinformation, KeyInformationData.WeekCalcType.Accumulate), out birdsAliveMale);
                }
                if (key3 != null)
                {
                    // Hen housed per day is paired with the hen-day-per-day female reference, and
                    // hen housed per week with the per-week female reference. Every breeder value
                    // is averaged over houses.
                    henHoused = GetAllHouseKYonBatch(key3, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key12 != null)
                {
                    refHenHoused = GetAllHouseKYonBatch(key12, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key4 != null)
                {
                    henWeek = GetAllHouseKYonBatch(key4, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key13 != null)
                {
                    refHenWeek = GetAllHouseKYonBatch(key13, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key5 != null)
                {
                    eggsPerBird = GetAllHouseKYonBatch(key5, batches, keyinformation, KeyInformationData.WeekCalcType.Average);                   
                }
                if (key14 != null)
                {
                    refEggsPerBird = GetAllHouseKYonBatch(key14, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key6 != null)
                {
                    weightFemale = GetAllHouseKYonBatch(key6, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key15 != null)
                {
                    refWeightFemale = GetAllHouseKYonBatch(key15, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key7 != null)
                {
                    weightMale = GetAllHouseKYonBatch(key7, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key16 != null)
                {
                    refWeightMale = GetAllHouseKYonBatch(key16, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key8 != null)
                {
                    feedFemale = GetAllHouseKYonBatch(key8, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key17 != null)
                {
                    refFeedFemale = GetAllHouseKYonBatch(key17, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key9 != null)
                {
                    feedMale = GetAllHouseKYonBatch(key9, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key18 != null)
                {
                    refFeedMale = GetAllHouseKYonBatch(key18, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key10 != null)
                {
                    mortalityFemale = GetAllHouseKYonBatch(key10, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key19 != null)
                {
                    refMortalityFemale = GetAllHouseKYonBatch(key19, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key11 != null)
                {
                    mortalityMale = GetAllHouseKYonBatch(key11, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }
                if (key20 != null)
                {
                    refMortalityMale = GetAllHouseKYonBatch(key20, batches, keyinformation, KeyInformationData.WeekCalcType.Average);
                }

                // Production row; the header fields are taken from bl[0], as in the broiler
                // branch.
                CategoryReportData tr13 = new CategoryReportData(currentFarm, batchType, ReferenceOption.no,
                    bl[0].TimeStamp.Date, bl[0].Name,
                    ((bl[0].State == "BatchFinished") ? bl[0].FinishTime.DateTime : bl[0].TimeStamp), hl.Count, GetAverageLastDay(batches),
                    birdsAliveFemale, birdsAliveMale, henHoused, henWeek, eggsPerBird, weightFemale, weightMale,
                    feedFemale, feedMale, mortalityFemale, mortalityMale);
                reportdata.Add(tr13);

                // The reference row uses the same bird counts as the production row.
                CategoryReportData tr14 = new CategoryReportData(currentFarm, batchType, ReferenceOption.yes,
                    bl[0].TimeStamp.Date, bl[0].Name,
                    ((bl[0].State == "BatchFinished") ? bl[0].FinishTime.DateTime : bl[0].TimeStamp), hl.Count, GetAverageLastDay(batches),
                    birdsAliveFemale, birdsAliveMale, refHenHoused, refHenWeek, refEggsPerBird, refWeightFemale, refWeightMale,
                    refFeedFemale, refFeedMale, refMortalityFemale, refMortalityMale);
                reportdata.Add(tr14);
            }
            return reportdata;
        }
        /// <summary>
        /// Returns a single reading with its units. The reading is the last one on the latest day
        /// in [starttime, endtime] whose value parses as positive, found by walking back from
        /// endtime one day at a time. Example: a year whose 31 December ends with "0", 30 December
        /// with unreadable text and 29 December with "4.25" yields 4.25. The result is empty when
        /// kyl is null or no day qualifies.
        /// </summary>
        private string GetAllHouseKY(List<CategoryKeyvalueData> kyl, List<KeyInformationData> keyinformation,
            KeyInformationData.WeekCalcType ct, DateTime starttime, DateTime endtime)
        {
            if (kyl == null)
                return string.Empty;
            List<CategoryKeyvalueData> kyls = new List<CategoryKeyvalueData>();
            DateTime ed = endtime;
            DateTime sd = starttime;
            DateTime fd = ed.Date;
            // Compared by date only, so readings at any time on the first or last day count.
            List<CategoryKeyvalueData> kls = kyl.Where(r => r.KvTimeStamp.Date >= sd.Date && r.KvTimeStamp.Date <= fd.Date)
                .OrderBy(r => r.KvTimeStamp).ToList();
            CategoryKeyvalueData valid = null;
            DateTime lastdate = ed;
            while (lastdate.Date >= sd.Date)
            {
                valid = kls.Where(s => s.KvTimeStamp.Date == lastdate.Date)
                    .OrderByDescending(s => s.KvTimeStamp).FirstOrDefault();
                double value = 0;
                if (valid != null)
                {
                    // Parsing uses "." as the decimal separator and allows only a decimal point. A
                    // sign, surrounding white space, thousands separators or an exponent make a
                    // value unreadable, so "-1.2" is skipped like text.
                    NumberFormatInfo provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";
                    if (Double.TryParse(valid.Value, NumberStyles.AllowDecimalPoint, provider, out value))
                    {
                        // Only a positive value stops the walk; zero moves on to the day before.
                        if (value > 0)
                            break;
                    }
                }
                valid = null;
                // lastdate keeps endtime's time of day, but only its date is compared.
                lastdate -= new TimeSpan(1, 0, 0, 0);
            }
            // valid is reset on every pass that does not break, so it is non-null here only when a
            // positive reading was found.
            if (valid != null)
                kyls.Add(valid);
            // kyls holds at most one reading, so Accumulate and Average give the same number.
            if (kyls.Count > 0)
            {
                double num = 0;
                for (int x = 0; x < kyls.Count; x++)
                {
                    double result = 0;
                    NumberFormatInfo provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";
                    if (Double.TryParse(kyls[x].Value, NumberStyles.AllowDecimalPoint, provider, out result))
                        num += result;
                }
                int numberdisplay = 0;
                KeyInformationData ki = null;
                // Precision comes from key information for the reading's name, category and units.
                // Without a match, it falls back to the number of decimals in the raw value text.
                ki = KeyInformationData.SearchKeyInformation(kyls[0].Name, kyls[0].Category, keyinformation);
                if (ki != null)
                    numberdisplay = KeyInformationData.SearchPrecByUnit(ki, kyls[0].Units);
                else
                    numberdisplay = MiscHelper.GetNumDecimal(kyls[0].Value);
                // An "F" format with that many decimals. ToString without a provider uses the
                // current culture's decimal separator, while parsing above always used ".".
                string numberdec = string.Format("F{0}", numberdisplay);
                if (ct == KeyInformationData.WeekCalcType.Accumulate)
                    return string.Format("{0} {1}", num.ToString(numberdec), kyls[0].Units);
                else
                {
                    num /= kyls.Count;
                    return string.Format("{0} {1}", num.ToString(numberdec), kyls[0].Units);
                }
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Integer mean of DayNo over batches with DayNo of 0 or more, truncated: 35, 36 and 38
        /// give 109 / 3 = 36. An empty list gives 0, and a list with only negative values gives -1.
        /// </summary>
        private int GetAverageLastDay(List<BatchData> housebatch)
        {
            int sum = 0;
            int housecount = 0;
            if (housebatch.Count > 0)
            {
                foreach (BatchData batch in housebatch)
                {
                    if (batch.DayNo >= 0)
                    {
                        sum += batch.DayNo;
                        housecount++;
                    }
                }
                if (housecount > 0)
                    sum /= housecount;
                else
                    sum = -1;
            }
            return sum;
        }
        /// <summary>
        /// For each batch, finds the latest positive reading in that batch's window and location.
        /// It then sums (Accumulate) or averages (Average) these readings over the batches that had
        /// one, and formats the result with units. The result is empty when batchlist is null or
        /// empty, keyvalues is null, or no batch has a reading.
        /// </summary>
        private string GetAllHouseKYonBatch(IEnumerable<CategoryKeyvalueData> keyvalues, IEnumerable<BatchData> batchlist, List<KeyInformationData> keyinformation, KeyInformationData.WeekCalcType ct)
        {
            if (batchlist == null)
                return string.Empty;
            List<CategoryKeyvalueData> kls = new List<CategoryKeyvalueData>();
            if (batchlist.Count() <= 0 || keyvalues == null)
                return string.Empty;
            using (IEnumerator<BatchData> bt = batchlist.GetEnumerator())
            {
                while (bt.MoveNext())
                {
                    // The window is anchored on FinishTime. If that is unset, TimeStamp is used,
                    // and if both are unset, today's date is used.
                    var datetimestart = bt.Current.FinishTime.DateTime;
                    var daynostart = bt.Current.DayNo;
                    if (datetimestart <= System.DateTime.MinValue)
                    {
                        datetimestart = bt.Current.TimeStamp;
                        if (datetimestart <= System.DateTime.MinValue)
                            datetimestart = System.DateTime.Now.Date;
                    }
                    // The window starts DayNo + 1 days before the anchor date and ends at 23:59:59
                    // on it. Example: anchor 10 June with DayNo 35 gives 5 May 00:00 to 10 June
                    // 23:59:59. A DayNo of -1 narrows the window to the anchor day alone.
                    DateTime sd = datetimestart.Date - new TimeSpan(daynostart + 1, 0, 0, 0);
                    DateTime ed = datetimestart.Date + new TimeSpan(23, 59, 59);
                    // The location test is a substring match on the key value's LocationId.
                    // Timestamps are compared exactly here, while the _FL variant compares whole
                    // days.
                    List<CategoryKeyvalueData> kyl = keyvalues.Where(r => r.KvTimeStamp >= sd && r.KvTimeStamp <= ed
                        && r.LocationId.Contains(bt.Current.LocationId))
                        .OrderBy(r => r.KvTimeStamp).ToList();
                    CategoryKeyvalueData valid = null;
                    // Walks back from the anchor date to the window start, day by day, with the
                    // same parse and positivity rules as GetAllHouseKY.
                    DateTime lastdate = datetimestart;
                    while (lastdate.Date >= sd.Date)
                    {
                        valid = kyl.Where(s => s.KvTimeStamp.Date == lastdate.Date)
                            .OrderByDescending(s => s.KvTimeStamp).FirstOrDefault();
                        double value = 0;
                        if (valid != null)
                        {
                            NumberFormatInfo provider = new NumberFormatInfo();
                            provider.NumberDecimalSeparator = ".";
                            if (Double.TryParse(valid.Value, NumberStyles.AllowDecimalPoint, provider, out value))
                            {
                                if (value > 0)
                                    break;
                            }
                        }
                        valid = null;
                        lastdate -= new TimeSpan(1, 0, 0, 0);
                    }

                    // At most one reading is taken per batch. Batches without one add nothing to
                    // the sum or to the divisor.
                    if (valid != null)
                    {
                        kls.Add(valid);
                    }
                }
            }
            if (kls.Count > 0)
            {
                double num = 0;

                for (int x = 0; x < kls.Count; x++)
                {
                    double result = 0;
                    NumberFormatInfo provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";
                    if (Double.TryParse(kls[x].Value, NumberStyles.AllowDecimalPoint, provider, out result))
                        num += result;
                }
                int numberdisplay = 0;
                KeyInformationData ki = null;
                // Precision comes from the first collected reading. Example: readings 1.50 and
                // 1.70 with Average and precision 2 give "1.60" followed by that reading's units.
                ki = KeyInformationData.SearchKeyInformation(kls[0].Name, kls[0].Category, keyinformation);
                if (ki != null)
                    numberdisplay = KeyInformationData.SearchPrecByUnit(ki, kls[0].Units);
                else
                    numberdisplay = MiscHelper.GetNumDecimal(kls[0].Value);
                string numberdec = string.Format("F{0}", numberdisplay);
                if (ct == KeyInformationData.WeekCalcType.Accumulate)
                    return string.Format("{0} {1}", num.ToString(numberdec), kls[0].Units);
                else
                {
                    num /= kls.Count;
                    return string.Format("{0} {1}", num.ToString(numberdec), kls[0].Units);
                }
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// For each batch, computes a per-day rate between its first and last readings through
        /// GetHouseKY_FL. It then sums or averages these rates over batches. The windows and empty
        /// cases match GetAllHouseKYonBatch.
        /// </summary>
        private string GetAllHouseKYonBatch_FL(IEnumerable<CategoryKeyvalueData> keyvalues, IEnumerable<BatchData> batchlist, List<KeyInformationData> keyinformation, KeyInformationData.WeekCalcType ct)
        {
            if (batchlist == null)
                return string.Empty;
            List<string> fll = new List<string>();
            if (batchlist.Count() <= 0 || keyvalues == null)
                return string.Empty;
            // Overwritten for every batch that has data, so formatting uses the units, name and
            // category of the last such batch.
            string units = string.Empty;
            string name = string.Empty;
            string category = string.Empty;
            using (IEnumerator<BatchData> bt = batchlist.GetEnumerator())
            {
                while (bt.MoveNext())
                {
                    var datetimestart = bt.Current.FinishTime.DateTime;
                    var daynostart = bt.Current.DayNo;
                    if (datetimestart <= System.DateTime.MinValue)
                    {
                        datetimestart = bt.Current.TimeStamp;
                        if (datetimestart <= System.DateTime.MinValue)
                            datetimestart = System.DateTime.Now.Date;
                    }
                    DateTime sd = datetimestart.Date - new TimeSpan(daynostart + 1, 0, 0, 0);
                    DateTime ed = datetimestart.Date + new TimeSpan(23, 59, 59);
                    // Both ends are compared by date only.
                    List<CategoryKeyvalueData> kyl = keyvalues.Where(r => r.KvTimeStamp.Date >= sd.Date
                        && r.KvTimeStamp.Date <= ed.Date && r.LocationId.Contains(bt.Current.LocationId))
                        .OrderBy(r => r.KvTimeStamp).ToList();
                    if (kyl != null && kyl.Count > 0)
                    {
                        units = kyl[0].Units;
                        name = kyl[0].Name;
                        category = kyl[0].Category;
                        // With FLCalcType.Average, GetHouseKY_FL returns (last − first) / (whole
                        // days + 1) as "number units". That text is split back into a number
                        // below.
                        string fy = GetHouseKY_FL(kyl, keyinformation, sd, ed, KeyInformationData.FLCalcType.Average);
                        if (!string.IsNullOrEmpty(fy))
                            fll.Add(fy);
                    }

                }
            }
            // The number is the text before the first space.
            char[] separator = { ' ' };
            double num = 0;
            string fvalue = string.Empty;
            if (fll.Count > 0)
            {
                foreach (string fitem in fll)
                {
                    string[] fnitems = fitem.Split(separator);
                    double result = 0;
                    if (fnitems.Length >= 1)
                    {
                        NumberFormatInfo provider = new NumberFormatInfo();
                        provider.NumberDecimalSeparator = ".";
                        // A token that fails to parse, such as a negative rate (no sign is
                        // allowed), adds nothing to num but is still included in fll.Count. fvalue
                        // keeps the last token that parsed, for the precision fallback.
                        if (Double.TryParse(fnitems[0], NumberStyles.AllowDecimalPoint, provider, out result))
                        {
                            num += result;
                            fvalue = fnitems[0];
                        }
                    }
                }

                int numberdisplay = 0;
                KeyInformationData ki = null;
                ki = KeyInformationData.SearchKeyInformation(name, category, keyinformation);
                if (ki != null)
                    numberdisplay = KeyInformationData.SearchPrecByUnit(ki, units);
                else
                    numberdisplay = MiscHelper.GetNumDecimal(fvalue);
                string numberdec = string.Format("F{0}", numberdisplay);
                if (ct == KeyInformationData.WeekCalcType.Accumulate)
                    return string.Format("{0} {1}", num.ToString(numberdec), units);
                else
                {
                    // Example: rates 57.17 and 55.00 average to 56.085, which is then shown with
                    // the looked-up precision.
                    num /= fll.Count;

                    return string.Format("{0} {1}", num.ToString(numberdec), units);
                }
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Compares the earliest and latest usable readings in [sd, fd]. It returns their
        /// difference, absolute difference, ratio or per-day rate as text. The latest reading is
        /// the last one on the latest day whose value parses as positive. The earliest is the last
        /// one on the earliest day whose value parses at all, zero included. The result is empty
        /// when kyl is null, either reading is missing, or a ratio's base is near zero.
        /// </summary>
        private string GetHouseKY_FL(List<CategoryKeyvalueData> kyl, List<KeyInformationData> keyinformation, DateTime sd, DateTime fd, KeyInformationData.FLCalcType fct)
        {
            if (kyl == null)
                return string.Empty;
            List<CategoryKeyvalueData> kls = kyl.Where(r => r.KvTimeStamp.Date >= sd.Date && r.KvTimeStamp.Date <= fd.Date).OrderBy(r => r.KvTimeStamp).ToList();
            CategoryKeyvalueData lastvalid = null;
            CategoryKeyvalueData firstvalid = null;
            DateTime lastdate = fd;
            DateTime firstdate = sd;
            // Backward walk from fd, requiring a positive value.
            while (lastdate.Date >= sd.Date)
            {
                lastvalid = kls.Where(s => s.KvTimeStamp.Date == lastdate.Date).OrderByDescending(s => s.KvTimeStamp).FirstOrDefault();
                // Skip invalid number
                double skipinginvalid = 0;
                if (lastvalid != null)
                {
                    NumberFormatInfo provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";
                    if (Double.TryParse(lastvalid.Value, NumberStyles.AllowDecimalPoint, provider, out skipinginvalid))
                    {
                        if (!Double.IsNaN(skipinginvalid) && skipinginvalid > 0)
                            break;
                    }
                }
                lastvalid = null;
                lastdate -= new TimeSpan(1, 0, 0, 0);
            }

            // Forward walk from sd. Because of the descending sort, it takes the last reading of
            // the earliest day, and it accepts zero.
            while (firstdate.Date <= fd.Date)
            {
                firstvalid = kls.Where(s => s.KvTimeStamp.Date == firstdate.Date).OrderByDescending(s => s.KvTimeStamp).FirstOrDefault();
                // Skip invalid number
                double skipinginvalid = 0;
                if (firstvalid != null)
                {
                    NumberFormatInfo provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";
                    if (Double.TryParse(firstvalid.Value, NumberStyles.AllowDecimalPoint, provider, out skipinginvalid))
                    {
                        if (!Double.IsNaN(skipinginvalid))
                            break;
                    }
                }
                firstvalid = null;
                firstdate += new TimeSpan(1, 0, 0, 0);
            }
            // The latest reading itself parses, so the forward walk stops on its day or an earlier
            // one. The first reading therefore never lies after the last.
            if (lastvalid != null && firstvalid != null)
            {
                double firstnumeric = 0;
                double lastnumeric = 0;
                int precision = 0;
                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = ".";
                if (Double.TryParse(lastvalid.Value, NumberStyles.AllowDecimalPoint, provider, out lastnumeric))
                {
                    if (Double.TryParse(firstvalid.Value, NumberStyles.AllowDecimalPoint, provider, out firstnumeric))
                    {
                        // Elapsed time between the two readings. Only its whole days, truncated,
                        // are used below.
                        TimeSpan ts = lastvalid.KvTimeStamp - firstvalid.KvTimeStamp;
                        double fitout = 0;
                        // Default case (Average): per-day rate. Example: first 42 on 5 May at
                        // 08:00 and last 2100 on 10 June at 06:00 give 35 whole days, so the rate
                        // is (2100 − 42) / 36 ≈ 57.17. When both readings are the same one, the
                        // rate is 0 / 1 = 0.
                        if (fct == KeyInformationData.FLCalcType.Difference)
                            fitout = lastnumeric - firstnumeric;
                        else if (fct == KeyInformationData.FLCalcType.AbsoluteDifference)
                            fitout = Math.Abs(lastnumeric - firstnumeric);
                        else if (fct == KeyInformationData.FLCalcType.Percentage)
                        {
                            // The ratio needs a base whose magnitude is at least 0.00001;
                            // otherwise the result is empty.
                            if (Math.Abs(firstnumeric) < 0.00001)
                                return string.Empty;
                            // A plain ratio, not multiplied by 100: going from 40 to 2000 gives
                            // 50.
                            fitout = lastnumeric / firstnumeric;
                        }
                        else
                            fitout = (lastnumeric - firstnumeric) / (ts.Days + 1);

                        // Precision comes from the last reading's name, category and units, with
                        // the raw text's decimals as the fallback.
                        KeyInformationData ki = null;
                        ki = KeyInformationData.SearchKeyInformation(lastvalid.Name, lastvalid.Category, keyinformation);
                        if (ki != null)
                            precision = KeyInformationData.SearchPrecByUnit(ki, lastvalid.Units);
                        else
                            precision = MiscHelper.GetNumDecimal(lastvalid.Value);
                        string numberdec = string.Format("F{0}", precision);
                        string result = string.Empty;
                        // Ratios are shown with two decimals and no units.
                        if (fct == KeyInformationData.FLCalcType.Percentage)
                        {
                            numberdec = string.Format("F{0}", 2);
                            result = string.Format("{0}", fitout.ToString(numberdec));
                        }
                        else
                            result = string.Format("{0} {1}", fitout.ToString(numberdec), lastvalid.Units);
                        return result;
                    }
                }
            }
            return string.Empty;
        }
        // Get Batch Data to use
        private List<BatchData> GetBatchCat(List<BatchData> bl, int btminday)
        {
            // Returns one tier of batches, dropping to the next tier only when a tier is empty for
            // the whole farm. The tiers are: finished with DayNo of at least btminday, then any
            // finished, then arrived, then planned, then started. Finished tiers sort by location
            // and then newest finish; the others by location and then newest arrival. Either way,
            // each location's newest batch comes first, which RemoveFirstBatch relies on.
            List<BatchData> btl = new List<BatchData>();

            btl = bl.Where(r => r.DayNo >= btminday && r.State.Equals("BatchFinished")).OrderBy(r => r.LocationId)
                    .ThenByDescending(r => r.FinishTime).ToList();
            if (btl == null || btl.Count <= 0)
            {
                btl = bl.Where(r => r.State.Equals("BatchFinished")).OrderBy(r => r.LocationId)
                    .ThenByDescending(r => r.FinishTime).ToList();
                if (btl == null || btl.Count <= 0)
                {
                    // Only use BatchAnimalArrived
                    btl = bl.Where(r => r.State.Equals("BatchAnimalsArrived")).OrderBy(r => r.LocationId)
                    .ThenByDescending(r => r.AnimalArrival).ToList();
                    if (btl == null || btl.Count <= 0)
                    {
                        btl = bl.Where(r => r.State.Equals("BatchPlanned")).OrderBy(r => r.LocationId)
                    .ThenByDescending(r => r.AnimalArrival).ToList();
                        if (btl == null || btl.Count <= 0)
                        {
                            btl = bl.Where(r => r.State.Equals("BatchStarted")).OrderBy(r => r.LocationId)
                    .ThenByDescending(r => r.AnimalArrival).ToList();
                        }
                    }
                }
            }
            return btl;
        }
        /// <summary>
        /// For each house in hl, removes the first batch with that location, which is the newest
        /// given GetBatchCat's order. Locations not in hl keep all their batches.
        /// </summary>
        private List<BatchData> RemoveFirstBatch(List<BatchData> bl, List<LocationData> hl)
        {
            List<BatchData> bls = new List<BatchData>();
            // The fresh list above is replaced by the caller's own list. Removals therefore change
            // the argument itself, which is also the value returned.
            bls = bl;
            for (int i = 0; i < hl.Count; i++)
            {
                for (int x = 0; x < bls.Count; x++)
                {
                    if (bls[x].LocationId == hl[i].LocationId)
                    {
                        // Removes only one batch per house; the break leaves that house's older
                        // batches in place.
                        bls.RemoveAt(x);
                        break;
                    }
                }
            }
            return bls;
        }
    }
}
