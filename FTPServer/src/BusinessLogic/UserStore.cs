using System;

namespace FTPServer.BusinessLogic
{
    /// <summary>
    /// Validates FTP user credentials against the stored settings.
    /// </summary>
    public static class UserStore
    {
        /// <summary>
        /// Initializes the <see cref="UserStore"/> class.
        /// </summary>
        static UserStore()
        {

        }

        /// <summary>
        /// Validates the specified username and password.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>The created <see cref="User"/> object. <see langword="null"/> in case the
        /// validation failed.</returns>
        public static User Validate(string username, string password)
        {

            EVTEDORBusinessLogic.EVTEDORUtility evteDorUtility_Obj = new EVTEDORBusinessLogic.EVTEDORUtility();
            string XMLUserName = evteDorUtility_Obj.GetUserNameFromNSDataXMLFile(username);
            string XMLPwd = evteDorUtility_Obj.GetPasswordFromNSDataXMLFile(XMLUserName);

            string strfolderName = evteDorUtility_Obj.GetFTPRootFolderPathFromSettingsXMLFile();
            User user = new User();
            if (username.ToLower() == "anonymous")
            {
                if (evteDorUtility_Obj.isAnonymousUserAllowed())
                {
                    user.Username = username;
                    user.Password = password;
                    user.HomeDir = strfolderName;
                }
                else
                {
                    user = null;
                }
            }
            else
            {
                if (IsEqual(XMLUserName, username) && IsEqual(XMLPwd, password))
                {
                    user.Username = username;
                    user.Password = password;
                    user.HomeDir = strfolderName;
                }
                else
                {
                    user = null;
                }
            }

            LogUtility.Logger.WriteLog("UserStore.cs", "UserStore - Validate");
            return user;
        }

        /// <summary>
        /// Determines whether [is equal] [UserName, password, folderPath].
        /// </summary>
        /// <param name="XMLString">The XML string.</param>
        /// <param name="MFPString">The MFP string.</param>
        /// <returns>
        ///   <c>true</c> if [is equal] [UserName, password, folderPath]; otherwise, <c>false</c>.
        /// </returns>
        private static Boolean IsEqual(string XMLString, string MFPString)
        {
            Boolean bIsEqual = false;
            try
            {
                bIsEqual = CompareEachChar(XMLString, MFPString);//Compare actual strings
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UserStore.cs - IsEqual");
                bIsEqual = false;
            }
            return bIsEqual;
        }

        //To compare exact string not just case insensitive
        private static Boolean CompareEachChar(string compare1, string compare2)
        {
            if (compare1.Length > 0 && compare2.Length > 0)
            {
                for (int i = 0; i < compare1.Length; i++)
                {
                    if (i >= compare2.Length)
                    {
                        return false;
                    }
                    else
                    {
                        if (compare1[i] != compare2[i])
                        {
                            return false;
                        }
                    }
                }
                return compare1.Length == compare2.Length;
            }
            else
            {
                return false;
            }
        }
    }
}
