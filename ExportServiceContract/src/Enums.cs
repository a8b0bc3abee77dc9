/*
 * Defines the enumerations that the contract types and operations use for scheduling, job kind,
 * notifications, output mode, location levels, database targets and run results.
 */
namespace ExportService.Contract
{
    public enum ScheduleType
    {
        None,
        Daily,
        HourMinutesInterval
    }

    public enum JobType
    {
        Normal,
        FullDownload
    }

    public enum NotificationType
    {
        Refresh,
        Status,
        Error,
        Disconnect
    }

    public enum CsvOutputOption
    {
        CreateNew,
        Append
    }

    public enum LocationType
    {
        Farm,
        House,
        Section,
        Pen,
        ClimateZone,
        Unknown
    }

    public enum DBServerType
    {
        MySql,
        SqlServer
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum DestinationType
    {
        CSV = 1,
        SQLServer = 2,
        MySQL = 3
    }

    /// <summary>
    /// Members after BatchesDateError take implicit values, so CSVError is 2 and LocationsError is
    /// 13. NotRunYet and GeneralFailureError are pinned far above that range, so adding members in
    /// between does not shift them.
    /// </summary>
    public enum ExecuteStatus
    {
        OK = 0,
        BatchesDateError = 1,
        CSVError,
        DBConfig_Error,
        DBConfig_NoKeyvaluesError,
        KeyvaluesError,
        MySQLDB_ConnectionError,
        MySQLDB_WriteError,
        NoKeyvalue,
        Timeout,
        WrongUsernamePassword,
        WebAccessConnectionError,
        DBConnectionError,
        LocationsError,
        NotRunYet = 998,
        GeneralFailureError = 999
    }
}
