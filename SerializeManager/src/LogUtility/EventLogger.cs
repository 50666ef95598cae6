using System;
using System.Diagnostics;

namespace Sharp.Logger
{
    /// <summary>
    /// Writes an entry to the Windows event log where there is one, and always to the log file.
    /// </summary>
    public static class EventLogger
    {
        public static void WriteToEventLog(string source, string message, EventLogEntryType type)
        {
            LogUtility.Logger.WriteLog(type + ": " + message, source);
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            try
            {
                EventLog.WriteEntry(source, message, type);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "WriteToEventLog()");
            }
        }
    }
}

namespace LogUtility
{
    /// <summary>The same event logger, for callers that import LogUtility.</summary>
    public static class EventLogger
    {
        public static void WriteToEventLog(string source, string message, EventLogEntryType type)
        {
            Sharp.Logger.EventLogger.WriteToEventLog(source, message, type);
        }
    }
}
