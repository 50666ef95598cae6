/*
 * Backs the folder-monitoring options panel: the browse button fills the path box from a folder
 * picker, OK runs the typed path through validation and raises an event carrying the outcome, and
 * Cancel raises a separate event. Validation normalizes the text, turning forward slashes into
 * backslashes and adding a missing backslash after a drive colon. It rejects empty or malformed
 * input with a message, then checks that the folder exists; for UNC paths it first tries
 * authentication with the public username and password fields. The result is a tuple of a success
 * flag plus a user name and password, which are non-empty only when UNC authentication succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using NetworkScannerToolNew.Common;
using NetworkScannerToolNew.Localization;


namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for FolderMonitorOptions.xaml
    /// </summary>
    public partial class FolderMonitorOptions : System.Windows.Controls.UserControl
    {
        #region Event Declarations

        /// <summary>
        /// Raised after an OK click with the validation tuple, whether its first item is true or
        /// false.
        /// </summary>
        public event FolderMonitoringOptionsOKSelectedEvent FolderBrowseMonitoringOKSelected;
        /// <summary>
        /// Raised by the Cancel button, with the button itself as the argument.
        /// </summary>
        public event FolderMonitoringOptionsCancelSelectedEvent FolderBrowseMonitoringCancelSelected;

        #endregion

        #region Public Variables

        /// <summary>
        /// Set by the host before OK is pressed and used only for UNC paths; validation never
        /// overwrites them, and the credentials that passed come back in the OK event's tuple
        /// instead.
        /// </summary>
        public string username = string.Empty;
        public string password = string.Empty;

        #endregion
        #region Constructor
        public FolderMonitorOptions()
        {
            InitializeComponent();
        }
        #endregion
        #region Events

        /// <summary>
        ///Method executes when user Clicks on Browse Button in Monitor Folder User Control
        /// </summary>
        /// <param name="sender">Instance Reference</param>
        /// <param name="e">Routed Event Args</param>
        private void FolderMonitoringBrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms dialog seeded with the current text so the picker opens at the
            // existing choice; the box changes only when the user confirms with OK.
            var selectedFolderPath = new FolderBrowserDialog();
            selectedFolderPath.SelectedPath = MonitorFolderTxtBox.Text;
            if (DialogResult.OK == selectedFolderPath.ShowDialog())
            {
                MonitorFolderTxtBox.Text = selectedFolderPath.SelectedPath;
            }
            selectedFolderPath.Dispose();
        }

        /// <summary>
        /// On Click Event of Ok button in MonitoredFolder User Control
        /// </summary>
        /// <param name="sender">Event registererd handler</param>
        /// <param name="e">Event Arguments</param>
        private async void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation shows its own messages, so this handler only forwards the tuple; an
                // exception from validation or from raising the event ends in the empty catch and
                // nothing is raised.
                var returnResult = await ValidateMonitorTargetPath(this.MonitorFolderTxtBox.Text, username, password);

                FolderBrowseMonitoringOKSelected(returnResult);  //Raising event for OK button click in Monitor Folder User Control.
              
            }           
            catch (Exception) { }
        }

        /// <summary>
        /// Method validates the Monitor Target path and returns true or returns false for Invalid Path.
        /// </summary>
        /// <param name="targetPath">Target Path</param>
        /// <param name="user">User Name</param>
        /// <param name="pass">Password</param>
        /// <returns>True or False for Valid and Invalid Path.</returns>
        internal async Task<Tuple<bool, string, string>> ValidateMonitorTargetPath(string targetPath, string user, string pass)
        {
            // The failure result of false with an empty user and password, also returned when the
            // text is blank.
            var returnResult = new Tuple<bool, string, string>(false, string.Empty, string.Empty);
            try
            {                
                var folderValidationIF = new NSTFolderValidation();
                string validUser = string.Empty, validPass = string.Empty;

                string strTargetPath = string.Empty;

                if (string.IsNullOrEmpty(targetPath.Trim()))
                {
                    MessageWindow.Show(Localization.Resources.SendToFolderPathEmpty, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None, false);                    
                    return returnResult;
                }

                // Keeps the text as typed when it uses "//" so an error message can show the
                // user's own form rather than the slash-rewritten one.
                if (targetPath.Contains(@"//"))
                {
                    strTargetPath = targetPath;
                }
                targetPath = targetPath.Replace(@"/", @"\");

                // Example: "C:data/logs" becomes "C:data\logs"; it has no ":\", so a backslash
                // goes in after the first colon, giving "C:\data\logs".
                var colonIndex = targetPath.IndexOf(@":");
                if (-1 == targetPath.IndexOf((@":\")) && -1 != colonIndex)
                {
                    //add backslash after colon
                    targetPath = targetPath.Insert(colonIndex + 1, @"\");
                }


                // Runs after normalization, so the converted slashes and any inserted backslash
                // are judged rather than the raw input.
                if (!folderValidationIF.ValidateFolderPathForInvalidChars(targetPath))
                {
                    MessageWindow.Show(Localization.Resources.SendToFolderInvalidCharsExists, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None, false);
                    MonitorFolderTxtBox.Focus();
                    return new Tuple<bool, string, string>(false, string.Empty, string.Empty);
                }

                // After normalization any text with a colon contains ":\", so this branch takes
                // text with no colon and no "\\" anywhere, such as "logs\today".
                if (-1 == targetPath.IndexOf((@":\")) && -1 == targetPath.IndexOf((@"\\")))
                {
                    var strFileDirectory = string.Empty;
                    var strFileExt = string.Empty;

                    if (-1 != targetPath.IndexOf((@"\")))
                    {
                        //It is File Path
                        strFileDirectory = Path.GetDirectoryName(targetPath); //Note: it will return drive letter for drive case
                        strFileExt = Path.GetExtension(targetPath);
                    }
                    if (string.IsNullOrEmpty(strFileDirectory) || (0 != strFileExt.Length) || (targetPath.Contains(@"\\")))
                    {
                        // Shows the original "//" text when one was kept, otherwise the normalized
                        // path.
                        if (!string.IsNullOrEmpty(strTargetPath))
                        {
                            MessageWindow.Show(string.Format(Localization.Resources.MonitorFolderPathInvalid, strTargetPath), Localization.Resources.InvalidFolderTitle, MessageWindowButton.OK, MessageWindowImage.None, false);
                        }
                        else
                        {
                            MessageWindow.Show(string.Format(Localization.Resources.MonitorFolderPathInvalid, targetPath), Localization.Resources.InvalidFolderTitle, MessageWindowButton.OK, MessageWindowImage.None, false);
                        }                        
                        MonitorFolderTxtBox.Focus();
                        return new Tuple<bool, string, string>(false, string.Empty, string.Empty);
                    }
                    else
                    {
                        //Relative path corrected as full path
                        var currentDirectoryPath = Directory.GetCurrentDirectory();
                        if (!string.IsNullOrEmpty(currentDirectoryPath))
                        {
                            targetPath = targetPath.Insert(0, @"\");
                            targetPath = targetPath.Insert(0, currentDirectoryPath);
                        }
                    }

                }

                var folderValidator = new NSTFolderValidation();

                // For a share, authentication and read access are tried first with the given
                // credentials; on success the credentials that worked are returned in the tuple.
                if (folderValidator.IsUNCPath(targetPath))
                {
                    var loggedOnUserInstance = new LoggedOnUser();

                    returnResult = await loggedOnUserInstance.GetAuthenticationAndCheckReadPermissions(targetPath, user, pass);
                    validUser = returnResult.Item2;
                    validPass = returnResult.Item3;
                    if (returnResult.Item1)
                    {
                        return new Tuple<bool, string, string>(returnResult.Item1, validUser, validPass);
                    }

                    // Reached only when the credential check fails, so existence alone decides and
                    // the user and password come back empty even when this is true.
                    bool monitorFolderLocationExistsUNC = await folderValidationIF.ValidateMonitoringFolder(targetPath);
                    
                    return new Tuple<bool, string, string>(monitorFolderLocationExistsUNC, String.Empty, String.Empty);
                }
                else
                {
                    // Not a UNC path
                    bool monitorFolderLocationExists = await folderValidationIF.ValidateMonitoringFolder(targetPath);                   
                    // Local paths never carry credentials; this result falls through to the final
                    // return.
                    returnResult = new Tuple<bool, string, string>(monitorFolderLocationExists, String.Empty, String.Empty);
                }
            }
            catch (Exception)
            {
                // Any failure, including one from the helper classes, becomes a plain false result
                // with no message shown.
                returnResult = new Tuple<bool, string, string>(false, string.Empty, string.Empty);
            }

            return returnResult;      
        }

        /// <summary>
        /// Method Executed When Cancel Button is Clicked
        /// </summary>
        /// <param name="sender">Instance Reference</param>
        /// <param name="e">Event Args</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Validation does not run, and the typed path is left as it is.
            FolderBrowseMonitoringCancelSelected(sender); //Raising event for Cancel button click in Monitor Folder User Control.   
        }
        #endregion
    }
}
