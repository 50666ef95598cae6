/*
 * Reads and updates the NSTData.xml store in the app-data folder for NSTVERSION. Each method
 * deserializes a fresh NSTData and keeps no state between calls. Scanner profile op codes are
 * inspected to report which kinds of pending copier profile change exist. The Service section
 * holds the user's choice of action on an IP change, plus the previously recorded network ID and
 * host IP. SetOrResetScannerBlockedStatus compares those recorded values with the current network
 * to decide which change flags to pass on. Exceptions raised inside the try blocks are logged and
 * turned into default results.
 */
using System;
using System.Linq;
using SerializeManager;
using System.Management;
using System.Windows;
using System.Net.Sockets;

namespace ProfileOperations
{
    public class CopierProfileInfo
    {
        /// <summary>
        /// Version string passed to FileHelper.GetNstAppDataPath to locate the data file; every
        /// method here builds its path from it.
        /// </summary>
        private const string NSTVERSION = "2.0.10";

        public CopierProfileInfo()
        {

        }

        /// <summary>
        /// This method is used to immediatly update the profile changes in copier.
        /// If this method return true, we need to copy the profile data immediatly to copier.
        /// </summary>
        /// <returns> Return true if atleast one copier have opcode as add,delete,update</returns>
        public Tuple<bool, bool, bool> IsCopierProfilesToUpdateExist()
        {
            // Item1 is set by a scanner holding Noop, Update or Add. Item2 is set only by Noop or
            // Update. Item3 is set by Delete, but only when that scanner has none of the others.
            // Example: scanner A with only Delete and scanner B with only Add give (true, false,
            // true).
            bool isProfileExist = false;
            bool isNoOpExists = false;
            bool isDeleteExist = false;
            try
            {

                string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;

                if (nstData != null)
                {
                    Scanners scanners = nstData.ScannerData;
                    if (scanners != null && scanners.Items.Count > 0)
                    {
                        foreach (Scanner scanner in scanners.Items)
                        {
                            // Blocked scanners are ignored entirely, so their pending changes
                            // never set any flag.
                            if (scanner.Blocked)
                                continue;

                            ProfilesInScanner profilesInSannuer = scanner.ProfileData; ;
                            if (profilesInSannuer == null)
                                continue;

                            // Op codes are stored as strings and compared with the enum names.
                            // Finding Noop or Update sets Item1 and Item2 and ends the scan, so
                            // later scanners are not examined and Item3 keeps whatever earlier
                            // scanners gave it. Because the checks form an else-if chain, a
                            // scanner holding both Add and Delete entries sets only Item1.
                            if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == ProfileOpCode.Noop.ToString() || item.OpCode == ProfileOpCode.Update.ToString()) != null)
                            {
                                isProfileExist = true; isNoOpExists = true;
                                break;
                            }
                            else if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == ProfileOpCode.Add.ToString()) != null) isProfileExist = true;
                            else if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == ProfileOpCode.Delete.ToString()) != null) isDeleteExist = true;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception, the flags gathered before it are still returned.
                LogUtility.Logger.WriteLog(ex.Message, "IsCopierProfilesToUpdateExist");
            }
            return new Tuple<bool, bool, bool>(isProfileExist, isNoOpExists, isDeleteExist);
        }



        /// <summary>
        /// Writes value into Service.UserActionOnIPChange and saves the whole NSTData back to the
        /// same file. Loading happens before the try, so an exception while reading reaches the
        /// caller. The file is rewritten even when Service is null, with its data unchanged.
        /// </summary>
        public void UpdateUserActionOnIpChangeValue(string value)
        {
            string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
            NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;
            try
            {
                if (nstData != null)
                {

                    Service service = nstData.Service;

                    if (service != null)
                    {

                        service.UserActionOnIPChange = value;

                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(nstData, nstDataFileName);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateUserActionOnIpChange");
            }

        }

        /// <summary>
        /// Returns the stored action on IP change. It returns "Yes" when the data or Service is
        /// missing or an exception is logged. A null stored value is returned as null.
        /// </summary>
        public string GetUserActiononIPchange()
        {
            string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
            NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;
            try
            {
                if (nstData != null)
                {

                    Service service = nstData.Service;

                    if (service != null)
                    {

                        return service.UserActionOnIPChange;

                    }

                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateUserActionOnIpChange");
            }
            return "Yes";
        }


        /// <summary>
        /// Returns true as soon as any scanner's ProfileData has a Count of at least one. Scanners
        /// with null ProfileData are skipped, and an empty list yields false. A null scanners
        /// argument throws inside the try, is logged, and gives false.
        /// </summary>
        private bool isCopierProfileExistInallScanners(Scanners scanners)
        {
            bool isCopierProfileExistInallScanners = false;

            try
            {
                foreach (Scanner scanner in scanners.Items)
                {
                    ProfilesInScanner profilesInSannuer = scanner.ProfileData;

                    if (profilesInSannuer == null)
                        continue;
                    if (profilesInSannuer.Count >= 1)
                    {
                        isCopierProfileExistInallScanners = true;
                        return isCopierProfileExistInallScanners;
                    }
                    isCopierProfileExistInallScanners = false;
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "isCopierProfileExistInallScanners");
            }


            return isCopierProfileExistInallScanners;
        }


        /// <summary>
        /// Returns false at the first scanner holding a Noop, Update or Add entry. Otherwise it
        /// returns true only if at least one scanner had non-null ProfileData, so an empty list or
        /// all-null data gives false. Example: two scanners with only Delete entries give true; one
        /// Noop anywhere makes it false.
        /// </summary>
        private bool IsAllProfilesExistWithDeleteOpcode(Scanners scanners)
        {
            bool IsAllProfilesExistWithDeleteOpcode = false;
            try
            {
                foreach (Scanner scanner in scanners.Items)
                {

                    ProfilesInScanner profilesInSannuer = scanner.ProfileData;

                    if (profilesInSannuer == null)
                        continue;

                    if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == "Noop" || item.OpCode == "Update" || item.OpCode == "Add") != null)
                    {
                        IsAllProfilesExistWithDeleteOpcode = false;
                        return IsAllProfilesExistWithDeleteOpcode;
                    }
                    IsAllProfilesExistWithDeleteOpcode = true;
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsAllProfilesExistWithDeleteOpcode");
            }


            return IsAllProfilesExistWithDeleteOpcode;
        }

        /// <summary>
        /// Same shape as IsAllProfilesExistWithDeleteOpcode, with Add as the allowed op code. Noop,
        /// Update or Delete in any scanner yields false, and true needs at least one scanner with
        /// profile data.
        /// </summary>
        private bool IsAllProfilesExistWithAddOpcode(Scanners scanners)
        {
            bool IsAllProfilesExistWithAddOpcode = false;
            try
            {
                foreach (Scanner scanner in scanners.Items)
                {

                    ProfilesInScanner profilesInSannuer = scanner.ProfileData;

                    if (profilesInSannuer == null)
                        continue;

                    if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == "Noop" || item.OpCode == "Update" || item.OpCode == "Delete") != null)
                    {
                        IsAllProfilesExistWithAddOpcode = false;
                        return IsAllProfilesExistWithAddOpcode;
                    }
                    IsAllProfilesExistWithAddOpcode = true;
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsAllProfilesExistWithAddOpcode");
            }


            return IsAllProfilesExistWithAddOpcode;
        }

        /// <summary>
        /// Returns true at the first scanner whose profiles include Noop or Update. It returns
        /// false if none do or on an exception. Unlike IsCopierProfilesToUpdateExist, it does not
        /// skip blocked scanners.
        /// </summary>
        private bool IsAnyProfileExistWithNoopOrUpdate(Scanners scanners)
        {
            bool isAnyProfileExistWithNoop = false;
            try
            {
                foreach (Scanner scanner in scanners.Items)
                {

                    ProfilesInScanner profilesInSannuer = scanner.ProfileData;

                    if (profilesInSannuer == null)
                        continue;

                    if (profilesInSannuer.Items.FirstOrDefault(item => item.OpCode == "Noop" || item.OpCode == "Update") != null)
                    {
                        isAnyProfileExistWithNoop = true;
                        return isAnyProfileExistWithNoop;
                    }


                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsAnyProfileExistWithNoopOrUpdate");
            }


            return isAnyProfileExistWithNoop;
        }

        /// <summary>
        /// Compares the network ID and host IP saved in NSTData with the current values and passes
        /// the two resulting flags to UpdateBlockedStatusForScanners. The saved previous values are
        /// not updated here.
        /// </summary>
        public static void SetOrResetScannerBlockedStatus()
        {
            try
            {

                string prevNetWorkId, prevhostIP;
                var result = GetPrevHostIpAndNetID();

                prevNetWorkId = result.Item1;
                prevhostIP = result.Item2;

                string newNetWorkId = GenUtilsInternal.GetNetWorkId();
                string newHostIp = GenUtilsInternal.GetValidHostIP();
                bool bNetworkIDChanged = false;
                bool bHostIPChanged = false;

                Mfpngbh.CopierStatus copierStatus = new Mfpngbh.CopierStatus();

                // A network ID change counts only when the new ID also passes IsIDValid, so an ID
                // that differs but is invalid leaves the flag false.
                if (prevNetWorkId != newNetWorkId)
                {
                    if (GenUtilsInternal.IsIDValid(newNetWorkId))
                    {
                        bNetworkIDChanged = true;
                    }
                }

                // The host IP decision, including any comparison with the previous IP, is left
                // entirely to IsNewIPValid.
                if (GenUtilsInternal.IsNewIPValid(prevhostIP, newHostIp))
                {
                    bHostIPChanged = true;
                }

                copierStatus.UpdateBlockedStatusForScanners(bNetworkIDChanged, bHostIPChanged);//For every IP change, check whether scanners needs to be blocked.

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetOrResetScannerBlockedStatus");
            }
        }

        /// <summary>
        /// Returns (PrevNetID, PrevHostIP) from the Service section, or empty strings when the data
        /// is absent. A null Service throws inside the try and is logged, which also leaves both
        /// strings empty.
        /// </summary>
        public static Tuple<string, string> GetPrevHostIpAndNetID()
        {
            string prevNetworkID = string.Empty, prevHostIP = string.Empty;

            try
            {
                string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;

                if (nstData != null)
                {
                    Service service = nstData.Service;
                    prevNetworkID = service.PrevNetID;
                    prevHostIP = service.PrevHostIP;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetPrevHostIpAndNetID");
            }
            return new Tuple<string, string>(prevNetworkID, prevHostIP);
        }
    }
}
