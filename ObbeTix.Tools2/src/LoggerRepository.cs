using System;
using System.IO;
using log4net;
using log4net.Repository;
using log4net.Config;

namespace ObbeTix.Tools2
{
    /// <summary>
    /// log4net的实例是连贯的类，该类用来实例化并提供 log4net
    /// </summary>
    public class LoggerRepository
    {
        /// <summary>
        /// log4net的仓储
        /// </summary>
        private ILoggerRepository loggerRepository = null;

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="repositoryName">each logger repository can have a different
        /// repository it is attached to.  By default all loggers are
        /// attached to the same logger repository.</param>
        public LoggerRepository(string repositoryName)
        {
            this.Name = repositoryName;

            try
            {
                bool exists = false;
                foreach (ILoggerRepository repository in LogManager.GetAllRepositories())
                {
                    if (repository.Name.Equals(this.Name))
                    {
                        exists = true;
                        break;
                    }
                }
                if (exists)
                {
                    this.loggerRepository = LogManager.GetRepository(this.Name);
                }
                else
                {
                    this.loggerRepository = LogManager.CreateRepository(this.Name);
                }
            }
            catch (Exception)
            {
                //无法根据日志库的名称获取指定的日志库，
                //发生这种情况的原理可能是：无法根据指定的库名获取相应的库，
                //那么很可能，你指定的库是第一次使用，需要提前创建指定的库
                this.loggerRepository = LogManager.CreateRepository(this.Name);
            }
        }

        /// <summary>
        /// 构造log4net的实例
        /// </summary>
        /// <param name="repositoryName">each logger repository can have a different
        /// repository it is attached to.  By default all loggers are
        /// attached to the same logger repository.</param>
        /// <param name="logConfigFileName">log配置文件的名称</param>
        /// <param name="logConfig">log配置文件的内容</param>
        public LoggerRepository(string repositoryName, string logConfigFileName, string logConfig)
            : this(repositoryName)
        {
            //初始化配置日志格式
            this.Configure(logConfigFileName, logConfig);
        }


        /// <summary>
        /// 获取log库的名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 初始化配置日志。
        /// </summary>
        /// <param name="logConfigFileName">log配置文件的名称</param>
        /// <param name="logConfig">log配置文件的内容</param>
        public void Configure(string logConfigFileName, string logConfig)
        {
            FileInfo fileLogConfigInfo = new FileInfo(logConfigFileName);
            //如果指定位置的log配置文件不存在，那么新建log配置文件，并输出内容
            if (!fileLogConfigInfo.Exists)
            {
                try
                {
                    //创建log配置文件
                    DirectoryInfo dirLogConfigInfo = fileLogConfigInfo.Directory;
                    if (!dirLogConfigInfo.Exists)
                    {
                        dirLogConfigInfo.Create();//创建目录
                    }

                    StreamWriter writerLogConfig = fileLogConfigInfo.CreateText();
                    writerLogConfig.Write(logConfig); //输出log配置内容
                    writerLogConfig.Close();
                    writerLogConfig.Dispose();

                    //调用log配置管理员对log系统进行配置
                    XmlConfigurator.Configure(LogManager.GetRepository(this.Name), fileLogConfigInfo);
                }
                catch (Exception exc)
                {
                    Console.Error.WriteLine(
                        "Unable to create log4net config file or directory, because an error occured. " + exc.ToString());
                }
            }
            else
            {
                //调用log配置管理员对log系统进行配置
                XmlConfigurator.Configure(LogManager.GetRepository(this.Name), fileLogConfigInfo);
            }
        }
    }

}
