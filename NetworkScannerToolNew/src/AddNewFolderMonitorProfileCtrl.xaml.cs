/*
 * A form for a folder-monitor profile: a profile name and a folder path that is typed or picked
 * with the Windows Forms folder browser. Two handlers keep a fixed set of characters such as # ? /
 * : * , out of the name. PreviewTextInput rejects typed ones with a warning. TextChanged silently
 * strips the same characters, plus line and paragraph separators, from any text that reaches the
 * box, and keeps the caret in place. OK stores the path box in BrowseFolderPath and raises
 * OKSelected, and Cancel raises CancelSelected. Both then scroll the form back to its top.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Globalization;
using NetworkScannerToolNew.Localization;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for AddNewFolderMonitorProfileCtrl.xaml
    /// </summary>
    public partial class AddNewFolderMonitorProfileCtrl : System.Windows.Controls.UserControl
    {
        public event FolderMonitorOKSelectedEvent OKSelected;
        public event FolderMonitorCancelSelectedEvent CancelSelected;
        public event FolderMonitorDetailsEvent FolderMonitorDetailsSelected; 
        /// <summary>
        /// Set both when a folder is picked in the browser and when OK is clicked, so it holds the
        /// text box contents at the time OKSelected is raised.
        /// </summary>
        public string BrowseFolderPath = string.Empty;
        public string username = string.Empty;
        public string password = string.Empty;

        public AddNewFolderMonitorProfileCtrl()
        {
            InitializeComponent();
        }

        private void ProfileNameTxtBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focusing and selecting the whole default name on load lets typing replace it
            // outright.
            ProfileNameTxtBox.Focus();
            ProfileNameTxtBox.Select(0, ProfileNameTxtBox.Text.Length);
          
        }

        private void ProfileNameTxtBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
             ProfileNameTxtBox.Focus();
            ProfileNameTxtBox.SelectAll();
            // Resets horizontal scroll so the left edge of the selected name is in view.
            Scroll_Viewer.ScrollToHorizontalOffset(0);
        }
        /// <summary>
        /// Handles the "TextChanged" event of the ProfileNameTxtBox.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void ProfileNameTxtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox filenamePrefix = sender as System.Windows.Controls.TextBox;
            // Starts at the caret and is decreased once per removed character, so typing "ab#"
            // with the caret at 3 yields "ab" with the caret at 2.
            int index = filenamePrefix.SelectionStart;
            StringBuilder sb = new StringBuilder();
            char[] invalidCharacters = { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', '|', '*', ',', '\'' };

            foreach (char charecter in filenamePrefix.Text.ToCharArray())
            {
                // char.IsSeparator also matches spaces, so the second branch re-admits space
                // separators; only line and paragraph separators and the listed characters are
                // dropped.
                if (!invalidCharacters.Contains(charecter) && !char.IsSeparator(charecter))
                {
                    sb.Append(charecter);
                }
                else if (charecter.ToString() == " " || CharUnicodeInfo.GetUnicodeCategory(charecter) == UnicodeCategory.SpaceSeparator)
                {
                    sb.Append(charecter);
                }
                else
                {
                    index--;
                }
            }
            // Detaching the handler while assigning Text keeps the assignment from re-entering
            // this method.
            filenamePrefix.TextChanged -= this.ProfileNameTxtBox_TextChanged;
            filenamePrefix.Text = sb.ToString();
            filenamePrefix.CaretIndex = index;
            filenamePrefix.TextChanged += this.ProfileNameTxtBox_TextChanged;
        }

        private void ProfilePropHelp_Click(object sender, RoutedEventArgs e)
        {
            App.UserManual_Click();
        }

        /// <summary>
        /// Handles the "PreviewInput" event of the ProfileNameTxtBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs"/> instance containing the event data.</param>
        private void ProfileNameTxtBox_PreviewInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Text that does not come through typed input is cleaned by
            // ProfileNameTxtBox_TextChanged, which uses the same list but shows no message.
            char[] invalidCharacters = { '#', '!', '\\', '?','<', '>', '"', '&', '/', ':', ';', '|', '*', ',', '\'' };
            try
            {
                foreach (char charecter in e.Text.ToCharArray())
                {
                    if (invalidCharacters.Contains(charecter))
                    {
                        // Marking the input handled cancels the whole composition; returning after
                        // the first match shows the warning once.
                        e.Handled = true;
                        MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.InValidProfileText + " " + @"\" + "/" + ":" + "?" + ";" + "," + "<" + ">" + "'" + "!" + "*" + "|" + "&" + "\"" + "#", NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, string.Empty, string.Empty, string.Empty, WindowStartupLocation.CenterOwner, true, 0, 0);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged with the handler's name, so the input proceeds.
                LogUtility.Logger.WriteLog(ex.Message, "ProfileNameTxtBox_PreviewInput");
            }

        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copied before raising OKSelected so a typed path is seen even if the browser was
            // never used.
            BrowseFolderPath = FolderMonitorPathTxtBox.Text;
            OKSelected(sender);
            ScrollToHome();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelSelected(sender);
            ScrollToHome();
        }

        public void ScrollToHome()
        {
            Scroll_Viewer.ScrollToHome();
        }

        private void FolderMonitorBrowseBtn_Clicked(object sender, RoutedEventArgs e)
        {
             // Opens at the path currently in the box; on OK the chosen folder is written to both
             // the box and BrowseFolderPath, and on cancel both stay unchanged.
             FolderBrowserDialog FolderMonitorBrowserFolderDialog = new FolderBrowserDialog();
                   FolderMonitorBrowserFolderDialog.SelectedPath = FolderMonitorPathTxtBox.Text;

                   if (FolderMonitorBrowserFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                   {
                       BrowseFolderPath = FolderMonitorPathTxtBox.Text = FolderMonitorBrowserFolderDialog.SelectedPath;  
                   }
                   FolderMonitorBrowserFolderDialog.Dispose();
            
        }
    }
}
