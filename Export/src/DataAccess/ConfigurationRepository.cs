/*
 * Keeps a local list of export configurations and passes add, remove, copy and update requests to
 * the export service client held by App. GetConfigs is the one method that replaces the local list
 * with the service's copy. The lookup methods (ContainsConfig, GetConfig, IsWAUrlUsed,
 * IsWAUrlUsernameUsed) therefore see only what the last GetConfigs fetched or what was assigned
 * through Configs. Each service call records in ServiceStatus whether it finished without an
 * exception. Failures are logged rather than rethrown; the null check in AddConfig is the one
 * exception that reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Export.Services;
using ExportService.Contract;

namespace Export.DataAccess
{
    public class ConfigurationRepository
    {
        /// <summary>
        /// True after the most recent service call returned and false after one threw; it stays
        /// false until some call succeeds.
        /// </summary>
        private bool servicestatus;
        private List<Configuration> configs = new List<Configuration>();


        public ConfigurationRepository()
        {
        }

        /// <summary>
        /// Hands out the cached list itself, not a copy; GetConfigs swaps in a new list, so a
        /// reference taken earlier goes stale.
        /// </summary>
        public List<Configuration> Configs
        {
            get { return this.configs; }
            set { this.configs = value; }
        }

        public bool ServiceStatus { get { return this.servicestatus; } }

        public void AddConfig(Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            // Contains uses Configuration's equality, and a config already in the cache is not
            // sent to the service again.
            if (!this.configs.Contains(config))
            {
                try
                {
                    if (!App.ExportSvcClient.AddConfig(config))
                    {
                        LoggerService.Instance.Info("Unable to add new config.");
                    }

                    // Set true even when the service answered false, because the call itself
                    // reached the service.
                    this.servicestatus = true;
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error(string.Format("AddConfig, Exceptions :{0}", ex.Message), ex);
                    this.servicestatus = false;
                }
            }
        }


        /// <summary>
        /// Names compare case-sensitively with ==.
        /// </summary>
        public bool ContainsConfig(string name)
        {
            return this.configs.Any(x => x.Name == name);
        }

        public bool ContainsConfig(string name, Configuration cfg)
        {
            // Skips the very instance passed as cfg, so an existing config is not counted as a
            // duplicate of its own name.
            return this.configs.Any(x => x.Name == name && !ReferenceEquals(x, cfg));
        }

        public bool RemoveConfig(string id)
        {
            try
            {
                // Only ids present in the cached list are sent to the service; any other id
                // returns false without a call.
                if (this.configs.Any(x => x.Id == id))
                {
                    bool removed = App.ExportSvcClient.RemoveConfig(id);
                    this.servicestatus = true;
                    return removed;
                }
                return false;
            }
            catch (Exception ex)
            {
                this.servicestatus = false;
                LoggerService.Instance.Error("Connection to Export service is disconnected", ex);
                return false;
            }
        }

        public List<Configuration> GetConfigs()
        {
            try
            {
                // If the call throws, the previous cached list is kept and returned unchanged.
                this.configs = App.ExportSvcClient.GetAllConfigs();
                this.servicestatus = true;
            }
            catch (Exception ex)
            {
                this.servicestatus = false;
                LoggerService.Instance.Warn("Connection to Export service is disconnected", ex);
            }

            return this.configs;
        }

        public Configuration GetConfig(string id)
        {
            // SingleOrDefault returns null when no cached config matches and throws if two cached
            // configs share the id.
            return this.configs.Where(x => x.Id == id).SingleOrDefault();
        }

        public Configuration CopyConfig(string id)
        {
            try
            {
                var newconfig = App.ExportSvcClient.CopyConfig(id);
                this.servicestatus = true;
                return newconfig;
            }
            catch (Exception ex)
            {
                // Returns null on failure, so callers must check the result before using it.
                App.LogHandledException(Properties.Strings.MainWindowViewModel_ExportService_Disconnected, ex);
                
                this.servicestatus = false;
                return null;
            }
        }

        public bool IsWAUrlUsed(string waurl)
        {
            foreach (var cfg in this.configs)
            {
                if (cfg.WAUrl.ToLowerInvariant() == waurl.ToLowerInvariant())
                {
                    return true;
                }                
            }
            return false;
        }

        public bool IsWAUrlUsernameUsed(string waurl, string user)
        {
            foreach (var cfg in this.configs)
            {
                if (cfg.WAUrl == waurl && cfg.Username == user)
                {
                    return true;
                }
            }
            return false;
        }

        public void UpdateConfigs(Configuration config)
        {
            try
            {        
                App.ExportSvcClient.UpdateConfig(config);
                this.servicestatus = true;
            }
            catch (Exception ex)
            {
                App.LogHandledException(Properties.Strings.MainWindowViewModel_ExportService_Disconnected, ex);
                this.servicestatus = false;
            }
        }
    }
}
