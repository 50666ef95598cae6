/*
 * Scanner reachability and model values shared by ProfileOperations, the main program and the
 * wizard: the IP version of an address, blocking scanners after a network change, and the
 * discarded/grayed-out state that follows repeated profile failures.
 */
using System;
using ProfileOperations;
using SerializeManager;

namespace Mfpngbh
{
    /// <summary>
    /// What a scanner's validation page tells about it.
    /// </summary>
    public enum MFPFeatures
    {
        Fail,
        ServerNotFound,
        ProxyAuthenticationRequired,
        LegacyCopier,
        NetScanEnabledMfp,
        NetScanDisabledMfp,
        RemoteScanEnabledMfp,
        NovaLMfp,
        OfficeDirectPrint,
        PrintServer
    }

    /// <summary>
    /// Values of Scanner.MfpModel: 1 for the current model (mfpif.xml), 2 for the legacy one (copier_xml.html).
    /// </summary>
    public enum MfpModel
    {
        Mfp = 1,
        Srdx = 2
    }

    public class CopierStatus
    {
        private const string NSTVERSION = "2.0.10";

        public static string CheckIpAddressVersionOfMFP(string IpAddress)
        {
            string sIpVersion = string.Empty;
            if (IpAddress.Contains(":"))
            {
                sIpVersion = "Ipv6";
            }
            else if (IpAddress.Contains("."))
            {
                sIpVersion = "Ipv4";
            }
            return sIpVersion;
        }

        /// <summary>
        /// After a network id or host IP change, blocks the scanners that no longer answer and frees those
        /// that do, then keeps the current network id and host IP as the previous ones.
        /// </summary>
        public void UpdateBlockedStatusForScanners(bool networkIdChanged, bool hostIpChanged)
        {
            if (!networkIdChanged && !hostIpChanged)
            {
                return;
            }
            try
            {
                string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;
                if (nstData == null)
                {
                    return;
                }
                PingIcmp ping = new PingIcmp();
                foreach (Scanner scanner in nstData.ScannerData.Items)
                {
                    bool reachable = ping.IsReachable(scanner.IPAddress);
                    scanner.Blocked = !reachable;
                    scanner.AllowAccessStatus = reachable;
                }
                nstData.Service.PrevNetID = GenUtilsInternal.GetNetWorkId();
                nstData.Service.PrevHostIP = GenUtilsInternal.GetValidHostIP();
                XmlHelper.SerializeToFileWithIPSyncObj(nstData, nstDataFileName);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateBlockedStatusForScanners");
            }
        }

        /// <summary>
        /// Item1: the scanner has failed profile operations for longer than NstConfig.DiscardedScannerTimeout
        /// (minutes); Item2: it is shown grayed out (discarded and still not answering); Item3: it does not answer.
        /// A scanner that answers has its failure count reset.
        /// </summary>
        public Tuple<bool, bool, bool> GetDiscardedOrGrayedOutSacnner(ref Scanner scanner)
        {
            bool discarded = false, offline = false;
            try
            {
                offline = !new PingIcmp().IsReachable(scanner.IPAddress);
                if (!offline)
                {
                    scanner.ProfileFailCount = 0;
                }
                else if (scanner.ProfileFailCount > 0)
                {
                    NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;
                    int timeout = (config != null && config.nstConfig != null) ? config.nstConfig.DiscardedScannerTimeout : 0;
                    discarded = timeout > 0 && (scanner.CurrentProfileFailTime - scanner.InitialProfileFailTime).TotalMinutes >= timeout;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetDiscardedOrGrayedOutSacnner");
            }
            return new Tuple<bool, bool, bool>(discarded, discarded && offline, offline);
        }
    }
}
