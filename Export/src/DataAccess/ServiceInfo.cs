/*
 * Reads the entry assembly's title, description and product attributes to derive the service name,
 * the product variant and the machine-wide data folder under CommonApplicationData. Each property
 * reads the attributes again on every access.
 */
using System;
using System.Reflection;

namespace Export.DataAccess
{
    internal static class ServiceInfo
    {
        public static string ServiceName
        {
            get
            {
                // If the entry assembly lacks this attribute, GetCustomAttribute returns null and
                // the next line throws.
                var attr = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false);
                // Returns the second space-separated word, so "Export Worker Tool" gives "Worker";
                // a title with no space throws IndexOutOfRangeException.
                return attr.Title.Split(' ')[1];
            }
        }

        public static string ServiceDescription
        {
            get
            {
                var attr = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyDescriptionAttribute), false);
                return attr.Description;
            }
        }

        public static string ProductName
        {
            get
            {
                var attr = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute), false);
                return attr.Product;
            }
        }

        /// <summary>
        /// A case-sensitive substring test on the product name; DataFolderPath chooses its folder
        /// name from this result.
        /// </summary>
        public static bool IsMELVORIO { get { return ProductName.Contains("ObbeTix"); } }

        public static string DataFolderPath {
            get {
                var dataroot = IsMELVORIO ? "ObbeTixExport" : "BigFarmNetExport";
                var commonAP = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Example: CommonApplicationData\BigFarmNet\BigFarmNetExport, or
                // CommonApplicationData\BigFarmNet\ObbeTixExport when the product name contains
                // "ObbeTix".
                return System.IO.Path.Combine(commonAP, @"BigFarmNet", dataroot);
            }
        }
    }
}
