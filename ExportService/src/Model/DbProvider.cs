/*
 * Stores and reads export data in a SQL database whose dialect a subclass supplies: locations,
 * applications, batches, key definitions, timestamped key values and three kinds of category
 * report. Begin runs first and prepares the server side in a fixed order. The AddOrUpdate methods
 * then write each item by counting rows that match its key columns and choosing INSERT or UPDATE
 * from that count, and the Get methods map rows back into model objects. Each method that touches
 * the database opens and disposes its own connection, so calls share no connection or transaction
 * state. Errors raised inside the methods' try blocks are logged through LoggerService and
 * returned as an ErrorCode, false, None or a possibly partial list.
 */
using ExportService.CacheReport;
using ExportService.Contract;
using ExportService.Data;
using ExportService.Model;
using ExportService.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ExportService.Model
{
    /// <summary>
    /// Base for a database store. Derived classes supply the connections, commands and
    /// dialect-specific queries; the base versions return null or empty text. All reads and writes
    /// go through parameterised commands.
    /// </summary>
    public abstract class DbProvider : ISourceProvider, IDBQueryable
    {
        private readonly string databaseName;
        /// <summary>
        /// Connection settings read only by Validate. A null setting makes Validate throw on its
        /// first property access, because nothing checks the object itself before its Hostname is
        /// read.
        /// </summary>
        private DBSetting dbSetting;

        /// <summary>
        /// Starts as an empty list, so code reading it gets an empty collection rather than null
        /// until something assigns a different list.
        /// </summary>
        public List<LocationData> AllLocations { get; set; } = new List<LocationData>();

        /// <summary>
        /// Only stores the name and settings. No connection is opened and nothing is checked here;
        /// Validate and Begin do that later, so an invalid setting is accepted until one of them
        /// runs.
        /// </summary>
        public DbProvider(string dbName, DBSetting setting)
        {
            this.databaseName = dbName;
            dbSetting = setting;
        }

        protected string DBName { get { return databaseName; } }
        protected DBSetting DBSetting { get { return dbSetting; } }
        /// <summary>
        /// Derived classes override the empty query properties with dialect-specific SQL. The
        /// existence queries must return a count, and the parameter names they must use are fixed
        /// by the callers below.
        /// </summary>
        protected virtual string DBExistQuery { get { return string.Empty; } }
        /// <summary>
        /// CreateIndexIfNotExist runs this with ExecuteScalar and reads the result as a count. A
        /// derived query has to be able to see the index CreateKeyvalueIndexQuery creates, named
        /// idx_keyvalues on tblkeyvalues, or every startup tries to create it again.
        /// </summary>
        protected virtual string KeyvalueIndexQuery { get { return string.Empty; } }
        /// <summary>
        /// Counterpart of KeyvalueIndexQuery for the index that CreateKeyinfoIndexQuery creates,
        /// named idx_keyinfos on tblkeyinfos. A result above zero ends the retry loop in
        /// CreateIndexIfNotExist.
        /// </summary>
        protected virtual string KeyinfoIndexQuery { get { return string.Empty; } }
        /// <summary>
        /// The column order matches the existence lookup in AddOrUpdateKeyvalue (LocationId, Name,
        /// Category, TimeStamp), so that lookup can use the index.
        /// </summary>
        protected virtual string CreateKeyvalueIndexQuery { get { return "create index idx_keyvalues on tblkeyvalues(locationId, name, category, timestamp);"; } }
        /// <summary>
        /// The column order matches the lookup key in AddOrUpdateKeyinfo (LocationId, Name,
        /// Category).
        /// </summary>
        protected virtual string CreateKeyinfoIndexQuery { get { return "create index idx_keyinfos on tblkeyinfos(locationId, name, category);"; } }
        /// <summary>
        /// CreateDatabase runs this as a plain statement and binds no parameters, so a derived
        /// class has to build the database name into the text itself.
        /// </summary>
        protected virtual string CreateDatabaseQuery { get { return string.Empty; } }
        protected virtual string GetAllBatchesQuery { get { return string.Empty; } }
        /// <summary>
        /// Substituted into every date/time column of CreateTables, so a derived class can pick its
        /// dialect's type.
        /// </summary>
        protected virtual string DATETIME_TYPE { get { return "DATETIME"; } }
        /// <summary>
        /// IsTableExist runs this on the connection from GetDbConnection, so the lookup runs inside
        /// the target database. Begin only reaches that step after the database is found or
        /// created.
        /// </summary>
        protected virtual string TableExistQuery { get { return string.Empty; } }

        /// <summary>
        /// The three configuration checks happen before any connection attempt. A missing host,
        /// user or password is therefore reported without touching the network, and the server is
        /// tried only when all three are present.
        /// </summary>
        public ErrorCode Validate()
        {
            ErrorCode ret = ErrorCode.OK;

            // Fields are checked in the order host, user, password, and only the first missing one
            // is reported.
            if (string.IsNullOrEmpty(DBSetting.Hostname))
            {
                return ErrorCode.HostnameNull;
            }

            if (string.IsNullOrEmpty(DBSetting.Username))
            {
                return ErrorCode.UsernameNull;
            }

            if (string.IsNullOrEmpty(DBSetting.Password))
            {
                return ErrorCode.PasswordNull;
            }

            // The job reports ConnectionFailed from here as its database connection error.
            if (!TestDbConnection())
            {
                // A blank database name also ends here. GetDefaultDbConnection returns no
                // connection for it, so the test fails even when the host, user and password are
                // all set.
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Uses the default connection, so the server can be reached before the target database
        /// exists. Any exception is logged and reported as false.
        /// </summary>
        public bool TestDbConnection()
        {
            bool ret = false;

            try
            {
                // When GetDefaultDbConnection returns null, the using statement accepts it.
                // con.Open() then throws a NullReferenceException, and the catch below turns that
                // into false in the same way as a refused connection.
                using (var con = GetDefaultDbConnection())
                {
                    // Opening the connection is the whole test; no statement is executed. The
                    // using block closes and disposes the connection as soon as the flag is set.
                    con.Open();
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.ValidateDbConnection(): Failed. Error={0}", ex.Message));
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the count query runs and yields more than zero. A missing
        /// database and a failed query both give false and cannot be told apart by the caller.
        /// </summary>
        public bool IsDatabaseExist()
        {
            string sql = DBExistQuery;
            bool ret = false;

            try
            {
                // Uses the default connection rather than the database connection, because this
                // runs before the target database is known to exist.
                using (var con = GetDefaultDbConnection())
                {
                    // The command comes from the derived class. If GetDbCommand returns null, the
                    // CreateParameter call below throws inside the try, and the method reports
                    // false.
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        var dbParam = cmd.CreateParameter();
                        // DBExistQuery must reference @database and return a count; any value
                        // above zero counts as existing.
                        dbParam.ParameterName = "@database";
                        dbParam.Value = DBName;
                        cmd.Parameters.Add(dbParam);

                        cmd.CommandText = sql;
                        cmd.Connection = con;
                        // Convert.ToInt32 accepts the count whether the driver returns it as int,
                        // long or decimal, and a null scalar converts to 0. For example, a result
                        // of 1L gives true and a result of 0 gives false.
                        ret = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.IsDatabaseExist(): Failed. Error={0}", ex.Message), ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Unlike IsDatabaseExist, this uses GetDbConnection. The database name must therefore pass
        /// the letters, digits and underscore check before the lookup can run; otherwise the
        /// connection is null, Open throws, and the table is reported as absent.
        /// </summary>
        public bool IsTableExist(string tablename)
        {
            string sql = TableExistQuery;
            bool ret = false;

            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        var dbParam = cmd.CreateParameter();
                        // TableExistQuery must reference @tablename and return a count. An error
                        // here reads as "missing", so CreateTables would queue that table's CREATE
                        // statement.
                        dbParam.ParameterName = "@tablename";
                        // The table name travels as a parameter value, never as SQL text, so any
                        // name can be looked up without being formatted into the statement.
                        dbParam.Value = tablename;
                        cmd.Parameters.Add(dbParam);

                        cmd.CommandText = sql;
                        cmd.Connection = con;
                        ret = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.IsTableExist(): Failed. Error={0}", ex.Message), ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Each call repeats every check. A database, table or index that the existence queries
        /// report as present is left in place, so calling Begin again does not recreate anything
        /// that those queries can see.
        /// </summary>
        public bool Begin()
        {
            bool ret = false;

            // Startup order: server reachable, database present (created if missing), then tables,
            // then indexes. Only the first two steps can make Begin return false.
            if (!TestDbConnection())
            {
                return ret;
            }

            // If the existence check fails for any reason, it reports false, and CreateDatabase is
            // attempted.
            if (!IsDatabaseExist())
            {
                // CreateDatabase also runs on the default connection. If the create statement
                // fails, Begin returns false before any table or index is touched.
                if (!CreateDatabase())
                {
                    return ret;
                }
            }

            // Tables must exist before CreateIndexIfNotExist, because both index statements target
            // tblkeyvalues and tblkeyinfos. Failures in these two steps are only logged, and Begin
            // still returns true.
            CreateTables();

            CreateIndexIfNotExist();

            ret = true;

            return ret;
        }

        /// <summary>
        /// With an empty input the method returns OK. Otherwise it returns the outcome of the last
        /// insert or connection failure; applications already present keep the previous value.
        /// </summary>
        public ErrorCode AddOrUpdateApplication(IEnumerable<ApplicationData> applications)
        {
            // The list is enumerated outside any try, so a null applications argument throws to
            // the caller instead of being logged. An empty list skips the loop and returns the
            // initial OK.
            ErrorCode ret = ErrorCode.OK;

            // Each application opens its own connection. A row is added only when no row with the
            // same name, type and location exists; existing rows are left untouched and do not
            // change ret.
            foreach (var app in applications)
            {
                // The lookup selects Name only to test for presence. All three of name, type and
                // location id must match for a row to count as present, so the same name under
                // another type or location gets its own row.
                string sql = "SELECT Name FROM tblapplications WHERE name=@name and type=@type and locationid=@locationid";
                try
                {
                    // Unlike the other AddOrUpdate methods, every application gets a new
                    // connection and command. A failure on one item is logged and the loop moves
                    // on, but ret keeps the failure only until a later item overwrites it.
                    using (var con = GetDbConnection())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            con.Open();
                            cmd.CommandText = sql;
                            cmd.Connection = con;
                            cmd.Parameters.Clear();
                            AddCommandParameter(cmd, "@name", app.Name);
                            AddCommandParameter(cmd, "@type", app.Type);
                            AddCommandParameter(cmd, "@locationid", app.LocationId);

                            // ExecuteScalar returns null when the SELECT finds no row, which is
                            // the "not present" signal here.
                            if (cmd.ExecuteScalar() == null)
                            {
                                cmd.CommandText = "INSERT INTO tblapplications (Name, Type, LocationId, CreatedDate) Values (@name, @type, @locationid, @createddate);";
                                cmd.Parameters.Clear();
                                AddCommandParameter(cmd, "@name", app.Name);
                                AddCommandParameter(cmd, "@type", app.Type);
                                AddCommandParameter(cmd, "@locationid", app.LocationId);
                                AddCommandParameter(cmd, "@createddate", app.CreatedDate);
                                // ExecuteNonQuery returns the affected row count. One inserted row
                                // gives Inserted and zero gives InsertFailed. An application that
                                // is already present leaves ret as it was, so a list of only known
                                // applications returns OK.
                                ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateApplication(): Failed. Error={0}", ex.Message), ex);
                    // Any exception for this item, whether from opening the connection, the SELECT
                    // or the INSERT, is reported as ConnectionFailed. A null element in the list
                    // ends up here too, through its first property access.
                    ret = ErrorCode.ConnectionFailed;
                }
            }

            return ret;
        }

        /// <summary>
        /// For example, a list that holds batch "B7" twice inserts it on the first pass, because
        /// the count is 0, and updates it on the second, because the count is now 1; both run in
        /// order on the same connection. A null list throws inside the outer try and returns
        /// ConnectionFailed.
        /// </summary>
        public ErrorCode AddOrUpdateBatch(IEnumerable<BatchData> batches)
        {
            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    // The connection is opened once, before either command is created, and stays
                    // open for the whole list; the using block closes it after the last batch.
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            // A batch is identified by BatchId alone. When a row exists, every
                            // other column is overwritten with the incoming values.
                            cmdSelect.CommandText = "SELECT COUNT(*) FROM tblbatches WHERE BatchId=@batchid;";
                            cmdSelect.Connection = con;
                            // Both commands share the same open connection and run strictly one
                            // after the other, so no command starts while another is still
                            // executing.
                            cmd.Connection = con;

                            // One connection and two reusable commands serve the whole list.
                            // Parameters are cleared on every item because the same names are
                            // added again.
                            foreach (var batch in batches)
                            {
                                // The per-item try lets one failing batch be logged while the rest
                                // are still written. The returned code reflects only the last
                                // batch processed, and an empty list returns OK.
                                try
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@batchid", batch.BatchId);
                                    int rowsAffected;
                                    // COUNT(*) always yields one row. If TryParse fails,
                                    // rowsAffected is 0 and the batch is inserted.
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    // Here rowsAffected holds the COUNT(*) result, not a count of
                                    // changed rows. tblbatches declares no key, so a count of 2 or
                                    // more from duplicate rows also selects the update path, and
                                    // the UPDATE then rewrites every row with that BatchId.
                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        cmd.CommandText = "INSERT INTO tblbatches (BatchId, Name, LocationId, State, DayNo, GenerationTime, FinishTime, AnimalArrival, TimeStamp) Values (@batchid, @name, @locationid, @state, @dayno, @generationtime, @finishtime,@animalarrival, @timestamp);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@batchid", batch.BatchId);
                                        AddCommandParameter(cmd, "@name", batch.Name);
                                        AddCommandParameter(cmd, "@locationid", batch.LocationId);
                                        AddCommandParameter(cmd, "@state", batch.State);
                                        AddCommandParameter(cmd, "@dayno", batch.DayNo);
                                        // Only the DateTime part of the offset value is stored;
                                        // the offset itself is not written.
                                        AddCommandParameter(cmd, "@generationtime", batch.GenerationTime.DateTime);
                                        AddCommandParameter(cmd, "@finishtime", batch.FinishTime.DateTime);
                                        AddCommandParameter(cmd, "@animalarrival", batch.AnimalArrival.DateTime);
                                        // TimeStamp is passed as it is, without the .DateTime step
                                        // applied to the three times above, so its stored form is
                                        // whatever the provider makes of the property's own type.
                                        AddCommandParameter(cmd, "@timestamp", batch.TimeStamp);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        // BatchId appears only in the WHERE clause, so an update
                                        // can change every other column of a batch but never its
                                        // id.
                                        cmd.CommandText = "UPDATE tblbatches SET Name=@name, LocationId=@locationid, State=@state, DayNo=@dayno, GenerationTime=@generationtime, FinishTime=@finishtime, AnimalArrival=@animalarrival, TimeStamp=@timestamp WHERE batchId=@batchid";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@batchid", batch.BatchId);
                                        AddCommandParameter(cmd, "@name", batch.Name);
                                        AddCommandParameter(cmd, "@locationid", batch.LocationId);
                                        AddCommandParameter(cmd, "@state", batch.State);
                                        AddCommandParameter(cmd, "@dayno", batch.DayNo);
                                        AddCommandParameter(cmd, "@generationtime", batch.GenerationTime.DateTime);
                                        AddCommandParameter(cmd, "@finishtime", batch.FinishTime.DateTime);
                                        AddCommandParameter(cmd, "@animalarrival", batch.AnimalArrival.DateTime);
                                        AddCommandParameter(cmd, "@timestamp", batch.TimeStamp);
                                        // A successful update also reports Inserted. Only a zero
                                        // row count marks the update path, and then the code is
                                        // UpdateFailed.
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The log names the batch by both name and id, so a failed
                                    // item can be traced while the loop goes on to the next batch.
                                    LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateBatch(): Failed updating batch {0} [{1}]. Error={2}", batch.Name, batch.BatchId, ex.Message), ex);
                                    ret = ErrorCode.InsertFailed;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateBatch(): Connection Failed. Error={0}", ex.Message), ex);
                // Reached only for errors outside the per-item try: creating or opening the
                // connection, creating the commands, or enumerating a null list.
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Key definitions are matched on location, name and category. Because the loop sits inside
        /// the inner try, a null list is reported as InsertFailed rather than ConnectionFailed.
        /// </summary>
        public ErrorCode AddOrUpdateKeyinfo(IEnumerable<KeyInfoData> keyinfos)
        {
            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            try
                            {
                                // A key info is identified by LocationId, Name and Category. On
                                // update, every other column is overwritten.
                                cmdSelect.CommandText = "SELECT COUNT(*) FROM tblkeyinfos WHERE LocationId=@location AND Name=@name AND Category=@cat;";
                                cmdSelect.Connection = con;
                                cmd.Connection = con;

                                // The whole loop shares one try, so the first failing key info
                                // stops the remaining items. This differs from AddOrUpdateBatch
                                // and AddOrUpdateKeyvalue, which continue past a failed item.
                                foreach (var keyinfo in keyinfos)
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@location", keyinfo.LocationId);
                                    AddCommandParameter(cmdSelect, "@cat", keyinfo.Category);
                                    AddCommandParameter(cmdSelect, "@name", keyinfo.Name);
                                    int rowsAffected;
                                    // ExecuteScalar returns the count boxed in whatever numeric
                                    // type the driver uses. ToString followed by TryParse turns it
                                    // into an int in every case, and a value that does not parse
                                    // leaves 0, which leads to an insert.
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        // The insert binds CreatedDate as @createdate, while the
                                        // update below binds it as @createddate. Each statement is
                                        // followed by AddCommandParameter calls that use its own
                                        // spelling, and the two must stay paired if either text
                                        // changes.
                                        cmd.CommandText = "INSERT INTO tblkeyinfos (LocationId, Name, Category, DisplayName, DisplayCategory, DisplayGroup, Description, ValueType, Units, Advanced, CreatedDate, LineDraw, LineType, LineColor) Values (@locationid, @name, @category, @displayname, @displaycategory, @displaygroup, @description,@valuetype, @units, @advanced, @createdate, @linedraw, @linetype, @linecolor);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@locationid", keyinfo.LocationId);
                                        AddCommandParameter(cmd, "@name", keyinfo.Name);
                                        AddCommandParameter(cmd, "@category", keyinfo.Category);
                                        AddCommandParameter(cmd, "@displayname", keyinfo.DisplayName);
                                        AddCommandParameter(cmd, "@displaycategory", keyinfo.DisplayCategory);
                                        AddCommandParameter(cmd, "@displaygroup", keyinfo.DisplayGroup);
                                        AddCommandParameter(cmd, "@description", keyinfo.Description);
                                        AddCommandParameter(cmd, "@valuetype", keyinfo.ValueType);
                                        AddCommandParameter(cmd, "@units", keyinfo.Units);
                                        // Advanced goes into a BIT column. GetAllKeyInfo reads it
                                        // back with GetInt16, so the value written here has to
                                        // come back from the provider in a form that call accepts.
                                        AddCommandParameter(cmd, "@advanced", keyinfo.Advanced);
                                        AddCommandParameter(cmd, "@createdate", keyinfo.CreatedDate);
                                        AddCommandParameter(cmd, "@linedraw", keyinfo.LineDraw);
                                        AddCommandParameter(cmd, "@linetype", keyinfo.LineType);
                                        AddCommandParameter(cmd, "@linecolor", keyinfo.LineColor);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        // LocationId, Name and Category appear only in the WHERE
                                        // clause, so an update refreshes the descriptive columns
                                        // but never moves a definition to another key.
                                        cmd.CommandText = "UPDATE tblkeyinfos SET displayname=@displayname, displaycategory=@displaycategory, displaygroup=@displaygroup, description=@description, valuetype=@valuetype, units=@units, advanced=@advanced, createddate=@createddate, linedraw=@linedraw, linetype=@linetype, linecolor=@linecolor WHERE LocationId=@locationId and Name=@name and Category=@category;";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@locationid", keyinfo.LocationId);
                                        AddCommandParameter(cmd, "@name", keyinfo.Name);
                                        AddCommandParameter(cmd, "@category", keyinfo.Category);
                                        AddCommandParameter(cmd, "@displayname", keyinfo.DisplayName);
                                        AddCommandParameter(cmd, "@displaycategory", keyinfo.DisplayCategory);
                                        AddCommandParameter(cmd, "@displaygroup", keyinfo.DisplayGroup);
                                        AddCommandParameter(cmd, "@description", keyinfo.Description);
                                        AddCommandParameter(cmd, "@valuetype", keyinfo.ValueType);
                                        AddCommandParameter(cmd, "@units", keyinfo.Units);
                                        AddCommandParameter(cmd, "@advanced", keyinfo.Advanced);
                                        AddCommandParameter(cmd, "@createddate", keyinfo.CreatedDate);
                                        AddCommandParameter(cmd, "@linedraw", keyinfo.LineDraw);
                                        AddCommandParameter(cmd, "@linetype", keyinfo.LineType);
                                        AddCommandParameter(cmd, "@linecolor", keyinfo.LineColor);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateKeyinfo(): Failed. Error={0}", ex.Message), ex);
                                // Any failure in the loop, a null list included, ends the whole
                                // call with InsertFailed. No transaction is used, so items written
                                // before the failure stay written.
                                ret = ErrorCode.InsertFailed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateKeyinfo(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// For example, sending Temperature/Climate for house H1 at 10:00 and again at 10:05 stores
        /// two rows. Sending the 10:00 reading a second time finds the first row and replaces only
        /// its Value and Color.
        /// </summary>
        public ErrorCode AddOrUpdateKeyvalue(IEnumerable<KeyValueData> keyvalues)
        {
            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    // Opened once for the whole list; every lookup and every write below runs on
                    // this single connection.
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            // A key value is identified by LocationId, Name, Category and
                            // TimeStamp, so each timestamp gets its own row. An update replaces
                            // only Value and Color.
                            cmdSelect.CommandText = "SELECT COUNT(*) FROM tblkeyvalues WHERE LocationId=@location AND Name=@name AND Category=@cat AND TimeStamp=@dt;";
                            cmdSelect.Connection = con;
                            cmd.Connection = con;

                            // Per-item try: a failed value is logged with its category, name and
                            // location, and the loop continues. The result is the outcome of the
                            // last item.
                            foreach (var keyvalue in keyvalues)
                            {
                                try
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@location", keyvalue.LocationId);
                                    AddCommandParameter(cmdSelect, "@cat", keyvalue.Category);
                                    AddCommandParameter(cmdSelect, "@name", keyvalue.Name);
                                    // The timestamp is bound as DateTime in both the lookup and
                                    // the write, so both compare the same stored form.
                                    AddCommandParameter(cmdSelect, "@dt", keyvalue.TimeStamp.DateTime);
                                    int rowsAffected;
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        // LocationId, Name and Category are NOT NULL columns in
                                        // tblkeyvalues. A null in any of them makes this insert
                                        // throw, and the per-item catch logs that value and
                                        // continues with the next one.
                                        cmd.CommandText = "INSERT INTO tblkeyvalues (LocationId, Name, Category, Value, TimeStamp, Color) Values (@locationid, @name, @category, @value, @timestamp, @color);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@locationid", keyvalue.LocationId);
                                        AddCommandParameter(cmd, "@name", keyvalue.Name);
                                        AddCommandParameter(cmd, "@category", keyvalue.Category);
                                        AddCommandParameter(cmd, "@value", keyvalue.Value);
                                        AddCommandParameter(cmd, "@timestamp", keyvalue.TimeStamp.DateTime);
                                        AddCommandParameter(cmd, "@color", keyvalue.Color);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        // In this branch the parameters are cleared before the
                                        // text is set, the reverse of the insert branch. Nothing
                                        // executes between the two steps, so the order has no
                                        // effect on the result.
                                        cmd.Parameters.Clear();
                                        cmd.CommandText = "UPDATE tblkeyvalues SET Value=@value, Color=@color WHERE LocationId=@locationId and Name=@name and Category=@category and TimeStamp=@timestamp;";
                                        AddCommandParameter(cmd, "@locationid", keyvalue.LocationId);
                                        AddCommandParameter(cmd, "@name", keyvalue.Name);
                                        AddCommandParameter(cmd, "@category", keyvalue.Category);
                                        AddCommandParameter(cmd, "@value", keyvalue.Value);
                                        AddCommandParameter(cmd, "@timestamp", keyvalue.TimeStamp.DateTime);
                                        AddCommandParameter(cmd, "@color", keyvalue.Color);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateKeyvalue(): Failed to update keyvalue '{0}/{1}' at [{2}]. Error={3}", keyvalue.Category, keyvalue.Name, keyvalue.LocationId, ex.Message), ex);
                                    // A later successful item overwrites this InsertFailed, so a
                                    // failure in the middle of the list is visible only in the
                                    // log.
                                    ret = ErrorCode.InsertFailed;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateKeyvalue(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Locations are replaced, not updated in place: each listed location and its subtree are
        /// deleted first, then the listed rows are inserted. A null list throws in the delete loop,
        /// and the middle catch reports it as InsertFailed.
        /// </summary>
        public ErrorCode AddOrUpdateLocation(IEnumerable<LocationData> locations)
        {
            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        // An exception in the delete loop skips every insert. An insert failure is
                        // caught per item below, so only that location is lost.
                        try
                        {
                            cmd.Connection = con;
                            // A location's own row and the rows of its children ("F1/2" for "F1")
                            // are removed; other locations whose id merely starts with it ("F10")
                            // keep their rows.
                            cmd.CommandText = "DELETE FROM tbllocations WHERE locationid = @location OR locationid LIKE @children;";

                            // All deletions finish before the first insert. A location that
                            // appears in the list is rebuilt from the list alone, and its child rows
                            // are not kept unless they are in the list too.
                            foreach (var location in locations)
                            {
                                // Worked case: for the input [F1, F1/H1], the deletes remove F1,
                                // every row starting with F1/, and F1/H1 with its own children.
                                // The inserts then add back only F1 and F1/H1, so a stored F1/H2
                                // that is not in the list is gone afterwards.
                                cmd.Parameters.Clear();
                                AddCommandParameter(cmd, "@location", location.LocationId);
                                AddCommandParameter(cmd, "@children", location.LocationId + "/%");
                                // The number of deleted rows is ignored. A location with nothing
                                // stored deletes nothing and is still inserted in the next loop.
                                cmd.ExecuteNonQuery();
                            }

                            // LocationId is the primary key of tbllocations. If the same id
                            // appears twice in one call, the second insert fails; that failure is
                            // logged and yields InsertFailed, and the remaining items continue.
                            cmd.CommandText = "INSERT INTO tbllocations (LocationId, Name, Type, ParentId, CreatedDate) Values (@locationid, @name, @type, @parentid, @createddate);";

                            foreach (var location in locations)
                            {
                                // One command and one INSERT text serve every location; only the
                                // parameter values change from item to item.
                                cmd.Parameters.Clear();
                                AddCommandParameter(cmd, "@locationid", location.LocationId);
                                AddCommandParameter(cmd, "@name", location.Name);
                                AddCommandParameter(cmd, "@type", location.Type);
                                // ParentId is stored as given, and a null parent becomes a NULL
                                // column. GetLocations later reads that NULL back as an empty
                                // string through ToString().
                                AddCommandParameter(cmd, "@parentid", location.ParentId);
                                AddCommandParameter(cmd, "@createddate", location.CreatedDate);

                                try
                                {
                                    ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                }
                                catch (Exception ex)
                                {
                                    LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateLocation(): Failed adding location {0} [{1}]. Error={2}", location.LocationId, location.Name, ex.Message), ex);
                                    ret = ErrorCode.InsertFailed;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateLocation(): Failed. Error={0}", ex.Message), ex);
                            // Reached when a delete throws. No inserts run, and because no
                            // transaction is used, the locations deleted before the failure stay
                            // deleted.
                            ret = ErrorCode.InsertFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateLocation(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Does nothing; all its parameters are ignored and it always returns true.
        /// </summary>
        public bool Final(bool isHistorical = false, DateTimeOffset fromdate = default(DateTimeOffset), DateTimeOffset todate = default(DateTimeOffset))
        {
            return true;
        }

        /// <summary>
        /// Columns are read by position 0–8, so GetAllBatchesQuery must select BatchId, Name,
        /// LocationId, State, DayNo, GenerationTime, FinishTime, AnimalArrival, TimeStamp in that
        /// order. A NULL in any of them throws, and the rows read before that point are returned.
        /// </summary>
        public List<BatchData> GetAllBatches()
        {
            string sql = GetAllBatchesQuery;
            var batches = new List<BatchData>();

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmd = GetDbCommand())
                    {
                        try
                        {
                            cmd.CommandText = sql;
                            // If GetAllBatchesQuery compares LocationId with LIKE @location, '%'
                            // matches every non-null id, so this returns all batches.
                            // GetAllBatchesByLocation binds a narrower prefix to the same query.
                            AddCommandParameter(cmd, "@location", "%");
                            cmd.Connection = con;

                            IDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // GetInt32 and GetDateTime expect the provider's value to already
                                // be of that type and do not convert it, so columns 4 to 8 have to
                                // come back as an integer and date/time values, as CreateTables
                                // declares them.
                                var batch = new BatchData
                                {
                                    BatchId = reader.GetString(0),
                                    Name = reader.GetString(1),
                                    LocationId = reader.GetString(2),
                                    State = reader.GetString(3),
                                    DayNo = reader.GetInt32(4),
                                    GenerationTime = reader.GetDateTime(5),
                                    FinishTime = reader.GetDateTime(6),
                                    AnimalArrival = reader.GetDateTime(7),
                                    TimeStamp = reader.GetDateTime(8)
                                };

                                batches.Add(batch);
                            }

                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            // A read failure is logged and the batches collected so far are
                            // returned. The caller receives a list either way and cannot tell a
                            // partial list from a complete one.
                            LoggerService.Instance.Error(string.Format("DbProvider.GetAllBatches(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection errors also leave the list empty rather than null, so callers can
                // iterate the result without a null check.
                LoggerService.Instance.Error(string.Format("DbProvider.GetAllBatches(): Connection Failed. Error={0}", ex.Message), ex);
            }

            return batches;
        }

        /// <summary>
        /// Unlike GetKeyinfos, this has no filter and fills all fourteen fields, reading each by
        /// its position in the SELECT list.
        /// </summary>
        public List<KeyInfoData> GetAllKeyInfo()
        {
            // Results are sorted by Category, then DisplayName. A NULL in any column makes the Get
            // call throw, and only rows read before it are returned.
            string sql = "SELECT LocationId, Name, Category, DisplayName, DisplayCategory, DisplayGroup, Description, ValueType, Units, Advanced, CreatedDate, LineDraw, LineType, LineColor FROM tblkeyinfos order by Category, DisplayName asc";
            var keyinfos = new List<KeyInfoData>();

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmd = GetDbCommand())
                    {
                        try
                        {
                            cmd.CommandText = sql;
                            cmd.Connection = con;

                            IDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // Advanced is read with GetInt16 from a column declared BIT. The
                                // provider has to return a 16-bit integer for that column, or the
                                // first row throws and the returned list stays empty.
                                var keyinfo = new KeyInfoData
                                {
                                    LocationId = reader.GetString(0),
                                    Name = reader.GetString(1),
                                    Category = reader.GetString(2),
                                    DisplayName = reader.GetString(3),
                                    DisplayCategory = reader.GetString(4),
                                    DisplayGroup = reader.GetString(5),
                                    Description = reader.GetString(6),
                                    ValueType = reader.GetString(7),
                                    Units = reader.GetString(8),
                                    Advanced = reader.GetInt16(9),
                                    CreatedDate = reader.GetDateTime(10),
                                    LineDraw = reader.GetString(11),
                                    LineType = reader.GetString(12),
                                    LineColor = reader.GetString(13)
                                };

                                keyinfos.Add(keyinfo);
                            }

                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetAllKeyInfo(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetAllKeyInfo(): Connection Failed. Error={0}", ex.Message), ex);
            }

            return keyinfos;
        }



        /// <summary>
        /// Matches Type exactly and returns each LocationId once. On error, the ids read so far are
        /// returned.
        /// </summary>
        public List<string> GetLocationByAppType(string appType)
        {
            string sql = "Select Distinct(LocationId) from tblapplications Where Type = @apptype";
            List<string> queryResults = new List<string>();

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();
                    using (var cmd = GetDbCommand())
                    {

                        try
                        {
                            cmd.CommandText = sql;
                            cmd.Connection = con;

                            // appType is compared with '=', so 'Broiler' and 'broiler' match each
                            // other only if the column's collation ignores case.
                            AddCommandParameter(cmd, "@apptype", appType);

                            IDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // DISTINCT can still return one NULL LocationId row. GetString
                                // throws on it, and the read ends with the ids gathered before
                                // that row.
                                queryResults.Add(reader.GetString(0));
                            }

                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetLocationByAppType(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetLocationByAppType(): Connection Failed. Error={0}", ex.Message), ex);
            }

            return queryResults;
        }

        /// <summary>
        /// Returns OK even when no row matches. The caller sees that only from the list, which is
        /// then unchanged, or newly created if null was passed in.
        /// </summary>
        public ErrorCode GetApplications(string locationId, ref List<ApplicationData> applications)
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        try
                        {
                            cmd.Connection = con;

                            // A null or whitespace locationId returns the applications of all
                            // locations.
                            if (string.IsNullOrWhiteSpace(locationId))
                            {
                                cmd.CommandText = "SELECT Name,Type,LocationId,CreatedDate FROM tblapplications;";
                            }
                            else
                            {
                                cmd.CommandText = "SELECT Name,Type,LocationId,CreatedDate FROM tblapplications WHERE LocationId=@location;";
                                AddCommandParameter(cmd, "@location", locationId);
                            }

                            using (var reader = cmd.ExecuteReader())
                            {
                                // Rows are appended to the caller's list, which is created only
                                // when null and never cleared. After a failure, it may already
                                // hold rows added before the error.
                                applications = applications ?? new List<ApplicationData>();
                                while (reader.Read())
                                {
                                    // Columns are read by name and cast directly. A NULL in Name,
                                    // Type, LocationId or CreatedDate comes back as DBNull, the
                                    // cast throws InvalidCastException, and the call returns
                                    // QueryFailed with the rows read before it still in the list.
                                    applications.Add(new ApplicationData
                                    {
                                        Name = (string)reader["Name"],
                                        Type = (string)reader["Type"],
                                        LocationId = (string)reader["LocationId"],
                                        CreatedDate = (DateTime)reader["CreatedDate"]
                                    });
                                }
                            }

                            // Returning from inside the using blocks still disposes the reader,
                            // the command and the connection before control leaves the method.
                            return ErrorCode.OK;
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetApplications(): Failed. Error={0}", ex.Message), ex);
                            return ErrorCode.QueryFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetApplications(): Connection Failed. Error={0}", ex.Message), ex);
                // ConnectionFailed covers failures before the inner try: creating the connection
                // or command, opening the connection, or a null connection from GetDbConnection.
                return ErrorCode.ConnectionFailed;
            }
        }

        /// <summary>
        /// Reads batches by column name rather than by position, so unlike GetAllBatches it does
        /// not depend on the column order of a derived query.
        /// </summary>
        public ErrorCode GetBatches(string locationId, ref List<BatchData> batches)
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        try
                        {
                            cmd.Connection = con;

                            // A null or whitespace locationId returns all batches. Rows are
                            // appended to the caller's list, which is not cleared.
                            if (string.IsNullOrWhiteSpace(locationId))
                            {
                                cmd.CommandText = "SELECT BatchId,Name,LocationId,State,DayNo,GenerationTime,FinishTime,AnimalArrival,TimeStamp FROM tblbatches;";
                            }
                            else
                            {
                                cmd.CommandText = "SELECT BatchId,Name,LocationId,State,DayNo,GenerationTime,FinishTime,AnimalArrival,TimeStamp FROM tblbatches WHERE LocationId=@location;";
                                AddCommandParameter(cmd, "@location", locationId);
                            }

                            using (var reader = cmd.ExecuteReader())
                            {
                                batches = batches ?? new List<BatchData>();
                                while (reader.Read())
                                {
                                    // DayNo is unboxed with (int), so the stored value must arrive
                                    // as exactly a 32-bit integer. A long or short from the
                                    // provider, or a NULL, throws InvalidCastException and ends
                                    // the read with QueryFailed.
                                    batches.Add(new BatchData
                                    {
                                        BatchId = (string)reader["BatchId"],
                                        Name = (string)reader["Name"],
                                        LocationId = (string)reader["LocationId"],
                                        State = (string)reader["State"],
                                        DayNo = (int)reader["DayNo"],
                                        GenerationTime = (DateTime)reader["GenerationTime"],
                                        FinishTime = (DateTime)reader["FinishTime"],
                                        AnimalArrival = (DateTime)reader["AnimalArrival"],
                                        TimeStamp = (DateTime)reader["TimeStamp"]
                                    });
                                }
                            }

                            return ErrorCode.OK;
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetBatches(): Failed. Error={0}", ex.Message), ex);
                            return ErrorCode.QueryFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetBatches(): Connection Failed. Error={0}", ex.Message), ex);
                return ErrorCode.ConnectionFailed;
            }
        }

        /// <summary>
        /// Each filter is an exact match, and any mix of the three can be given. All three blank
        /// selects the whole table.
        /// </summary>
        public ErrorCode GetKeyinfos(string locationId, string category, string name, ref List<KeyInfoData> keyinfos)
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        try
                        {
                            cmd.Connection = con;

                            // With no filter, the whole table is returned.
                            if (string.IsNullOrWhiteSpace(locationId) &&
                                string.IsNullOrWhiteSpace(category) &&
                                string.IsNullOrWhiteSpace(name))
                            {
                                // SELECT * is read by column name below, so the column order of
                                // tblkeyinfos does not matter here, unlike in GetAllKeyInfo, which
                                // reads by position.
                                cmd.CommandText = "SELECT * FROM tblkeyinfos;";
                            }
                            else
                            {
                                // hasArg records whether a clause has been written, so AND goes
                                // only between clauses. In this branch at least one filter is
                                // non-blank, so WHERE is always followed by a condition.
                                bool hasArg = false;
                                // Only non-blank filters become clauses, joined with AND. For
                                // example, category and name give "SELECT * FROM tblkeyinfos WHERE
                                // Category=@cat AND Name=@name".
                                var sb = new StringBuilder("SELECT * FROM tblkeyinfos WHERE");

                                if (!string.IsNullOrWhiteSpace(locationId))
                                {
                                    sb.Append(" LocationId=@location");
                                    AddCommandParameter(cmd, "@location", locationId);
                                    hasArg = true;
                                }

                                if (!string.IsNullOrWhiteSpace(category))
                                {
                                    if (hasArg)
                                    {
                                        sb.Append(" AND");
                                    }
                                    sb.Append(" Category=@cat");
                                    AddCommandParameter(cmd, "@cat", category);
                                    hasArg = true;
                                }

                                if (!string.IsNullOrWhiteSpace(name))
                                {
                                    if (hasArg)
                                    {
                                        sb.Append(" AND");
                                    }
                                    sb.Append(" Name=@name");
                                    // hasArg is not set after the name clause because no clause
                                    // follows it.
                                    AddCommandParameter(cmd, "@name", name);
                                }

                                cmd.CommandText = sb.ToString();
                            }

                            using (var reader = cmd.ExecuteReader())
                            {
                                keyinfos = keyinfos ?? new List<KeyInfoData>();
                                // ValueType and Units are cast with (string) although both are
                                // nullable in the table script. A NULL in either ends the read
                                // with QueryFailed, and the rows added before it stay in the list.
                                while (reader.Read())
                                {
                                    // Only six fields are filled from SELECT *; the display, line
                                    // and description fields keep their defaults.
                                    keyinfos.Add(new KeyInfoData
                                    {
                                        LocationId = (string)reader["LocationId"],
                                        Category = (string)reader["Category"],
                                        Name = (string)reader["Name"],
                                        ValueType = (string)reader["ValueType"],
                                        Units = (string)reader["Units"],
                                        CreatedDate = (DateTime)reader["CreatedDate"],
                                    });
                                }
                            }

                            return ErrorCode.OK;
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetKeyinfos(): Failed. Error={0}", ex.Message), ex);
                            return ErrorCode.QueryFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetKeyinfos(): Connection Failed. Error={0}", ex.Message), ex);
                return ErrorCode.ConnectionFailed;
            }
        }

        public ErrorCode GetKeyvalues(string locationId, string category, string name, ref List<KeyValueData> keyvalues)
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        try
                        {
                            cmd.Connection = con;

                            if (string.IsNullOrWhiteSpace(locationId) &&
                                string.IsNullOrWhiteSpace(category) &&
                                string.IsNullOrWhiteSpace(name))
                            {
                                cmd.CommandText = "SELECT * FROM tblkeyvalues;";
                            }
                            else
                            {
                                bool hasArg = false;
                                // Same filter building as GetKeyinfos: non-blank filters only,
                                // joined with AND.
                                var sb = new StringBuilder("SELECT * FROM tblkeyvalues WHERE");

                                if (!string.IsNullOrWhiteSpace(locationId))
                                {
                                    sb.Append(" LocationId=@location");
                                    AddCommandParameter(cmd, "@location", locationId);
                                    hasArg = true;
                                }

                                if (!string.IsNullOrWhiteSpace(category))
                                {
                                    if (hasArg)
                                    {
                                        sb.Append(" AND");
                                    }
                                    sb.Append(" Category=@cat");
                                    AddCommandParameter(cmd, "@cat", category);
                                    hasArg = true;
                                }

                                if (!string.IsNullOrWhiteSpace(name))
                                {
                                    if (hasArg)
                                    {
                                        sb.Append(" AND");
                                    }
                                    sb.Append(" Name=@name");
                                    AddCommandParameter(cmd, "@name", name);
                                }

                                cmd.CommandText = sb.ToString();
                            }

                            using (var reader = cmd.ExecuteReader())
                            {
                                keyvalues = keyvalues ?? new List<KeyValueData>();
                                while (reader.Read())
                                {
                                    // Value and Color use ?.ToString(). A NULL comes back as
                                    // DBNull, whose ToString() is an empty string, so these two
                                    // fields read as "" while a NULL in the other columns makes
                                    // the cast throw.
                                    keyvalues.Add(new KeyValueData
                                    {
                                        LocationId = (string)reader["LocationId"],
                                        Category = (string)reader["Category"],
                                        Name = (string)reader["Name"],
                                        Value = reader["Value"]?.ToString(),
                                        Color = reader["Color"]?.ToString(),
                                        TimeStamp = (DateTime)reader["TimeStamp"]
                                    });
                                }
                            }

                            return ErrorCode.OK;
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetKeyvalues(): Failed. Error={0}", ex.Message), ex);
                            return ErrorCode.QueryFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetKeyvalues(): Connection Failed. Error={0}", ex.Message), ex);
                return ErrorCode.ConnectionFailed;
            }
        }

        /// <summary>
        /// Reads locations as flat rows without following ParentId. Filtering by an id returns at
        /// most one row, since LocationId is the primary key of tbllocations.
        /// </summary>
        public ErrorCode GetLocations(string locationId, ref List<LocationData> locations)
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        try
                        {
                            cmd.Connection = con;

                            // A null or whitespace locationId returns all locations. Rows are
                            // appended to the caller's list.
                            if (string.IsNullOrWhiteSpace(locationId))
                            {
                                cmd.CommandText = "SELECT LocationId,Name,Type,ParentId,CreatedDate FROM tbllocations;";
                            }
                            else
                            {
                                cmd.CommandText = "SELECT LocationId,Name,Type,ParentId,CreatedDate FROM tbllocations WHERE LocationId=@location;";
                                AddCommandParameter(cmd, "@location", locationId);
                            }

                            using (var reader = cmd.ExecuteReader())
                            {
                                locations = locations ?? new List<LocationData>();
                                while (reader.Read())
                                {
                                    // ParentId goes through ToString(), so a root location with a
                                    // NULL parent reads as an empty string instead of throwing.
                                    locations.Add(new LocationData
                                    {
                                        LocationId = (string)reader["LocationId"],
                                        Name = (string)reader["Name"],
                                        Type = (string)reader["Type"],
                                        ParentId = reader["ParentId"].ToString(),
                                        CreatedDate = (DateTime)reader["CreatedDate"]
                                    });
                                }
                            }

                            return ErrorCode.OK;
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetLocations(): Failed. Error={0}", ex.Message), ex);
                            return ErrorCode.QueryFailed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetLocations(): Connection Failed. Error={0}", ex.Message), ex);
                return ErrorCode.ConnectionFailed;
            }
        }

        /// <summary>
        /// Only the three types named in the SQL are counted; any other application type under the
        /// farm prefix has no effect on the result.
        /// </summary>
        public FarmApplicationType GetFarmApplicationType(string farmLocationId)
        {
            // LIKE with a trailing '%' makes this cover the farm id and every location id that
            // starts with it. GROUP BY returns each type at most once.
            string sql = "Select Type from tblapplications Where LocationId LIKE @location  and (type = 'Broiler' or type = 'Breeder' or type = 'Air Clean') Group By Type";
            List<string> queryResults = new List<string>();
            FarmApplicationType retval = FarmApplicationType.None;

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();
                    using (var cmd = GetDbCommand())
                    {

                        try
                        {
                            cmd.CommandText = sql;
                            // Worked case: farmLocationId "F1" binds "F1%". If houses F1/H1 and
                            // F1/H2 have Broiler and Air Clean applications, the query returns
                            // those two types and the result below is AirClean.
                            AddCommandParameter(cmd, "@location", farmLocationId + "%");
                            cmd.Connection = con;

                            IDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // The types are compared below with exact spelling, including the
                                // space in 'Air Clean', so the values returned by the query must
                                // match those literals.
                                var newItem = reader.GetString(0);
                                queryResults.Add(newItem);
                            }

                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetFarmApplicationType(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetFarmApplicationType(): Connection Failed. Error={0}", ex.Message), ex);
            }

            // queryResults is created above and never reassigned, so this test always passes.
            if (queryResults != null)
            {
                // When a farm has several application types, Breeder takes precedence over Air
                // Clean, and Air Clean over Broiler. A query failure leaves the list empty, so the
                // result is None.
                if (queryResults.Contains("Breeder"))
                {
                    retval = FarmApplicationType.Breeder;
                }
                else if (queryResults.Contains("Air Clean"))
                {
                    retval = FarmApplicationType.AirClean;
                }
                else if (queryResults.Contains("Broiler"))
                {
                    retval = FarmApplicationType.Broiler;
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns one row for each stored reading of the requested names under the farm prefix,
        /// with the key's category and units, the house id and the farm id. Any error leaves the
        /// list empty or partly filled.
        /// </summary>
        public List<CategoryKeyvalueData> GetCategoryKeyValue(List<string> filteredKeyvalues, string farmLocationId)
        {
            List<CategoryKeyvalueData> ret = new List<CategoryKeyvalueData>();

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmd = GetDbCommand())
                    {
                        try
                        {
                            // A null filteredKeyvalues list makes the foreach throw inside this
                            // try. The error is logged and an empty list is returned.
                            List<string> inparam = new List<string>();
                            int count = 0;
                            // Builds one placeholder per requested name so each name is sent as a
                            // parameter. For example, three names give @kv0, @kv1, @kv2 and the
                            // clause "kv.Name in (@kv0,@kv1,@kv2)".
                            foreach (var item in filteredKeyvalues)
                            {
                                inparam.Add("@kv" + count.ToString());
                                // Each name goes into a parameter value and never into the SQL
                                // text; only the generated placeholder names are formatted into
                                // the query below.
                                AddCommandParameter(cmd, "@kv" + count.ToString(), item);
                                count++;
                            }
                            // The query joins each value's location (house) to its parent location
                            // (farm). Values whose location has no row, or whose parent id has no
                            // row, are left out. tblkeyinfos is left-joined, so values with no
                            // matching definition still appear, with empty Category and Units.
                            cmd.CommandText = string.Format("SELECT kv.Name as keyvalue_name, kv.TimeStamp as keyvalue_timestamp, kv.Value as keyvalue_value, ki.Category, ki.Units, l1.LocationId as house_id, l2.LocationId as farm_id FROM tblkeyvalues kv JOIN tbllocations as l1 ON kv.LocationId = l1.LocationId JOIN tbllocations as l2 ON l1.ParentId = l2.LocationId LEFT JOIN tblkeyinfos ki ON ki.Name = kv.Name AND kv.Category = ki.Category WHERE l1.LocationId LIKE @location AND kv.Name in ({0})", string.Join(",", inparam));
                            cmd.Connection = con;
                            // Prefix match: farmLocationId "F1" becomes "F1%", which selects the
                            // farm row itself and any house whose id starts with it.
                            AddCommandParameter(cmd, "@location", farmLocationId + "%");
                            // This logs the SQL text with placeholder names only; parameter values
                            // do not appear in it.
                            LoggerService.Instance.Debug(string.Format("Full query : {0}", cmd.CommandText));
                            using (var reader = cmd.ExecuteReader())
                            {
                                // A house with several readings of the same name yields one row
                                // per timestamp. Nothing here aggregates them or picks the latest
                                // one.
                                while (reader.Read())
                                {
                                    // Every NULL column is mapped to an empty string or
                                    // default(DateTime), so rows with partial joins never throw
                                    // while being read.
                                    var dataitem = new CategoryKeyvalueData()
                                    {
                                        Name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
                                        KvTimeStamp = reader.IsDBNull(1) ? default(DateTime) : reader.GetDateTime(1),
                                        Value = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                        Category = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                        Units = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                                        LocationId = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                                        FarmLocationId = reader.IsDBNull(6) ? string.Empty : reader.GetString(6)
                                    };

                                    // TimeStamp mirrors the key value's own timestamp. A NULL
                                    // timestamp becomes default(DateTime) here, not an error.
                                    dataitem.TimeStamp = dataitem.KvTimeStamp;
                                    ret.Add(dataitem);
                                }

                                reader.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetCategoryKeyValue(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetCategoryKeyValue(): Connection Failed. Error={0}", ex.Message), ex);
            }

            return ret;
        }

        /// <summary>
        /// Unlike AddOrUpdateBatch and the other item upserts, an empty list counts as a failure
        /// here rather than returning OK.
        /// </summary>
        public ErrorCode AddOrUpdateCategoryBroilerReport(List<CategoryReportData> crlist)
        {
            // A null or empty list returns InsertFailed without opening a connection.
            if (crlist == null || crlist.Count <= 0)
            {
                return ErrorCode.InsertFailed;
            }

            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            try
                            {

                                // A broiler report row is identified by FarmId, SelectBatch, Ref
                                // and TimeStamp. SelectBatch and Ref are stored as their int
                                // values.
                                cmdSelect.CommandText = "SELECT COUNT(*) FROM tblcategoryreport WHERE FarmId=@farmid And SelectBatch=@batch And Ref=@ref And TimeStamp=@timestamp;";
                                cmdSelect.Connection = con;
                                cmd.Connection = con;

                                // The whole loop shares one try, so the first failing report stops
                                // the remaining items. The result is the outcome of the last item
                                // written.
                                foreach (var cr in crlist)
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@farmid", cr.FarmId);
                                    // The same int casts are applied in this lookup and in both
                                    // writes. The COUNT can only find an existing row if the
                                    // lookup binds SelectBatch and Ref the same way the stored row
                                    // was written.
                                    AddCommandParameter(cmdSelect, "@batch", (int)cr.SelectBatch);
                                    AddCommandParameter(cmdSelect, "@ref", (int)cr.Ref);
                                    // TimeStamp is part of the key, so a report for the same farm,
                                    // batch and reference at a new timestamp adds a row instead of
                                    // replacing the earlier one.
                                    AddCommandParameter(cmdSelect, "@timestamp", cr.TimeStamp);
                                    int rowsAffected;
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        // The insert statement spells the weight parameter
                                        // @avgweigthtbird, and the update statement below spells
                                        // it @avgweightbird. Each AddCommandParameter call must
                                        // use the same spelling as its own statement.
                                        cmd.CommandText = "Insert Into tblcategoryreport (FarmId, SelectBatch, Ref, TimeStamp, Name, Dates, NoHouse, AvgLastDay, TotalBirds, AvgWeightBird, AvgDailyGain, AvgFeedBird, AvgWaterBird, AvgFCR, AvgPEF, AvgMortality) Values (@farmid, @batch, @ref, @timestamp, @name, @dates, @nohouse, @avglastday, @avgtotalbirds, @avgweigthtbird, @avgdailygain, @avgfeedbird, @avgwaterbird, @avgfcr, @avgpef, @avgmortality);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@batch", (int)cr.SelectBatch);
                                        AddCommandParameter(cmd, "@ref", (int)cr.Ref);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@name", cr.Name);
                                        AddCommandParameter(cmd, "@dates", cr.Dates);
                                        AddCommandParameter(cmd, "@nohouse", cr.NoHouse);
                                        AddCommandParameter(cmd, "@avglastday", cr.AvgLastDay);
                                        // TotalBirds is bound as @avgtotalbirds in both
                                        // statements. The parameter name differs from the column,
                                        // but it matches the name used in the SQL text.
                                        AddCommandParameter(cmd, "@avgtotalbirds", cr.TotalBirds);
                                        AddCommandParameter(cmd, "@avgweigthtbird", cr.AvgWeightBird);
                                        AddCommandParameter(cmd, "@avgdailygain", cr.AvgDailyGain);
                                        AddCommandParameter(cmd, "@avgfeedbird", cr.AvgFeedBird);
                                        AddCommandParameter(cmd, "@avgwaterbird", cr.AvgWaterBird);
                                        AddCommandParameter(cmd, "@avgfcr", cr.AvgFCR);
                                        AddCommandParameter(cmd, "@avgpef", cr.AvgPEF);
                                        AddCommandParameter(cmd, "@avgmortality", cr.AvgMortality);

                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        // The update changes the twelve report values; FarmId,
                                        // SelectBatch, Ref and TimeStamp appear only in the WHERE
                                        // clause and are never rewritten.
                                        cmd.CommandText = "Update tblcategoryreport SET Name = @name, Dates = @dates, NoHouse = @nohouse, AvgLastDay = @avglastday, TotalBirds = @avgtotalbirds, AvgWeightBird = @avgweightbird, AvgDailyGain =@avgdailygain, AvgFeedBird = @avgfeedbird, AvgWaterBird = @avgwaterbird, AvgFCR = @avgfcr, AvgPEF = @avgpef, AvgMortality = @avgmortality Where FarmId = @farmid And SelectBatch = @batch And Ref = @ref And TimeStamp = @timestamp";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@batch", (int)cr.SelectBatch);
                                        AddCommandParameter(cmd, "@ref", (int)cr.Ref);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@name", cr.Name);
                                        AddCommandParameter(cmd, "@dates", cr.Dates);
                                        AddCommandParameter(cmd, "@nohouse", cr.NoHouse);
                                        AddCommandParameter(cmd, "@avglastday", cr.AvgLastDay);
                                        AddCommandParameter(cmd, "@avgtotalbirds", cr.TotalBirds);
                                        AddCommandParameter(cmd, "@avgweightbird", cr.AvgWeightBird);
                                        AddCommandParameter(cmd, "@avgdailygain", cr.AvgDailyGain);
                                        AddCommandParameter(cmd, "@avgfeedbird", cr.AvgFeedBird);
                                        AddCommandParameter(cmd, "@avgwaterbird", cr.AvgWaterBird);
                                        AddCommandParameter(cmd, "@avgfcr", cr.AvgFCR);
                                        AddCommandParameter(cmd, "@avgpef", cr.AvgPEF);
                                        AddCommandParameter(cmd, "@avgmortality", cr.AvgMortality);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateCategoryBroilerReport(): Failed. Error={0}", ex.Message), ex);
                                // The first failing report ends the loop with InsertFailed. No
                                // transaction wraps the loop, so rows written before it remain.
                                ret = ErrorCode.InsertFailed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateBatch(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Follows the same count-then-write flow as the broiler report, writing to
        /// tblcategorybreederreport with separate female and male columns in place of the single
        /// bird totals.
        /// </summary>
        public ErrorCode AddOrUpdateCategoryBreederReport(List<CategoryReportData> crlist)
        {
            // A null or empty list returns InsertFailed without opening a connection.
            if (crlist == null || crlist.Count <= 0)
            {
                return ErrorCode.InsertFailed;
            }

            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            try
                            {

                                // A breeder report row is identified by FarmId, SelectBatch, Ref
                                // and TimeStamp, using the same key rules as the broiler report.
                                cmdSelect.CommandText = "SELECT COUNT(*) FROM tblcategorybreederreport WHERE FarmId=@farmid And SelectBatch=@batch And Ref=@ref And TimeStamp=@timestamp;";
                                cmdSelect.Connection = con;
                                cmd.Connection = con;

                                foreach (var cr in crlist)
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@farmid", cr.FarmId);
                                    AddCommandParameter(cmdSelect, "@batch", (int)cr.SelectBatch);
                                    AddCommandParameter(cmdSelect, "@ref", (int)cr.Ref);
                                    AddCommandParameter(cmdSelect, "@timestamp", cr.TimeStamp);
                                    int rowsAffected;
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        cmd.CommandText = "Insert Into tblcategorybreederreport (FarmId, SelectBatch, Ref, TimeStamp, Name, Dates, NoHouse, AvgLastDay, TotalFemaleBirds, TotalMaleBirds, AvgHenHoused, AvgHenWeek, AvgEggBirdWeek, AvgWeightFemaleBird, AvgWeightMaleBird, AvgFeedFemaleBird, AvgFeedMaleBird, AvgMortalityFemale, AvgMortalityMale) Values (@farmid, @batch, @ref, @timestamp, @name, @dates, @nohouse, @avglastday, @totalfemalebirds, @totalmalebirds, @avghenhoused, @avghenweek, @avgeggbirdweek, @avgweightfemalebird,@avgweightmalebird, @avgfeedfemalebird, @avgfeedmalebird, @avgmortalityfemale, @avgmortalitymale);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@batch", (int)cr.SelectBatch);
                                        AddCommandParameter(cmd, "@ref", (int)cr.Ref);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@name", cr.Name);
                                        AddCommandParameter(cmd, "@dates", cr.Dates);
                                        AddCommandParameter(cmd, "@nohouse", cr.NoHouse);
                                        AddCommandParameter(cmd, "@avglastday", cr.AvgLastDay);
                                        // Several model properties are named differently from
                                        // their columns and parameters, for example TotalFemale
                                        // for @totalfemalebirds and AvgFeedBirdFemale for
                                        // @avgfeedfemalebird. Each pair is mapped by hand,
                                        // identically in both statements.
                                        AddCommandParameter(cmd, "@totalfemalebirds", cr.TotalFemale);
                                        AddCommandParameter(cmd, "@totalmalebirds", cr.TotalMale);
                                        AddCommandParameter(cmd, "@avghenhoused", cr.AvgHenHoused);
                                        AddCommandParameter(cmd, "@avghenweek", cr.AvgHenWeek);
                                        AddCommandParameter(cmd, "@avgeggbirdweek", cr.AvgEggBirdWeek);
                                        AddCommandParameter(cmd, "@avgweightfemalebird", cr.AvgWeightFemale);
                                        AddCommandParameter(cmd, "@avgweightmalebird", cr.AvgWeightMale);
                                        AddCommandParameter(cmd, "@avgfeedfemalebird", cr.AvgFeedBirdFemale);
                                        AddCommandParameter(cmd, "@avgfeedmalebird", cr.AvgFeedBirdMale);
                                        AddCommandParameter(cmd, "@avgmortalityfemale", cr.AvgMortalityFemale);
                                        AddCommandParameter(cmd, "@avgmortalitymale", cr.AvgMortalityMale);


                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        // Fifteen value columns change on update. The four key
                                        // columns identify the row and are never rewritten.
                                        cmd.CommandText = "Update tblcategorybreederreport SET Name = @name, Dates = @dates, NoHouse = @nohouse, AvgLastDay = @avglastday, TotalFemaleBirds = @totalfemalebirds, TotalMaleBirds = @totalmalebirds, AvgHenHoused = @avghenhoused, AvgHenWeek = @avghenweek, AvgEggBirdWeek = @avgeggbirdweek, AvgWeightFemaleBird = @avgweightfemalebird, AvgWeightMaleBird = @avgweightmalebird, AvgFeedFemaleBird = @avgfeedfemalebird, AvgFeedMaleBird = @avgfeedmalebird, AvgMortalityFemale = @avgmortalityfemale, AvgMortalityMale =@avgmortalitymale Where FarmId = @farmid And SelectBatch = @batch And Ref = @ref And TimeStamp = @timestamp";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@batch", (int)cr.SelectBatch);
                                        AddCommandParameter(cmd, "@ref", (int)cr.Ref);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@name", cr.Name);
                                        AddCommandParameter(cmd, "@dates", cr.Dates);
                                        AddCommandParameter(cmd, "@nohouse", cr.NoHouse);
                                        AddCommandParameter(cmd, "@avglastday", cr.AvgLastDay);
                                        AddCommandParameter(cmd, "@totalfemalebirds", cr.TotalFemale);
                                        AddCommandParameter(cmd, "@totalmalebirds", cr.TotalMale);
                                        AddCommandParameter(cmd, "@avghenhoused", cr.AvgHenHoused);
                                        AddCommandParameter(cmd, "@avghenweek", cr.AvgHenWeek);
                                        AddCommandParameter(cmd, "@avgeggbirdweek", cr.AvgEggBirdWeek);
                                        AddCommandParameter(cmd, "@avgweightfemalebird", cr.AvgWeightFemale);
                                        AddCommandParameter(cmd, "@avgweightmalebird", cr.AvgWeightMale);
                                        AddCommandParameter(cmd, "@avgfeedfemalebird", cr.AvgFeedBirdFemale);
                                        AddCommandParameter(cmd, "@avgfeedmalebird", cr.AvgFeedBirdMale);
                                        AddCommandParameter(cmd, "@avgmortalityfemale", cr.AvgMortalityFemale);
                                        AddCommandParameter(cmd, "@avgmortalitymale", cr.AvgMortalityMale);
                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateCategoryBreederReport(): Failed. Error={0}", ex.Message), ex);
                                ret = ErrorCode.InsertFailed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateCategoryBreederReport(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Uses the same count-then-write flow as the other report writers. An update changes only
        /// the system count and the two conductivity averages.
        /// </summary>
        public ErrorCode AddOrUpdateCategoryBioReport(List<CategoryReportBioData> crlist)
        {
            // A null or empty list returns InsertFailed without opening a connection.
            if (crlist == null || crlist.Count <= 0)
            {
                return ErrorCode.InsertFailed;
            }

            ErrorCode ret = ErrorCode.OK;

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmdSelect = GetDbCommand())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            try
                            {
                                // An air-cleaning report row is identified by FarmId, SelectYear
                                // and TimeStamp.
                                cmdSelect.CommandText = "SELECT COUNT(*) FROM tblcategorybioreport WHERE FarmId=@farmid And SelectYear=@year And TimeStamp=@timestamp;";
                                cmdSelect.Connection = con;
                                cmd.Connection = con;

                                // The whole loop shares one try, so the first failing row stops
                                // the remaining rows.
                                foreach (var cr in crlist)
                                {
                                    bool found = false;

                                    cmdSelect.Parameters.Clear();
                                    AddCommandParameter(cmdSelect, "@farmid", cr.FarmId);
                                    // SelectYear is bound as it is, without the int cast used for
                                    // SelectBatch and Ref in the other two reports.
                                    AddCommandParameter(cmdSelect, "@year", cr.SelectYear);
                                    AddCommandParameter(cmdSelect, "@timestamp", cr.TimeStamp);
                                    int rowsAffected;
                                    int.TryParse(cmdSelect.ExecuteScalar().ToString(), out rowsAffected);

                                    if (rowsAffected > 0)
                                    {
                                        found = true;
                                    }

                                    if (!found)
                                    {
                                        cmd.CommandText = "Insert Into tblcategorybioreport (FarmId, SelectYear, TimeStamp, NumAirCleanSystem, AvgConductivity1, AvgConductivity2) Values (@farmid, @year, @timestamp, @numaircleansystem, @avgconductivity1, @avgconductivity2);";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@year", cr.SelectYear);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@numaircleansystem", cr.NumAirCleanSystem);
                                        AddCommandParameter(cmd, "@avgconductivity1", cr.AvgConductivity1);
                                        AddCommandParameter(cmd, "@avgconductivity2", cr.AvgConductivity2);

                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.InsertFailed;
                                    }
                                    else
                                    {
                                        cmd.CommandText = "Update tblcategorybioreport SET NumAirCleanSystem = @numaircleansystem, AvgConductivity1 = @avgconductivity1, AvgConductivity2 = @avgconductivity2 Where FarmId = @farmid And SelectYear = @year And TimeStamp = @timestamp";
                                        cmd.Parameters.Clear();
                                        AddCommandParameter(cmd, "@farmid", cr.FarmId);
                                        AddCommandParameter(cmd, "@year", cr.SelectYear);
                                        AddCommandParameter(cmd, "@timestamp", cr.TimeStamp);
                                        AddCommandParameter(cmd, "@numaircleansystem", cr.NumAirCleanSystem);
                                        AddCommandParameter(cmd, "@avgconductivity1", cr.AvgConductivity1);
                                        AddCommandParameter(cmd, "@avgconductivity2", cr.AvgConductivity2);

                                        ret = cmd.ExecuteNonQuery() > 0 ? ErrorCode.Inserted : ErrorCode.UpdateFailed;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateCategoryBioReport(): Failed. Error={0}", ex.Message), ex);
                                // The first failure ends the call with InsertFailed; rows written
                                // before it stay in the table.
                                ret = ErrorCode.InsertFailed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.AddOrUpdateCategoryBioReport(): Connection Failed. Error={0}", ex.Message), ex);
                ret = ErrorCode.ConnectionFailed;
            }

            return ret;
        }

        /// <summary>
        /// Uses the same query and positional mapping as GetAllBatches, but binds the farm id plus
        /// '%'. With a LIKE filter, farm "F1" then selects batches stored at F1 and at every id
        /// that starts with F1.
        /// </summary>
        public List<BatchData> GetAllBatchesByLocation(string farmLocationId)
        {
            string sql = GetAllBatchesQuery;
            var batches = new List<BatchData>();

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    using (var cmd = GetDbCommand())
                    {
                        try
                        {
                            cmd.CommandText = sql;
                            AddCommandParameter(cmd, "@location", farmLocationId + "%");
                            cmd.Connection = con;

                            IDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                var batch = new BatchData
                                {
                                    BatchId = reader.GetString(0),
                                    Name = reader.GetString(1),
                                    LocationId = reader.GetString(2),
                                    State = reader.GetString(3),
                                    DayNo = reader.GetInt32(4),
                                    GenerationTime = reader.GetDateTime(5),
                                    FinishTime = reader.GetDateTime(6),
                                    AnimalArrival = reader.GetDateTime(7),
                                    TimeStamp = reader.GetDateTime(8)
                                };

                                batches.Add(batch);
                            }

                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            LoggerService.Instance.Error(string.Format("DbProvider.GetAllBatches(): Failed. Error={0}", ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.GetAllBatches(): Connection Failed. Error={0}", ex.Message), ex);
            }

            return batches;
        }

        protected static void AddCommandParameter(IDbCommand cmd, string name, object value)
        {
            var param = cmd.CreateParameter();
            param.ParameterName = name;
            // A null value is sent as DBNull so the column is stored as NULL. The parameter is
            // created by the command so it matches the provider in use.
            param.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(param);
        }

        #region Abstract Method
        /// <summary>
        /// The base version returns null; a derived class can supply a data adapter for its own
        /// provider.
        /// </summary>
        protected virtual IDbDataAdapter GetDataAdapter()
        {
            return null;
        }
        /// <summary>
        /// Every database method calls this for a fresh command and disposes it afterwards. With
        /// the base null, each of those methods fails inside its try, so a derived class must
        /// override it.
        /// </summary>
        protected virtual IDbCommand GetDbCommand()
        {
            return null;
        }
        /// <summary>
        /// Callers open the returned connection and dispose it in a using block, so every call must
        /// return a new, unopened instance. A shared instance would be disposed after its first
        /// use.
        /// </summary>
        protected virtual IDbConnection DefaultDBConnection()
        {
            return null;
        }
        /// <summary>
        /// Follows the same ownership rule as DefaultDBConnection, for the connection to the target
        /// database. It is reached only through GetDbConnection's name check.
        /// </summary>
        protected virtual IDbConnection DBConnection()
        {
            return null;
        }
        #endregion

        #region Private Methode

        private IDbConnection GetDefaultDbConnection()
        {
            // Returns null when no database name is configured; the callers' Open then throws
            // inside their try. This connection serves the steps that run before the database is
            // known to exist: the connection test, the existence check and database creation.
            if (string.IsNullOrWhiteSpace(DBName))
            {
                LoggerService.Instance.Debug("DbProvider.GetDefaultDbConnection() - no config loaded");
                return null;
            }

            return DefaultDBConnection();
        }

        private IDbConnection GetDbConnection()
        {
            // Only names made of ASCII letters, digits and underscores get a connection. Otherwise
            // this returns null, and the caller's con.Open() throws inside its own try, so the
            // caller reports its connection-failure result instead of reaching the database.
            if (!Regex.IsMatch(DBName, @"^[a-zA-Z0-9_]*$"))
            {
                LoggerService.Instance.Debug("DbProvider.GetDbConnection() - Databasename only allow letters");
                return null;
            }

            // The pattern also accepts an empty name, which passes this check. A null name makes
            // Regex.IsMatch throw ArgumentNullException, and every caller's catch handles that in
            // the same way as its other connection errors.
            return DBConnection();
        }

        /// <summary>
        /// Both index checks share one connection and one command; CommandText and CommandTimeout
        /// are reset before each statement. If every attempt throws, each index costs three
        /// attempts and three one-second pauses, so at least six seconds pass before Begin
        /// continues.
        /// </summary>
        private void CreateIndexIfNotExist()
        {
            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();
                    using (var cmd = GetDbCommand())
                    {
                        cmd.Connection = con;
                        // success stays false once any attempt has thrown, even if a later attempt
                        // succeeds. The final error line can therefore be logged after a retry
                        // that recovered.
                        bool success = true;

                        // Up to three attempts, with a one-second pause after each failed attempt.
                        // When the index is missing, the iteration that creates it does not break;
                        // the next iteration's check finds the index and breaks, so a normal
                        // creation runs the check twice.
                        for (int retries = 0; retries < 3; ++retries)
                        {
                            try
                            {
                                cmd.CommandText = KeyvalueIndexQuery;
                                // In ADO.NET a CommandTimeout of 0 means no time limit for the
                                // existence check. Creating the index gets 300 seconds because it
                                // scans the whole table.
                                cmd.CommandTimeout = 0;
                                // KeyvalueIndexQuery must return a count of matching indexes; any
                                // value above zero means the index exists and ends the loop.
                                if (Convert.ToInt32(cmd.ExecuteScalar()) <= 0)
                                {
                                    cmd.CommandText = CreateKeyvalueIndexQuery;
                                    cmd.CommandTimeout = 300;
                                    cmd.ExecuteNonQuery();
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                success = false;
                                LoggerService.Instance.Error(string.Format("Create index for keyvalue table SQL query failed. Count={0}", (retries + 1)), ex);
                                Thread.Sleep(1000);
                            }
                        }

                        if (!success)
                        {
                            LoggerService.Instance.Error("Create index failed for keyvalue table!");
                        }

                        // Reset so the keyinfo loop reports its own failures independently of the
                        // outcome of the keyvalue loop.
                        success = true;
                        // Same pattern as the keyvalue index: check, create when the count is
                        // zero, and re-check on the next pass.
                        for (int retries = 0; retries < 3; ++retries)
                        {
                            try
                            {
                                cmd.CommandText = KeyinfoIndexQuery;
                                cmd.CommandTimeout = 0;
                                if (Convert.ToInt32(cmd.ExecuteScalar()) <= 0)
                                {
                                    cmd.CommandText = CreateKeyinfoIndexQuery;
                                    cmd.CommandTimeout = 300;
                                    cmd.ExecuteNonQuery();
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                success = false;
                                LoggerService.Instance.Error(string.Format("Create index for keyinfo table SQL query failed. Count={0}", (retries + 1)), ex);
                                Thread.Sleep(1000);
                            }
                        }

                        if (!success)
                        {
                            LoggerService.Instance.Error("Create index failed for keyinfo table!");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when creating or opening the connection, creating the command, or
                // assigning its connection fails; query errors are handled inside the retry loops.
                LoggerService.Instance.Error(string.Format("Connection Failed. Error={0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Runs on the default connection because the target database does not exist yet. Any
        /// failure is logged and reported as false.
        /// </summary>
        private bool CreateDatabase()
        {
            string sql = CreateDatabaseQuery;
            bool ret = false;

            try
            {
                using (var con = GetDefaultDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {
                        con.Open();

                        cmd.CommandText = sql;
                        cmd.Connection = con;
                        // The affected-row count is ignored; getting past this call without an
                        // exception is the only success signal.
                        cmd.ExecuteNonQuery();
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.CreateDatabase(): Failed. Error={0}", ex.Message), ex);
                ret = false;
            }

            return ret;
        }

        private void CreateTables()
        {
            // The provider's date/time column type is substituted into every {0} placeholder.
            // Scripts without a placeholder ignore the extra argument.
            var DATETIMETYPE = DATETIME_TYPE;

            // Worked case: with DATETIME_TYPE returning "DATETIME", "CreatedDate {0}" in the
            // scripts below becomes "CreatedDate DATETIME". The list collects only the scripts for
            // tables reported absent, in the order the dictionary enumerates its keys.
            List<string> schemaCommands = new List<string>();
            // Column sizes bound what the upsert methods can store; for example, a LocationId,
            // Name or Category longer than 84 characters does not fit. Only tbllocations,
            // tblsettings, tblproductionreport and lookupexportstatus declare a primary key, so
            // uniqueness in the other tables rests on the select-then-write checks in the upsert
            // methods.
            var tableScript = new Dictionary<string, string>()
            {
                {"tbllocations", string.Format("Create TABLE tbllocations (LocationId NVARCHAR(84) PRIMARY KEY NOT NULL, Name NVARCHAR(84),Type NVARCHAR(84), ParentId NVARCHAR(84), CreatedDate {0});", DATETIMETYPE)},
                {"tblbatches", string.Format("Create TABLE tblbatches (BatchId NVARCHAR(84) NOT NULL, Name NVARCHAR(84), LocationId NVARCHAR(84), State NVARCHAR(84), DayNo INT, GenerationTime {0}, FinishTime {0}, AnimalArrival {0}, TimeStamp {0});", DATETIMETYPE)},
                {"tblkeyinfos", string.Format("Create TABLE tblkeyinfos (LocationId NVARCHAR(84) NOT NULL, Name NVARCHAR(84) NOT NULL, Category NVARCHAR(84) NOT NULL,DisplayName NVARCHAR(128), DisplayCategory NVARCHAR(128), DisplayGroup NVARCHAR(128), Description NVARCHAR(480),ValueType NVARCHAR(84), Units NVARCHAR(84), Advanced BIT, CreatedDate {0}, LineDraw NVARCHAR(48),LineType NVARCHAR(48), LineColor NVARCHAR(48));", DATETIMETYPE)},
                {"tblkeyvalues",  string.Format("Create TABLE tblkeyvalues (LocationId NVARCHAR(84) NOT NULL, Name NVARCHAR(84) NOT NULL, Category NVARCHAR(84) NOT NULL,Value NVARCHAR(84), TimeStamp {0}, Color NVARCHAR(48));", DATETIMETYPE) },
                {"tblsettings", string.Format("Create TABLE tblsettings (Name NVARCHAR(45) PRIMARY KEY NOT NULL, Value NVARCHAR(100));", DATETIMETYPE) },
                {"tblexportstatus", string.Format("Create TABLE tblexportstatus (ExportDateTime {0} NOT NULL, ExportStatus SMALLINT);", DATETIMETYPE) },
                {"tblproductionreport",string.Format("Create TABLE tblproductionreport (ReportCategory NVARCHAR(45) PRIMARY KEY NOT NULL, KeyName NVARCHAR(45),KeyCategory NVARCHAR(45));", DATETIMETYPE) },
                {"lookupexportstatus",string.Format("Create TABLE lookupexportstatus (ExportStatus SMALLINT PRIMARY KEY NOT NULL, Description NVARCHAR(45));", DATETIMETYPE) },
                {"tblcategoryreport", string.Format("Create TABLE tblcategoryreport (FarmId NVARCHAR(84), SelectBatch INT, Ref INT, TimeStamp {0},Name NVARCHAR(84), Dates {0}, NoHouse INT, AvgLastDay INT, TotalBirds INT, AvgWeightBird NVARCHAR(84),AvgDailyGain NVARCHAR(84), AvgFeedBird NVARCHAR(84), AvgWaterBird NVARCHAR(84), AvgFCR NVARCHAR(84),AvgPEF NVARCHAR(84), AvgMortality NVARCHAR(84));", DATETIMETYPE)},
                {"tblcategorybreederreport", string.Format("Create TABLE tblcategorybreederreport (FarmId NVARCHAR(84), SelectBatch INT, Ref INT, TimeStamp {0},Name NVARCHAR(84), Dates {0}, NoHouse INT, AvgLastDay INT, TotalFemaleBirds INT, TotalMaleBirds INT,AvgHenHoused NVARCHAR(84), AvgHenWeek NVARCHAR(84), AvgEggBirdWeek NVARCHAR(84), AvgWeightFemaleBird NVARCHAR(84),AvgWeightMaleBird NVARCHAR(84), AvgFeedFemaleBird NVARCHAR(84), AvgFeedMaleBird NVARCHAR(84),AvgMortalityFemale NVARCHAR(84), AvgMortalityMale NVARCHAR(84));", DATETIMETYPE)},
                {"tblcategorybioreport", string.Format("Create TABLE tblcategorybioreport (FarmId NVARCHAR(84), SelectYear INT, TimeStamp {0},NumAirCleanSystem INT, AvgConductivity1 NVARCHAR(84), AvgConductivity2 NVARCHAR(84));", DATETIMETYPE)},
                {"tblexport", string.Format("Create TABLE tblexport (LocationId NVARCHAR(84), Name NVARCHAR(84), Type NVARCHAR(84), TimeStamp {0});", DATETIMETYPE)},
                {"tblapplications", string.Format("Create TABLE tblapplications (Name NVARCHAR(84), Type NVARCHAR(84), LocationId NVARCHAR(84), CreatedDate {0});", DATETIMETYPE)}
            };
            // Each check opens its own connection. Only tables reported missing are queued, so
            // existing tables and their data are never altered.
            foreach (var key in tableScript.Keys)
            {
                // A check that throws counts as absent, so that table's CREATE is queued. If the
                // table does in fact exist, its CREATE fails, and the whole batch is rolled back
                // in the catch below.
                if (!IsTableExist(key))
                {
                    schemaCommands.Add(tableScript[key]);
                }
            }

            if (schemaCommands.Count == 0)
            {
                // Every table was reported present, so no connection or transaction is opened.
                return;
            }

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();
                    // All missing tables are created in one transaction. On failure, the error is
                    // logged and rolled back, and the method returns after a one-second pause
                    // without retrying; Begin does not see the failure.
                    using (var tra = con.BeginTransaction())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            try
                            {
                                cmd.Connection = con;
                                // Every CREATE runs under the same transaction; Commit is reached
                                // only if every statement in the list succeeded.
                                cmd.Transaction = tra;
                                cmd.CommandType = CommandType.Text;

                                foreach (var command in schemaCommands)
                                {
                                    cmd.CommandText = command;
                                    cmd.ExecuteNonQuery();
                                }

                                tra.Commit();
                            }
                            catch (Exception ex)
                            {
                                LoggerService.Instance.Error(string.Format("DbProvider.CreateTables(): Transaction Failed. Error={0}", ex.Message), ex);
                                tra.Rollback();
                                Thread.Sleep(1000);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.CreateTables(): Connection Failed. Error={0}", ex.Message), ex);
            }
        }

        private bool DeleteDatabase()
        {
            bool ret = false;

            var sql = "Drop Database @database";

            try
            {
                using (var con = GetDbConnection())
                {
                    using (var cmd = GetDbCommand())
                    {

                        con.Open();

                        cmd.CommandText = sql;
                        cmd.Connection = con;

                        var dbParam = cmd.CreateParameter();
                        dbParam.ParameterName = "@database";
                        dbParam.Value = DBName;
                        cmd.Parameters.Add(dbParam);

                        cmd.ExecuteNonQuery();

                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.DeleteDatabase(): Failed. Error={0}", ex.Message), ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Moves the tables listed in RenameTables from oldDbname to newDbname, then deletes the
        /// database.
        /// </summary>
        private bool RenameDatabaseTables(string oldDbname, string newDbname)
        {
            bool ret = false;

            // The database is deleted only after RenameTables reports success.
            if (RenameTables(oldDbname, newDbname))
            {
                ret = DeleteDatabase();
            }

            return ret;
        }

        /// <summary>
        /// Builds one statement per table in the form old.table To new.table. For example, the
        /// names "a" and "b" give "Rename Table a.tblsettings To b.tblsettings;".
        /// </summary>
        private bool RenameTables(string olddbname, string newdbname)
        {
            var commands = new List<string>();
            bool ret = false;

            // Database names are formatted directly into the SQL text below, because identifiers
            // cannot be bound as parameters. Only non-empty names of letters, digits and
            // underscores are accepted.
            if (string.IsNullOrEmpty(olddbname) || string.IsNullOrEmpty(newdbname) ||
                !Regex.IsMatch(olddbname, @"^[a-zA-Z0-9_]*$") || !Regex.IsMatch(newdbname, @"^[a-zA-Z0-9_]*$"))
            {
                LoggerService.Instance.Error("DbProvider.RenameTables(): Invalid database name.");
                return ret;
            }

            // Only these eight tables are moved; all statements run in one transaction, and ret
            // becomes true only after Commit.
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblsettings", newdbname, "tblsettings"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tbllocations", newdbname, "tbllocations"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblkeyinfos", newdbname, "tblkeyinfos"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblkeyvalues", newdbname, "tblkeyvalues"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "lookupexportstatus", newdbname, "lookupexportstatus"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblexportstatus", newdbname, "tblexportstatus"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblbatches", newdbname, "tblbatches"));
            commands.Add(string.Format("Rename Table {0}.{1} To {2}.{3};", olddbname, "tblproductionreport", newdbname, "tblproductionreport"));

            try
            {
                using (var con = GetDbConnection())
                {
                    con.Open();

                    // All eight statements run under this transaction. If one throws before
                    // Commit, the using block disposes the uncommitted transaction, which rolls it
                    // back, and the method returns false.
                    using (var tra = con.BeginTransaction())
                    {
                        using (var cmd = GetDbCommand())
                        {
                            cmd.Connection = con;
                            cmd.Transaction = tra;
                            cmd.CommandType = CommandType.Text;
                            foreach (var command in commands)
                            {
                                cmd.CommandText = command;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tra.Commit();
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Instance.Error(string.Format("DbProvider.RenameTables(): Failed. Error={0}", ex.Message), ex);
                ret = false;
            }

            return ret;
        }
        #endregion
    }
}
