/*
 * Execute resolves the target folder, creating it when absent, and builds the first-choice
 * destination from the scanned file's name. If that path is the source file itself, the transfer
 * is skipped; otherwise GenerateNewFileName2 supplies the path to copy or move to. Metadata
 * deletion for the job file follows. Any exception is logged and turns the result into false.
 */
using System;
using System.IO;
using SerializeManager;

namespace DrataVo
{
    /// <summary>
    /// Moves (or, keeping the original, copies) a scanned file into the flow's target folder. An
    /// empty target means the FTP root. A name already taken there gets the next free name.
    /// </summary>
    public class MoveToFolder
    {
        private const string ScanFileExtList = "pdf;tif;tiff;jpg;jpeg;xps;xml;xlsx;pptx;docx;rtf;txt;vcf;csv";

        string _strTargetPath;
        bool _bKeepCopy;

        /// <summary>
        /// Stays empty unless the path from the generator differs from the first-choice
        /// destination.
        /// </summary>
        public string _strNewFileName { get; set; }
        /// <summary>
        /// Set on every run that reaches it, even when no transfer happens.
        /// </summary>
        public string _strDestFileName { get; set; }

        public MoveToFolder(string strTargetPath, bool bKeepCopy)
        {
            _strTargetPath = strTargetPath;
            _bKeepCopy = bKeepCopy;
            _strNewFileName = string.Empty;
            _strDestFileName = string.Empty;
        }

        public bool Execute(bool bDeleteMetadata, string strScannedFile, string strJobFile)
        {
            try
            {
                string strTarget = string.IsNullOrEmpty(_strTargetPath) ? FileHelper.GetFTPRootPath("", "", true) : _strTargetPath;
                if (!Directory.Exists(strTarget))
                {
                    Directory.CreateDirectory(strTarget);
                }
                _strDestFileName = Path.Combine(strTarget, Path.GetFileName(strScannedFile));

                // Full paths compared without case let relative and differently cased spellings of
                // one file match, so a file already in the target is left in place.
                if (!string.Equals(Path.GetFullPath(_strDestFileName), Path.GetFullPath(strScannedFile), StringComparison.OrdinalIgnoreCase))
                {
                    string strNewFullPath, strNewName;
                    // A false result returns before any copy, move or metadata deletion.
                    if (!SharpFlowLgcy.GenerateNewFileName2(_strDestFileName, ScanFileExtList, out strNewFullPath, out strNewName))
                    {
                        return false;
                    }
                    if (!strNewFullPath.Equals(_strDestFileName))
                    {
                        _strNewFileName = strNewFullPath;
                    }
                    if (_bKeepCopy)
                    {
                        // File.Copy without overwrite throws if the path already exists; the catch
                        // below logs that and returns false.
                        File.Copy(strScannedFile, strNewFullPath);
                    }
                    else
                    {
                        File.Move(strScannedFile, strNewFullPath);
                    }
                }

                // This also runs when the transfer was skipped.
                if (bDeleteMetadata && !string.IsNullOrEmpty(strJobFile))
                {
                    new UpdateMetaData().DeleteMetadata(strJobFile);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Execute()");
                return false;
            }
            return true;
        }
    }
}
