/*
 * Keeps the export schedules, the web access entries and the MySQL and SQL Server connection
 * settings in one in-memory ConfigSetting. It moves them between that object and three XML files
 * in the data folder's setting directory: config.xml for definitions, status.xml for run results
 * and filteredkeyvalues.xml for key filters. The constructor seeds default database settings and
 * copies a stock key-value file into place if none exists. LoadConfiguration clears and refills
 * the schedule list from config.xml, then loads the key filters and merges run results from
 * status.xml by Id. The add, update and remove methods only change memory, so SaveConfig or
 * SaveConfigStatus must be called to write changes out. Most members take cfgLock, and because C#
 * locks are reentrant the private loaders can take it again while LoadConfiguration holds it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ExportService.Contract;
using ExportService.Services;
using ExportService.Data;
using ObbeTix.Tools2;

namespace ExportService.Infrastructure
{
    /// <summary>
    /// Holds one ConfigSetting for the life of the instance. The ConfigSettings property exposes
    /// that same object, so changes made through it are seen by every method here and are written
    /// by the next SaveConfig.
    /// </summary>
    public class ConfigRepository
    {
        /// <summary>
        /// Holds the schedule definitions, web access entries and database settings. Whether this
        /// file exists also decides if SaveConfig reloads the key filters afterwards.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine($"{ServiceInfo.DataFolderPath}\\setting", "config.xml");
        /// <summary>
        /// Key filter file. The constructor seeds it from the entry assembly's configs folder, and
        /// LoadFilterKeyvalues reads it.
        /// </summary>
        private static readonly string KeyvaluePath = Path.Combine($"{ServiceInfo.DataFolderPath}\\setting", "filteredkeyvalues.xml");
        /// <summary>
        /// Per-schedule run results, kept apart from config.xml so that SaveConfigStatus can
        /// rewrite them without touching the definitions.
        /// </summary>
        private static readonly string StatusPath = Path.Combine($"{ServiceInfo.DataFolderPath}\\setting", "status.xml");

        /// <summary>
        /// Folder that holds all three files. The constructor creates it only when config.xml is
        /// absent.
        /// </summary>
        private string settingPath = $"{ServiceInfo.DataFolderPath}\\setting";

        /// <summary>
        /// Shared state of the repository. It is never reassigned after construction, only cleared
        /// and refilled.
        /// </summary>
        private ConfigSetting mConfigSettings = new ConfigSetting();
        private ConfigSetting mStatusSettings = new ConfigSetting();

        /// <summary>
        /// Guards mConfigSettings and the XML files. Nested private loaders take it again, which
        /// works because Monitor locks are reentrant.
        /// </summary>
        private readonly object cfgLock = new object();

        /// <summary>
        /// Seeds the database defaults first, so MySql and SqlServer are set before any other
        /// method reads their Hostname. It then makes sure a key-filter file exists.
        /// </summary>
        public ConfigRepository()
        {
            CreateDefaultDatabase();

            // Only the filter file is seeded here; config.xml and status.xml are first created by
            // SaveConfig.
            if (!File.Exists(KeyvaluePath))
            {
                // If config.xml exists, the setting folder must already exist. Otherwise the
                // folder is created so that File.Copy has a target directory.
                if (!File.Exists(ConfigPath))
                {
                    Directory.CreateDirectory(settingPath);
                }

                // A missing source file makes File.Copy throw. The error is logged and
                // construction continues, and LoadFilterKeyvalues will later log its own load
                // failure.
                try
                {
                    // Copy base config from the entry assembly folder
                    var sourcePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"configs\filteredkeyvalues.xml");
                    LoggerService.Instance.Info($"Source path={sourcePath}");
                    File.Copy(sourcePath, KeyvaluePath);
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error($"Unable to copy filteredkeyvalues.xml", ex);
                }
            }
        }

        /// <summary>
        /// Property to get the configuration of the export
        /// </summary>
        public ConfigSetting ConfigSettings => mConfigSettings;

        /// <summary>
        /// Loads the configuration from file and returns the config settings.
        /// This function is syncronized to prevent collision when accessing schedule config
        /// </summary>
        /// <returns>The loaded config settings</returns>
        public ConfigSetting LoadConfiguration()
        {
            lock (cfgLock)
            {
                // With no config.xml a fresh empty ConfigSetting is returned. The held settings,
                // including the constructor's database defaults, stay as they are, and key filters
                // are not loaded on this path.
                if (!File.Exists(ConfigPath))
                {
                    return new ConfigSetting();
                }

                // The list is cleared before parsing, so a failed load leaves it empty or partly
                // filled rather than holding its previous contents.
                if (ConfigSettings != null)
                {
                    ConfigSettings.Configs.Clear();
                }

                try
                {
                    var xml = XDocument.Load(ConfigPath);
                    // A document whose root is not Configuration skips the block and returns null
                    // without logging anything.
                    var root = xml.Element("Configuration");

                    if (root != null)
                    {
                        // Id, Name, Enabled, WAUrl, Username, SchedulerType, both times,
                        // RecordType, TimeZoneId and ModifiedDate are required and throw when
                        // absent. A missing JobType falls back to Normal (parsed ignoring case), a
                        // missing CsvFileOutputOption falls back to Append, and a missing
                        // DatabaseName or CsvDestinationPath becomes null. Times must be two-digit
                        // hours and minutes, so "01:30" gives 1 h 30 min. Location and KeyInfo
                        // elements are found anywhere under the config node, and none gives an
                        // empty list.
                        var list = root.Elements("config").Select(x => new Configuration
                        {
                            Id = x.Element("Id").Value,
                            Name = x.Element("Name").Value,
                            Enabled = x.Element("Enabled").Value.AsBool(),
                            TypeOfJob = x.Element("JobType") == null ? JobType.Normal : (JobType)Enum.Parse(typeof(JobType), x.Element("JobType")?.Value, true),
                            WAUrl = x.Element("WAUrl").Value,
                            Username = x.Element("Username").Value,
                            SchedulerType = (ScheduleType)Enum.Parse(typeof(ScheduleType), x.Element("SchedulerType").Value),
                            SchedulerStartTime = TimeSpan.ParseExact(x.Element("SchedulerStartTime")?.Value, "hh\\:mm", CultureInfo.InvariantCulture, TimeSpanStyles.None),
                            IntervalTime = TimeSpan.ParseExact(x.Element("IntervalTime")?.Value, "hh\\:mm", CultureInfo.InvariantCulture, TimeSpanStyles.None),
                            RecordType = (DestinationType)Enum.Parse(typeof(DestinationType), x.Element("RecordType").Value),
                            DatabaseName = x.Element("DatabaseName")?.Value,
                            CsvDestinationPath = x.Element("CsvDestinationPath")?.Value,
                            CsvFileOutputOption = x.Element("CsvFileOutputOption") == null ? CsvOutputOption.Append : (CsvOutputOption)Enum.Parse(typeof(CsvOutputOption), x.Element("CsvFileOutputOption").Value),
                            TimeZoneId = x.Element("TimeZoneId").Value,
                            ModifiedDate = DateTimeOffset.Parse(x.Element("ModifiedDate").Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                            CsvFarmLocation = x.Descendants("Location")?.Select(y => new WALocation()
                            {
                                Id = y.Element("Id").Value,
                                Name = y.Element("Name")?.Value,
                                Type = (LocationType)Enum.Parse(typeof(LocationType), y.Element("Type").Value)
                            })?.ToList(),
                            CsvKeyValues = x.Descendants("KeyInfo")?.Select(y => new KeyInfo()
                            {
                                Name = y.Attribute("Name")?.Value,
                                Category = y.Attribute("Category")?.Value
                            })?.ToList()
                        });

                        // Select is lazy, so the parsing above runs here inside the try. Any
                        // missing element or bad enum text reaches the catch, which logs and
                        // returns null.
                        ConfigSettings.Configs.AddRange(list);

                        // Without a waccess element the chained Elements calls yield an empty
                        // sequence, so SetData receives no items rather than null.
                        ConfigSettings.WebAccessList.SetData(root.Elements("waccess")?.Elements("wa")?.Select(x => new WebAccess
                        {
                            Id = x.Element("Id").Value,
                            Name = x.Element("Name").Value,
                            Url = x.Element("Url").Value,
                            Username = x.Element("Username").Value,
                            Password = x.Element("Password").Value
                        }));

                        // Only the first mysql element is used. When there is none, an empty
                        // setting typed MySql replaces the constructor's defaults, and its blank
                        // Hostname makes SaveConfig leave the mysql element out. The stored
                        // password is decrypted here, mirroring the Encrypt call in SaveConfig.
                        ConfigSettings.MySql = root.Elements("mysql").Select(z => new DBSetting
                        {
                            Hostname = z.Element("Hostname").Value,
                            Port = z.Element("Port").Value,
                            Username = z.Element("Username").Value,
                            Password = ExportAppEncryption.Decrypt(z.Element("Password").Value),
                            DatabaseType = DBServerType.MySql
                        }).FirstOrDefault() ?? new DBSetting { DatabaseType = DBServerType.MySql };

                        // Same rules as for MySQL: only the first sqlserver element is used, and
                        // an empty typed setting stands in when it is absent.
                        ConfigSettings.SqlServer = root.Elements("sqlserver").Select(z => new DBSetting
                        {
                            Hostname = z.Element("Hostname").Value,
                            Port = z.Element("Port").Value,
                            Username = z.Element("Username").Value,
                            Password = ExportAppEncryption.Decrypt(z.Element("Password").Value),
                            DatabaseType = DBServerType.SqlServer
                        }).FirstOrDefault() ?? new DBSetting { DatabaseType = DBServerType.SqlServer };

                        // Key filters are reloaded only after config.xml parses successfully.
                        // Their own failures are logged inside LoadFilterKeyvalues and do not stop
                        // this load.
                        LoadFilterKeyvalues();
                        // LoadStatusConfiguration returns an empty list when status.xml is missing
                        // and null on a read failure. The null-conditional Count test skips the
                        // merge in both cases.
                        var configurationList = LoadStatusConfiguration();
                        if (configurationList?.Count > 0)
                        {
                            foreach (var config in ConfigSettings.Configs)
                            {
                                // Matching is by Id only. Status entries with no matching schedule
                                // are ignored, and schedules with no entry keep the run values
                                // they were built with.
                                var cfg = configurationList.Where(x => x.Id == config.Id).FirstOrDefault();
                                if (cfg != null)
                                {
                                    config.LastSuccessRun = cfg.LastSuccessRun;
                                    config.LastRun = cfg.LastRun;
                                    config.NextRun = cfg.NextRun;
                                    config.StatusOfLastRun = cfg.StatusOfLastRun;
                                }
                            }
                        }
                        // Returns the held object itself, so callers see later in-memory changes.
                        return ConfigSettings;
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error("Failed to load config file", ex);
                }

                // Reached after a logged exception or when the root element is not Configuration.
                return null;
            }
        }


        /// <summary>
        /// Saves the config file using exportConfig
        /// </summary>
        /// <returns></returns>
        public bool SaveConfig()
        {
            lock (cfgLock)
            {
                var returnValue = false;
                if (ConfigSettings == null)
                {
                    return false;
                }

                // Recorded before writing. If config.xml did not exist, LoadConfiguration took its
                // early return and never loaded the key filters, so they are loaded after this
                // save.
                var doCheck = !File.Exists(ConfigPath);

                try
                {
                    // Both documents are built fully in memory before either file is written, so
                    // an exception while building leaves both files untouched.
                    var xml = new XDocument();
                    var statusXml = new XDocument();
                    var root = new XElement("Configuration");
                    var statusRoot = new XElement("Configuration");
                    foreach (var config in ConfigSettings.Configs)
                    {
                        // XElement ignores null content. So DatabaseName is written only for
                        // non-CSV destinations and the two CSV fields only for CSV, and on load
                        // the missing ones become null or Append. Only the hours and minutes of
                        // each time are written.
                        var configNode = new XElement("config",

                            new XElement("Id", config.Id),
                            new XElement("Name", config.Name),
                            new XElement("JobType", config.TypeOfJob),
                            new XElement("WAUrl", config.WAUrl),
                            new XElement("Username", config.Username),
                            new XElement("Enabled", config.Enabled),
                            new XElement("SchedulerType", config.SchedulerType),
                            new XElement("SchedulerStartTime", config.SchedulerStartTime.ToString(@"hh\:mm")),
                            new XElement("IntervalTime", config.IntervalTime.ToString(@"hh\:mm")),
                            new XElement("RecordType", config.RecordType),
                            config.RecordType != DestinationType.CSV ? new XElement("DatabaseName", config.DatabaseName) : null,
                            config.RecordType == DestinationType.CSV ? new XElement("CsvDestinationPath", config.CsvDestinationPath) : null,
                            config.RecordType == DestinationType.CSV ? new XElement("CsvFileOutputOption", config.CsvFileOutputOption) : null,
                            new XElement("TimeZoneId", config.TimeZoneId),
                            new XElement("ModifiedDate", config.ModifiedDate)
                        );

                        // The same schedules go to status.xml in the same order, carrying only Id,
                        // Name and the four run fields that LoadConfiguration merges back.
                        var statusNode = new XElement("config",
                            new XElement("Id", config.Id),
                            new XElement("Name", config.Name),
                            new XElement("LastSuccessRun", config.LastSuccessRun),
                            new XElement("LastRun", config.LastRun),
                            new XElement("NextRun", config.NextRun),
                            new XElement("StatusOfLastRun", config.StatusOfLastRun)
                        );

                        // An empty or null location list writes no Locations element, and both
                        // read back as an empty list.
                        if (config.CsvFarmLocation?.Count > 0)
                        {
                            var locations = new XElement("Locations");
                            foreach (var location in config.CsvFarmLocation)
                            {
                                var locationNode = new XElement("Location",
                                    new XElement("Id", location.Id),
                                    new XElement("Name", location.Name),
                                    new XElement("Type", location.Type));
                                locations.Add(locationNode);
                            }
                            configNode.Add(locations);
                        }

                        // XAttribute throws on a null value, so a KeyInfo with a null Name or
                        // Category makes the whole save fail and return false.
                        if (config.CsvKeyValues?.Count > 0)
                        {
                            var keyInfos = new XElement("KeyInfos");
                            foreach (var keyInfo in config.CsvKeyValues)
                            {
                                var keyInfoNode = new XElement("KeyInfo",
                                    new XAttribute("Name", keyInfo.Name),
                                    new XAttribute("Category", keyInfo.Category));
                                keyInfos.Add(keyInfoNode);
                            }
                            configNode.Add(keyInfos);
                        }

                        statusRoot.Add(statusNode);
                        root.Add(configNode);
                    }                   

                    // With no web access entries the waccess element is left out, which
                    // LoadConfiguration reads back as an empty list.
                    if (ConfigSettings.WebAccessList.Count > 0)
                    {
                        var waccess = new XElement("waccess", ConfigSettings.WebAccessList.Items.Select(wa => new XElement("wa",
                            new XElement("Id", wa.Id),
                            new XElement("Name", wa.Name),
                            new XElement("Url", wa.Url),
                            new XElement("Username", wa.Username),
                            new XElement("Password", wa.Password)
                            )));
                        root.Add(waccess);
                    }

                    // A blank hostname leaves the mysql element out, and the next load then
                    // replaces the constructor's defaults with an empty MySql setting. The
                    // password is encrypted on write and decrypted on read.
                    if(!string.IsNullOrWhiteSpace(ConfigSettings.MySql.Hostname))
                    {
                        var mysql = new XElement("mysql",

                                new XElement("Hostname", ConfigSettings.MySql.Hostname),
                                new XElement("Port", ConfigSettings.MySql.Port),
                                new XElement("Username", ConfigSettings.MySql.Username),
                                new XElement("Password", ExportAppEncryption.Encrypt(ConfigSettings.MySql.Password))
                            );
                        root.Add(mysql);
                    }

                    // Same rule for SQL Server: a blank hostname means no sqlserver element.
                    if (!string.IsNullOrWhiteSpace(ConfigSettings.SqlServer.Hostname))
                    {
                        var mssql = new XElement("sqlserver",
                            new XElement("Hostname", ConfigSettings.SqlServer.Hostname),
                            new XElement("Port", ConfigSettings.SqlServer.Port),
                            new XElement("Username", ConfigSettings.SqlServer.Username),
                            new XElement("Password", ExportAppEncryption.Encrypt(ConfigSettings.SqlServer.Password))
                        );
                        root.Add(mssql);
                    }

                    xml.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                    xml.Add(root);

                    // config.xml is saved first. If saving status.xml then fails, the method
                    // returns false but the new config.xml stays in place.
                    xml.Save(ConfigPath);

                    statusXml.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                    statusXml.Add(statusRoot);

                    statusXml.Save(StatusPath);

                    returnValue = true;
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error("Failed to save config file", ex);

                    returnValue = false;
                }

                // Runs even when the save failed, because it reads only filteredkeyvalues.xml.
                if (doCheck)
                {
                    LoadFilterKeyvalues();
                }

                return returnValue;
            }
        }


        /// <summary>
        /// Saves the config status on run
        /// </summary>
        /// <returns></returns>
        public bool SaveConfigStatus()
        {
            lock (cfgLock)
            {
                var returnValue = false;
                if (ConfigSettings == null)
                {
                    return false;
                }                


                try
                {                   
                    // Rewrites status.xml from scratch with every held schedule, so entries for
                    // removed schedules disappear. config.xml is left alone.
                    var root = new XElement("Configuration");
                    foreach (var config in ConfigSettings.Configs)
                    {                       

                        var statusNode = new XElement("config",
                            new XElement("Id", config.Id),
                            new XElement("Name", config.Name),
                            new XElement("LastSuccessRun", config.LastSuccessRun),
                            new XElement("LastRun", config.LastRun),
                            new XElement("NextRun", config.NextRun),
                            new XElement("StatusOfLastRun", config.StatusOfLastRun)
                        );


                        root.Add(statusNode);
                    }

                    var xml = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);                    

                    xml.Save(StatusPath);

                    returnValue = true;
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error("Failed to save config file", ex);

                    returnValue = false;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets all exportSchedule config for this exporter
        /// </summary>
        public List<Configuration> GetAllConfigs()
        {
            lock (cfgLock)
            {
                // The lock covers only fetching the list. The caller's later reads and changes to
                // it happen outside cfgLock.
                return mConfigSettings.Configs;
            }
        }

        /// <summary>
        /// Return an exportSchedule config based on a given id
        /// </summary>
        /// <param name="id">The id of the config</param>
        public Configuration GetConfig(string id)
        {
            lock (cfgLock)
            {
                // Returns null when no schedule has the id. With duplicate ids, the first in list
                // order wins.
                return ConfigSettings.Configs.FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// Return an exportSchedule config based on a given name
        /// </summary>
        /// <param name="name">The name of the config</param>
        public Configuration GetConfigByName(string name)
        {
            lock (cfgLock)
            {
                // The name comparison is exact and case-sensitive, and the result is null when no
                // schedule matches.
                return ConfigSettings.Configs.FirstOrDefault(x => x.Name == name);
            }
        }

        /// <summary>
        /// Checks if a config with the given name is already in the list of configs
        /// </summary>
        /// <param name="configName">the config name to check</param>
        /// <returns></returns>
        public bool ContainsConfigWithDuplicateName(string configName)
        {
            lock (cfgLock)
            {
                // AddConfig uses this to reject a second schedule with exactly the same name.
                return ConfigSettings.Configs.Exists(config => config.Name == configName);
            }

        }

        /// <summary>
        /// Checks if a config is already in the list of configs
        /// </summary>
        /// <param name="configId">the config id to check</param>
        /// <returns></returns>
        public bool ContainsConfig(string configId)
        {
            lock (cfgLock)
            {
                return ConfigSettings.Configs.Exists(config => config.Id == configId);
            }

        }

        /// <summary>
        /// Check if a config exists
        /// </summary>
        /// <param name="config">The config to check for its presence</param>
        /// <returns>true if it contains it</returns>
        public bool ContainsConfig(Configuration config)
        {
            // A null config returns false without taking the lock.
            if (config == null)
            {
                return false;
            }

            lock (cfgLock)
            {
                // List.Contains relies on Configuration's Equals, so whether a separate object
                // with the same values matches depends on that type's equality.
                return ConfigSettings.Configs.Contains(config);
            }
        }

        /// <summary>
        /// Add a new exportSchedule
        /// </summary>
        /// <param name="config">the config to add</param>
        public bool AddConfig(Configuration config)
        {
            if (config == null)
            {
                return false;
            }

            // The name check takes and releases cfgLock on its own, before the lock below is
            // taken.
            if (ContainsConfigWithDuplicateName(config.Name))
            {
                return false;
            }

            // A blank Id is filled in on the caller's object, so the caller sees the generated
            // GUID afterwards.
            if (string.IsNullOrWhiteSpace(config.Id))
            {
                config.Id = Guid.NewGuid().ToString();
            }

            lock (cfgLock)
            {
                // Returns false when the list already holds this config, as judged by
                // Configuration's equality.
                if (!ConfigSettings.Configs.Contains(config))
                {
                    ConfigSettings.Configs.Add(config);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Add a new exportSchedule
        /// </summary>
        /// <param name="newName">the name of the new exportSchedule</param>
        /// <param name="fromConfig">the config to copy</param>
        public bool AddConfig(string newName, Configuration fromConfig)
        {
            if (fromConfig == null)
            {
                LoggerService.Instance.Error("ConfigRepository.AddConfig(): Input config is null.");
                return false;
            }
            lock (cfgLock)
            {
                // The copy gets a fresh GUID and the current ModifiedDate. Run fields are not
                // copied and keep the defaults of a new Configuration, and the name is not checked
                // for duplicates here. The two lists are new List objects holding the same element
                // objects; the List constructor throws if either source list is null.
                var newConfig = new Configuration()
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = newName,
                    Username = fromConfig.Username,
                    WAUrl = fromConfig.WAUrl,
                    DatabaseName = fromConfig.DatabaseName,
                    Enabled = fromConfig.Enabled,
                    TypeOfJob=fromConfig.TypeOfJob,
                    SchedulerType = fromConfig.SchedulerType,
                    SchedulerStartTime = fromConfig.SchedulerStartTime,
                    IntervalTime = fromConfig.IntervalTime,
                    RecordType = fromConfig.RecordType,
                    CsvDestinationPath = fromConfig.CsvDestinationPath,
                    CsvFileOutputOption = fromConfig.CsvFileOutputOption,
                    CsvFarmLocation = new List<WALocation>(fromConfig.CsvFarmLocation),
                    CsvKeyValues = new List<KeyInfo>(fromConfig.CsvKeyValues),
                    TimeZoneId = fromConfig.TimeZoneId,
                    ModifiedDate = DateTimeOffset.Now
                };

                if (!ConfigSettings.Configs.Contains(newConfig))
                {
                    ConfigSettings.Configs.Add(newConfig);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replace an existing exportSchedule with a new config
        /// </summary>
        /// <param name="id">The id of the config to update</param>
        /// <param name="setting">the config info to be applied</param>
        public bool UpdateConfig(string id, Configuration setting)
        {
            lock (cfgLock)
            {
                // Id is the lookup key and is never changed. Every other field, run results
                // included, is overwritten from setting, so setting must not be null.
                var config = ConfigSettings.Configs.FirstOrDefault(x => x.Id == id);
                if (config == null)
                {
                    return false;
                }
               
                config.Name = setting.Name;
                config.WAUrl = setting.WAUrl;
                config.Username = setting.Username;
                config.DatabaseName = setting.DatabaseName;
                config.Enabled = setting.Enabled;
                config.TypeOfJob = setting.TypeOfJob;
                config.SchedulerType = setting.SchedulerType;
                config.SchedulerStartTime = setting.SchedulerStartTime;
                config.IntervalTime = setting.IntervalTime;
                config.RecordType = setting.RecordType;
                config.CsvDestinationPath = setting.CsvDestinationPath;
                config.CsvFileOutputOption = setting.CsvFileOutputOption;
                // These two lists are assigned by reference, so the stored schedule and setting
                // share the same list objects afterwards.
                config.CsvFarmLocation = setting.CsvFarmLocation;
                config.CsvKeyValues = setting.CsvKeyValues;
                config.TimeZoneId = setting.TimeZoneId;
                config.LastSuccessRun = setting.LastSuccessRun;
                config.LastRun = setting.LastRun;
                config.NextRun = setting.NextRun;
                config.StatusOfLastRun = setting.StatusOfLastRun;               
                // ModifiedDate is stamped with the current time rather than taken from setting.
                config.ModifiedDate = DateTimeOffset.Now;

                return true;
            }
        }

        /// <summary>
        /// Removes an exportSchedule
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true if it was removed</returns>
        public bool RemoveConfig(string id)
        {
            lock (cfgLock)
            {
                // Removes every schedule with that Id and returns true if at least one was
                // removed.
                return ConfigSettings.Configs.RemoveAll(x => x.Id == id) > 0;
            }
        }

        /// <summary>
        /// Builds a copy name that no held schedule uses. For "Daily" it tries "Daily_Copy", then
        /// "Daily_Copy1", "Daily_Copy2" and so on, so the first numbered try is 1.
        /// </summary>
        public string GetUniqueConfigName(string name)
        {
            var newName = name + "_Copy";
            lock (cfgLock)
            {
                int i = 1;
                // The lambda captures newName, so each pass tests the updated name.
                while (mConfigSettings.Configs.Exists(x => x.Name == newName))
                {
                    newName = $"{name}_Copy{i}";
                    i++;
                }
            }

            return newName;
        }

        /// <summary>
        /// Copies the fields into the existing MySql or SqlServer object and keeps its DatabaseType
        /// fixed. Any other DatabaseType changes nothing but still returns true. The password is
        /// held as given and encrypted only when SaveConfig writes it.
        /// </summary>
        public bool UpdateDatabase(DBSetting setting)
        {
            lock (cfgLock)
            {
                if(setting.DatabaseType == DBServerType.MySql)
                {
                    ConfigSettings.MySql.Hostname  = setting.Hostname;
                    ConfigSettings.MySql.Port  = setting.Port;
                    ConfigSettings.MySql.Username  = setting.Username;
                    ConfigSettings.MySql.Password  = setting.Password;
                    ConfigSettings.MySql.DatabaseType  = DBServerType.MySql;
                } else if(setting.DatabaseType == DBServerType.SqlServer)
                {
                    ConfigSettings.SqlServer.Hostname = setting.Hostname;
                    ConfigSettings.SqlServer.Port = setting.Port;
                    ConfigSettings.SqlServer.Username = setting.Username;
                    ConfigSettings.SqlServer.Password = setting.Password;
                    ConfigSettings.SqlServer.DatabaseType = DBServerType.SqlServer;
                }

                return true;
            }
        }

        /// <summary>
        /// Seeds both database settings before any file is read. LoadConfiguration replaces them
        /// once config.xml loads, and the SQL Server port starts empty.
        /// </summary>
        private void CreateDefaultDatabase()
        {
            lock (cfgLock)
            {
                ConfigSettings.MySql = new DBSetting
                {
                    Hostname = "localhost",
                    Port = "3306",
                    Username = "root",
                    Password = "1234"
                };

                ConfigSettings.SqlServer = new DBSetting
                {
                    Hostname = "localhost",
                    Port = string.Empty,
                    Username = "root",
                    Password = "1234"
                };
            }
        }

        /// <summary>
        /// Rebuilds FilteredKeyvalue with one entry per config element, keyed by its configname
        /// attribute and holding its keyinfo children. It also rebuilds PerdayKeyvalue from the
        /// keyinfo children of perday elements.
        /// </summary>
        private void LoadFilterKeyvalues()
        {
            lock (cfgLock)
            {
                if (ConfigSettings != null)
                {
                    // Both collections are cleared first, so a failed read leaves them empty or
                    // partly filled.
                    ConfigSettings.FilteredKeyvalue.Clear();
                    ConfigSettings.PerdayKeyvalue.Clear();
                }

                try
                {
                    var xml = XDocument.Load(KeyvaluePath);

                    var root = xml.Element("configs");
                    if (root != null)
                    {
                        // Lazy: the attribute reads run in the foreach below. A config without
                        // configname throws there, while a keyinfo's name and category may be
                        // missing and become null.
                        var configsList = root.Elements("config").Select(e => new KeyValuePair<string, List<KeyInfo>>(
                            e.Attribute("configname").Value,
                            e.Elements("keyinfo").Select(y => new KeyInfo
                            {
                                Name = y.Attribute("name")?.Value,
                                Category = y.Attribute("category")?.Value
                            }).ToList()));

                        if (configsList != null)
                        {
                            foreach (var item in configsList)
                            {
                                // Entries added before an exception stay in place, because the
                                // catch only logs.
                                ConfigSettings.FilteredKeyvalue.Add(item.Key, item.Value);
                            }
                        }

                        // Unlike per-config keyinfo, perday entries need both the name and
                        // category attributes, and a missing one throws during AddRange.
                        var datadayList = root.Elements("perday")?.Elements("keyinfo")?.Select(e => new KeyInfo
                        {
                            Name = e.Attribute("name").Value,
                            Category = e.Attribute("category").Value
                        });

                        if (datadayList != null)
                        {
                            ConfigSettings.PerdayKeyvalue.AddRange(datadayList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error("ConfigRepository.LoadFilterKeyvalues(): Failed to load configdb file", ex);
                }
            }
        }

        /// <summary>
        /// Reads status.xml into bare Configuration objects carrying only Id, Name and run results,
        /// which LoadConfiguration merges into the held schedules.
        /// </summary>
        private List<Configuration> LoadStatusConfiguration()
        {
            lock (cfgLock)
            {
                List<Configuration> resultset = new List<Configuration>();
                // A missing file yields an empty list, as happens before the first save.
                if (!File.Exists(StatusPath))
                {
                    return new List<Configuration>();
                }
                try
                {
                    var xml = XDocument.Load(StatusPath);
                    var root = xml.Element("Configuration");

                    if (root != null)
                    {

                        // All four run fields are required. Dates are parsed with the invariant
                        // culture and adjusted to UTC, and StatusOfLastRun must match an
                        // ExecuteStatus name with exact case.
                        var list = root.Elements("config")?.Select(x => new Configuration
                        {
                            Id = x.Element("Id").Value,
                            Name = x.Element("Name").Value,
                            LastSuccessRun = DateTimeOffset.Parse(x.Element("LastSuccessRun").Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                            LastRun = DateTimeOffset.Parse(x.Element("LastRun").Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                            NextRun = DateTimeOffset.Parse(x.Element("NextRun").Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                            StatusOfLastRun = (ExecuteStatus)Enum.Parse(typeof(ExecuteStatus), x.Element("StatusOfLastRun").Value)
                        });
                        resultset.AddRange(list);
                        return resultset;
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.Instance.Error("Failed to load config status file", ex);
                }

                // Null signals a read or parse failure or a root other than Configuration, as
                // distinct from the empty list returned for a missing file.
                return null;
            }
        }

    }
}
