/*
 * Connects the standard Help command to a PDF user manual for WPF elements whose EnableHelp
 * attached property is true. One class-wide binding on FrameworkElement enables the command
 * through CanExecute, and Executed opens the file that HelpDocument resolves next to the entry
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows;

namespace Export.Infrastructure
{
    public static class HelpProvider
    {
        /// <summary>
        /// Runs before the first use of any static member, such as EnableHelpProperty or
        /// SetEnableHelp, so the binding is in place once markup sets the property.
        /// </summary>
        static HelpProvider()
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement), new CommandBinding(
                ApplicationCommands.Help, Executed, CanExecute));
        }

        public static readonly DependencyProperty EnableHelpProperty =
          DependencyProperty.RegisterAttached(
              "EnableHelp", typeof(bool), typeof(HelpProvider));

        /// <summary>Show help document based on application location</summary>
        public static string HelpDocument
        {
            get
            {
                FileInfo applicationLocation = new FileInfo(Assembly.GetEntryAssembly().Location);
                // Example: with the executable in C:\App\bin the result is
                // C:\App\bin\..\resources\documentation\UserManual.pdf, which points into
                // C:\App\resources\documentation.
                return applicationLocation.DirectoryName + @"\..\resources\documentation\UserManual.pdf";
            }
        }

        /// <summary>Method for users of provider to show help</summary>
        /// <param name="control">Windows.Forms control to Show based on</param>
        public static void ShowHelpDocument(Control control)
        {
            // A failure to open the document is logged through App.LogHandledException and
            // swallowed, so no exception reaches the caller.
            try
            {
                Help.ShowHelp(control, HelpDocument, null);
            }
            catch (Exception e)
            {
                App.LogHandledException(@"Help...", e);
            }

        }

        public static bool GetEnableHelp(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableHelpProperty);
        }

        public static void SetEnableHelp(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableHelpProperty, value);
        }

        /// <summary>
        /// Only ever sets CanExecute to true; where EnableHelp is false the default false stays and
        /// Help is disabled.
        /// </summary>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (GetEnableHelp(sender as FrameworkElement))
            {
                e.CanExecute = true;
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowHelpDocument(sender as Control);
        }
    }
}
