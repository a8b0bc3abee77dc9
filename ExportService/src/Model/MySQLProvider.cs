/*
 * Supplies the MySQL-specific SQL text and ADO.NET objects for DbProvider: queries that test for
 * the database, tables and two indexes, create the database and list batches, plus factories for
 * adapters, commands and two kinds of connection.
 */
namespace ExportService.Model
{
    using ExportService.Contract;
    using MySql.Data.MySqlClient;
    using System.Data;

    public sealed class MySQLProvider : DbProvider
    {
        public MySQLProvider(string dbName, DBSetting setting) : base(dbName, setting) { }
        
        #region Queries
        protected override string DBExistQuery => "SELECT COUNT(*) FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @database";

        /// <summary>
        /// Counts one row per indexed column of idx_keyvalues, so only that index makes the result
        /// nonzero.
        /// </summary>
        protected override string KeyvalueIndexQuery => $"SELECT COUNT(*) FROM information_schema.statistics " + $"WHERE table_schema='{DBName}' AND table_name='tblkeyvalues' AND index_name='idx_keyvalues'";

        /// <summary>
        /// Same check as KeyvalueIndexQuery, here for idx_keyinfos on tblkeyinfos.
        /// </summary>
        protected override string KeyinfoIndexQuery => $"SELECT COUNT(*) FROM information_schema.statistics " + $"WHERE table_schema='{DBName}' AND table_name='tblkeyinfos' AND index_name='idx_keyinfos'";

        /// <summary>
        /// IF NOT EXISTS makes a repeat run no error, and the backticks quote the name.
        /// </summary>
        protected override string CreateDatabaseQuery => $"CREATE DATABASE IF NOT EXISTS `{DBName}`";

        protected override string GetAllBatchesQuery => "Select BatchId, Name, LocationId, State, DayNo, GenerationTime, FinishTime, AnimalArrival, TimeStamp " +
                    "from tblbatches Where DATE(animalarrival) != DATE(finishtime) And LocationId LIKE @location Order By FinishTime Desc";

        protected override string TableExistQuery => $"Select count(*) From information_schema.TABLES WHERE TABLE_SCHEMA = '{DBName}' AND TABLE_NAME = @tablename";

        #endregion

        #region Overrides
        protected override IDbDataAdapter GetDataAdapter() => new MySqlDataAdapter();
        protected override IDbCommand GetDbCommand() => new MySqlCommand();
        /// <summary>
        /// Names no database, so it opens even before DBName has been created.
        /// </summary>
        protected override IDbConnection DefaultDBConnection() => 
            new MySqlConnection
                (
                    $"Data Source={DBSetting.Hostname};Port={DBSetting.Port};User Id={DBSetting.Username};Password={DBSetting.Password};CharSet=utf8;"
                );
        /// <summary>
        /// Adds Database={DBName}, so statements run inside that schema.
        /// </summary>
        protected override IDbConnection DBConnection() =>
        new MySqlConnection
                (
                    $"Data Source={DBSetting.Hostname};Database={DBName};Port={DBSetting.Port};User Id={DBSetting.Username};Password={DBSetting.Password};CharSet=utf8;"
                );
        #endregion

    }
}
