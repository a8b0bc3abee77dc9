using System;

namespace ExportService.CacheReport
{
    /// <summary>
    /// Data class for ExcelHencamGenericCacheReport_Biobased. Air cleaning services
    /// </summary>
    public class CategoryReportBioData
    {
        public CategoryReportBioData()
        {
        }

        public CategoryReportBioData(string farmid, int year, DateTime ts, int numsys, string avgconductivity1, string avgconductivity2)
        {
            FarmId = farmid;
            SelectYear = year;
            TimeStamp = ts;
            NumAirCleanSystem = numsys;
            AvgConductivity1 = avgconductivity1;
            AvgConductivity2 = avgconductivity2;
        }

        /// <summary>
        /// LocationId of the farm this report belongs to
        /// </summary>
        public string FarmId { get; set; }

        /// <summary>
        /// Select Year. Where the report is valid.
        /// </summary>
        public int SelectYear { get; set; }

        /// <summary>
        /// Timestamp this data has been downloaded
        /// </summary>       
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Number of air cleaning system
        /// </summary>
        public int NumAirCleanSystem { get; set; }

        /// <summary>
        /// Average % conductivity (RO Group 1). Average of all air cleaning systems at the location. 
        /// Periodic (month)
        /// </summary>
        public string AvgConductivity1 { get; set; }

        /// <summary>
        /// Average % conductivity (RO Group 2). Average of all air cleaning systems at the location. 
        /// Periodic (month) Null if ro system is not enabled at the Location.
        /// </summary>
        public string AvgConductivity2 { get; set; }
    }
}
