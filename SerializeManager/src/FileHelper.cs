using System;
using System.IO;
using LogUtility;

namespace SerializeManager
{
    /// <summary>
    /// The data paths shared by every part, and the built-in FTP account.
    /// </summary>
    public static class FileHelper
    {
        const string AppFolder = "NST";
        const string FTPRootFolder = "FTPRoot";

        /// <summary>
        /// &lt;ApplicationData&gt;\NST[\version][\fileName]; createFolder makes the folder when it is missing.
        /// </summary>
        public static string GetNstAppDataPath(string version, string fileName, bool createFolder = true)
        {
            return GetNstAppDataPath(new string[] { version }, fileName, createFolder);
        }

        public static string GetNstAppDataPath(string[] subFolders, string fileName, bool createFolder = true)
        {
            return BuildPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolder, subFolders, fileName, createFolder);
        }

        public static string GetComposerAppDataPath(string version, string fileName)
        {
            return BuildPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Composer", new string[] { version }, fileName, true);
        }

        public static string GetNstLocalAppDataPath()
        {
            return BuildPath(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolder, new string[0], string.Empty, true);
        }

        public static string GetLocalRoamingAppDataPath(string subFolder)
        {
            return GetNstAppDataPath(subFolder, string.Empty, true);
        }

        /// <summary>
        /// The folder the FTP server stores received scans in: &lt;NST local data&gt;\FTPRoot[\version][\subFolder].
        /// </summary>
        public static string GetFTPRootPath(string version, string subFolder, bool createFolder)
        {
            return BuildPath(GetNstLocalAppDataPath(), FTPRootFolder, new string[] { version, subFolder }, string.Empty, createFolder);
        }

        /// <summary>
        /// The user name of the built-in FTP account that scanners log in with.
        /// </summary>
        public static string GetFTPUserName()
        {
            return "nstuser";
        }

        /// <summary>
        /// A new random password for the built-in FTP account (kept in NSTData.xml once made).
        /// </summary>
        public static string GetFTPPassword()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        public static void DeleteDirectoryContents(string path)
        {
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                if (!folder.Exists) return;
                foreach (FileInfo file in folder.GetFiles()) file.Delete();
                foreach (DirectoryInfo sub in folder.GetDirectories()) sub.Delete(true);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "DeleteDirectoryContents()");
            }
        }

        static string BuildPath(string root, string appFolder, string[] subFolders, string fileName, bool createFolder)
        {
            string folder = Path.Combine(root, appFolder);
            foreach (string sub in subFolders)
            {
                if (!string.IsNullOrEmpty(sub)) folder = Path.Combine(folder, sub);
            }
            if (createFolder)
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(ex.Message, "BuildPath()");
                }
            }
            return string.IsNullOrEmpty(fileName) ? folder : Path.Combine(folder, fileName);
        }
    }
}
