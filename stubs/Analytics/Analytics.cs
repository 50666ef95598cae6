// Stands in for the analytics libraries (AnalyticsLogger, GAEventsLog): sends nothing; with
// EnableGALog set, an event is only written to the program's log.
using System.Collections.Generic;

namespace AnalyticsLogger
{
    public static class GAnalytics
    {
        public static bool EnableGALog { get; set; }
    }

    public enum NSTGAEvent
    {
        DELETE_MONITORING_PROFILE,
        SAVE_MONITORING_PROFILE,
        UPDATE_MONITORING_PROFILE,
        FolderMonitorFileLimit,
        GASSClosed,
        LICENSE_USER_TYPE_PAID_SELECTED,
        LICENSE_USER_TYPE_TRIAL_SELECTED,
        NumbersOfLicenseFile,
        PreferenceRestore,
        ProfileDelete,
        ProfileEdit,
        ProfileNew,
        ThemeColour,
        UpdateAboutNSTApplication
    }
}

namespace GAEventsLog
{
    public static class GALogger
    {
        public static void GAWriteLog(string eventName, Dictionary<string, string> parameters)
        {
            if (AnalyticsLogger.GAnalytics.EnableGALog)
            {
                LogUtility.Logger.WriteLog(eventName + (parameters == null ? "" : " " + string.Join(", ", parameters)), "GAWriteLog()");
            }
        }
    }
}

namespace NetworkScannerToolNew
{
    public static class GAEventsLog
    {
        public static string TrimString(string text, int maxLength)
        {
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        public static class GALogger
        {
            public static void GAWriteLog(string eventName, Dictionary<string, string> parameters)
            {
                global::GAEventsLog.GALogger.GAWriteLog(eventName, parameters);
            }
        }
    }
}
