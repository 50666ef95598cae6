// Stands in for the cloud upload worker (MoveToCPOFolder) of the flow: instead of the cloud
// service it puts the scan into a local folder per account, <local NST data>\CPOUpload\<user>.
using System;
using System.IO;
using SerializeManager;

namespace DrataVo
{
    public class MoveToCPOFolder
    {
        string _strUserName;
        string _strPassword;
        string _strMainUID;
        bool _bKeepCopy;

        public MoveToCPOFolder(string strUserName, string strPassword, string strMainUID, bool bKeepCopy)
        {
            _strUserName = strUserName;
            _strPassword = strPassword;
            _strMainUID = strMainUID;
            _bKeepCopy = bKeepCopy;
        }

        public bool Execute(string strScannedFile)
        {
            try
            {
                string strFolder = Path.Combine(FileHelper.GetNstLocalAppDataPath(), "CPOUpload", _strUserName ?? string.Empty);
                Directory.CreateDirectory(strFolder);
                string strDest = Path.Combine(strFolder, Path.GetFileName(strScannedFile));
                File.Copy(strScannedFile, strDest, true);
                if (!_bKeepCopy)
                {
                    File.Delete(strScannedFile);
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
