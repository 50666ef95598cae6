/*
 * Answers FTP login and setup questions from the service section of NSTData.xml: an account's name
 * or password, whether anonymous login is on, and the FTP root folder from FileHelper. Every
 * lookup rereads and deserializes the file through GetService, so no state is kept between calls.
 */
using System;
using System.Linq;
using SerializeManager;

namespace FTPServer.EVTEDORBusinessLogic
{
    /// <summary>
    /// The FTP accounts, the anonymous setting and the FTP root folder, from NSTData.xml and FileHelper.
    /// </summary>
    public class EVTEDORUtility
    {
        private const string NSTVERSION = "2.0.10";

        public string GetUserNameFromNSDataXMLFile(string loginName)
        {
            User user = GetUser(loginName);
            // Returns the stored spelling of the name, so a login of "ADMIN" that matches an
            // account "admin" yields "admin".
            return user == null ? null : user.Name;
        }

        public string GetPasswordFromNSDataXMLFile(string userName)
        {
            User user = GetUser(userName);
            return user == null ? null : user.Password;
        }

        public string GetFTPRootFolderPathFromSettingsXMLFile()
        {
            return FileHelper.GetFTPRootPath("", "", true);
        }

        public bool isAnonymousUserAllowed()
        {
            Service service = GetService();
            return service != null && service.AllowAnonymousFTP;
        }

        private User GetUser(string userName)
        {
            Service service = GetService();
            // A missing file, a service with no user list or a null name all give null instead of
            // an exception.
            if (service == null || service.Users == null || userName == null)
            {
                return null;
            }
            // Names are compared ignoring case, and when names repeat, the first one in file order
            // wins.
            return service.Users.Items.FirstOrDefault(item => string.Equals(item.Name, userName, StringComparison.OrdinalIgnoreCase));
        }

        private Service GetService()
        {
            string nstAppDataPath = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
            NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstAppDataPath, typeof(NSTData)) as NSTData;
            return nstData == null ? null : nstData.Service;
        }
    }
}
