/*
 * Result codes for a job: OK, historical download failures, a connection failure, or a failure for
 * each kind of data fetched.
 */
namespace ExportService.Jobs
{
    public enum WAJobStatus
    {
        OK,
        Hist_NoBatchData,
        Hist_InvalidDateRange,
        Hist_DownloadFailed,
        ConnectionError, 
        KeyvalueError,
        KeyinfoError,
        LocationError,
        BatchesError,
        ApplicationError,
        GenericOutputError
    }
}
