/*
 * Upgrades the service's config.xml in place. It adds a JobType element to every config that lacks
 * one, and a CsvFileOutputOption element to CSV configs that lack one. The file is rewritten only
 * when something was added, so running the upgrade again on an upgraded file changes nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExportService.Contract;
using ExportService.Data;
using ExportService.Services;

namespace ExportService.Infrastructure
{
    /// <summary>
    /// Brings a 3.x config.xml to the 4.x layout: a config without JobType gets Normal, a CSV config
    /// without CsvFileOutputOption gets Append (the values LoadConfiguration assumes for them).
    /// </summary>
    public class MigrationRepository
    {
        /// <summary>
        /// Resolves to &lt;data folder&gt;\setting\config.xml.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine($"{ServiceInfo.DataFolderPath}\\setting", "config.xml");

        public void MigrateConfig()
        {
            if (!File.Exists(ConfigPath))
            {
                return;
            }

            try
            {
                var xml = XDocument.Load(ConfigPath);
                var changed = false;
                // A file without a Configuration root yields no configs and is left unchanged.
                foreach (var config in xml.Element("Configuration")?.Elements("config") ?? Enumerable.Empty<XElement>())
                {
                    if (config.Element("JobType") == null)
                    {
                        config.Add(new XElement("JobType", JobType.Normal));
                        changed = true;
                    }

                    // The RecordType text must match the enum name exactly, including case, for
                    // the CSV default to be added.
                    if (config.Element("CsvFileOutputOption") == null && config.Element("RecordType")?.Value == DestinationType.CSV.ToString())
                    {
                        config.Add(new XElement("CsvFileOutputOption", CsvOutputOption.Append));
                        changed = true;
                    }
                }

                if (changed)
                {
                    xml.Save(ConfigPath);
                    LoggerService.Instance.Info("Config file upgraded from 3.x");
                }
            }
            catch (Exception ex)
            {
                // Any load, parse or save failure is logged and swallowed, so the caller carries
                // on.
                LoggerService.Instance.Error("Failed to upgrade config file", ex);
            }
        }
    }
}
