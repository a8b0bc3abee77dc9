/*
 * Tests a SQL Server connection with the server and credentials read from App.SQLServerSettings at
 * construction, using a user name and password and a 30-second connect timeout.
 */
using System;
using System.Data.SqlClient;

namespace Export.Model
{
    public class SQLServer
    {
        public SQLServer() {
            Server = App.SQLServerSettings.Server;
            Username = App.SQLServerSettings.Username;
            Password = App.SQLServerSettings.Password;
        }

        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public bool TestConnection(out string msg) {
            msg = string.Empty;
            string ConnString =
                $"Server={Server};User Id={Username};Password={Password};connection timeout=30";

            // Any exception is turned into false with its message in msg; on success msg reports
            // the server version and state. The connection is closed in finally and disposed by
            // using.
            using (SqlConnection conn = new SqlConnection(ConnString))
            {
                try
                {
                    conn.Open();
                    msg = $"Connection OK.\r\nServer Version: {conn.ServerVersion}\r\nState: {conn.State.ToString()}";
                    return true;
                }
                catch (Exception exc)
                {
                    msg = exc.Message;
                    return false;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
