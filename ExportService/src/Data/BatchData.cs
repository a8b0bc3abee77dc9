/*
 * Plain record of one batch, filled by the WAOBatch ToData conversion. That conversion parses its
 * text dates into these time fields and takes TimeStamp from the start time.
 */
using System;

namespace ExportService.Data
{
    public class BatchData
    {
        public string BatchId { get; set; }
        public string Name { get; set; }
        public string LocationId { get; set; }
        public string State { get; set; }
        public int DayNo { get; set; }
        public DateTimeOffset GenerationTime { get; set; }
        public DateTimeOffset FinishTime { get; set; }
        public DateTimeOffset AnimalArrival { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
