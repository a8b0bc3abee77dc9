/*
 * Serves the client's configuration, web-access, database-setting, export and notification calls
 * by forwarding them to the shared ExportServer singleton and its Configs repository. One instance
 * exists per client session, but calls may run concurrently and all sessions reach the same
 * server. Config changes follow one order: change the repository, persist it with SaveConfig,
 * adjust the schedule where needed, then call RefreshClient so registered clients learn of it. A
 * failed lookup or a refused change returns false or null instead of throwing.
 */
using ExportService.Contract;
using ExportService.Extensions;
using ExportService.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ExportService.Core
{
    /// <summary>
    /// WCF service of the contract over the export server and its configuration repository.
    /// The client passes a config's Id where a parameter is called configname.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ExportV3Service : IExportV3Services, IStatusMessage
    {
        /// <summary>
        /// The singleton is resolved on every use, so each session works on the same server.
        /// </summary>
        private static ExportServer Server => ExportServer.Instance;

        public bool AddConfig(Configuration config)
        {
            // Nothing is saved or scheduled when the repository refuses the config; the log uses
            // config?.Name, so a null config can still be logged.
            if (!Server.Configs.AddConfig(config))
            {
                LoggerService.Instance.Warn($"Config {config?.Name} not added");
                return false;
            }
            Server.Configs.SaveConfig();
            Server.AddNewSchedule(config);
            Server.RefreshClient();
            return true;
        }

        public bool UpdateConfig(Configuration config)
        {
            // A null config passes a null Id to the lookup instead of throwing here.
            var cfg = Server.Configs.GetConfig(config?.Id);
            if (cfg == null)
            {
                return false;
            }
            // finished (off the calling context) before the schedule is added again, or the deletion can take the new trigger with it
            System.Threading.Tasks.Task.Run(() => Server.StopSchedule(cfg)).Wait();
            Server.Configs.UpdateConfig(config.Id, config);
            Server.Configs.SaveConfig();
            Server.AddNewSchedule(cfg);
            Server.RefreshClient();
            return true;
        }

        public Configuration GetConfig(string configId)
        {
            return Server.Configs.GetConfig(configId);
        }

        public List<Configuration> GetAllConfigs()
        {
            return Server.Configs.GetAllConfigs();
        }

        public bool RemoveConfig(string configId)
        {
            var cfg = Server.Configs.GetConfig(configId);
            if (cfg == null)
            {
                return false;
            }
            // As in UpdateConfig, the schedule is stopped before the config leaves the repository,
            // and no new schedule is added.
            System.Threading.Tasks.Task.Run(() => Server.StopSchedule(cfg)).Wait();
            Server.Configs.RemoveConfig(configId);
            Server.Configs.SaveConfig();
            Server.RefreshClient();
            return true;
        }

        public Configuration CopyConfig(string configId)
        {
            var cfg = Server.Configs.GetConfig(configId);
            if (cfg == null)
            {
                return null;
            }
            // The copy gets a fresh name and is then fetched by that name, because this AddConfig
            // overload reports only success, not the stored object.
            var name = Server.Configs.GetUniqueConfigName(cfg.Name);
            if (!Server.Configs.AddConfig(name, cfg))
            {
                return null;
            }
            var copy = Server.Configs.GetConfigByName(name);
            Server.Configs.SaveConfig();
            Server.AddNewSchedule(copy);
            Server.RefreshClient();
            return copy;
        }

        public bool SetConfigEnabled(string configname, bool enabled)
        {
            var cfg = Server.Configs.GetConfig(configname);
            if (cfg == null)
            {
                return false;
            }
            // The stored object is changed in place and saved; its schedule is left as it is.
            cfg.Enabled = enabled;
            Server.Configs.SaveConfig();
            Server.RefreshClient();
            return true;
        }

        public List<WASystem> GetAllWASystem()
        {
            return Server.Configs.ConfigSettings.WebAccessList.Items.Select(x => x.ToContract()).ToList();
        }

        public bool IsWASystemAvailable(string url, string username)
        {
            return Server.Configs.ConfigSettings.WebAccessList.FindByUrlAndUsername(url, username) != null;
        }

        public bool AddWASystem(WASystem waccess)
        {
            // && short-circuits, so the file is saved only after a successful Add, and the result
            // is false if either step fails.
            return Server.Configs.ConfigSettings.WebAccessList.Add(waccess.ToData()) && Server.Configs.SaveConfig();
        }

        public bool UpdateWASystem(WASystem waccess)
        {
            return Server.Configs.ConfigSettings.WebAccessList.Update(waccess.ToData()) && Server.Configs.SaveConfig();
        }

        public bool RemoveWASystem(WASystem waccess)
        {
            return Server.Configs.ConfigSettings.WebAccessList.Remove(waccess.ToData()) && Server.Configs.SaveConfig();
        }

        public bool GetServerSettings(string type, out DBSetting settings)
        {
            settings = null;
            // Parsing ignores case: "mysql" or "MySql" selects the MySql settings, and every other
            // parsed value falls to the SqlServer ones. An unparseable type such as "oracle"
            // returns false with settings left null.
            if (!Enum.TryParse(type, true, out DBServerType dbType))
            {
                return false;
            }
            settings = dbType == DBServerType.MySql ? Server.Configs.ConfigSettings.MySql : Server.Configs.ConfigSettings.SqlServer;
            return settings != null;
        }

        public bool SaveServerSettings(string type, DBSetting settings)
        {
            if (settings == null || !Enum.TryParse(type, true, out DBServerType dbType))
            {
                return false;
            }
            // The type named in the argument overrides whatever DatabaseType the client sent, so
            // the stored setting matches the parsed name.
            settings.DatabaseType = dbType;
            return Server.Configs.UpdateDatabase(settings) && Server.Configs.SaveConfig();
        }

        public void ExportManual(string configname)
        {
            Server.TriggerJob(configname);
        }

        public void ExportHistorical(string configname, DateTime datefrom, DateTime dateto)
        {
            Server.TriggerJobHistorical(configname, datefrom, dateto);
        }

        public int GetVersion()
        {
            // Only the major part of the service assembly's version is reported, e.g. 4 for
            // 4.2.0.0.
            return typeof(ExportV3Service).Assembly.GetName().Version.Major;
        }

        public void RegisterNotification(string name)
        {
            // The callback channel belongs to the calling session, so this call must run inside a
            // WCF operation; the server keeps the channel under name for later notifications.
            Server.AddNotificationClient(name, OperationContext.Current.GetCallbackChannel<IStatusMessageCallback>());
        }

        public void UnregisterNotification(string name)
        {
            Server.RemoveNotificationClient(name);
        }
    }
}
