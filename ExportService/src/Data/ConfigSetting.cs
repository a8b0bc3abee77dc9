/*
 * Groups configuration state: the configurations, key lists filtered per string key, a per-day key
 * list, the web-access repository and two database settings. The collections start empty and can
 * be replaced only inside the class, though their contents stay changeable.
 */
using System.Collections.Generic;
using ExportService.Contract;
using ExportService.Infrastructure;

namespace ExportService.Data
{
    public class ConfigSetting
    {
        public List<Configuration> Configs { get; private set; } = new List<Configuration>();

        public Dictionary<string, List<KeyInfo>> FilteredKeyvalue { get; private set; } = new Dictionary<string, List<KeyInfo>>();

        public List<KeyInfo> PerdayKeyvalue { get; private set; } = new List<KeyInfo>();

        public WASystemRepository WebAccessList { get; private set; } = new WASystemRepository();

        public DBSetting MySql { get; set; } = new DBSetting();

        public DBSetting SqlServer { get; set; } = new DBSetting();
    }
}
