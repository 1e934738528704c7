/*
 * Builds log4net loggers entirely in code. Each SetConfig call creates its own repository under a
 * fresh GUID name with the hyphens removed, attaches one rolling file appender that writes under
 * the application's log folder, sets the root level, and returns a logger from that repository.
 * InternalLog creates the SDK's shared logger on first access and then hands back the cached
 * instance.
 */
using System;

using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;
using log4net.Repository;
using System.IO;
using log4net.Repository.Hierarchy;

namespace Elrotix.API.QH360.SDK.Common
{
    internal class LogHelper
    {
        private static ILog internalLog;

        public static ILog SetConfig(LogLevel level, string aPath, string aAppenderName)
        {
            // log4net出来之后就只能写一次配置文件，但是我们可以用代码来修改现有变量。 
            ILoggerRepository loggerRepository = log4net.LogManager.CreateRepository(Guid.NewGuid().ToString().Replace("-", string.Empty));
            RollingFileAppender appender = new RollingFileAppender();

            appender.Name = aAppenderName;

            // File is a directory path ending in a separator, such as <base>\log\QH360Log\.
            // Because StaticLogFileName is false, the date pattern supplies each file's name.
            appender.File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"log\", aAppenderName + "\\");

            appender.AppendToFile = true;
            // In log4net a negative value means old backups are never deleted.
            appender.MaxSizeRollBackups = -1; //记录最多文件数  
            appender.MaximumFileSize = "2MB";  //每个文件的大小  
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;
            // The quoted part is literal text, so each hour's file is named by its date and hour
            // followed by .log.
            appender.DatePattern = @"yyyy-MM-dd HH"".log""";
            appender.StaticLogFileName = false; //应用程序是否保留文件名称  

            appender.LockingModel = new FileAppender.MinimalLock();
            appender.Layout = new PatternLayout("%date %-5p  - %m%n");
            appender.ActivateOptions();

            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(loggerRepository.Name);

            // 动态修改级别，把级别替换成我们想用的级别。  
            hierarchy.Root.Level = hierarchy.LevelMap[level.ToString()];

            BasicConfigurator.Configure(loggerRepository, appender);

            hierarchy.Configured = true;  //这是保证一切依次执行到这里并以下面输出  



            return LogManager.GetLogger(loggerRepository.Name, aAppenderName);
        }


        public static ILog InternalLog
        {
            get
            {
                // The ERROR level means the Info calls made through this logger are filtered out,
                // and only Error calls reach the file.
                if (internalLog == null)
                    internalLog = SetConfig(LogLevel.ERROR, "", "QH360Log");

                return internalLog;
            }
        }


    }
}
