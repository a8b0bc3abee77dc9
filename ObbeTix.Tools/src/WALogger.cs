/*
 * Wraps one shared logger and prefixes each message with the calling member's name, and usually
 * its line number. The compiler fills both values from caller attributes. The Is*Enabled checks
 * report false when no logger is available, while the logging methods call the logger directly.
 * The overloads that take an exception append its text on a new line after the message.
 */
using System;
using System.Runtime.CompilerServices;
using ObbeTix.Tools.Logging;

namespace ObbeTix.Tools
{
    // Internal logger class used for logging warnings, information and errors
    // during eq. failed WebAccess communication, json parsing into different
    // classes etc.
    internal sealed class WALogger
    {
        /// <summary>
        /// Static, so every WALogger instance writes through the same logger, which is requested
        /// for the WAClient type.
        /// </summary>
        private static readonly ILog Logger = LogProvider.For<WAClient>();

        public bool IsFatalEnabled => Logger?.IsFatalEnabled() ?? false;
        public bool IsWarnEnabled => Logger?.IsWarnEnabled() ?? false;
        public bool IsInfoEnabled => Logger?.IsInfoEnabled() ?? false;
        public bool IsDebugEnabled => Logger?.IsDebugEnabled() ?? false;

        #region Fatal
        public void Fatal(string message,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Fatal($"[{lineNumber}[{caller}: {message}");

        /// <summary>
        /// The exception is rendered through string interpolation, so its ToString output follows
        /// the message on its own line.
        /// </summary>
        public void Fatal(string message, Exception ex,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Fatal($"[{lineNumber}[{caller}: {message}\n{ex}");
        #endregion

        #region Warn
        public void Warn(string message,
                         [CallerLineNumber] int lineNumber = 0,
                         [CallerMemberName] string caller = null) =>
            Logger.Warn($"[{lineNumber}[{caller}: {message}");

        public void Warn(string message, Exception ex,
                         [CallerLineNumber] int lineNumber = 0,
                         [CallerMemberName] string caller = null) =>
            Logger.Warn($"[{lineNumber}[{caller}: {message}\n{ex}");
        #endregion

        #region Info
        /// <summary>
        /// Unlike the other overloads, this one leaves out the line number and logs only "caller:
        /// message".
        /// </summary>
        public void Info(string message,
                         [CallerLineNumber] int lineNumber = 0,
                         [CallerMemberName] string caller = null) =>
            Logger.Info($"{caller}: {message}");

        public void Info(string message, Exception ex,
                         [CallerLineNumber] int lineNumber = 0,
                         [CallerMemberName] string caller = null) =>
            Logger.Info($"[{lineNumber}[{caller}: {message}\n{ex}");
        #endregion

        #region Debug
        /// <summary>
        /// Like the one-argument Info, this omits the line number.
        /// </summary>
        public void Debug(string message,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Debug($"{caller}: {message}");

        public void Debug(string message, Exception ex,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Debug($"[{lineNumber}[{caller}: {message}\n{ex}");
        #endregion

        #region Error
        public void Error(string message,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Error($"[{lineNumber}[{caller}: {message}");

        public void Error(string message, Exception ex,
                          [CallerLineNumber] int lineNumber = 0,
                          [CallerMemberName] string caller = null) =>
            Logger.Error($"[{lineNumber}[{caller}: {message}\n{ex}");
        #endregion
    }
}
