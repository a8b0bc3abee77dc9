/*
 * Reads the title, description and product name from the entry assembly's attributes on each
 * access. From the product name it derives the data folder under the common application data
 * directory.
 */
using System;
using System.IO;
using System.Reflection;

namespace ExportService.Data
{
    public static class ServiceInfo
    {
        /// <summary>
        /// The entry assembly must carry this attribute, because GetCustomAttribute returns null
        /// without it and .Title then throws.
        /// </summary>
        public static string ServiceName => ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title;

        public static string ServiceDescription => ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyDescriptionAttribute), false)).Description;

        public static string ProductName => ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute), false)).Product;

        public static bool IsMELVORIO => ProductName.Contains("ObbeTix");

        /// <summary>
        /// Both choices share one parent folder; IsMELVORIO only picks the final folder name.
        /// </summary>
        public static string DataFolderPath => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "BigFarmNet", IsMELVORIO ? "ObbeTixExport" : "BigFarmNetExport"); 
    }
}
