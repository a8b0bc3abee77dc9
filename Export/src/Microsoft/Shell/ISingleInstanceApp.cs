using System.Collections.Generic;

namespace Microsoft.Shell
{
  /// <summary>
  /// This interface should be implemented by a WPF application class that wants to support
  /// single instance application behavior.
  /// </summary>
  public interface ISingleInstanceApp
  {
    /// <summary>
    /// Called when the current application instance receives command line arguments from the 
    /// other instance attempting to start.
    /// </summary>
    /// <param name="args">
    /// The other instances command line arguments.
    /// </param>
    /// <remarks>
    /// If the application wants to to bring itself to the foreground, it should do so in this method.
    /// </remarks>
    bool SignalExternalCommandLineArgs(IList<string> args);
  }
}
