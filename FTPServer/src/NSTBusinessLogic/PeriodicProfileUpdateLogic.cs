/*
 * Keeps the periodic profile update settings in NstConfig.xml and runs a profile update when
 * NSTData.xml holds the matching IP-change action. Each getter and setter reloads the config entry
 * from disk and reads or changes one field. Setters save the whole entry back, so nothing is
 * cached between calls. Callers see intervals as PeriodicUpdateTime values, while the file holds
 * milliseconds. GetTimerForPeriodicProfileUpdate combines the enabled flag and the interval into
 * one timer period, where zero means no periodic update. Most methods catch and log exceptions, so
 * callers get default values rather than errors.
 */
using System;
using System.Security.Principal;

using System.Windows;




using ProfileOperations;
using DrataVo;
using System.Windows.Threading;

namespace FTPServer.NSTBusinessLogic
{
    public class PeriodicProfileUpdateLogic
    {
        /// <summary>
        /// Passed with the file name to every GetNstAppDataPath call, so all reads and writes in
        /// this class share the same version argument.
        /// </summary>
        private const string NSTVERSION = "2.0.10";
        /// <summary>
        /// Interval choices offered to callers; the file stores each as milliseconds, with None
        /// stored as 0.
        /// </summary>
        public enum PeriodicUpdateTime
        {
            Five_Minutes,
            Ten_Minutes,
            Thirty_Minutes,
            One_Hour,
            Three_Hours,
            None
        }



        /// <summary>
        /// Created on the first ExecutePeriodicProfileUpdate call and reused after that; the
        /// private setter keeps outside code from swapping it.
        /// </summary>
        public ProfileOperation profileOpration
        {
            get;
            private set;
        }

        NSTUtility nstUtility = new NSTUtility();

        /// <summary>
        /// Maps the choice to milliseconds, e.g. Ten_Minutes gives 10 * 60 * 1000 = 600000. It then
        /// loads NstConfig.xml, sets only the interval field and saves the whole entry back. If the
        /// file does not deserialize to an NstConfigEntry, nothing is written. Any exception,
        /// including one from a missing nstConfig section, is logged instead of thrown.
        /// </summary>
        public void SetPeriodicProfileUpdateValue(PeriodicUpdateTime periodicUpdateTime)
        {
            int updateTime = 0;
            try
            {
                switch (periodicUpdateTime)
                {
                    case PeriodicUpdateTime.Five_Minutes:
                        updateTime = 5 * 60 * 1000;
                        LogUtility.Logger.WriteLog("set periodic profile update time as 5mins successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                    case PeriodicUpdateTime.Ten_Minutes:
                        updateTime = 10 * 60 * 1000;
                        LogUtility.Logger.WriteLog("set periodic profile update time as 10mins successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                    case PeriodicUpdateTime.Thirty_Minutes:
                        updateTime = 30 * 60 * 1000;
                        LogUtility.Logger.WriteLog("set periodic profile update time as 30mins successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                    case PeriodicUpdateTime.One_Hour:
                        updateTime = 60 * 60 * 1000;
                        LogUtility.Logger.WriteLog("set periodic profile update time as 1hr successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                    case PeriodicUpdateTime.Three_Hours:
                        updateTime = 3 * 60 * 60 * 1000;
                        LogUtility.Logger.WriteLog("set periodic profile update time as 3hrs successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                    case PeriodicUpdateTime.None:
                        updateTime = 0;
                        LogUtility.Logger.WriteLog("set periodic profile update time as None successfully", "SetPeriodicProfileUpdateValue()");
                        break;
                }

                string appDataPath = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                Object deserializedObj = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(appDataPath, typeof(SerializeManager.NstConfigEntry));
                SerializeManager.NstConfigEntry configEntry = deserializedObj as SerializeManager.NstConfigEntry;
                if (configEntry != null)
                {
                    configEntry.nstConfig.periodicProfileUpdate.updateIntervalTime = updateTime;
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(configEntry, appDataPath);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetPeriodicProfileUpdateValue");
            }
        }

        /// <summary>
        /// Follows the same load, change and save path as the interval setter but touches only the
        /// enable flag, so the flag and the interval can be changed separately.
        /// </summary>
        public void SetPeriodicProfileUpdateEnableValue(bool enable)
        {
            try
            {
                string appDataPath = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                Object deserializedObj = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(appDataPath, typeof(SerializeManager.NstConfigEntry));
                SerializeManager.NstConfigEntry configEntry = deserializedObj as SerializeManager.NstConfigEntry;
                if (configEntry != null)
                {
                    configEntry.nstConfig.periodicProfileUpdate.enable = enable;
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(configEntry, appDataPath);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetPeriodicProfileUpdateEnableValue");
            }
        }

        /// <summary>
        /// Starts from Thirty_Minutes and replaces it only when the stored milliseconds match one
        /// of the five known intervals, so this method never returns None.
        /// </summary>
        public PeriodicUpdateTime GetPeriodicProfileUpdateValue()
        {
            PeriodicUpdateTime periodicUpdateTime = PeriodicUpdateTime.Thirty_Minutes;

            try
            {
                string appDataPath = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                Object deserializedObj = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(appDataPath, typeof(SerializeManager.NstConfigEntry));
                SerializeManager.NstConfigEntry configEntry = deserializedObj as SerializeManager.NstConfigEntry;

                // When the file or its nstConfig section is missing, Thirty_Minutes is returned
                // and the file is not rewritten.
                if (configEntry != null && configEntry.nstConfig != null)
                {
                    int periodicUpdateSettingTime = configEntry.nstConfig.periodicProfileUpdate.updateIntervalTime;
                    switch (periodicUpdateSettingTime)
                    {
                        case 5 * 60 * 1000:
                            periodicUpdateTime = PeriodicUpdateTime.Five_Minutes;
                            break;
                        case 10 * 60 * 1000:
                            periodicUpdateTime = PeriodicUpdateTime.Ten_Minutes;
                            break;
                        case 30 * 60 * 1000:
                            periodicUpdateTime = PeriodicUpdateTime.Thirty_Minutes;
                            break;
                        case 60 * 60 * 1000:
                            periodicUpdateTime = PeriodicUpdateTime.One_Hour;
                            break;
                        case 3 * 60 * 60 * 1000:
                            periodicUpdateTime = PeriodicUpdateTime.Three_Hours;
                            break;
                        // Any other stored value lands here, including the 0 written for None. The
                        // file is rewritten with Thirty_Minutes, which is also returned. For
                        // example, a stored 0 becomes 1800000 on disk after this call.
                        default:
                            SetPeriodicProfileUpdateValue(periodicUpdateTime);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetPeriodicProfileUpdateValue");
            }
            return periodicUpdateTime;
        }

        /// <summary>
        /// Defaults to true, so an absent or unreadable config, or a missing nstConfig section that
        /// throws and is logged, reports periodic updates as enabled.
        /// </summary>
        public bool GetPeriodicProfileUpdateEnabledValue()
        {
            bool enablePeriodicProfileUpdate = true;
            try
            {
                string appDataPath = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                Object deserializedObj = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(appDataPath, typeof(SerializeManager.NstConfigEntry));
                SerializeManager.NstConfigEntry configEntry = deserializedObj as SerializeManager.NstConfigEntry;
                if (configEntry != null)
                {
                    enablePeriodicProfileUpdate = configEntry.nstConfig.periodicProfileUpdate.enable;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetPeriodicProfileUpdateEnabledValue");
            }
            return enablePeriodicProfileUpdate;
        }

        /// <summary>
        /// Returns the timer period in milliseconds, or 0 when updates are disabled. Example:
        /// enabled with 3600000 stored gives One_Hour, which converts back to 3600000. Because the
        /// interval getter never returns None, an enabled setting always yields a non-zero period
        /// here.
        /// </summary>
        public int GetTimerForPeriodicProfileUpdate()
        {
            int periodicUpdateIntervalTime = 0;

            // Reading the interval can rewrite the config file (see the default case above), so a
            // disabled setting skips that read and leaves the file alone.
            if (GetPeriodicProfileUpdateEnabledValue())
            {
                PeriodicUpdateTime periodicUpdateTime = GetPeriodicProfileUpdateValue();
                periodicUpdateIntervalTime = ConvertPeriodicUpdateTimeToInt(periodicUpdateTime);
            }
            else
            {
                periodicUpdateIntervalTime = 0;
            }

            return periodicUpdateIntervalTime;

        }

        /// <summary>
        /// Runs a profile update only when the stored IP-change action equals "Yes", compared
        /// ignoring case. Null, empty or any other action value compares unequal, and nothing runs.
        /// </summary>
        public void ExecutePeriodicProfileUpdate()
        {
            try
            {
                // Lazy creation means the first call that passes the action check pays the
                // construction cost, and later calls reuse the same instance.
                if (profileOpration == null)
                {
                    profileOpration = new ProfileOperation();
                }

                string ipChanged = GetIpChangedActionValue();

                 bool op = true;
                 if (String.Compare(ipChanged, "Yes", true) != 0)
                 {
                     op = false;
                 }

                 if (op)
                 {
                     LogUtility.Logger.WriteLog("Before Executing Periodic Profile Update", "ExecutePeriodicProfileUpdate()");
                     profileOpration.DoProfileOperationPeriodicAndAuto(true);
                     LogUtility.Logger.WriteLog("Periodic Update Finished", "ExecutePeriodicProfileUpdate()");
                 }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the action lookup as well as from the update itself, so
                // a failed cycle is only logged.
                LogUtility.Logger.WriteLog(ex.Message, "ExecutePeriodicProfileUpdate()");
            }
        }

        /// <summary>
        /// Reads UserActionOnIPChange from NSTData.xml and returns an empty string when the file or
        /// its Service section is missing. Being static, it can be called without an instance.
        /// </summary>
        public static string GetIpChangedActionValue()
        {
            string UserActionValue = string.Empty;
            string nstAppDataPath = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
            // This load sits outside the try, so an exception thrown while deserializing reaches
            // the caller; ExecutePeriodicProfileUpdate catches and logs it.
            SerializeManager.NSTData nstData = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(nstAppDataPath, typeof(SerializeManager.NSTData)) as SerializeManager.NSTData;
            try
            {
                if (nstData != null)
                {
                    SerializeManager.Service service = nstData.Service;

                    if (service != null)
                    {
                        UserActionValue = service.UserActionOnIPChange;
                    }

                    // The loaded data is written back to the same path on every call that finds
                    // the file, even though only a read was requested.
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(nstData, nstAppDataPath);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetIpChangedActionValue");
            }

            return UserActionValue;
        }

        /// <summary>
        /// Reverses the millisecond mapping in GetPeriodicProfileUpdateValue. None and any integer
        /// cast to the enum outside its named values give 0. The largest result, Three_Hours at 3 *
        /// 60 * 60 * 1000 = 10800000, fits easily in an int.
        /// </summary>
        public int ConvertPeriodicUpdateTimeToInt(PeriodicUpdateTime periodicUpdateTime)
        {
            int periodicUpdateIntervalTime = 0;
            switch (periodicUpdateTime)
            {
                case PeriodicUpdateTime.Five_Minutes:
                    periodicUpdateIntervalTime = 5 * 60 * 1000;
                    break;
                case PeriodicUpdateTime.Ten_Minutes:
                    periodicUpdateIntervalTime = 10 * 60 * 1000;
                    break;
                case PeriodicUpdateTime.Thirty_Minutes:
                    periodicUpdateIntervalTime = 30 * 60 * 1000;
                    break;
                case PeriodicUpdateTime.One_Hour:
                    periodicUpdateIntervalTime = 60 * 60 * 1000;
                    break;
                case PeriodicUpdateTime.Three_Hours:
                    periodicUpdateIntervalTime = 3 * 60 * 60 * 1000;
                    break;
                case PeriodicUpdateTime.None:
                    periodicUpdateIntervalTime = 0;
                    break;
                default:
                    periodicUpdateIntervalTime = 0;
                    break;
            }
            return periodicUpdateIntervalTime;
        }
    }
}
