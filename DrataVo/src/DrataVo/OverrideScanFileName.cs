/*
 * Renames a scanned file inside its own folder, keeping its extension, to a name built from the
 * current time or from a fixed base name. RenameFile2 splits the target path and asks
 * GenerateNewFileName2Rename for a free path, then moves the file there. The generator tries the
 * plain name first, then numbered variants, until the clash check reports the name as free.
 * Failures are written through LogUtility instead of being thrown.
 */
using Sharp.Logger;
using System;
using System.Text.RegularExpressions;
using System.IO;


namespace DrataVo
{
    public class OverrideScanFileName
    {
        public bool _bUseDateFormat { get; set; }
        public bool _bUseCustomPrefix { get; set; }
        public string _strDateFormat { get; set; }
        public string _szFileNameBase { get; set; }

        public OverrideScanFileName(bool bUseDate, bool bUseCustomPrefix, string strDateFormat, string szFileNameBase)
        {
            _bUseDateFormat = bUseDate;
            _bUseCustomPrefix = bUseCustomPrefix;
            _strDateFormat = strDateFormat;
            _szFileNameBase = szFileNameBase;
        }

        /// <summary>
        /// Builds each candidate as directory plus name plus strFileExt and hands it back through
        /// strNewFullPathName. An empty extension list returns false with an empty path, so no move
        /// happens.
        /// </summary>
        private bool GenerateNewFileName2Rename(string strDirectory, string strFileExt, string strFileExtList, out string strNewFullPathName)
        {
            strNewFullPathName = "";

            try
            {
                if (strFileExtList.Length == 0)
                    return false;

                // Entries may be separated by ';', ',' or '.', so ".tif;.pdf" splits into empty
                // entries alongside "tif" and "pdf". The array and its count both go to the clash
                // check.
                char[] seperators = { ';', ',', '.' };
                string[] extensions = null;
                int length = 0;
                extensions = strFileExtList.Split(seperators);
                length = extensions.Length;
                if (length == 0)
                    return false;
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }
                string newFullPathName = strDirectory;
                string strNewFileName = "";
                if (_bUseDateFormat)
                {
                    string currentDateTime = DateTime.Now.ToString(_strDateFormat);
                    // Characters not allowed in Windows file names are stripped, so a format like
                    // HH:mm:ss yields six digits in a row.
                    currentDateTime = Regex.Replace(currentDateTime, @"[\"":*\\?<>|/]", "");
                    newFullPathName = Path.Combine(newFullPathName, currentDateTime) + strFileExt;
                    strNewFileName = currentDateTime;
                }
                else
                {
                    strNewFileName = _szFileNameBase;
                    newFullPathName = Path.Combine(newFullPathName, _szFileNameBase) + strFileExt;
                }

                bool fileExist = false;
                fileExist = SharpFlowLgcy.IsFilesExist(newFullPathName, extensions, length);

                if (fileExist == false)
                {
                    strNewFullPathName = newFullPathName;
                    return true;
                }

                // Numbering starts at 2. With base name Scan and extension .pdf, a clash on
                // Scan.pdf tries Scan(2).pdf, then Scan(3).pdf, until one is free.
                int fCount = 2;

                while (fileExist == true)
                {
                    string szNewFile = strNewFileName;
                    string strCount = Convert.ToString(fCount);
                    szNewFile = szNewFile + "(" + strCount + ")";
                    newFullPathName = Path.Combine(strDirectory, szNewFile) + strFileExt;
                    fileExist = SharpFlowLgcy.IsFilesExist(newFullPathName, extensions, length);
                    if (fileExist == false)
                    {
                        strNewFullPathName = newFullPathName;
                    }
                    fCount++;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GenerateNewFileName2()");
            }

            // True is returned on every path past the empty-list check, including after a logged
            // exception.
            return true;
        }


        public bool RenameFile2(string strFileTarget, string strExtList, out string strNewFile)
        {
            string strFileExt = Path.GetExtension(strFileTarget);
            string strDirectory = Path.GetDirectoryName(strFileTarget);
            strNewFile = "";

            try
            {
                string strNewFullPathName = string.Empty;
                // The move runs only when a path was produced. strNewFile receives that path
                // either way, and a failed move is logged and returns false.
                if (GenerateNewFileName2Rename(strDirectory, strFileExt, strExtList, out strNewFullPathName))
                {
                    File.Move(strFileTarget, strNewFullPathName);
                }
                strNewFile = strNewFullPathName;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "RenameFile2()");
                return false;
            }

            return true;
        }

    }
}
