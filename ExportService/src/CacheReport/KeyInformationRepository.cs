/*
 * Keeps the key information XML in the data folder's setting directory and reads it into
 * KeyInformationData objects. Construction seeds the file once by copying the copy shipped in a
 * configs folder beside the entry assembly. LoadKeyInfo then parses the file on each call and
 * returns a new list. Copy and parse errors are logged through LoggerService instead of thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using ExportService.Data;
using ExportService.Services;

namespace ExportService.CacheReport
{
    public class KeyInformationRepository
    {
        private string settingPath = $@"{ServiceInfo.DataFolderPath}\setting";
        private static readonly string KeyInfoPath = Path.Combine(ServiceInfo.DataFolderPath + "\\setting", "keyinformation.xml");
        private static readonly string ConfigPath = Path.Combine(ServiceInfo.DataFolderPath + "\\setting", "config.xml");
        /// <summary>
        /// This is an instance field, so the lock only serialises loads made through the same
        /// repository object.
        /// </summary>
        private object keyinfoLock = new object();
        public KeyInformationRepository()
        {
            if (!File.Exists(KeyInfoPath))
            {
                // config.xml lives in the same folder, so the folder only has to be created when
                // that file is absent too.
                if (!File.Exists(ConfigPath))
                {
                    Directory.CreateDirectory(settingPath);
                }

                //copy from configs\keyinformation.xml
                try
                {
                    string sourcepath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "configs\\keyinformation.xml");
                    LoggerService.Instance.Info(string.Format("KeyInformationRepository : sourcepath={0}", sourcepath));
                    // This runs only after the existence check above. If it fails, for example
                    // because the source is missing, the error is logged and LoadKeyInfo later
                    // finds no file and returns an empty list.
                    File.Copy(sourcepath, KeyInfoPath);
                }
                catch (System.Exception ex)
                {
                    LoggerService.Instance.Error($"ConfigRepository : unable to copy keyinformation.xml",exception:ex);
                }
            }
        }
        public List<KeyInformationData> LoadKeyInfo()
        {
            List<KeyInformationData> dataList = new List<KeyInformationData>();

            lock (keyinfoLock)
            {
                if (!File.Exists(KeyInfoPath))
                {
                    return new List<KeyInformationData>();
                }

                try
                {
                    XDocument xDoc = XDocument.Load(KeyInfoPath);

                    if (xDoc != null)
                    {
                        // Descendants matches ki rows at any depth under each keyinformation
                        // element, not only its direct children.
                        foreach (XElement parentElm in xDoc.Descendants("keyinformation"))
                        {
                            foreach (XElement rowElement in parentElm.Descendants("ki"))
                            {
                                if (rowElement.HasAttributes)
                                {
                                    // If any of these nine attributes is missing, Attribute
                                    // returns null and .Value throws. The catch below then ends
                                    // the whole load, so only rows added before that one are
                                    // returned.
                                    var nameAttribute = rowElement.Attribute("name").Value.ToString();
                                    var categoryAttribute = rowElement.Attribute("category").Value.ToString();
                                    var metricAttribute = rowElement.Attribute("metric").Value.ToString();
                                    var metricprecAttribute = rowElement.Attribute("metricprec").Value.ToString();
                                    var usAttribute = rowElement.Attribute("us").Value.ToString();
                                    var usprecAttribute = rowElement.Attribute("usprec").Value.ToString();
                                    var impAttribute = rowElement.Attribute("imp").Value.ToString();
                                    var impprecAttribute = rowElement.Attribute("impprec").Value.ToString();
                                    var weekcalctypeAttribute = rowElement.Attribute("weekcalctype").Value.ToString();

                                    // Unparsable text leaves 0: a bad precision becomes 0
                                    // decimals, and a bad weekcalctype becomes 0, which is
                                    // Average.
                                    int.TryParse(metricprecAttribute, out int metricprec);
                                    int.TryParse(usprecAttribute, out int usprec);
                                    int.TryParse(impprecAttribute, out int impprec);
                                    int.TryParse(weekcalctypeAttribute, out int weekcalctype);

                                    // Rows with an empty name are skipped, but category and unit
                                    // labels may be empty.
                                    if (!string.IsNullOrEmpty(nameAttribute))
                                    {
                                        KeyInformationData kd = new KeyInformationData(nameAttribute, categoryAttribute, metricAttribute, metricprec, usAttribute, usprec, impAttribute, impprec, weekcalctype);
                                        dataList.Add(kd);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LoggerService.Instance.Error($"KeyInformationRepository.LoadKeyInfo(): Failed to load keyinformation file", exception:ex);
                }
            }

            return dataList;
        }
    }
}   
