/*
 * Writes formatted log lines to the Unity console and to a log file, and also copies Unity's own
 * log messages into that file. SimpleLogger is a singleton that filters each call by a flags mask,
 * adds a timestamp, a level tag and caller or stack information, then hands the line to
 * SimpleLogWriter. Lines it sends to the console start with CustomLogFlag. When Unity echoes them
 * back through the registered log callback, they are recognised and skipped; other Unity messages
 * go to the file only. The writer serialises writes with one lock and flushes after every line.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Plugins.Utils
{
    /// <summary>
    /// 程序Log
    /// </summary>
    public class SimpleLogger
    {
        private SimpleLogWriter _logWriter;

        /// <summary>
        /// 当前Log级别，使用|(逻辑或运算)可同时设定多个，如LogLevel.DEBUG | LogLevel.INFO | LogLevel.ERROR | LogLevel.WARNING
        /// </summary>
        public LogLevel CurrentLogLevels = LogLevel.DEBUG | LogLevel.INFO | LogLevel.WARNING | LogLevel.ERROR | LogLevel.EXCEPT | LogLevel.CRITICAL;
        /// <summary>
        /// When true, Info and Warning add the calling Class.Method(), and Error appends the full
        /// call stack.
        /// </summary>
        public bool isShowStack = true;

        private SimpleLogger()
        {
            _logWriter = new SimpleLogWriter();
            // From here on, every Unity log message, including the ones this class writes to the
            // console, is delivered to ProcessExceptionReport.
            Application.RegisterLogCallback(ProcessExceptionReport);
        }

        private static readonly SimpleLogger _instance = new SimpleLogger();
        /// <summary>
        /// Console output starts with this tag, and ProcessExceptionReport drops messages that
        /// begin with it, so the logger's own lines are not written to the file a second time.
        /// </summary>
        public static string CustomLogFlag = "[`PLUGINS_LOG`]";

        public static SimpleLogger instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 输出Info日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="argv">可变参数</param>
        public void Info(object message, params object[] argv)
        {
            var level = LogLevel.INFO;
            if (!IsHandleLogLevel(level))
            {
                return;
            }
            var logMsg = LoggerStringFormat(message.ToString(), argv);
            // The final line reads timestamp, " [INFO]: ", the optional "Class.Method(): " and
            // then the formatted text.
            WriteLog(" [INFO]: " + (isShowStack ? GetStackInfo() : string.Empty) + logMsg, level);
        }

        /// <summary>
        /// 输出Warning日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="argv">可变参数</param>
        public void Warning(object message, params object[] argv)
        {
            var level = LogLevel.WARNING;
            if (!IsHandleLogLevel(level))
            {
                return;
            }
            var logMsg = LoggerStringFormat(message.ToString(), argv);
            WriteLog(" [WARNING]: " + (isShowStack ? GetStackInfo() : string.Empty) + logMsg, level);
        }

        /// <summary>
        /// 输出错误信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="argv">可变参数</param>
        public void Error(object message, params object[] argv)
        {
            var level = LogLevel.ERROR;
            if (!IsHandleLogLevel(level))
            {
                return;
            }
            var logMsg = LoggerStringFormat(message.ToString(), argv);
            // Unlike Info and Warning, the stack comes after the message, as a multi-line list of
            // frames from the caller upward.
            WriteLog(" [ERROR]: " + logMsg + "\n" + (isShowStack ? GetStacksInfo() : string.Empty) , level);
        }

        private void WriteLog(string message, LogLevel level, bool writeEditorLog = true)
        {
            // The timestamp uses 24-hour time with milliseconds after a comma; message already
            // begins with a space, so nothing is added between them.
            var logMsg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + message;
            _logWriter.WriteLog(logMsg, level, writeEditorLog);
        }

        private void ProcessExceptionReport(string message, string stackTrace, LogType type)
        {
            // IndexOf == 0 means the message starts with the tag, so it came from this logger and
            // is already in the file.
            if (message.IndexOf(CustomLogFlag) == 0)
                return;
            
            // Assert and plain Log both map to DEBUG; any other value keeps this default.
            LogLevel level = LogLevel.DEBUG;
            switch (type)
            {
                case LogType.Assert:
                    level = LogLevel.DEBUG;
                    break;
                case LogType.Error:
                    level = LogLevel.ERROR;
                    break;
                case LogType.Exception:
                    level = LogLevel.EXCEPT;
                    break;
                case LogType.Log:
                    level = LogLevel.DEBUG;
                    break;
                case LogType.Warning:
                    level = LogLevel.WARNING;
                    break;
                default:
                    break;
            }

            if (level == (this.CurrentLogLevels & level))
            {
                // The tag uses the enum name, giving for example " [SYS_ERROR]: " for a Unity
                // error, followed by Unity's own stack trace.
                var logformat = " [SYS_" + level + "]: " + message + "\n" + stackTrace;
                // writeEditorLog is false because the message is already in the console, so it
                // only goes to the file.
                this.WriteLog(logformat, level, false);
            }
        }
        /// <summary>
        /// 是否处理当前LOG等级
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private bool IsHandleLogLevel(LogLevel level)
        {
            // Example: with the mask INFO | ERROR, WARNING & mask is 0, which is not WARNING, so
            // Warning returns early.
            return level == (this.CurrentLogLevels & level);
        }

        /// <summary>
        /// Log字符串格式化
        /// </summary>
        /// <param name="message"></param>
        /// <param name="argv"></param>
        /// <returns></returns>
        private static string LoggerStringFormat(object message, params object[] argv)
        {
            // This placeholder is always replaced, either by the message or by the exception text
            // below.
            string logMsg = "logMsg";
            try
            {
                // With no arguments the text is used as is, so braces in it cannot cause a format
                // error.
                if (argv.Length == 0)
                {
                    logMsg = message.ToString();
                }
                else
                {
                    logMsg = string.Format(message.ToString(), argv);
                }
            }
            catch (Exception ex)
            {
                // A format error, such as "{1}" with only one argument, logs the exception text in
                // place of the message instead of throwing to the caller.
                logMsg = ex.ToString();
            }
            return logMsg;
        }

        /// <summary>
        /// 获取堆栈
        /// </summary>
        /// <returns></returns>
        private static string GetStackInfo()
        {
            // 得到堆栈信息
            var trace = new StackTrace(true);
            // 继续判断得到的堆栈信息帧数是否大于2，Logger中至少3层堆栈。
            if (trace.FrameCount > 2)
            {
                // 得到调用函数的MethodBase实例，2为向上2层
                var methodSite = trace.GetFrame(2);
                // Frame 0 is GetStackInfo and frame 1 is Info or Warning, so frame 2 is the method
                // that called the logger.
                var callingMethod = methodSite.GetMethod();
                return callingMethod.ReflectedType.Name + '.' + callingMethod.Name + "(): ";
            }
            // This is the fallback when the stack is too shallow to have a caller frame.
            return "StackInfo";
        }

        /// <summary>
        /// 获取堆栈
        /// </summary>
        /// <returns></returns>
        private static string GetStacksInfo()
        {
            StringBuilder sb = new StringBuilder();
            var trace = new StackTrace(true);
            var frames = trace.GetFrames();
            // Starts at index 2 to skip GetStacksInfo and Error, so the list begins at the method
            // that called Error.
            for (int i = 2; i < frames.Length; ++i)
            {
                sb.AppendLine(frames[i].ToString());
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Owns the log file and the console output for logged lines; every write runs under one lock.
    /// </summary>
    internal class SimpleLogWriter
    {
        private FileStream _fs;
        private StreamWriter _sw;
        /// <summary>
        /// The lock is static, so all writer instances share it.
        /// </summary>
        private static readonly object _locker = new object();
        /// <summary>
        /// WriteLog always goes through this delegate, and the constructor points it at Write.
        /// </summary>
        private Action<string, LogLevel, bool> _writeHandler;

        public SimpleLogWriter()
        {
            // The file is log/log_driver.txt under Application.persistentDataPath.
            var logDir = string.Format("{0}/log", Application.persistentDataPath);
            var path = string.Format("{0}/log_driver.txt", logDir);
            _writeHandler = Write;
            try
            {
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                // FileMode.Create truncates any existing log, so each new writer starts with an
                // empty file. FileShare.ReadWrite lets other processes open the file while it is
                // in use.
                _fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                _sw = new StreamWriter(_fs);
            }
            catch(Exception e)
            {
                // On failure _sw stays null, and later writes go to the console only.
                Debug.LogError(e.Message);
            }
        }

        
        public void WriteLog(string msg, LogLevel level, bool writeEditorLog)
        {
            _writeHandler(msg, level, writeEditorLog);
        }
        private void Write(string msg, LogLevel level, bool writeEditorLog)
        {
            lock (_locker)
            {
                try
                {
                    if (writeEditorLog)
                    {
                        // Only single levels are matched; a value with several flags combined
                        // falls to the default and is not shown in the console.
                        switch (level)
                        {
                            case LogLevel.DEBUG:
                            case LogLevel.INFO:
                                Debug.Log(SimpleLogger.CustomLogFlag + msg);
                                break;
                            case LogLevel.WARNING:
                                Debug.LogWarning(SimpleLogger.CustomLogFlag + msg);
                                break;
                            case LogLevel.ERROR:
                            case LogLevel.EXCEPT:
                            case LogLevel.CRITICAL:
                                Debug.LogError(SimpleLogger.CustomLogFlag + msg);
                                break;
                            default:
                                break;
                        }
                    }
                    if (_sw != null)
                    {
                        _sw.WriteLine(msg);
                        // Flushing after every line keeps the file current if the process ends
                        // abruptly.
                        _sw.Flush();
                    }
                }
                catch (Exception e)
                {
                    // The tag on this message makes the log callback skip it, so a file error is
                    // not fed back into another file write.
                    Debug.LogError(SimpleLogger.CustomLogFlag + e.Message);
                }
            }
        }

    }

}
