/*
 * Drives a WPF panel for defining a scan profile: check boxes enable or dim their follow-up
 * controls, and every real action is handed to the host by raising an event rather than done here.
 * Each option's Checked/Unchecked pair switches its details button on or off and raises a matching
 * event, while the details, OK and Cancel buttons raise their own selection events. The cloud and
 * local-folder destination boxes stay mutually exclusive: each one unchecks the other, which runs
 * the other's Unchecked handler. Choosing the cloud destination opens credential entry and holds
 * OK disabled. The profile name box blocks forbidden characters as they are typed and strips any
 * that arrive by other means after each text change.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using NetworkScannerToolNew.Localization;
using System.Windows;
using System.Security.Cryptography;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Input;
using System.Windows.Interop;


namespace NetworkScannerToolNew
{
    #region Structure

    /// <summary>
    /// Value type pairing a profile name with a status flag; being a struct, it is copied on every
    /// assignment.
    /// </summary>
    public struct SetAsDefaultProfile
    {
        public string ProfileName { get; set; }
        public bool profileStatus { get; set; }
    }

    #endregion Structure

    /// <summary>
    /// Interaction logic for AddNewProfileControl.xaml
    /// </summary>
    public partial class AddNewProfileControl : UserControl
    {
        /// <summary>
        /// Cleared whenever the local-folder destination is chosen, so no value set while the cloud
        /// destination was active survives that switch.
        /// </summary>
        public string MainUID = string.Empty;

        /// <summary>
        /// Together with CPOPassword, copied into the credential boxes when the cloud destination
        /// is checked while the remember-credentials box is already checked; both start empty, so
        /// the boxes come up blank until something assigns them.
        /// </summary>
        public string CPOUserName = string.Empty;

        public string CPOPassword = string.Empty;

        /// <summary>
        /// Static, so one value is shared by every instance of this control.
        /// </summary>
        public static string CPOToken = string.Empty;

        private const string xApiKeySDAccount1 = "YOUR_API_KEY_1";

        private const string xApiKeySDAccount2 = "YOUR_API_KEY_2";


        /// <summary>
        /// add new profile control constructor
        /// </summary>
        public AddNewProfileControl()
        {


            // Builds the XAML tree and connects the named fields; a handler that fires before this
            // finishes can see null controls, which is why the folder handlers test for null.
            InitializeComponent();
        }

        #region ImageProcessing
        public event ImageProcessingSelectedEvent ImageProcessingSelected;

        private void BtnImgProcessingDetails_Click(object sender, RoutedEventArgs e)
        {
            // Like every event raised in this control, it is invoked without a null check, so the
            // host must subscribe before the user can act, or a NullReferenceException leaves the
            // handler.
            ImageProcessingSelected(sender);
        }


        public event ImageProcessingCheckedEvent ImageProcessingCheckedEvent;
        private void ImgProcessingChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Opacity 1 and 0.5 are the enabled and dimmed looks used for every button here; text
            // labels dim further to 0.2.
            BtnImgProcessingDetails.IsEnabled = true;
            BtnImgProcessingDetails.Opacity = 1;

            ImageProcessingCheckedEvent(sender);
        }

        public event ImageProcessingUnCheckedEvent ImageProcessingUnCheckedEvent;
        private void ImgProcessingChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            BtnImgProcessingDetails.IsEnabled = false;
            BtnImgProcessingDetails.Opacity = 0.5;

            ImageProcessingUnCheckedEvent(sender);
        }
        #endregion

        #region OCR
        public event OCRPropertiesSelectedEvent OCRPropertiesSelected;

        private void ConvertByOCRChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Any exception in this block, including one thrown by a host handler of
            // OCRPropertiesCheckedEvent, is logged and swallowed, and the box stays checked
            // because nothing reverts it.
            try
            {
                Window mainWindow = Window.GetWindow(this);
                WindowInteropHelper wndHelper = new WindowInteropHelper(mainWindow);
                IntPtr mainWindowPtr = wndHelper.Handle;

                ConvertByOCRChkBox.IsChecked = true;
                if (ConvertByOCRChkBox.IsChecked == true)
                {
                    BtnConvertByOCRDetails.IsEnabled = true;
                    BtnConvertByOCRDetails.Opacity = 1;

                    OCRPropertiesCheckedEvent(sender);
                }
            }
            catch (DllNotFoundException ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ConvertByOCRChkBox_Checked()-Dll not found exception.");
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ConvertByOCRChkBox_Checked()");
            }
        }
        public event OCRPropertiesCheckedEvent OCRPropertiesCheckedEvent;

        private void ConvertByOCRChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unlike the Checked handler, nothing is caught here, so an exception from a host
            // handler propagates to WPF.
            BtnConvertByOCRDetails.IsEnabled = false;
            BtnConvertByOCRDetails.Opacity = 0.5;

            OCRPropertiesUnCheckedEvent(sender);
        }

        public event OCRPropertiesUnCheckedEvent OCRPropertiesUnCheckedEvent;

        private void BtnConvertByOCRDetails_Click(object sender, RoutedEventArgs e)
        {
            OCRPropertiesSelected(sender);
        }
        #endregion

        #region LaunchApp
        public event LaunchProgramSelectedEvent LaunchProgramSelected;


        private void LaunchPgmChkBox_Checked(object sender, RoutedEventArgs e)
        {
            LaunchPgmBtn.IsEnabled = true;
            LaunchPgmBtn.Opacity = 1;

            LaunchProgramCheckedEvent(sender);
        }

        public event LaunchProgramChecked LaunchProgramCheckedEvent;

        private void LaunchPgmChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            LaunchPgmBtn.IsEnabled = false;
            LaunchPgmBtn.Opacity = 0.5;

            LaunchProgramUnCheckedEvent(sender);
        }

        public event LaunchProgramUnChecked LaunchProgramUnCheckedEvent;
        #endregion

        #region Override Scanner FilenName
        public event OverrideScannerFileNameSelectedEvent OverrideScannerFileNameSelected;


        private void OverrideScannerChkBox_Checked(object sender, RoutedEventArgs e)
        {
            OverrideScannerBtn.IsEnabled = true;
            OverrideScannerBtn.Opacity = 1;

            OverrideScannerCheckedEvent(sender);
        }

        public event OverrideScannerCheckedEvent OverrideScannerCheckedEvent;

        private void OverrideScannerChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OverrideScannerBtn.IsEnabled = false;
            OverrideScannerBtn.Opacity = 0.5;

            OverrideScannerUnCheckedEvent(sender);
        }

        public event OverrideScannerUnCheckedEvent OverrideScannerUnCheckedEvent;

        void MoveToCPOChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Setting the folder box to false runs its Unchecked handler, which dims its button
            // and raises SendToFolderUnCheckedEvent, so only one destination is ever active.
            MoveToCPOChkBox.IsChecked = true;
            MoveFileToFolderChkBox.IsChecked = false;
            CPOUserNameTxtBlk.IsEnabled = true;
            CPOUserNameTxtBlk.Opacity = 1;

            CPOUserNameTxtBox.IsEnabled = true;
            CPOUserNameTxtBox.Opacity = 1;

            CPOPasswordTxtBlk.IsEnabled = true;
            CPOPasswordTxtBlk.Opacity = 1;

            CPOPasswordBox.IsEnabled = true;
            CPOPasswordBox.Opacity = 1;

            // Saved credentials are restored only when the remember box is already checked;
            // otherwise the boxes keep whatever they hold, which the Unchecked handler last
            // cleared.
            if (CPORememberCredentialsChkBox.IsChecked == true)
            {
                CPOUserNameTxtBox.Text = CPOUserName;
                CPOPasswordBox.Password = CPOPassword;
            }

            LoginBtn.IsEnabled = true;
            LoginBtn.Opacity = 1;

            // OK stays disabled while the cloud destination is selected; within this control only
            // the Unchecked handler below enables it again.
            OKBtn.IsEnabled = false;
            OKBtn.Opacity = 0.5;
        }
        void MoveToCPOChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            MoveToCPOChkBox.IsChecked = false;
            CPOUserNameTxtBlk.IsEnabled = false;
            CPOUserNameTxtBlk.Opacity = 0.2;

            CPOUserNameTxtBox.IsEnabled = false;
            CPOUserNameTxtBox.Opacity = 0.5;

            CPOPasswordTxtBlk.IsEnabled = false;
            CPOPasswordTxtBlk.Opacity = 0.2;

            CPOPasswordBox.IsEnabled = false;
            CPOPasswordBox.Opacity = 0.5;

            CPORememberCredentialsChkBox.IsEnabled = false;
            CPORememberCredentialsChkBox.Opacity = 0.5;

            CPORememberCredentialsTextBox.IsEnabled = false;
            CPORememberCredentialsTextBox.Opacity = 0.2;

            LoginBtn.IsEnabled = false;
            LoginBtn.Opacity = 0.5;

            // Typed credentials are discarded, so checking the box again starts from empty unless
            // the remember box refills them.
            CPOUserNameTxtBox.Text = string.Empty;
            CPOPasswordBox.Clear();

            // Hidden rather than Collapsed keeps the layout space of the radio buttons and labels,
            // so the rows below do not move.
            MoveToMyDocsRadio.Visibility = Visibility.Hidden;
            MoveToGuestFolderRadio.Visibility = Visibility.Hidden;

            MoveToMyDocsTxtBlk.Visibility = Visibility.Hidden;
            MoveToGuestFolderTxtBlk.Visibility = Visibility.Hidden;

            OKBtn.IsEnabled = true;
            OKBtn.Opacity = 1;
        }

        /// <summary>
        /// Checked event for move to my documents radio button.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">routed event argument.</param>
        async void MoveToMyDocsRadio_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Checked event for move to guest folder radio button.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">routed event argument.</param>
        async void MoveToGuestFolderRadio_Checked(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Click event for login button.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">routed event argument.</param>
        private async void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
          
        }

        /// <summary>
        /// Appends length digits, each from Random.Next(10) and so between 0 and 9; length 4 could
        /// give "0371", with leading zeros kept. A length of zero or less skips the loop and
        /// returns an empty string.
        /// </summary>
        public string RandomDigits(int length)
        {
            var random = new Random();
            string s = string.Empty;
            for (int i = 0; i < length; i++)
            {
                s = String.Concat(s, random.Next(10).ToString());
            }
            return s;
        }

        public event SendToFolderCheckedEvent SendToFolderCheckedEvent;

        public event SendToFolderUnCheckedEvent SendToFolderUnCheckedEvent;

        void MoveFileToFolderChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // The guard skips the whole handler while MoveFileToFolderBtn is still null, as it
            // would be if this box were checked during InitializeComponent, before the button
            // declared after it is connected.
            if (MoveFileToFolderBtn != null)
            {
                // Setting the cloud box to false runs its Unchecked handler, which also clears the
                // credentials and re-enables OK; the dimming below repeats part of that work.
                MoveToCPOChkBox.IsChecked = false;
                MoveFileToFolderChkBox.IsChecked = true;
                CPOUserNameTxtBlk.IsEnabled = false;
                CPOUserNameTxtBlk.Opacity = 0.2;

                CPOUserNameTxtBox.IsEnabled = false;
                CPOUserNameTxtBox.Opacity = 0.5;

                CPOPasswordTxtBlk.IsEnabled = false;
                CPOPasswordTxtBlk.Opacity = 0.2;

                CPOPasswordBox.IsEnabled = false;
                CPOPasswordBox.Opacity = 0.5;

                CPORememberCredentialsChkBox.IsEnabled = false;
                CPORememberCredentialsChkBox.Opacity = 0.5;

                CPORememberCredentialsTextBox.IsEnabled = false;
                CPORememberCredentialsTextBox.Opacity = 0.2;

                LoginBtn.IsEnabled = false;
                LoginBtn.Opacity = 0.5;

                MoveToMyDocsRadio.Visibility = Visibility.Hidden;
                MoveToGuestFolderRadio.Visibility = Visibility.Hidden;

                MoveToMyDocsTxtBlk.Visibility = Visibility.Hidden;
                MoveToGuestFolderTxtBlk.Visibility = Visibility.Hidden;

                MainUID = string.Empty;

                MoveFileToFolderBtn.IsEnabled = true;
                MoveFileToFolderBtn.Opacity = 1;

                SendToFolderCheckedEvent(sender);

            }
        }
        void MoveFileToFolderChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (MoveFileToFolderBtn != null)
            {
                MoveFileToFolderBtn.IsEnabled = false;
                MoveFileToFolderBtn.Opacity = 0.5;

                SendToFolderUnCheckedEvent(sender);
            }
        }
        #endregion

        #region Launch program
        private void LaunchPgmBtn_Click(object sender, RoutedEventArgs e)
        {
            LaunchProgramSelected(sender);
        }
        #endregion

        #region Override Scanner FileName
        private void OverrideScannerBtn_Click(object sender, RoutedEventArgs e)
        {
            OverrideScannerFileNameSelected(sender);
        }
        #endregion

        #region MoveFileToAFolder
        public event SendToFolderSelectedEvent SendToFolderSelected;

        private void MoveFileToFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            SendToFolderSelected(sender);
        }
        #endregion

        #region OK/Cancel
        public event OKSelectedEvent OKSelected;

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The host's handler runs before the scroll reset, so it sees the panel as the user
            // left it; the view then returns to the top.
            OKSelected(sender);
            ScrollToHome();
        }

        public event CancelSelectedEvent CancelSelected;

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelSelected(sender);
            ScrollToHome();
        }
        #endregion


        public void ScrollToHome()
        {
            Scroll_Viewer.ScrollToHome();
        }

        private void ProfileNameTxtBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the full text means the first keystroke replaces the current name instead
            // of appending to it.
            ProfileNameTxtBox.Focus();
            ProfileNameTxtBox.Select(0, this.ProfileNameTxtBox.Text.Length);

        }

        private void ProfileNameTxtBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Focus();
            (sender as TextBox).SelectAll();
            // Resets any horizontal scroll so the left edge of the panel, where the name box sits,
            // is in view.
            Scroll_Viewer.ScrollToHorizontalOffset(0);
        }
        private void ProfileNameTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            // Remembered before filtering so the caret can be put back after the text is replaced.
            int selStart = textBox.SelectionStart;

            StringBuilder str = new StringBuilder();
            StringBuilder str2 = new StringBuilder();
            // This list must match the one in ProfileNameTxtBox_PreviewInput and the characters
            // shown in its warning message, or typing and pasting will disagree.
            char[] specialCharacters = new char[] { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', '|', '*', ',', '\'' };
            int index = 0;
            foreach (var chars in textBox.Text.ToCharArray())
            {
                // Char.IsSeparator is true for space, line and paragraph separators; the inner
                // test keeps every space separator, so among separators only line and paragraph
                // separators are dropped.
                if (!specialCharacters.Contains(chars) && !Char.IsSeparator(chars))
                {
                    str.Append(chars);
                }
                else
                {
                    if (chars.ToString() == " " || CharUnicodeInfo.GetUnicodeCategory(chars) == UnicodeCategory.SpaceSeparator)
                    {
                        // this condition is added to avoid exceptional case, where space in two different unicode is not supported in the specialCharacters enum.
                        str.Append(chars);
                    }
                    else
                    {
                        // Each removed character before the caret moves the caret one place left;
                        // for example "a#b c" with the caret at 5 becomes "ab c" with the caret at
                        // 4.
                        if (index < textBox.SelectionStart)
                        {
                            selStart--;
                        }
                    }
                }
                index++;
            }

            // Detaching first stops the Text assignment below from raising TextChanged again and
            // re-entering this handler.
            textBox.TextChanged -= ProfileNameTxtBox_TextChanged;
            textBox.Text = str.ToString();
            textBox.CaretIndex = selStart;
            textBox.TextChanged += ProfileNameTxtBox_TextChanged;
        }
        public void ProfilePropHelp_Click(object sender, RoutedEventArgs e)
        {
            App.UserManual_Click();
        }
        private void ProfileNameTxtBox_PreviewInput(object sender, TextCompositionEventArgs e)
        {
            char[] specialCharacters = new char[] { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', '|', '*', ',',  '\'' };
            try
            {
                // The first forbidden character marks the input handled so it never reaches the
                // box, shows one warning and stops the scan; text that reaches the box without
                // this event is still cleaned by the TextChanged filter.
                foreach (var chars in e.Text.ToCharArray())
                {
                    if (specialCharacters.Contains(chars))
                    {
                        e.Handled = true;
                        MessageWindow.Show(Localization.Resources.InValidProfileText + " \\/:?;,<>'!*|&\"#", Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Handled is set before the warning is shown, so a failure in showing it still
                // blocks the character and is only logged.
                LogUtility.Logger.WriteLog(ex.Message, "ProfileNameTxtBox_PreviewInput");
            }
        }
    }
}
