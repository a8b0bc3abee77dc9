/*
 * Declares how a download run was forced to start and its result code: OK, or an error naming the
 * step that failed.
 */
namespace ExportService.Jobs
{
    public enum ForcedTriggerOption
    {
        None,
        Manual,
        Autogen
    }

    public enum DownloadJobStatus
    {
        OK,
        Error_InvalidOutputPath,
        Error_InvalidDBSetting,
        Error_DBConnectionError,
        Error_WASetting,
        Error_WAConnection,
        Error_Download,
        Error_Persistence,
        Error_PostProcess
    }
}
