/*
 * Holds SQL Server connection settings, filled from the export service by Sync and written back by
 * SaveData under the SqlServer server type name. Unlike the MySQL settings there is no port, and
 * the server name travels in the service record's Hostname field. Failures in either call are
 * logged, not rethrown.
 */
namespace Export.DataAccess
{
  using System;
  using Export.ExportSvc;
  using Export.Services;

  using ExportService.Contract;

  public class SQLServerSettings
  {
    public SQLServerSettings()
    {
    }

    public SQLServerSettings(string servername, string username, string password)
    {
      this.Server = servername;
      this.Username = username;
      this.Password = password;
    }

    public string Server { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }

    public void Sync()
    {
      try
      {
        DBSetting sett;
        var result = App.ExportSvcClient.GetServerSettings(out sett, DBServerType.SqlServer.ToString());
        if (result)
        {
          // The service's Hostname becomes Server, and any port in the service record is ignored.
          this.Server = sett.Hostname;
          this.Username = sett.Username;
          this.Password = sett.Password;
        }
        else
        {
          LoggerService.Instance.Warn("Cannot get SQL Server settings from Export service");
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
        // Port is left unset in the record sent to the service.
        var dbsetting = new ExportService.Contract.DBSetting
        {
          DatabaseType = DBServerType.SqlServer,
          Hostname = this.Server,
          Username = this.Username,
          Password = this.Password
        };
        App.ExportSvcClient.SaveServerSettings(DBServerType.SqlServer.ToString(), dbsetting);
      }
      catch (Exception ex)
      {
        App.LogHandledException("SQLServerSettings.SaveData()", ex);
      }
    }
  }
}
