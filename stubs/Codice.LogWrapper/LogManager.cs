// Stand-in for the product's logging wrapper (Codice.LogWrapper): hands on to log4net.
using System;

namespace Codice.LogWrapper
{
    public static class LogManager
    {
        public static ILog GetLogger(string name)
        {
            return new Log4NetLog(log4net.LogManager.GetLogger(typeof(LogManager).Assembly, name));
        }

        class Log4NetLog : ILog
        {
            internal Log4NetLog(log4net.ILog log) { mLog = log; }

            public bool IsDebugEnabled() { return mLog.IsDebugEnabled; }
            public bool IsInfoEnabled() { return mLog.IsInfoEnabled; }
            public void Debug(object message) { mLog.Debug(message); }
            public void DebugFormat(string format, params object[] args) { mLog.DebugFormat(format, args); }
            public void Info(object message) { mLog.Info(message); }
            public void InfoFormat(string format, params object[] args) { mLog.InfoFormat(format, args); }
            public void Warn(object message) { mLog.Warn(message); }
            public void WarnFormat(string format, params object[] args) { mLog.WarnFormat(format, args); }
            public void Error(object message) { mLog.Error(message); }
            public void ErrorFormat(string format, params object[] args) { mLog.ErrorFormat(format, args); }

            readonly log4net.ILog mLog;
        }
    }
}
