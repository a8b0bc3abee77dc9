// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the members of
// DevExpress.Xpf.Core that the client uses. No behaviour.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window { }

    public class LoadingDecorator : Decorator { }

    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }

    public static class ClearAutomationEventsHelper
    {
        public static bool IsEnabled { get; set; }
    }

    public interface ISplashScreen
    {
        void Progress(double value);
        void CloseSplashScreen();
        void SetProgressState(bool isIndeterminate);
    }

    public static class DXSplashScreen
    {
        public static bool IsActive { get { return false; } }
        public static void Show<T>() { }
        public static void Close() { }
    }

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);
}

namespace DevExpress.Xpf.Core.ServerMode
{
    /// <summary>Stand-in: the client imports this namespace without using a type of it.</summary>
    public static class ServerModeNamespace { }
}

namespace DevExpress.Xpf.Scheduler.Drawing
{
    /// <summary>Stand-in: the type of the client's time zone list.</summary>
    public class NamedElement { }
}
