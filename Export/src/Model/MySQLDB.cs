/*
 * Tests a MySQL connection using host, port and credentials copied from App.MySQLSettings when the
 * object is created; later edits to the properties change what the test uses.
 */
using MySql.Data.MySqlClient;
using System;

namespace Export.Model
{
    public class MySQLDB
    {
        public MySQLDB()
        {
            Hostname = App.MySQLSettings.Hostname;
            Port = App.MySQLSettings.Port;
            Username = App.MySQLSettings.Username;
            Password = App.MySQLSettings.Password;
        }

        public string Hostname { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public bool TestConnection(out string msg)
        {
            msg = string.Empty;
            string ConnString =
                $"Data Source={Hostname};Port={Port};User Id={Username};Password={Password};CharSet=utf8;";

            // msg is always set: success text with the server version and state, or the exception
            // message when opening fails, which returns false. The connection is closed in finally
            // and disposed by using.
            using (MySqlConnection conn = new MySqlConnection(ConnString))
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
