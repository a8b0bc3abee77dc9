/*
 * Bit flags for which parts of a configuration changed; each value is a power of two, so Name |
 * Schedule is 9.
 */
using System;

namespace ExportService.Extensions
{
    [Flags]
    public enum ConfigurationChangesEnum
    {
        None = 0,
        Name = 1,
        Enabled = 2,
        RecordType = 4,
        Schedule = 8,
        WebAccess = 16,
        Database = 32,
        CsvSettings = 64,
        CsvSettings_Keyinfo = 128
    };
}
