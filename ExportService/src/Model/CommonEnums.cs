/*
 * ErrorCode is returned by the query and source provider interfaces and mixes failure codes with
 * OK and Inserted; FarmApplicationType lists farm application kinds plus None.
 */
namespace ExportService.Model
{
    public enum ErrorCode
    {
        InvalidSetting,

        ConnectionFailed,
        HostnameNull,
        UsernameNull,
        PasswordNull,

        InvalidDestinationPath,

        InsertFailed,
        UpdateFailed,
        QueryFailed,

        OK,
        Inserted,

        Others
    }

    public enum FarmApplicationType
    {
        Broiler,
        Breeder,
        AirClean,

        None
    }
}
