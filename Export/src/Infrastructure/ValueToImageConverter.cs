/*
 * Binding converter that turns a relative image path string into a BitmapImage loaded as a
 * resource of the executing assembly; it works one way, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Export.Infrastructure
{
    public class ValueToImageConverter : IValueConverter
    {
        const string DotDotSlash = "../";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage image = null;

            try
            {
                var executingAssemblyName = Assembly.GetExecutingAssembly()?.GetName()?.Name;

                if (value is string path)
                {
                    // Only one leading "../" is removed. Example: "../Images/a.png" in an assembly
                    // named Asm becomes "/Asm;component/Images/a.png".
                    if (path.StartsWith(DotDotSlash))
                    {
                        path = path.Substring(DotDotSlash.Length);
                    }

                    image = new BitmapImage(new System.Uri($"/{executingAssemblyName};component/{path}", System.UriKind.RelativeOrAbsolute));
                }
            }
            catch
            { }

            // Null comes back for values that are not strings and for any failure while building
            // the image.
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
