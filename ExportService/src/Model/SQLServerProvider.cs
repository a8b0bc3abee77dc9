/*
 * Supplies the SQL Server side of DbProvider as T-SQL query text and SqlClient connection, command
 * and adapter objects, with host and credentials from DBSetting and the catalog from DBName.
 */
namespace ExportService.Model
{
    using ExportService.Contract;
    using System.Data;
    using System.Data.SqlClient;

    public sealed class SQLServerProvider : DbProvider
    {
        public SQLServerProvider(string dbName, DBSetting setting) : base(dbName, setting) {}

        #region Queries
        /// <summary>
        /// Returns a row only when a database with that name exists on the server.
        /// </summary>
        protected override string DBExistQuery => "SELECT database_id FROM sys.databases WHERE Name = @database";

        /// <summary>
        /// Yields 0 or 1, since an index name is unique per table.
        /// </summary>
        protected override string KeyvalueIndexQuery => "SELECT COUNT(*) FROM sys.indexes WHERE name = 'idx_keyvalues' AND object_id = OBJECT_ID('tblkeyvalues')";
        
        protected override string KeyinfoIndexQuery => "SELECT COUNT(*) FROM sys.indexes WHERE name = 'idx_keyinfos' AND object_id = OBJECT_ID('tblkeyinfos')";

        /// <summary>
        /// Brackets let names with spaces or reserved words through.
        /// </summary>
        protected override string CreateDatabaseQuery => $"Create Database [{DBName}]";

        protected override string DATETIME_TYPE => "DATETIME2";

        protected override string GetAllBatchesQuery => "Select BatchId, Name, LocationId, State, DayNo, GenerationTime, FinishTime, AnimalArrival, TimeStamp " +
                    "from tblbatches Where CONVERT(DATE,animalarrival) != CONVERT(DATE,finishtime) And LocationId LIKE @location Order By FinishTime Desc";

        protected override string TableExistQuery => "Select count(*) From sys.tables where name = @tablename";
        #endregion

        #region Overrides
        protected override IDbDataAdapter GetDataAdapter() => new SqlDataAdapter();
        protected override IDbCommand GetDbCommand() => new SqlCommand();
        /// <summary>
        /// Sets no InitialCatalog, so it opens the login's default database.
        /// </summary>
        protected override IDbConnection DefaultDBConnection() =>
            new SqlConnection
                (
                    new SqlConnectionStringBuilder
                            {
                                DataSource = DBSetting.Hostname,
                                UserID = DBSetting.Username,
                                Password = DBSetting.Password,
                            }.ToString()
                );
        /// <summary>
        /// Pooling keeps at least 20 connections, and each open waits up to 150 seconds.
        /// </summary>
        protected override IDbConnection DBConnection() =>
        new SqlConnection
                (
                    new SqlConnectionStringBuilder
                        {
                            DataSource = DBSetting.Hostname,
                            UserID = DBSetting.Username,
                            Password = DBSetting.Password,
                            InitialCatalog = DBName,
                            Pooling = true,
                            MinPoolSize = 20,
                            ConnectTimeout = 150,

                        }.ToString()
                );
        #endregion

    }
}
