/*
 * Runs a configured post-scan flow on one received scan file. Execute reads the flow's settings
 * from the NSTData profile XML into a ThreadParam, prepares a per-flow temporary folder, starts an
 * STA worker thread and then blocks on an AutoResetEvent until the worker signals. The worker,
 * ProcessThreadScannedFile, may stage the file in the temporary folder and then hands it to
 * ExecuteOperations. That method applies move-to-folder, rename, image enhancement, CPO upload,
 * PDF optimisation, Outlook e-mail and program launch in a fixed order, each step taking the path
 * the previous one produced. Processed paths are recorded per Windows user in two history XML
 * files and shown in a notification window, and instance fields such as _strProcessedScanFile,
 * DefProfsubFolder and SubfolderParentPath carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using LogUtility;
using DrataVo.Notification;
using SerializeManager;
using System.Diagnostics;
using System.Xml.Linq;
using Resources = DrataVo.Localization.Resources;
using System.Reflection;

namespace DrataVo
{
    public class SharpFlowLgcy
    {
        #region Global Structs
        /// <summary>
        /// Rename settings copied from the flow's OverrdScanfileName node; they are filled only
        /// when renaming is enabled, otherwise every member keeps its default (false or null).
        /// </summary>
        public struct RenameProps
        {
            public bool bUseDateFormat { get; set; }
            public bool bUseCustomPrefix { get; set; }
            public string strCustomPrefix { get; set; }
            public string strDateFormat { get; set; }
        }

        /// <summary>
        /// Image-enhancement option; bDeleteMetaData is also passed to MoveToFolder.Execute and
        /// changes how XML job files are handled in ProcessThreadScannedFile and ExecuteOperations.
        /// </summary>
        public struct EnhanceImageProps
        {
            public bool bDeleteMetaData { get; set; }
        }

        /// <summary>
        /// Destination for move-to-folder; strTargetPath may already end in a date-based subfolder
        /// added by SetPropToSubComponents, and bKeepCopy is the caller's flag passed to Execute.
        /// </summary>
        public struct MoveToFolderProps
        {
            public string strTargetPath { get; set; }
            public bool bKeepCopy { get; set; }
        }

        /// <summary>
        /// Launch-program settings handed unchanged to the LaunchProgram constructor; nCmdType is
        /// the flow's CmdArg.Type value as stored in the configuration.
        /// </summary>
        public struct LaunchPgmProps
        {
            public string strAppPath { get; set; }
            public string strCmdArg { get; set; }
            public int nCmdType { get; set; }
        }

        /// <summary>
        /// Account and target identifiers for MoveToCPOFolder, copied verbatim from the flow
        /// configuration when that step is enabled, together with the caller's keep-copy flag.
        /// </summary>
        public struct MoveToCPOFolderProps
        {
            public string strUserName { get; set; }
            public string strPassWord { get; set; }
            public string strMainUID { get; set; }
            public bool bKeepCopy { get; set; }
        }

        /// <summary>
        /// Date-based subfolder name computed for a default profile;
        /// UpdateDefProfileScanDetailsXmlFile groups history entries by it. It keeps its earlier
        /// value, initially empty, when the flow creates no subfolder or the profile is not the
        /// default one.
        /// </summary>
        public string DefProfsubFolder
        {
            get { return defProfsubFolder; }
            set { defProfsubFolder = value; }
        }

        Form _ftpAppMainForm;

        /// <summary>
        /// Everything the worker thread needs for one scan: source and job paths, the enabled-step
        /// flags, the per-step settings and the temporary staging folder. Execute fills it, and
        /// ProcessThreadScannedFile and ExecuteOperations change it as the steps run.
        /// </summary>
        public class ThreadParam
        {
            /// <summary>
            /// Only the step flags and the profile name are reset here; the path strings stay null
            /// until Execute assigns them, and the setting structs hold their default values.
            /// </summary>
            public ThreadParam()
            {
                _bMoveToFolder = false;
                _bEnhImage = false;
                _bRenameFiles = false;
                _bLaunchProgram = false;
                _bSendEmail = false;
                _bIsDefaultProfile = false;
                strProfileName = string.Empty;
            }

            public string strScannedFile { get; set; }
            public string strJobFile { get; set; }

            /// <summary>
            /// These settings are public struct fields rather than properties, so statements such
            /// as threadParam._MoveToFolder.strTargetPath = x change the stored struct in place;
            /// turned into properties, those assignments would no longer compile because a property
            /// getter returns a copy of the struct.
            /// </summary>
            public MoveToFolderProps _MoveToFolder;
            public EnhanceImageProps _EnhImage;
            public LaunchPgmProps _LnchPrgm;
            public RenameProps _RenameProps;
            public MoveToCPOFolderProps _MoveToCPOFolder;

            public bool _bMoveToFolder { get; set; }
            public bool _bEnhImage { get; set; }
            public bool _bRenameFiles { get; set; }
            public bool _bLaunchProgram { get; set; }
            public bool _bSendEmail { get; set; }
            public bool _bOptimizeWebView { get; set; }

            /// <summary>
            /// strTemporaryPath is the per-flow folder under the user's temp path, strOriginalPath
            /// the directory the scan arrived in, and strOriginalImage the path before enhancement
            /// during ExecuteOperations.
            /// </summary>
            public string strTemporaryPath { get; set; }
            public string strOriginalPath { get; set; }
            public string strOriginalImage { get; set; }
            public bool _bMoveToCPOFolder { get; set; }

            public bool _bIsDefaultProfile { get; set; }
            public string strProfileName { get; set; }
        }

        /// <summary>
        /// Base move-to-folder target without the date subfolder; the default-profile history file
        /// uses it as the destination key.
        /// </summary>
        public string SubfolderParentPath { get; set; }

        #endregion

        #region Public

        /// <summary>
        /// Passed to FileHelper.GetNstAppDataPath together with the file names below to locate the
        /// application's XML data files.
        /// </summary>
        private const string _appVersion = "2.0.10";
        private const string ProfileXmlFile = "NSTData.xml";
        private const string DefProfileScanFileDetailsXmlFile = "DefProfileScanFileDetails.xml";
        private const string NstscanfileDetailsXmlFile = "ScanFileDetails.xml";
        private const string NstconfigXmlFile = "NstConfig.xml";
        /// <summary>
        /// Upper limit on path length, checked before moving and when generating numbered names.
        /// ProcessMoveToFolder adds one to folder length plus base name: a 200-character target
        /// with a 58-character name gives 259 and is rejected, while a 57-character name gives 258
        /// and passes.
        /// </summary>
        private const int StrScanFileMaxLen = 258;

        /// <summary>
        /// Delimiters for splitting extension lists such as pdf;tif;tiff, where any of the three
        /// characters splits; the public static setter changes them for every instance at once.
        /// </summary>
        private static char[] sEPARATORS = new char[] { ';', ',', '.' };
        private static readonly object thisLock = new object();

        AutoResetEvent autoRtEvntProcessScan = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by the worker thread to release Execute's WaitOne: once in ExecuteOperations
        /// after the file reaches its final location, and again in the finally block of
        /// ProcessThreadScannedFile so an early return or exception cannot leave Execute waiting.
        /// </summary>
        AutoResetEvent autoRTEventProcessScan = new AutoResetEvent(false);
        string StrScannerAddress = string.Empty;
        private string defProfsubFolder = string.Empty;
        public string _strFlowId { get; set; }
        /// <summary>
        /// Path most recently produced by a move or rename step; it is shown in the notification
        /// window, written to the history files and returned by GetProcessedScanFilePath.
        /// </summary>
        public string _strProcessedScanFile { get; set; }
        /// <summary>
        /// Holds the current path when it ends in .xml after renaming, so that UpdateJobFile edits
        /// that job file.
        /// </summary>
        public string _strFile { get; set; }
        public static char[] SEPARATORS { get { return sEPARATORS; } set { sEPARATORS = value; } }
        /// <summary>
        /// Scanner address supplied to Execute and inserted into the notification messages.
        /// </summary>
        public string strScannerAddress { get { return StrScannerAddress; } set { StrScannerAddress = value; } }

        /// <summary>
        /// Executes the supplied scan instructions.
        /// </summary>
        /// <param name="strScannedFile"></param>
        /// <param name="strJobFile"></param>
        /// <param name="strFlowId"></param>
        /// <param name="bKeepCopy"></param>
        /// <param name="scannerIP"></param>
        /// <param name="appMainForm"></param>
        /// <returns></returns>
        public async Task<bool> Execute(string strScannedFile, string strJobFile, string strFlowId, bool bKeepCopy, string scannerIP, Form appMainForm)
        {
            // isSucceed reflects only whether the flow settings were read; the worker's step
            // results go to the logs, not to the caller. The method contains no await, so the
            // whole body, including the blocking wait, runs synchronously on the caller's thread
            // and the returned task is already complete.
            bool isSucceed = false;
            ThreadParam lpThreadParam = new ThreadParam();
            string strFile = strScannedFile;
            _ftpAppMainForm = appMainForm;

            try
            {

                LogUtility.Logger.WriteLog(string.Format("SharpFlowLgcy Execution of {0} Started", strFile), "Execute()");
                strScannerAddress = scannerIP;

                FileInfo fi = new FileInfo(strScannedFile);

                // SetPropToSubComponents creates a new ThreadParam through its out parameter,
                // replacing the one constructed above; a false result does not stop processing,
                // and the flags set before the failure stay in effect.
                isSucceed = SetPropToSubComponents(out lpThreadParam, bKeepCopy, strFlowId);

                // The arrival directory is recorded before staging can move the file and change
                // strScannedFile.
                lpThreadParam.strOriginalPath = Path.GetDirectoryName(strScannedFile);

                lpThreadParam.strScannedFile = strScannedFile;
                lpThreadParam.strJobFile = strJobFile;

                string strFlowFolderName = strFlowId;
                string strTempDir = string.Empty;

                // The folder name is NST~ followed by the flow id without its first character: a
                // ten-character id X123456789 gives NST~123456789 under the user's temp path. Only
                // ids longer than nine characters produce a folder name here.
                if (strFlowFolderName.Length > 9)
                {
                    string flowNameOnly = strFlowFolderName.Substring(0, 9);
                    flowNameOnly = strFlowFolderName.Remove(0, 1);
                    strFlowFolderName = "NST~" + flowNameOnly;
                    strTempDir = Path.GetTempPath();
                    strTempDir = Path.Combine(strTempDir, strFlowFolderName);
                    if (!Directory.Exists(strTempDir))
                    {
                        Directory.CreateDirectory(strTempDir);
                    }
                }

                // Records strTempDir as the staging folder that ProcessThreadScannedFile copies or
                // moves the scan into.
                if ((File.GetAttributes(strTempDir) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    lpThreadParam.strTemporaryPath = strTempDir;
                }
                else
                {
                    Directory.CreateDirectory(strTempDir);
                    lpThreadParam.strTemporaryPath = strTempDir;
                }

                // The work runs on a dedicated thread set to STA because ExecuteOperations may
                // open a WPF notification window and run a dispatcher loop on it, and WPF windows
                // need an STA thread.
                Thread createScanFindThread = new Thread(delegate ()
                {
                    ProcessThreadScannedFile(lpThreadParam, appMainForm);
                });
                createScanFindThread.SetApartmentState(ApartmentState.STA);
                createScanFindThread.Start();
                // Blocks until the worker signals, normally right after the file reaches its final
                // place, so e-mail, a staged CPO upload, program launch and the notification can
                // still be running on the worker when Execute returns.
                autoRTEventProcessScan.WaitOne();

                LogUtility.Logger.WriteLog("Finshed Execution of SharpFlowLgcy", "Execute()");
            }
            catch (Exception exp)
            {
                // Any exception here, for example while reading settings or preparing the temp
                // folder, returns false; if it happens before the thread starts, no step runs for
                // this scan.
                LogUtility.Logger.WriteLog(exp.Message, "Execute()");
                return false;
            }

            return isSucceed;
        }

        /// <summary>
        /// Reads NSTData from the application data folder and copies the settings of the flow whose
        /// ID equals strFlowId into a fresh ThreadParam. The profile only decides whether this is
        /// the default profile. If the data file cannot be read or no flow matches, every step flag
        /// stays false and the method still returns true; only an exception returns false.
        /// </summary>
        private bool SetPropToSubComponents(out ThreadParam threadParam, bool bKeepCopy, string strFlowId)
        {
            threadParam = new ThreadParam();

            try
            {
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(_appVersion, ProfileXmlFile, true), typeof(NSTData)) as NSTData;
                if (nstData != null)
                {
                    // The profile lookup matches the profile's Flow value, while the flow lookup
                    // below matches the flow's ID; both compare case-insensitively and take the
                    // first match.
                    Profile profile = nstData.Profiles.Items.FirstOrDefault(item => string.Equals(item.Flow, strFlowId, StringComparison.OrdinalIgnoreCase));
                    if (profile != null)
                    {
                        threadParam._bIsDefaultProfile = profile.DefaultProfile;
                        if (profile.DefaultProfile)
                        {
                            threadParam.strProfileName = profile.Name;
                        }
                    }
                    Flow flow = nstData.Flows.Items.FirstOrDefault(item => string.Equals(item.ID, strFlowId, StringComparison.OrdinalIgnoreCase));
                    if (flow != null)
                    {
                        // Each step flag comes from the flow's Enabled value; the detailed
                        // settings below are read only for steps that are enabled.
                        threadParam._bMoveToFolder = flow.MoveToFolder.Enabled;
                        threadParam._bEnhImage = flow.EnhanceImage.Enabled;
                        threadParam._bLaunchProgram = flow.LaunchPgm.Enabled;
                        threadParam._bSendEmail = flow.SendEmail.Enabled;
                        threadParam._bOptimizeWebView = flow.OptimizeWebView.Enabled;
                        threadParam._bRenameFiles = flow.OverrdScanfileName.Enabled;
                        threadParam._bMoveToCPOFolder = flow.MoveToCPOFolder.Enabled;

                        if (threadParam._bRenameFiles)
                        {
                            threadParam._RenameProps.bUseDateFormat = flow.OverrdScanfileName.DateFormat.Enabled;
                            threadParam._RenameProps.bUseCustomPrefix = flow.OverrdScanfileName.CustomPrefix.Enabled;
                            threadParam._RenameProps.strCustomPrefix = flow.OverrdScanfileName.CustomPrefix.Value;
                            threadParam._RenameProps.strDateFormat = flow.OverrdScanfileName.DateFormat.Value;
                        }

                        if (threadParam._bMoveToFolder)
                        {
                            if (flow.MoveToFolder.CreateSubFolder)
                            {
                                // Subfolder rules map to DateTime.Now formats: Y/M/D gives
                                // yyyy-MM-dd, Y/M/D/H adds -HH and Y/M gives yyyy-MM. Rules are
                                // compared case-sensitively, and any other rule leaves the name
                                // empty; Path.Combine with an empty second part returns the target
                                // path unchanged.
                                string subFolderRule = flow.MoveToFolder.SubFolderRule;

                                string newFolderName = string.Empty;
                                DateTime dtToday = DateTime.Now;
                                if (subFolderRule.Equals("Y/M/D"))
                                {
                                    newFolderName = dtToday.ToString("yyyy-MM-dd");
                                }
                                else if (subFolderRule.Equals("Y/M/D/H"))
                                {
                                    newFolderName = dtToday.ToString("yyyy-MM-dd-HH");
                                }
                                else if (subFolderRule.Equals("Y/M"))
                                {
                                    newFolderName = dtToday.ToString("yyyy-MM");
                                }
                                // Only a default profile records the subfolder name for the
                                // default-profile history file; for other profiles
                                // DefProfsubFolder keeps its earlier value.
                                if (profile != null && profile.DefaultProfile)
                                {
                                    DefProfsubFolder = newFolderName;
                                }
                                threadParam._MoveToFolder.strTargetPath = Path.Combine(flow.MoveToFolder.TargetPath, newFolderName);
                            }
                            else
                            {
                                threadParam._MoveToFolder.strTargetPath = flow.MoveToFolder.TargetPath;
                            }
                            // Stored on the instance rather than on the ThreadParam because
                            // UpdateDefProfileScanDetailsXmlFile reads it later to find the
                            // destination entry.
                            SubfolderParentPath = flow.MoveToFolder.TargetPath;

                            threadParam._MoveToFolder.bKeepCopy = bKeepCopy;
                        }
                        else
                        {
                            // With move-to-folder disabled the target is empty, but bKeepCopy is
                            // still copied because ProcessThreadScannedFile reads it to decide
                            // between copying and moving the scan into the staging folder.
                            threadParam._MoveToFolder.strTargetPath = string.Empty;
                            threadParam._MoveToFolder.bKeepCopy = bKeepCopy;
                        }
                        if (threadParam._bEnhImage)
                        {
                            threadParam._EnhImage.bDeleteMetaData = flow.EnhanceImage.DeleteMetadata;
                        }

                        if (threadParam._bLaunchProgram)
                        {
                            threadParam._LnchPrgm.strAppPath = flow.LaunchPgm.AppPath;
                            threadParam._LnchPrgm.nCmdType = flow.LaunchPgm.CmdArg.Type;
                            threadParam._LnchPrgm.strCmdArg = flow.LaunchPgm.CmdArg.Value;
                        }

                        if (threadParam._bMoveToCPOFolder)
                        {
                            threadParam._MoveToCPOFolder.strUserName = flow.MoveToCPOFolder.UserName;
                            threadParam._MoveToCPOFolder.strPassWord = flow.MoveToCPOFolder.Password;
                            threadParam._MoveToCPOFolder.strMainUID = flow.MoveToCPOFolder.MainUID;
                            threadParam._MoveToCPOFolder.bKeepCopy = bKeepCopy;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetPropToSubComponents()");
                return false;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Reads the entire file into memory, decodes it as UTF-8 and reports encryption when the
        /// text contains the /Encrypt key used by PDF encryption dictionaries at a position after
        /// the first character.
        /// </summary>
        public bool IsEncryptedPDF(string strScannedImageFileName)
        {
            bool encrypted = false;
            Byte[] sharepdfImg = System.IO.File.ReadAllBytes(strScannedImageFileName);
            string strasw = System.Text.Encoding.UTF8.GetString(sharepdfImg);
            if (strasw.IndexOf("/Encrypt") > 0)
            {
                encrypted = true;
            }
            return encrypted;
        }

        /// <summary>
        /// Contains the logic to move the file(scanned file) to the configured location.
        /// </summary>
        /// <param name="lpThreadParam"></param>
        /// <param name="strScannedFileName"></param>
        /// <param name="strJobFileName"></param>
        /// <param name="strNewFileName"></param>
        /// <param name="bCheckingRequired"></param>
        /// <returns></returns>
        private bool ProcessMoveToFolder(ThreadParam lpThreadParam, string strScannedFileName, string strJobFileName, out string strNewFileName, bool bCheckingRequired = false)
        {
            // Moves, or copies when bKeepCopy is set, the file into _MoveToFolder.strTargetPath
            // through MoveToFolder and returns the resulting path in strNewFileName, which stays
            // empty on any failure. With bCheckingRequired, target length plus base file name is
            // first compared with StrScanFileMaxLen, and an over-long result is rejected before
            // the file is touched.
            strNewFileName = string.Empty;
            string strFile = strScannedFileName;
            try
            {
                LogUtility.Logger.WriteLog(string.Format("MoveFileFolder operation of {0} Started", strFile), "ProcessMoveToFolder()");
                string strTotalChars = FileHelper.GetFTPRootPath("", "", true);
                if (bCheckingRequired)
                {
                    strTotalChars = lpThreadParam._MoveToFolder.strTargetPath;
                    int length = strTotalChars.Length + Path.GetFileNameWithoutExtension(strScannedFileName).Length;
                    if (StrScanFileMaxLen < length + 1)
                    {
                        string strTotalName = Path.Combine(strTotalChars, Path.GetFileName(strScannedFileName));
                        EventLogger.WriteToEventLog("NSTLite.FlowExecution",
                            string.Format(Resources.NST_E_EVE_MOVEFILE, strTotalName, strTotalName.Length), EventLogEntryType.Error);
                        LogUtility.Logger.WriteLog(string.Format(Resources.NST_E_EVE_MOVEFILE, strTotalName, strTotalName.Length), "ProcessMoveToFolder()");
                        return false;
                    }
                }

                MoveToFolder newObj = new MoveToFolder(lpThreadParam._MoveToFolder.strTargetPath, lpThreadParam._MoveToFolder.bKeepCopy);

                bool isOk = newObj.Execute(lpThreadParam._EnhImage.bDeleteMetaData, strScannedFileName, strJobFileName);

                // MoveToFolder's separate new name is used when it is non-empty, otherwise the
                // plain destination path; the choice is written to _strProcessedScanFile whether
                // or not the move succeeded.
                if (newObj._strNewFileName.Length == 0)
                {
                    _strProcessedScanFile = newObj._strDestFileName;
                }
                else
                {
                    _strProcessedScanFile = newObj._strNewFileName;
                }

                //Write Invoke_EventMethod
                Invoke_EventMethod(isOk, "MoveToFolder", _strProcessedScanFile, strScannedFileName);
                if (isOk)
                {
                    strNewFileName = _strProcessedScanFile;
                    LogUtility.Logger.WriteLog("MoveFileFolder operation Finished", "ProcessMoveToFolder()");
                }
                else
                {
                    LogUtility.Logger.WriteLog(string.Format("MoveFileFolder of operation {0} Failed", strFile), "ProcessMoveToFolder()");
                    return false;
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "ProcessMoveToFolder()");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Contains the logic to rename the file(scanned file) to the new file name
        /// </summary>
        /// <param name="lpThreadParam"></param>
        /// <param name="strScannedFileName"></param>
        /// <param name="strNewFileName"></param>
        /// <returns></returns>
        private bool ProcessRenameFile(ThreadParam lpThreadParam, string strScannedFileName, out string strNewFileName)
        {
            // Renames the file in place through OverrideScanFileName using the date-format and
            // prefix settings. strNewFileName starts as the input path and is replaced only on
            // success, so callers still hold a usable path when renaming fails.
            bool isOk = false;
            string strFile = strScannedFileName;
            strNewFileName = strScannedFileName;
            try
            {
                LogUtility.Logger.WriteLog(string.Format("Rename operation of {0} Started", strFile), "ProcessRenameFile()");
                string strNewFileFullName = string.Empty;

                // Extension list handed to RenameFile2, in the same semicolon-separated form that
                // GenerateNewFileName2 splits with SEPARATORS.
                string sFileExtList = "pdf;tif;tiff;jpg;jpeg;xps;xml;xlsx;pptx;docx;rtf;txt;vcf;csv";

                OverrideScanFileName newObj = new OverrideScanFileName(lpThreadParam._RenameProps.bUseDateFormat,
                    lpThreadParam._RenameProps.bUseCustomPrefix, lpThreadParam._RenameProps.strDateFormat, lpThreadParam._RenameProps.strCustomPrefix);

                isOk = newObj.RenameFile2(strScannedFileName, sFileExtList, out strNewFileFullName);

                Invoke_EventMethod(isOk, "OverrdScanfileName", strNewFileFullName, strScannedFileName);
                if (isOk)
                {
                    strNewFileName = strNewFileFullName;
                    LogUtility.Logger.WriteLog(string.Format("Rename Operation succeeded. New Name of {0} is {1}", strFile, strNewFileFullName), "ProcessRenameFile()");
                    LogUtility.Logger.WriteLog(string.Format("Rename operation of {0} Finished Successfully", strNewFileName), "ProcessRenameFile()");
                }
                else
                {
                    // Failure is reported with the original path and its length; the method then
                    // returns false while strNewFileName still holds the original path.
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", string.Format(Resources.NST_E_EVE_RENAMEFILE,
                            strScannedFileName, strScannedFileName.Length), EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(string.Format(Resources.NST_E_EVE_RENAMEFILE, strScannedFileName,
                        strScannedFileName.Length), "");
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "ProcessRenameFile()");
                isOk = false;
                return isOk;
            }
            return isOk;
        }

        /// <summary>
        /// Returns true only when the path's extension, compared case-sensitively, equals a dot
        /// plus one of the first nExtCount list entries and the file exists. For example
        /// C:\s\scan.pdf with list pdf;tif matches .pdf, while scan.PDF matches nothing and returns
        /// false even when present.
        /// </summary>
        public static bool IsFilesExist(string szFullPath, string[] szExtList, int nExtCount)
        {
            bool bFileExists = false;

            string szBaseExt = ".";
            string szExt = Path.GetExtension(szFullPath);

            for (int i = 0; i < nExtCount; i++)
            {
                szBaseExt += szExtList[i];

                if (szExt.Equals(szBaseExt))
                {
                    if (File.Exists(szFullPath))
                    {
                        bFileExists = true;
                    }
                }

                // Reset so each iteration compares against one extension instead of an accumulated
                // string such as .pdftif.
                szBaseExt = ".";
            }
            return bFileExists;
        }
        /// <summary>
        /// Strips a trailing counter in parentheses from a name without extension: scan(3) gives
        /// scan. A name not ending in ), a counter of 0, or text that is not a 16-bit number, as in
        /// scan(x) or scan(40000), leaves szNewName empty; conversion errors are caught and logged.
        /// </summary>
        private static void RemoveSubscript(string szFileNameNoExt, out string szNewName)
        {
            szNewName = string.Empty;
            if (szFileNameNoExt.Length == 0)
            {
                return;
            }

            try
            {
                int nIndexFileCounter = szFileNameNoExt.LastIndexOf(')');
                if (-1 != nIndexFileCounter)
                {
                    string szPrevCounter = szFileNameNoExt.Substring(nIndexFileCounter);
                    // Length 1 means the last ) is the final character, so a counter can only be
                    // stripped from the very end of the name.
                    if (szPrevCounter.Length == 1)
                    {
                        nIndexFileCounter = szFileNameNoExt.LastIndexOf('(');
                        if (-1 != nIndexFileCounter)
                        {
                            string szFileCounter = szFileNameNoExt.Substring(nIndexFileCounter);
                            if (szFileCounter.Length != 0)
                            {
                                // Parentheses become spaces and are trimmed, so (12) becomes 12;
                                // Convert.ToInt16 throws for non-numeric or out-of-range text,
                                // which the catch below absorbs.
                                int nCounter = Convert.ToInt16(szFileCounter.Replace('(', ' ').Replace(')', ' ').Trim());
                                if (0 != nCounter)
                                {
                                    int nFileCounterLen = szFileNameNoExt.Length;
                                    int nextCounterLen = szFileCounter.Length;
                                    // The cut position is the name length minus the length of the
                                    // (n) suffix: for report(12) it is 10 - 4 = 6, giving report.
                                    int nPrevFileNumIndex = (nFileCounterLen - nextCounterLen);
                                    string szPrevFileName = szFileNameNoExt.Substring(0, nPrevFileNumIndex);
                                    szNewName = szPrevFileName;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "RemoveSubscript()");
                return;
            }

            return;
        }

        /// <summary>
        /// Takes the file input and extention list to generate a new filename. If the file already exists than builds 
        /// a new string attaches (2) at the end of the file name and counts up until a free name is found.
        /// </summary>
        /// <param name="szFullFileNamePath"></param>
        /// <param name="szFileExtList"></param>
        /// <param name="szNewFullPathName"></param>
        /// <param name="szNewFileName"></param>
        /// <returns></returns>
        public static bool GenerateNewFileName2(string szFullFileNamePath, string szFileExtList,
                                                out string szNewFullPathName, out string szNewFileName)
        {
            // Returns the input unchanged when no file with that path and a listed extension
            // exists. Otherwise it strips any counter and tries base(2).ext, base(3).ext and so on
            // in the same folder, returning the first free name; for an existing scan(2).pdf the
            // candidates are scan(2).pdf, then scan(3).pdf. Empty inputs or an over-long candidate
            // return false.
            bool newFileNameStatus = false;
            szNewFileName = string.Empty;
            szNewFullPathName = string.Empty;

            if (szFullFileNamePath.Length == 0 || szFileExtList.Length == 0)
            {
                return newFileNameStatus;
            }

            try
            {
                string[] szExtList = null;
                int nExtCount = 0;

                szExtList = szFileExtList.Split(SEPARATORS);

                nExtCount = szExtList.Length;
                if (nExtCount == 0)
                {
                    return newFileNameStatus;
                }

                bool bIsFileExists = false;
                bIsFileExists = IsFilesExist(szFullFileNamePath, szExtList, nExtCount);
                if (!bIsFileExists)
                {
                    szNewFileName = Path.GetFileName(szFullFileNamePath);
                    szNewFullPathName = szFullFileNamePath;
                    newFileNameStatus = true;
                    return newFileNameStatus;
                }

                RemoveSubscript(Path.GetFileNameWithoutExtension(szFullFileNamePath), out szNewFileName);


                // RemoveSubscript returns empty when there is no counter to strip, so the plain
                // base name becomes the stem for numbering.
                if (0 >= szNewFileName.Length)
                {
                    szNewFileName = Path.GetFileNameWithoutExtension(szFullFileNamePath);
                }

                // The loop ends at the first free name, at a candidate longer than
                // StrScanFileMaxLen, or when the counter wraps to a negative value after
                // int.MaxValue.
                for (int nCntr = 2; bIsFileExists && nCntr > 0; nCntr++)
                {
                    string szFileName = string.Format(@"{0}({1}){2}", szNewFileName, nCntr, Path.GetExtension(szFullFileNamePath));
                    string szPathFileName = Path.Combine(Path.GetDirectoryName(szFullFileNamePath), szFileName);

                    int nTotChars = szPathFileName.Length;
                    // This check measures the full candidate path, whereas ProcessMoveToFolder
                    // adds only the base name to the folder length.
                    if (StrScanFileMaxLen < nTotChars)
                    {
                        string szEventMsg =
                            string.Format(DrataVo.Localization.Resources.NST_E_RENAME_FILE_FAIL,
                                          nTotChars, szPathFileName);

                        EventLogger.WriteToEventLog("NSTLite.FlowExecution", szEventMsg, EventLogEntryType.Error);
                        LogUtility.Logger.WriteLog(szEventMsg, "GenerateNewFileName2()");

                        newFileNameStatus = false;
                        break;
                    }

                    bIsFileExists = IsFilesExist(szPathFileName, szExtList, nExtCount);
                    if (!bIsFileExists)
                    {
                        // On success szNewFileName becomes the candidate file name including its
                        // extension, replacing the stem held so far, and szNewFullPathName the
                        // full path.
                        szNewFileName = szFileName;
                        szNewFullPathName = szPathFileName;
                        newFileNameStatus = true;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "GenerateNewFileName2()");
                return false;
            }

            return newFileNameStatus;
        }

        /// <summary>
        /// Writes event log and log entries for move to folder, rename, launch program and email
        /// </summary>
        /// <param name="status"></param>
        /// <param name="EventSource"></param>
        /// <param name="strVal"></param>
        /// <param name="strScanImgFileName"></param>
        private void Invoke_EventMethod(bool status, string EventSource, string strVal, string strScanImgFileName)
        {
            // Maps a step name and result to a localized message and writes it both to the Windows
            // event log, as a success audit or an error, and to the application log. The Image
            // source and unrecognized names write nothing; strVal is the new path for moves and
            // renames and the application's file path for launches.
            string eventMsg = string.Empty;

            if (EventSource == "MoveToFolder")
            {
                if (status)
                {
                    eventMsg = String.Format(Resources.NST_I_MOVEFILE_SUCCESS, Path.GetFileName(strScanImgFileName), strScanImgFileName, strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.SuccessAudit);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
                else
                {
                    eventMsg = String.Format(Resources.NST_E_MOVEFILE_FAIL, Path.GetFileName(strScanImgFileName), strScanImgFileName, strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
            }
            else if (EventSource == "LaunchPgm")
            {
                if (status)
                {
                    eventMsg = String.Format(Resources.NST_I_LNH_APP_SUCCESS, strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.SuccessAudit);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
                else
                {
                    eventMsg = String.Format(Resources.NST_E_LNH_APP_FAIL, strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
            }
            else if (EventSource == "Image")
            {
            }
            else if (EventSource == "SendEmail")
            {
                if (status)
                {
                    eventMsg = Resources.NST_I_SND_MAIL_SUCCESS;
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.SuccessAudit);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
                else
                {
                    eventMsg = Resources.NST_E_SND_MAIL_FAIL;
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
            }
            else if (EventSource == "OverrdScanfileName")
            {
                if (status)
                {
                    eventMsg = String.Format(Resources.NST_I_RNFILE_SUCCESS, Path.GetFileName(strScanImgFileName), strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.SuccessAudit);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
                else
                {
                    eventMsg = String.Format(Resources.NST_E_RENAME_FILE_FAIL, Path.GetFileName(strScanImgFileName), strVal);
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", eventMsg, EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(eventMsg, "Invoke_EventMethod()");
                }
            }
        }

        /// <summary>
        /// Modify the name to be used in the Temporary Folder.
        /// </summary>
        /// <param name="lpThreadParam"></param>
        /// <param name="strScannedFileName"></param>
        /// <param name="bMoveToFolder"></param>
        /// <param name="strNewFileName"></param>
        /// <returns></returns>
        private bool ProcessRenameTempFile(ThreadParam lpThreadParam, string strScannedFileName, bool bMoveToFolder, out string strNewFileName)
        {
            // Keeps the final destination free of name clashes while the file is still staged: it
            // checks the move target, or the FTP root when move-to-folder is off, asks
            // GenerateNewFileName2 for a free name and renames the staged file to it.
            // strNewFileName stays empty when no rename took place, and an over-long path returns
            // false, which stops ExecuteOperations.
            string strTotalChars = string.Empty;
            string strDestFileName = string.Empty;
            strNewFileName = string.Empty;

            string strFile = strScannedFileName;
            strDestFileName = strScannedFileName;

            try
            {
                if (!bMoveToFolder)
                {
                    strTotalChars = FileHelper.GetFTPRootPath(string.Empty, string.Empty, true);
                }
                else
                {
                    // Path.Combine with a single argument returns that argument unchanged, so this
                    // is the target folder path itself.
                    strTotalChars = Path.Combine(lpThreadParam._MoveToFolder.strTargetPath);
                }

                int length = strTotalChars.Length;
                // File.Exists returns false for directories, so this block runs only when
                // strTotalChars names an existing file.
                if (File.Exists(strTotalChars))
                {
                    string newFileName = string.Empty;
                    string strScanSource = "pdf;tif;tiff;jpg;jpeg;xps;xml;xlsx;pptx;docx;rtf;txt;vcf;csv";
                    bool bRetVal = GenerateNewFileName2(strTotalChars, strScanSource, out strNewFileName, out newFileName);
                    // Not finding a free name is logged but not treated as an error: the method
                    // returns true with strNewFileName empty, and the caller keeps its current
                    // path.
                    if (!bRetVal)
                    {
                        newFileName = string.Empty;
                        LogUtility.Logger.WriteLog(string.Format("Rename(In Temporary Folder) operation of {0} Failed", strNewFileName), "ProcessRenameTempFile()");
                        return true;
                    }

                    // Only the generated file name is used; the file stays in the staging
                    // directory under that new name.
                    string strTempFileName = Path.Combine(Path.GetDirectoryName(strScannedFileName), newFileName);
                    strNewFileName = strTempFileName;

                    if (!strScannedFileName.Equals(strTempFileName))
                    {
                        File.Move(strScannedFileName, strTempFileName);
                        strDestFileName = strTempFileName;
                    }
                    LogUtility.Logger.WriteLog(string.Format("Rename(In Temporary Folder) operation of {0} Succeeded", strDestFileName), "ProcessRenameTempFile()");

                }

                // This length check also runs when no rename took place, so an already over-long
                // staged path stops the flow.
                if (strDestFileName.Length > StrScanFileMaxLen)
                {
                    length = strDestFileName.Length;
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution",
                            string.Format(Resources.NST_E_EVE_MOVEFILE, strDestFileName, length), EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(string.Format(Resources.NST_E_EVE_MOVEFILE, strDestFileName, length), "ProcessRenameTempFile()");
                    return false;
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "ProcessRenameTempFile()");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Contains the logic to update the job(xml) file is location has been overridden. Once the scan complete
        /// the Notification should be populated with the current/latest file location in this function. 
        /// </summary>
        /// <param name="strXMLFilePath"></param>
        /// <param name="strOrgFileName"></param>
        /// <param name="strScannedImageFilePath"></param>
        private void UpdateJobFile(string strXMLFilePath, string strOrgFileName, string strScannedImageFilePath)
        {
            // Loads the job XML, finds the first files/file/filename element in the metadata
            // namespace whose text equals strOrgFileName, replaces it with the new file name
            // without directory, and saves. Without a match the file is left untouched; a missing
            // files element or an unreadable file ends in the catch, which only logs.
            try
            {
                XDocument xdoc = XDocument.Load(strXMLFilePath);
                XNamespace ns = "http://www.vendor.example/mfp-metadata/datatypes";

                if (xdoc != null)
                {
                    var vFileName = xdoc.Root.Element(ns + "files").Elements(ns + "file").Elements(ns + "filename");

                    foreach (var node in vFileName)
                    {
                        if (node.Value.Equals(strOrgFileName))
                        {
                            string fileName = Path.GetFileName(strScannedImageFilePath);
                            node.Value = fileName;
                            xdoc.Save(strXMLFilePath);
                            LogUtility.Logger.WriteLog(string.Format("UpdateJobFile function Successfull- Org FileName : {0} Renamed FileName : {1}", strOrgFileName, fileName), "UpdateJobFile()");
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(string.Format("UpdateJobFile function failed-In catch block- Org FileName :{0} Renamed FilePath : {1}", strOrgFileName, strScannedImageFilePath), "UpdateJobFile()");
                LogUtility.Logger.WriteLog(exception.Message, "UpdateJobFile()");
            }
        }
        /// <summary>
        /// Maps a converter format identifier to a file extension with a leading dot; every
        /// Converters.Text.PDF variant maps to .pdf through StartsWith, and null, empty or unknown
        /// formats give an empty string.
        /// </summary>
        public string ExtractExtFromFormat(string strFormat)
        {
            string strExt = string.Empty;
            if (string.IsNullOrEmpty(strFormat))
            {
                return strExt;
            }

            if (strFormat.Equals("Converters.Text.Word97") || strFormat.Equals("Converters.Text.Word2000"))
            {
                strExt = ".doc";
            }
            else if (strFormat.StartsWith("Converters.Text.PDF"))
            {
                strExt = ".pdf";
            }
            else if (strFormat.Equals("Converters.Text.RTF2000"))
            {
                strExt = ".rtf";
            }
            else if (strFormat.Equals("Converters.Text.Excel2000") || strFormat.Equals("Converters.Text.Excel97"))
            {
                strExt = ".xls";
            }
            else if (strFormat.Equals("Converters.Text.UCsv"))
            {
                strExt = ".csv";
            }
            else if (strFormat.Equals("Converters.Text.Text"))
            {
                strExt = ".txt";
            }
            else if (strFormat.Equals("Converters.Text.WordPerfect10"))
            {
                strExt = ".wpd";
            }
            else if (strFormat.Equals("Converters.Text.XPS"))
            {
                strExt = ".xps";
            }
            else if (strFormat.Equals("Converters.Text.PptX"))
            {
                strExt = ".pptx";
            }
            else if (strFormat.Equals("Converters.Text.DocX"))
            {
                strExt = ".docx";
            }
            else if (strFormat.Equals("Converters.Text.XlsX"))
            {
                strExt = ".xlsx";
            }

            return strExt;
        }
        /// <summary>
        /// Starts the configured program through LaunchProgram with the scan path and the path the
        /// program should receive, then reports the result through Invoke_EventMethod; returns
        /// LaunchProgram's result, or false when it throws.
        /// </summary>
        private bool ProcessLaunchApp(ThreadParam threadParam, string strScannedFileName, string strJobFileName, string strAppImageFileName)
        {
            bool retVal = false;
            string strFile = strScannedFileName;

            try
            {
                LogUtility.Logger.WriteLog(string.Format("Launching the application for {0}", strFile), "ProcessLaunchApp()");
                string strImagePath = strScannedFileName;

                LaunchProgram newObj = new LaunchProgram(threadParam._LnchPrgm.nCmdType, threadParam._LnchPrgm.strCmdArg, threadParam._LnchPrgm.strAppPath);

                retVal = newObj.Execute(strImagePath, strAppImageFileName);

                Invoke_EventMethod(retVal, "LaunchPgm", strAppImageFileName, strImagePath);

                LogUtility.Logger.WriteLog(string.Format("Launch operation of {0} Finished", strFile), "ProcessLaunchApp()");
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "ProcessLaunchApp()");
                return retVal;
            }

            return retVal;

        }

        /// <summary>
        /// Records the processed file in the default-profile history XML, creating missing levels
        /// as needed: Windows user, profile by name, destination by SubfolderParentPath, subfolder
        /// group by DefProfsubFolder, then the file entry with its creation time. Calls without a
        /// profile name, which non-default profiles produce, and calls for .xml files return before
        /// any file access.
        /// </summary>
        private bool UpdateDefProfileScanDetailsXmlFile(string strProcessedScanFile,string ProfileName)
        {
            if (string.IsNullOrEmpty(ProfileName))
            {
                return false;
            }
            bool result = false;
            string currentUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            var szFileExt = Path.GetExtension(strProcessedScanFile);
            
            if (szFileExt.Equals(".xml"))
            {
                return false;
            }

            try
            {
                string strDefProfileXmlPath = FileHelper.GetNstAppDataPath(_appVersion, DefProfileScanFileDetailsXmlFile, true);
                // A missing file is created and filled with an empty serialized object so that the
                // deserialization below reads valid XML.
                if (!File.Exists(strDefProfileXmlPath))
                {
                    using (File.Open(strDefProfileXmlPath, FileMode.Create))//create and close the file
                    {
                    }
                    DefProfileScanFileDetails OrderDefaultScanFileDetails = new DefProfileScanFileDetails();
                    XmlHelper.SerializeToFileWithIPSyncObj(OrderDefaultScanFileDetails, strDefProfileXmlPath);
                }
                DefProfileScanFileDetails nstScanfileDetails = XmlHelper.DeserializeFromFileWithIPSyncObj(strDefProfileXmlPath, typeof(DefProfileScanFileDetails)) as DefProfileScanFileDetails;
                if (nstScanfileDetails != null)
                {
                    LoggedOnUserAccounts loggedOnUsers = nstScanfileDetails.LoggedOnUsers;
                    LoggedOnUser loggedInUser = loggedOnUsers.Items.FirstOrDefault(item => (item.Name == currentUserName));
                    if (loggedInUser != null)
                    {
                        // Timestamps use M/dd/yyyy HH:mm:ss, the pattern UpdateScanDetailsXmlFile
                        // parses back; in a custom format the / stands for the current culture's
                        // date separator.
                        loggedInUser.LastUpdatedOn = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss");
                        //check profilename
                        DefaultScanProfiles scanprofiles = loggedInUser.scanprofiles;
                        ScanProfile scanprofile = (from x in scanprofiles.Items
                                                   where x.Name == ProfileName
                                                   select x).FirstOrDefault();
                        if (scanprofile != null)
                        {
                            ScanDestinations scanDestinations = scanprofile.scandestinations;
                            ScanDestination scanDestination = scanDestinations.Items.FirstOrDefault(item => (item.Path == SubfolderParentPath));
                            if (scanDestination != null)
                            {
                                // scannedfiles is a list of groups, one per subfolder name; the
                                // file joins the matching group or starts a new one.
                                Files scanSubFolder = scanDestination.scannedfiles.FirstOrDefault(items => (items.subFolder == DefProfsubFolder));
                                if (scanSubFolder == null)
                                {
                                    Files scanNewSubFolder = new Files();
                                    scanNewSubFolder.subFolder = DefProfsubFolder;
                                    ScannedFile scanfile = new ScannedFile();
                                    scanfile.Name = strProcessedScanFile;
                                    scanfile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                                    scanNewSubFolder.Items.Add(scanfile);
                                    scanDestination.scannedfiles.Add(scanNewSubFolder);
                                    XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strDefProfileXmlPath);
                                }
                                else
                                {
                                    ScannedFile scanfile = new ScannedFile();
                                    scanfile.Name = strProcessedScanFile;
                                    scanfile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                                    scanSubFolder.Items.Add(scanfile);
                                    XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strDefProfileXmlPath);
                                }
                            }
                            else //Profile Exists but path does not exist
                            {
                                // Known profile but new destination path: destination, subfolder
                                // group and file entry are built together and appended.
                                ScanDestination scandestination = new ScanDestination();
                                scandestination.Path = SubfolderParentPath;
                                
                                ScannedFile scanfile = new ScannedFile();
                                scanfile.Name = strProcessedScanFile;
                                scanfile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                                Files scanNewSubFolder = new Files();
                                scanNewSubFolder.subFolder = DefProfsubFolder;
                                scanNewSubFolder.Items.Add(scanfile);
                                scandestination.scannedfiles.Add(scanNewSubFolder);
                                scanDestinations.Items.Add(scandestination);
                                XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strDefProfileXmlPath);
                            }
                        }
                        else//USER EXSIST BUT PROFILENAME DOES NOT
                        {
                            // Known user but new profile: the whole profile branch down to the
                            // file entry is created and added under this user.
                            ScanProfile scanprofile1 = new ScanProfile();
                            scanprofile1.Name = ProfileName;
                            ScanDestination scandestination = new ScanDestination();
                            scandestination.Path = SubfolderParentPath;
                            ScannedFile scanfile = new ScannedFile();
                            scanfile.Name = strProcessedScanFile;
                            scanfile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                            Files scanNewSubFolder = new Files();
                            scanNewSubFolder.subFolder = DefProfsubFolder;
                            scanNewSubFolder.Items.Add(scanfile);
                            scandestination.scannedfiles.Add(scanNewSubFolder);
                            scanprofile1.scandestinations.Items.Add(scandestination);
                            scanprofiles.Items.Add(scanprofile1);
                            XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strDefProfileXmlPath);
                        }
                    }
                    else
                    {//Neither user nor profilename present
                        LoggedOnUser user1 = new LoggedOnUser();
                        user1.Name = currentUserName;
                        user1.LastUpdatedOn = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss");
                        ScanProfile scanprofile1 = new ScanProfile();
                        scanprofile1.Name = ProfileName;
                        ScanDestination scandestination = new ScanDestination();
                        scandestination.Path = SubfolderParentPath;
                        ScannedFile scanfile = new ScannedFile();
                        scanfile.Name = strProcessedScanFile;
                        scanfile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                        Files scanNewSubFolder = new Files();
                        scanNewSubFolder.subFolder = DefProfsubFolder;
                        scanNewSubFolder.Items.Add(scanfile);
                        scandestination.scannedfiles.Add(scanNewSubFolder);
                        scanprofile1.scandestinations.Items.Add(scandestination);
                        user1.scanprofiles.Items.Add(scanprofile1);
                        loggedOnUsers.Items.Add(user1);
                        XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strDefProfileXmlPath);
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "UpdateScanDetailsXmlFile()");
            }
            return result;
        }
        /// <summary>
        /// Records the processed file in the per-user history shown by the scan notifier and trims
        /// it to DisplayLimitInDays from NstConfig, which stays 0 if that file cannot be read. A
        /// known user whose LastUpdatedOn is at least the limit in whole days old causes the file
        /// to be recreated holding only this user and this file; otherwise older entries are
        /// removed and the new one appended.
        /// </summary>
        private bool UpdateScanDetailsXmlFile(string strProcessedScanFile)
        {
            bool result = false;
            int scanNotifierMszLimit = 0;
            string currentUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            var szFileExt = Path.GetExtension(strProcessedScanFile);
            if (szFileExt.Equals(".xml"))
            {
                return false;
            }
            try
            {
                string strScanfileXmlPath = FileHelper.GetNstAppDataPath(_appVersion, NstscanfileDetailsXmlFile, true);
                // A failed read yields an empty ScanFileDetails, so the first recorded scan starts
                // a new history.
                ScanFileDetails nstScanfileDetails = XmlHelper.DeserializeFromFileWithIPSyncObj(strScanfileXmlPath, typeof(ScanFileDetails)) as ScanFileDetails ?? new ScanFileDetails();
                // The configuration is read on every call, so a changed display limit applies from
                // the next recorded scan.
                NstConfigEntry nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(_appVersion, NstconfigXmlFile, true), typeof(NstConfigEntry)) as NstConfigEntry;
                if (nstConfigEntry != null)
                {
                    scanNotifierMszLimit = nstConfigEntry.nstConfig.ScanNotifier.DisplayLimitInDays;
                }
                if (nstScanfileDetails != null)
                {
                    ScanUsers scanUsers = nstScanfileDetails.Users;
                    ScanUser scanUser = scanUsers.Items.FirstOrDefault(item => (item.Name == currentUserName));
                    if (scanUser != null)
                    {
                        // ParseExact throws when a stored timestamp does not match M/dd/yyyy
                        // HH:mm:ss in the current culture; the catch then logs and the new file is
                        // not recorded. With a limit of 0, any LastUpdatedOn not in the future
                        // gives Days >= 0 and triggers the reset.
                        TimeSpan LastUpdatedTimeSpan = DateTime.Now.Subtract(DateTime.ParseExact(scanUser.LastUpdatedOn, "M/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture));
                        if (LastUpdatedTimeSpan.Days >= scanNotifierMszLimit)
                        {
                            //serialize the xml
                            XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strScanfileXmlPath);
                            // The file is deleted and recreated empty before writing, so its
                            // content afterwards is only the fresh document built below.
                            System.IO.File.Delete(strScanfileXmlPath);
                            using (File.Open(strScanfileXmlPath, FileMode.Create))//create and close the file
                            {
                            }
                            //create instance
                            ScanFileDetails scanFileDetails = new ScanFileDetails();
                            ScanUsers users = scanFileDetails.Users;
                            ScanUser user = new ScanUser();
                            user.Name = currentUserName;
                            user.LastUpdatedOn = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss");
                            ScannedFile scannedFile = new ScannedFile();
                            scannedFile.Name = strProcessedScanFile;
                            scannedFile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                            user.Files.Items.Add(scannedFile);
                            users.Items.Add(user);
                            XmlHelper.SerializeToFileWithIPSyncObj(scanFileDetails, strScanfileXmlPath);
                        }
                        else
                        {
                            List<ScannedFile> scannedFilelst = scanUser.Files.Items;
                            List<ScannedFile> sfDateTimelst = new List<ScannedFile>();
                            for (int iCount = 0; iCount < scannedFilelst.Count; iCount++)
                            {
                                ScannedFile scannedFile = scannedFilelst[iCount];
                                var lastUpdatedTimeMszLimit = DateTime.Now.Subtract(DateTime.ParseExact(scannedFile.DateandTime, "M/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture));
                                // Age is rounded to whole days with Math.Round's default
                                // round-half-to-even: with a 7-day limit, a file 6.6 days old
                                // rounds to 7 and is removed, while 6.5 rounds to 6 and stays.
                                double LastUpTimeMszLimitInDays = Math.Round(lastUpdatedTimeMszLimit.TotalDays);
                                if (LastUpTimeMszLimitInDays >= scanNotifierMszLimit)
                                {
                                    sfDateTimelst.Add(scannedFile);
                                }
                            }
                            // Removal happens after the scan so the list is not changed while it
                            // is being indexed.
                            foreach (ScannedFile sf in sfDateTimelst)
                            {
                                scannedFilelst.Remove(sf);
                            }
                            // The pruned list is saved first, then saved again once the new entry
                            // has been appended.
                            XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strScanfileXmlPath);
                            scanUser.LastUpdatedOn = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss");
                            ScannedFile scannedFile1 = new ScannedFile();
                            scannedFile1.Name = strProcessedScanFile;
                            scannedFile1.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                            scanUser.Files.Items.Add(scannedFile1);
                            XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strScanfileXmlPath);
                        }
                    }
                    else
                    {
                        // First scan for this account: a user node is created with the file as its
                        // only entry, and no age check applies.
                        ScanUser user = new ScanUser();
                        user.Name = currentUserName;
                        user.LastUpdatedOn = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss");
                        ScannedFile scannedFile = new ScannedFile();
                        scannedFile.Name = strProcessedScanFile;
                        scannedFile.DateandTime = System.IO.File.GetCreationTime(strProcessedScanFile).ToString("M/dd/yyyy HH:mm:ss");
                        user.Files.Items.Add(scannedFile);
                        scanUsers.Items.Add(user);
                        XmlHelper.SerializeToFileWithIPSyncObj(nstScanfileDetails, strScanfileXmlPath);
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "UpdateScanDetailsXmlFile()");
            }
            return result;
        }
        /// <summary>
        /// Runs the configured flow operations on the scanned file and shows the notification.
        /// </summary>
        /// <param name="lpvThreadParam"></param>
        /// <param name="bTemporaryFolder"></param>
        /// <param name="appMainForm"></param>
        /// <returns></returns>
        private bool ExecuteOperations(ThreadParam lpvThreadParam, bool bTemporaryFolder, Form appMainForm)
        {
            // Runs the enabled steps in a fixed order on the worker thread, passing the current
            // path from step to step. bTemporaryFolder means the file sits in the staging folder
            // because rename or enhancement is enabled; then the move to the target comes last,
            // otherwise first. Returns false for a null parameter, a failed staged rename check or
            // an exception, and true otherwise.
            bool retVal = false;

            if (lpvThreadParam == null)
            {
                return retVal;
            }

            ThreadParam lpThreadParam = null;
            bool isPDFEncrypted = false;
            bool doNotify = true;

            try
            {
                bool bProcessRetVal = false;
                lpThreadParam = lpvThreadParam;
                // strScannedImageFileName is the current path and is reassigned after each step
                // that relocates or renames the file.
                string strScannedImageFileName = lpThreadParam.strScannedFile;
                string strFile = strScannedImageFileName;
                var strFileExt = Path.GetExtension(strScannedImageFileName);
                // An encrypted PDF is treated as not staged, so the direct move branch below
                // handles it and the later staged move and CPO upload skip it; the extension
                // comparison is case-sensitive, so .PDF files are not checked.
                if (strFileExt.Equals(".pdf"))
                {
                    isPDFEncrypted = IsEncryptedPDF(strScannedImageFileName);
                    if (isPDFEncrypted)
                    {
                        bTemporaryFolder = false;
                    }
                }
                
                // Direct path: the file is moved with the path-length check, the resulting target
                // path becomes the current file, and it is recorded in both history files.
                if (!lpThreadParam._bMoveToCPOFolder && bTemporaryFolder == false)
                {
                    string targetFolderFile = string.Empty;
                    bProcessRetVal = ProcessMoveToFolder(lpThreadParam, strScannedImageFileName, lpThreadParam.strJobFile, out targetFolderFile, true);
                    strScannedImageFileName = targetFolderFile;
                    //store the file in a variable which will be used in message box then clear it
                    _strProcessedScanFile = targetFolderFile;
                    UpdateScanDetailsXmlFile(_strProcessedScanFile);
                    UpdateDefProfileScanDetailsXmlFile(_strProcessedScanFile, lpThreadParam.strProfileName);
                }
                else if (lpThreadParam._bMoveToCPOFolder && bTemporaryFolder == false)
                {
                    // CPO upload takes the place of the local move when enabled; the current path
                    // is not changed by it.
                    MoveToCPOFolder MTCPO = new MoveToCPOFolder(lpThreadParam._MoveToCPOFolder.strUserName,
                    lpThreadParam._MoveToCPOFolder.strPassWord, lpThreadParam._MoveToCPOFolder.strMainUID,
                    lpThreadParam._MoveToCPOFolder.bKeepCopy);

                    MTCPO.Execute(strScannedImageFileName);
                }

                if (lpThreadParam._bRenameFiles)
                {
                    string strOrigFileName = Path.GetFileName(strScannedImageFileName);
                    string strNewFileFullPath;
                    bProcessRetVal = ProcessRenameFile(lpThreadParam, strScannedImageFileName, out strNewFileFullPath);
                    strScannedImageFileName = strNewFileFullPath;
                    // In staged mode the renamed file is checked against the final destination and
                    // renamed again if a same-named file is there; a false result ends the whole
                    // operation before any move.
                    if (bTemporaryFolder)
                    {
                        string strRenameTempFile;
                        bool bProcessTempVal = ProcessRenameTempFile(lpThreadParam, strScannedImageFileName, lpThreadParam._bMoveToFolder, out strRenameTempFile);
                        if (!bProcessTempVal)
                        {
                            return false;
                        }
                        if (strRenameTempFile.Length != 0)
                        {
                            strScannedImageFileName = strRenameTempFile;
                        }
                    }
                    // For an XML job file the renamed path is kept in _strFile, and unless
                    // metadata deletion is on its own filename element is updated from the name
                    // taken before renaming.
                    if (Path.GetExtension(strScannedImageFileName).Equals(".xml"))
                    {
                        _strFile = strScannedImageFileName;
                    }
                    if (!lpThreadParam._EnhImage.bDeleteMetaData && 
                        Path.GetExtension(strScannedImageFileName).Equals(".xml"))
                    {
                        UpdateJobFile(_strFile, strOrigFileName, strScannedImageFileName);
                    }
                    // In the direct path the rename result is recorded as the processed file;
                    // staged runs record the file after their final move instead.
                    if (!lpThreadParam._bMoveToCPOFolder && bTemporaryFolder == false)
                    {
                        //store the file in a variable which will be used in message box then clear it
                        _strProcessedScanFile = strNewFileFullPath;
                        UpdateScanDetailsXmlFile(_strProcessedScanFile);
                        UpdateDefProfileScanDetailsXmlFile(_strProcessedScanFile, lpThreadParam.strProfileName);
                    }
                }

                // tempScannedFileName starts as the current path and changes only when the
                // original image is delivered separately below or the final move relocates the
                // file.
                string tempScannedFileName = strScannedImageFileName;
                // The decision uses the extension of the file as received (strFileExt), not after
                // renaming; .xps is excluded, and only the listed image and PDF extensions,
                // compared case-insensitively, reach EnhanceImage.
                if (lpThreadParam._bEnhImage && (!strFileExt.Equals(".xps")))
                {
                    if (strFileExt.ToLower() == ".jpg" || strFileExt.ToLower() == ".jpeg" || strFileExt.ToLower() == ".tif"
                        || strFileExt.ToLower() == ".tiff" || strFileExt.ToLower() == ".pcx" || strFileExt.ToLower() == ".gif"
                        || strFileExt.ToLower() == ".dcx" || strFileExt.ToLower() == ".bmp" || strFileExt.ToLower() == ".png"
                        ||strFileExt.ToLower() == ".pdf")
                    { 
                        // The pre-enhancement path is saved; it is cleared when the current name
                        // still equals it, and otherwise, in staged mode, that saved original is
                        // delivered separately to the target folder or to the CPO server.
                        lpThreadParam.strOriginalImage = strScannedImageFileName;

                        EnhanceImage newObj = new EnhanceImage(lpThreadParam._EnhImage.bDeleteMetaData);
                        bProcessRetVal = newObj.Execute(strScannedImageFileName, lpThreadParam.strJobFile);

                        Invoke_EventMethod(bProcessRetVal, "Image", string.Empty, strScannedImageFileName);
                        if (strScannedImageFileName.Equals(lpThreadParam.strOriginalImage))
                        {
                            lpThreadParam.strOriginalImage = string.Empty;
                        }
                        else if (bTemporaryFolder)
                        {
                            if (!lpThreadParam._bMoveToCPOFolder)
                            {
                                string targetFolderFile;
                                bProcessRetVal = ProcessMoveToFolder(lpThreadParam, lpThreadParam.strOriginalImage, lpThreadParam.strJobFile, out targetFolderFile);
                                tempScannedFileName = targetFolderFile;
                                _strProcessedScanFile = targetFolderFile;
                            }
                            else if (lpThreadParam._bMoveToCPOFolder)
                            {
                                MoveToCPOFolder MTCPO = new MoveToCPOFolder(lpThreadParam._MoveToCPOFolder.strUserName,
                                lpThreadParam._MoveToCPOFolder.strPassWord, lpThreadParam._MoveToCPOFolder.strMainUID,
                                lpThreadParam._MoveToCPOFolder.bKeepCopy);

                                MTCPO.Execute(lpThreadParam.strOriginalImage);
                            }
                        }
                    }
                    else 
                    {
                        // Other extensions are reported as unsupported in both logs, and the flow
                        // continues with the next step.
                        EventLogger.WriteToEventLog("NSTLite.FlowExecution", DrataVo.Localization.Resources.FILE_TYPE_NOT_SUPPORTED_IMAGEENHANCE, EventLogEntryType.Error);
                        LogUtility.Logger.WriteLog(DrataVo.Localization.Resources.FILE_TYPE_NOT_SUPPORTED_IMAGEENHANCE, "ExecuteOperations()");
                    }
                }

                // Staged mode ends by moving the file from the staging folder to the target,
                // without the path-length pre-check, unless it is an encrypted PDF or CPO upload
                // is enabled.
                if (bTemporaryFolder)
                {
                    if (!isPDFEncrypted && !lpThreadParam._bMoveToCPOFolder)
                    {
                        string targetFolderFile;
                        bProcessRetVal = ProcessMoveToFolder(lpThreadParam, strScannedImageFileName, lpThreadParam.strJobFile, out targetFolderFile);
                        string strTargetFolderFile = targetFolderFile;
                        // The literal "\\\\" is two backslash characters, so a doubled separator
                        // such as out\\scan.pdf is collapsed to out\scan.pdf.
                        if (strTargetFolderFile.Contains("\\\\"))
                        {
                            strTargetFolderFile = strTargetFolderFile.Replace("\\\\", @"\");
                            targetFolderFile = strTargetFolderFile;
                        }
                        if (!strScannedImageFileName.Equals(tempScannedFileName))
                        {
                            tempScannedFileName = targetFolderFile;
                        }
                        strScannedImageFileName = targetFolderFile;
                        
                        // ProcessMoveToFolder has already written _strProcessedScanFile, so this
                        // fallback applies only when that value is empty.
                        if (_strProcessedScanFile.Length == 0)
                        {
                            _strProcessedScanFile = targetFolderFile;
                        }

                        UpdateScanDetailsXmlFile(_strProcessedScanFile);
                        UpdateDefProfileScanDetailsXmlFile(_strProcessedScanFile, lpThreadParam.strProfileName);

                    }
                }

                // The scan in its final place is optimised for fast web view
                if (lpThreadParam._bOptimizeWebView)
                {
                    // Runs on the final path without checking its extension.
                    new OptimizePDF().SaveAsLinearizedPDF(strScannedImageFileName);
                }

                // Releases Execute here, after the file is in its final place; everything below
                // runs while the caller has already continued.
                autoRTEventProcessScan.Set();

                //open outlook at the end of the execution so that the scanned file can be attached to it
                if (lpThreadParam._bSendEmail)
                {
                    // Outlook is opened on its own thread so the launch and notification steps do
                    // not wait for it; the lambda captures the final path.
                    Thread openOutlookThread = new Thread(delegate ()
                    {
                        OpenOutlookApplicationWithAttachment(strScannedImageFileName);
                    });
                    openOutlookThread.Start();
                }

                // In staged mode with CPO enabled the upload happens only now, after renaming and
                // enhancement, using the final staged path.
                if (bTemporaryFolder && !isPDFEncrypted && lpThreadParam._bMoveToCPOFolder)
                {
                    MoveToCPOFolder MTCPO = new MoveToCPOFolder(lpThreadParam._MoveToCPOFolder.strUserName,
                    lpThreadParam._MoveToCPOFolder.strPassWord, lpThreadParam._MoveToCPOFolder.strMainUID,
                    lpThreadParam._MoveToCPOFolder.bKeepCopy);

                    MTCPO.Execute(strScannedImageFileName);
                }

                if (lpThreadParam._bLaunchProgram)
                {
                    // Without move-to-folder the program receives the file name combined with the
                    // FTP root folder instead of the current path.
                    if (lpThreadParam._bMoveToFolder)
                    {
                        bProcessRetVal = ProcessLaunchApp(lpThreadParam, strScannedImageFileName, lpThreadParam.strJobFile, strScannedImageFileName);
                    }
                    else
                    {
                        string strFileName = Path.GetFileName(strScannedImageFileName);
                        string tempFolder = FileHelper.GetFTPRootPath("", "", true);
                        string strAppFileName = Path.Combine(tempFolder, strFileName);

                        bProcessRetVal = ProcessLaunchApp(lpThreadParam, strScannedImageFileName, lpThreadParam.strJobFile, strAppFileName);
                    }
                }

                // The pop-up notification stays on when NstConfig cannot be read, because doNotify
                // starts as true.
                var nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(_appVersion, NstconfigXmlFile, true), typeof(NstConfigEntry)) as NstConfigEntry;
                if (nstConfigEntry != null)
                {
                    doNotify = nstConfigEntry.nstConfig.ScanNotifier.ScanNotifyPopUpWindow;
                }
                // ShowScanJobNotification blocks this thread in a dispatcher loop until its window
                // closes; for CPO uploads a notice appears only when the local file no longer
                // exists.
                if (!lpThreadParam._bMoveToCPOFolder)
                {
                    if (doNotify)
                    {
                        ShowScanJobNotification();
                    }
                }
                else 
                {
                    if (!File.Exists(strScannedImageFileName))
                    {
                        ShowCPOUploadNotification();
                    }
                }

                LogUtility.Logger.WriteLog("******End of Scan job log******", "ExecuteOperations()");
            }
            catch (Exception exception)
            {
                LogUtility.Logger.WriteLog(exception.Message, "ExecuteOperations()");
                return false;
            }

            return true;
        }

        private void ShowScanJobNotification()
        {
            // Shows the window on this STA thread and runs Dispatcher.Run to process its messages;
            // the Closed handler runs on the same thread, so Dispatcher.CurrentDispatcher is this
            // loop's dispatcher, and shutting it down lets Dispatcher.Run return and the worker
            // finish.
            ScanJobNotificationWindow scanWind = new ScanJobNotificationWindow(true)
            {
                Topmost = true
            };

            scanWind.SetDestinationPath(_strProcessedScanFile);
            scanWind.SetMessageForDialog(String.Format(DrataVo.Localization.Resources.Received_Scan_Job, strScannerAddress));
            scanWind.Closed += (s, e) =>
            {
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            };
            scanWind.Show(); // The blocking window
            Dispatcher.Run();
        }

        private void ShowCPOUploadNotification()
        {
            // Same blocking pattern as ShowScanJobNotification, constructed with false and without
            // a destination path.
            ScanJobNotificationWindow scanWind = new ScanJobNotificationWindow(false)
            {
                Topmost = true
            };
            scanWind.SetMessageForDialog(String.Format(DrataVo.Localization.Resources.ScannedFile_UploadedTo_CPOServer, strScannerAddress));
            scanWind.Closed += (s, e) =>
            {
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            };
            scanWind.Show(); // The blocking window
            Dispatcher.Run();
        }

        /// <summary>
        /// Opens a new Outlook mail with the scan attached by value and its file name as subject
        /// and body, and shows it without blocking. It attaches to a running Outlook through
        /// GetActiveObject when an OUTLOOK process exists and creates one otherwise. Nothing
        /// happens when the Outlook ProgID is not registered; other failures are logged, and one
        /// specific COM HResult also shows a warning box.
        /// </summary>
        public void OpenOutlookApplicationWithAttachment(string ScannedImageFileName)
        {
            //This function is called when the send email flow is enabled
            if(IsOutlookInstalled())
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.Application app = null;

                    //Outlook is already open
                    if (System.Diagnostics.Process.GetProcessesByName("OUTLOOK").Length != 0)
                    {
                        // GetActiveObject looks up the instance registered as running; if the
                        // process exists but has not registered yet, this throws and the catch
                        // logs it.
                        app = System.Runtime.InteropServices.Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
                    }
                    else //Outlook is not open
                    {
                        app = new Microsoft.Office.Interop.Outlook.Application();
                    }

                    // CreateItem returns object, and olMailItem is the item type that yields a
                    // MailItem for this cast.
                    Microsoft.Office.Interop.Outlook.MailItem mailItem = (Microsoft.Office.Interop.Outlook.MailItem)(app.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem));

                    mailItem.HTMLBody = Path.GetFileName(ScannedImageFileName);
                    string displayName = Resources.AttachmentText;
                    int attachmentType = (int)Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue;
                    string attachmentPath = ScannedImageFileName;
                    // Type.Missing leaves the attachment position to Outlook's default.
                    mailItem.Attachments.Add(attachmentPath, attachmentType, System.Type.Missing, displayName);
                    mailItem.Subject = Path.GetFileName(ScannedImageFileName);
                    // Display(false) shows the mail window non-modally and returns at once instead
                    // of waiting for the user to close it.
                    mailItem.Display(false);
                    mailItem.GetInspector.Activate();
                    app = null;
                }
                catch (Exception ex)
                {
                    //comexception handle if attached file is open opening outlook throws exception
                    if (ex.HResult == -2147467259)
                    {
                        ShowOutlookWarning(ex);
                    }
                    LogUtility.Logger.WriteLog(ex.Message, "OpenOutlookApplicationWithAttachment()");
                }
            }
        }
        private void ShowOutlookWarning(Exception ex)
        {
            // Shows the exception message with its source as caption; called from the Outlook
            // thread, the box has no owner window.
            System.Windows.MessageBox.Show(@ex.Message, @ex.Source, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        //not checking the running instace or not
        public bool IsOutlookInstalled()
        {
            try
            {
                // GetTypeFromProgID returns null when the ProgID is not registered; this is the
                // only test made, and Outlook is not started here.
                Type type = System.Type.GetTypeFromProgID("Outlook.Application");

                if (type   == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsOutlookInstalled()");
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Returns _strProcessedScanFile, which ExecuteOperations sets before releasing Execute; it
        /// is null when no move or rename step has set it on this instance.
        /// </summary>
        public string GetProcessedScanFilePath()
        {
            return _strProcessedScanFile;
        }

        /// <summary>
        /// Worker-thread entry point: applies the XML-specific restrictions, stages the file in the
        /// temporary folder when rename or enhancement is enabled, and then runs ExecuteOperations.
        /// The finally block signals the event Execute waits on, whichever way the method is left.
        /// </summary>
        public void ProcessThreadScannedFile(ThreadParam lpvThreadParam, Form appMainForm)
        {
            if (lpvThreadParam == null)
            {
                return;
            }
            ThreadParam lpThreadParam = null;
            
            try
            {

                lpThreadParam = lpvThreadParam;

                if (lpThreadParam.strScannedFile.Length == 0)
                {
                    return;
                }

                string origFileName = lpThreadParam.strScannedFile;
                string strFileExt = Path.GetExtension(origFileName);

                // An .xml job file is not enhanced, e-mailed or passed to a program; with metadata
                // deletion also on, it is neither moved nor renamed.
                if (strFileExt.Equals(".xml"))
                {
                    lpThreadParam._bEnhImage = false;
                    lpThreadParam._bSendEmail = false;
                    lpThreadParam._bLaunchProgram = false;

                    if (lpThreadParam._EnhImage.bDeleteMetaData)
                    {
                        lpThreadParam._bMoveToFolder = false;
                        lpThreadParam._bRenameFiles = false;
                    }
                }

                bool bTmpFileOption = false;
                // Staging copies the file into the temporary folder when the caller asked to keep
                // a copy and moves it otherwise; File.Copy and File.Move both throw if a file of
                // that name is already there, which ends in the catch.
                if (lpThreadParam._bEnhImage || lpThreadParam._bRenameFiles)
                {
                    string RenameTmpFilePath = Path.Combine(lpThreadParam.strTemporaryPath, Path.GetFileName(origFileName));
                    
                    string strSourceFile = origFileName;

                    if (lpThreadParam._MoveToFolder.bKeepCopy)
                    {
                        // the original stays where it was received, so the working copy is moved on
                        File.Copy(strSourceFile, RenameTmpFilePath);
                        // Only _MoveToFolder.bKeepCopy is cleared; the separate
                        // _MoveToCPOFolder.bKeepCopy keeps the caller's value.
                        lpThreadParam._MoveToFolder.bKeepCopy = false;
                    }
                    else
                    {
                        File.Move(strSourceFile, RenameTmpFilePath);
                    }

                    origFileName = RenameTmpFilePath;
                    bTmpFileOption = true;
                }

                lpThreadParam.strScannedFile = origFileName;

                ExecuteOperations(lpThreadParam, bTmpFileOption, appMainForm);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProcessThreadScannedFile()");
                return;
            }
            finally
            {
                // Setting the event here as well as in ExecuteOperations ensures Execute is
                // released after early returns and exceptions too.
                autoRTEventProcessScan.Set();
            }
            return;
        }
    }
}
