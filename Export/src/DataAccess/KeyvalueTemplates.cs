/*
 * Holds named lists of key infos read from filteredkeyvalues.xml under the data folder, and reads
 * or writes standalone key-value template streams. Load must run before GetKeyinfos or Templates
 * return anything useful. Load rebuilds the dictionary from the configs/config/keyinfo layout.
 * GetKeyinfos then picks one list by name or merges them all.
 */
namespace Export.DataAccess
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Export.Services;
  using System.Xml.Linq;

  using ExportService.Contract;

  internal sealed class KeyvalueTemplates
  {
    /// <summary>
    /// Resolved once, when the type is first used, as the data folder plus
    /// setting\filteredkeyvalues.xml.
    /// </summary>
    private static readonly string KeyvaluePath = Path.Combine(ServiceInfo.DataFolderPath, "setting", "filteredkeyvalues.xml");

    private Dictionary<string, List<KeyInfo>> keyvalueTemplates = new Dictionary<string, List<KeyInfo>>();


    /// <summary>
    /// Null until a Load gets as far as reading the config entries.
    /// </summary>
    public List<string> Templates { get; private set; }

    public static void LoadFromTemplate(Stream input, List<Model.KeyInfo> list)
    {
      var root = XDocument.Load(input).Root;

      // Descendants matches keyvalue elements at any depth, and a missing name or category
      // attribute becomes null; entries are appended to the caller's list without clearing it.
      var result = root.Descendants("keyvalue");
      if (result != null)
      {
        foreach (var kv in result)
        {
          var name = kv.Attribute("name")?.Value;
          var category = kv.Attribute("category")?.Value;

          list.Add(new Model.KeyInfo() { Name = name, Category = category });
        }
      }
    }

    public static void SaveAsTemplate(Stream output, List<Model.KeyInfo> list)
    {
      // Writes a keyvalues root holding keyvalue elements, the same layout LoadFromTemplate reads
      // back.
      var doc = new XDocument(
        new XDeclaration("1.0", "utf-8", "yes"),
        new XElement("keyvalues",
          list.Select(x => new XElement("keyvalue",
            new XAttribute("name", x.Name),
            new XAttribute("category", x.Category)))));

      doc.Save(output);
    }

    public void Load()
    {
      try
      {
        this.keyvalueTemplates.Clear();
        // Element returns null unless the root is named configs, in which case nothing is loaded
        // and the dictionary stays empty.
        var xroot = XDocument.Load(KeyvaluePath).Element("configs");
        if (xroot != null)
        {
          var result = xroot.Elements("config")
            .Select(cfg => new KeyValuePair<string, List<KeyInfo>>(
              cfg.Attribute("configname")?.Value,
              cfg.Elements("keyinfo").Select(keyinfo => new KeyInfo()
              {
                Name = keyinfo.Attribute("name")?.Value,
                Category = keyinfo.Attribute("category")?.Value
              }).ToList())
            );

          if (result != null)
          {
            foreach (var cfg in result)
            {
              // A duplicate or missing configname makes Add throw; the catch logs it, earlier
              // entries stay in the dictionary and Templates keeps its old value.
              this.keyvalueTemplates.Add(cfg.Key, cfg.Value);
            }

            this.Templates = this.keyvalueTemplates.Keys.ToList();
          }
        }
      }
      catch (Exception ex)
      {
        LoggerService.Instance.Error("ConfigRepository.LoadFilterKeyvalues(): Failed to load configdb file", ex);
      }
    }

    public IEnumerable<KeyInfo> GetKeyinfos(string templateName)
    {
      // A blank name or "all" in any case returns every list merged; other names match
      // case-sensitively, and an unknown name gives an empty list.
      if (string.IsNullOrWhiteSpace(templateName) || templateName.ToLowerInvariant() == "all")
      {
        return this.GetAllKeyinfos();
      }

      else if (this.keyvalueTemplates.ContainsKey(templateName))
      {
        return this.keyvalueTemplates[templateName];
      }

      return new List<KeyInfo>();
    }

    public IEnumerable<KeyInfo> GetAllKeyinfos()
    {
      // Distinct removes repeats according to KeyInfo's equality.
      return this.keyvalueTemplates.Values.SelectMany(x => x).Distinct();
    }
  }
}
