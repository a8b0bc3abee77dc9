using System;

namespace ExportService.CacheReport
{
    /// <summary>
    /// Data class for ExcelHencamGenericCacheReport
    /// </summary>
    public class CategoryReportData
    {
        public CategoryReportData()
        {
        }

        public CategoryReportData(string fid, BatchType sb, ReferenceOption rf, DateTime ts, string name, DateTime dts, int ihouse, int ilastday, int ibirds, string awb, string adg, string afb, string awtb, string afcr, string apef, string amor)
        {
            FarmId = fid;
            SelectBatch = sb;
            Ref = rf;
            TimeStamp = ts;
            Name = name;
            Dates = dts;
            NoHouse = ihouse;
            AvgLastDay = ilastday;
            TotalBirds = ibirds;
            AvgWeightBird = awb;
            AvgDailyGain = adg;
            AvgFeedBird = afb;
            AvgWaterBird = awtb;
            AvgFCR = afcr;
            AvgPEF = apef;
            AvgMortality = amor;
        }

        public CategoryReportData(string fid, BatchType sb, ReferenceOption rf, DateTime ts, string name, DateTime dts, int ihouse, int ilastday, int totalfm, int totalm, string ahh, string ahw, string aebw, string awf, string awm, string afbf, string afbm, string amf, string amm)
        {
            FarmId = fid;
            SelectBatch = sb;
            Ref = rf;
            TimeStamp = ts;
            Name = name;
            Dates = dts;
            NoHouse = ihouse;
            AvgLastDay = ilastday;
            TotalFemale = totalfm;
            TotalMale = totalm;
            AvgHenHoused = ahh;
            AvgHenWeek = ahw;
            AvgEggBirdWeek = aebw;
            AvgWeightFemale = awf;
            AvgWeightMale = awm;
            AvgFeedBirdFemale = afbf;
            AvgFeedBirdMale = afbm;
            AvgMortalityFemale = amf;
            AvgMortalityMale = amm;
        }

        /// <summary>
        /// LocationId of the farm this report belongs to
        /// </summary>
        public string FarmId { get; set; }

        /// <summary>
        /// Selected batch
        /// </summary>
        public BatchType SelectBatch { get; set; }

        /// <summary>
        /// No/Yes
        /// </summary>
        public ReferenceOption Ref { get; set; }

        /// <summary>
        /// Timestamp this data has been downloaded
        /// </summary>       
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Location name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Start date and end date
        /// </summary>
        public DateTime Dates { get; set; }

        /// <summary>
        /// Total number of houses.
        /// </summary>
        public int NoHouse { get; set; }

        /// <summary>
        /// Average Age of Birds (last day found in all houses)
        /// </summary>
        public int AvgLastDay { get; set; }

        /// <summary>
        /// Total number of birds
        /// </summary>
        public int TotalBirds { get; set; }

        /// <summary>
        /// Average weight of all birds at the location
        /// </summary>
        public string AvgWeightBird { get; set; }

        /// <summary>
        /// Average Daily Gain of all birds at the location
        /// </summary>
        public string AvgDailyGain { get; set; }

        /// <summary>
        /// Average Daily Feed Consumption of all birds at the location. Include with and without wasted
        /// </summary>
        public string AvgFeedBird { get; set; }

        /// <summary>
        /// Average Daily water Consumption of all birds at the location
        /// </summary>
        public string AvgWaterBird { get; set; }

        /// <summary>
        /// Average FCR (without wasted)
        /// </summary>
        public string AvgFCR { get; set; }

        /// <summary>
        /// Average Performance Efficiency Factor of all birds at the location
        /// </summary>
        public string AvgPEF { get; set; }

        /// <summary>
        /// Mortality
        /// </summary>
        public string AvgMortality { get; set; }

        public int WeekNumber { get; set; }

        public int DayNumber { get; set; }

        /// <summary>
        /// Total number of female
        /// </summary>
        public int TotalFemale { get; set; }

        /// <summary>
        /// Total number of male
        /// </summary>
        public int TotalMale { get; set; }

        /// <summary>
        /// Average Number of Hen Housed
        /// </summary>
        public string AvgHenHoused { get; set; }

        /// <summary>
        /// Average Number of Hen at the end of the recorded period
        /// </summary>
        public string AvgHenWeek { get; set; }

        /// <summary>
        /// Average Egg Per Bird Week
        /// </summary>
        public string AvgEggBirdWeek { get; set; }

        /// <summary>
        /// Average weight of female birds
        /// </summary>
        public string AvgWeightFemale { get; set; }

        /// <summary>
        /// Average weight of male birds
        /// </summary>
        public string AvgWeightMale { get; set; }

        /// <summary>
        /// Average Daily Feed Consumption of female birds
        /// </summary>
        public string AvgFeedBirdFemale { get; set; }

        /// <summary>
        /// Average Daily Feed Consumption of male birds
        /// </summary>
        public string AvgFeedBirdMale { get; set; }

        /// <summary>
        /// Average mortality for female
        /// </summary>
        public string AvgMortalityFemale { get; set; }

        /// <summary>
        /// Average mortality for male
        /// </summary>
        public string AvgMortalityMale { get; set; }
    }

    /// <summary>
    /// Current batch is the last batch found in the database. If there is no batch at all, 
    /// Current batch is the default batch created for each live-operation location (farm)
    /// Previous batch is the last completed batch found in the database.
    /// Prev2nd batch is the last batch completed to previous batch, if one exist.
    /// </summary>
    public enum BatchType
    {
        currentbatch,
        prevbatch,
        prev2ndbatch
    };

    public enum ReferenceOption
    {
        no,
        yes
    };
}
