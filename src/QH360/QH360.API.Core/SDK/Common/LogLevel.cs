/*
 * Names log levels from least to most severe, DEBUG through FATAL.
 */
namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// 日志级别：与log4net的级别名称一致
    /// </summary>
    internal enum LogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }
}
