using System;
using log4net;
using log4net.Repository;

namespace ObbeTix.Tools2
{
    /// <summary>
    /// log4net的实例是连贯的类，该类用来实例化并提供 log4net
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// log4net的记录Log的实例
        /// </summary>
        private ILog myLogger = null;

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="loggerName">the name of the logger to retrieve</param>
        public Logger(string loggerName)
        {
            this.LoggerName = loggerName;
            this.myLogger = LogManager.GetLogger(loggerName);
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="logRepositoryName">the repository to lookup the logger in</param>
        /// <param name="loggerName">the name of the logger to retrieve</param>
        public Logger(string logRepositoryName, string loggerName)
        {
            this.RepositoryName = logRepositoryName;
            this.LoggerName = loggerName;
            this.myLogger = LogManager.GetLogger(logRepositoryName, loggerName);
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="repository">the repository to lookup the logger in</param>
        /// <param name="loggerName">the name of the logger to retrieve</param>
        public Logger(LoggerRepository repository, string loggerName)
            : this(repository.Name, loggerName)
        {
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="loggerType">The Type to use as the name of the logger to retrieve</param>
        public Logger(Type loggerType)
        {
            this.LoggerName = loggerType.FullName;
            this.myLogger = LogManager.GetLogger(loggerType);
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="logRepositoryName">the repository to lookup the logger in</param>
        /// <param name="loggerType">The Type to use as the name of the logger to retrieve</param>
        public Logger(string logRepositoryName, Type loggerType)
        {
            this.RepositoryName = logRepositoryName;
            this.LoggerName = loggerType.FullName;
            this.myLogger = LogManager.GetLogger(logRepositoryName, loggerType);
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="repository">the repository to lookup the logger in</param>
        /// <param name="loggerType">The Type to use as the name of the logger to retrieve</param>
        public Logger(LoggerRepository repository, Type loggerType)
            : this(repository.Name, loggerType)
        {
        }

        /// <summary>
        /// 获取log4net的日志器实例
        /// </summary>
        public log4net.ILog ILog
        {
            get { return this.myLogger; }
        }

        /// <summary>
        /// 获取库的名称
        /// </summary>
        public string RepositoryName { get; private set; }

        /// <summary>
        /// 获取日志器的名称
        /// </summary>
        public string LoggerName { get; private set; }

        /// <summary>
        /// 是否允许记录fatal的日志信息。
        /// </summary>
        public bool IsFatalEnabled
        {
            get
            {
                return (myLogger != null ? myLogger.IsFatalEnabled : false);
            }
        }
        /// <summary>
        /// 是否允许记录warn的日志信息。
        /// </summary>
        public bool IsWarnEnabled
        {
            get
            {
                return (myLogger != null ? myLogger.IsWarnEnabled : false);
            }
        }

        /// <summary>
        /// 是否允许记录info的日志信息。
        /// </summary>
        public bool IsInfoEnabled
        {
            get
            {
                return (myLogger != null ? myLogger.IsInfoEnabled : false);
            }
        }

        /// <summary>
        /// 是否允许记录debug的日志信息。
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                return (myLogger != null ? myLogger.IsDebugEnabled : false);
            }
        }



        /// <summary>
        /// 记录致命的错误消息
        /// </summary>
        /// <param name="message">输出的消息</param>
        public void Fatal(string message)
        {
            this.myLogger.Fatal(message);
        }



        /// <summary>
        /// 记录致命的错误消息，附带异常
        /// </summary>
        /// <param name="message">输出的消息</param>
        /// <param name="ex">异常</param>
        public void Fatal(string message, Exception ex)
        {
            this.myLogger.Fatal(message, ex);
        }


        /// <summary>
        /// 记录警告的消息
        /// </summary>
        /// <param name="message">输出的消息</param>
        public void Warn(string message)
        {
            this.myLogger.Warn(message);
        }



        /// <summary>
        /// 记录警告的消息，附带异常
        /// </summary>
        /// <param name="message">输出的消息</param>
        /// <param name="ex">异常</param>
        public void Warn(string message, Exception ex)
        {
            this.myLogger.Warn(message, ex);
        }



        /// <summary>
        /// 记录提示的消息
        /// </summary>
        /// <param name="message">输出的消息</param>
        public void Info(string message)
        {
            this.myLogger.Info(message);
        }



        /// <summary>
        /// 记录提示的消息，附带异常
        /// </summary>
        /// <param name="message">输出的消息</param>
        /// <param name="ex">异常</param>
        public void Info(string message, Exception ex)
        {
            this.myLogger.Info(message, ex);
        }


        /// <summary>
        /// 记录调试的消息
        /// </summary>
        /// <param name="message">输出的消息</param>
        public void Debug(string message)
        {
            this.myLogger.Debug(message);
        }

        /// <summary>
        /// 记录调试的消息，附带异常
        /// </summary>
        /// <param name="message">输出的消息</param>
        /// <param name="ex">异常</param>
        public void Debug(string message, Exception ex)
        {
            this.myLogger.Debug(message, ex);
        }


        /// <summary>
        /// 记录错误的消息
        /// </summary>
        /// <param name="message">输出的消息</param>
        public void Error(string message)
        {
            this.myLogger.Error(message);
        }



        /// <summary>
        /// 记录错误的消息，附带异常
        /// </summary>
        /// <param name="message">输出的消息</param>
        /// <param name="ex">异常</param>
        public void Error(string message, Exception ex)
        {
            this.myLogger.Error(message, ex);
        }


    }

}
