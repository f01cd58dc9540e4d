/*
 * Each level is one bit, so WARNING | ERROR is 12.
 */
using System;

namespace Plugins.Utils
{
    /// <summary>
    /// 日志级别，可用|组合
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        DEBUG = 1,
        INFO = 2,
        WARNING = 4,
        ERROR = 8,
        EXCEPT = 16,
        CRITICAL = 32,
    }
}
