/*
 * Holds MySQL connection settings for the export service: Sync pulls them from the service and
 * SaveData pushes them back, both keyed by the MySql server type name. Errors in either call are
 * logged and swallowed, and the properties stay as they were.
 */
namespace Export.DataAccess
{
  using System;
  using Export.ExportSvc;
  using Export.Services;

  using ExportService.Contract;

  public class MySqlSettings
  {
    public MySqlSettings()
    {
    }

    public MySqlSettings(string hostname, int port, string username, string password)
    {
      this.Hostname = hostname;
      // A zero or negative port falls back to 3306, so 0 gives 3306; the parameterless constructor
      // leaves Port at 0.
      this.Port = port > 0? port : 3306;
      this.Username = username;
      this.Password = password;
    }

    public string Hostname { get; set; }
    public int Port { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }

    public void Sync()
    {
      try
      {
        DBSetting sett;
        var result = App.ExportSvcClient.GetServerSettings(out sett, DBServerType.MySql.ToString());
        if (result)
        {
          this.Hostname = sett.Hostname;
          int val;
          // The service sends the port as text, and text that does not parse, such as "abc", keeps
          // the current Port.
          if (int.TryParse(sett.Port, out val))
          {
            this.Port = val;
          }
          this.Username = sett.Username;
          this.Password = sett.Password;
        }
        else
        {
          LoggerService.Instance.Warn("Cannot get MySQL settings from Export service");
        }
      }
      catch (System.Exception ex)
      {
        LoggerService.Instance.Error("Connection error to Export service", ex);          
      }
    }

    public void SaveData()
    {
      try
      {
        // DBSetting carries the port as a string, so Port is converted before saving.
        var dbsetting = new ExportService.Contract.DBSetting
        {
          DatabaseType = DBServerType.MySql,
          Hostname = this.Hostname,
          Port = this.Port.ToString(),
          Username = this.Username,
          Password = this.Password
        };
        App.ExportSvcClient.SaveServerSettings(DBServerType.MySql.ToString(), dbsetting);
      }
      catch (Exception ex)
      {
        App.LogHandledException("MySqlSettings.SaveData()", ex);
      }
    }
  }
}
