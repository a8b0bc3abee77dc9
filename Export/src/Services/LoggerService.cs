/*
 * Writes the service's diagnostic log through log4net, exposed as one lazily built shared
 * instance. On first use the constructor makes an applog folder under the service data folder,
 * writes a default log4net config there if none exists, loads that config, and then creates the
 * underlying logger named after the service. Every logging method prefixes the message with the
 * calling member's name, which the compiler supplies. The Fatal, Warn and Error overloads also
 * prefix the caller's line number.
 */
using System;
using System.IO;

namespace Export.Services
{
    public sealed class LoggerService
    {
        /// <summary>
        /// Passing true makes the Lazy run the parameterless constructor at most once, even if
        /// several threads read Instance at the same moment; every later read returns that same
        /// object.
        /// </summary>
        private static Lazy<LoggerService> loggerSvc = new Lazy<LoggerService>(true);
        private ObbeTix.Tools2.Logger logger;

        public static LoggerService Instance
        {
            get { return loggerSvc.Value; }
        }

        public LoggerService()
        {
            string logFileName = DataAccess.ServiceInfo.ServiceName + ".log";
            string logConfigFileName = DataAccess.ServiceInfo.ServiceName + ".log.config";

            string logPath = Path.Combine(DataAccess.ServiceInfo.DataFolderPath, "applog");

            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            string logFileConfig = Path.Combine(logPath, logConfigFileName);
            string logFile = Path.Combine(logPath, logFileName);

            // An existing config file is left untouched, so edits made to it survive restarts.
            // Only a missing file is recreated from the built-in template, whose {0} placeholder
            // receives the full log file path.
            if (!File.Exists(logFileConfig))
            {
                using (StreamWriter sw = File.CreateText(logFileConfig))
                {
                    string data = string.Format(Resource.LogConfig.defaultLog, logFile);
                    sw.Write(data);
                    sw.Close();
                }
            }

            // Loading the file here means log output follows whatever that file says, whether it
            // was just written or was already present.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(logFileConfig));
            logger = new ObbeTix.Tools2.Logger(DataAccess.ServiceInfo.ServiceName);
        }

        public bool IsFatalEnabled
        {
            // The level checks return false instead of throwing when no logger is set, which lets
            // callers skip building costly messages.
            get { return (logger != null) && logger.IsFatalEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return (logger != null) && logger.IsWarnEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return (logger != null) && logger.IsInfoEnabled; }
        }

        public bool IsDebugEnabled
        {
            get { return (logger != null) && logger.IsDebugEnabled; }
        }

        public void Fatal(string message, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Fatal(string.Format("[{0}[{1}: {2}", lineNumber, caller, message));
        }

        public void Fatal(string message, Exception ex, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Fatal(string.Format("[{0}[{1}: {2}", lineNumber, caller, message), ex);
        }

        public void Warn(string message, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Warn(string.Format("[{0}[{1}: {2}", lineNumber, caller, message));
        }

        public void Warn(string message, Exception ex, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Warn(string.Format("[{0}[{1}: {2}", lineNumber, caller, message), ex);
        }

        public void Info(string message, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            // Info and Debug output carry only the member name, so a call from Run with message
            // "started" logs "Run: started". The line number parameter is accepted but not
            // written.
            logger.Info(string.Format("{0}: {1}", caller, message));
        }

        public void Info(string message, Exception ex, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Info(string.Format("{0}: {1}", caller, message), ex);
        }

        public void Debug(string message, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Debug(string.Format("{0}: {1}", caller, message));
        }

        public void Debug(string message, Exception ex, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Debug(string.Format("{0}: {1}", caller, message), ex);
        }

        public void Error(string message, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Error(string.Format("[{0}[{1}: {2}", lineNumber, caller, message));
        }

        public void Error(string message, Exception ex, [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            logger.Error(string.Format("[{0}[{1}: {2}", lineNumber, caller, message), ex);
        }
    }
}
