/*
 * A WPF user control for picking a program to launch and how its command-line argument is built.
 * The Advanced button swaps the applications panel for a command-line panel. While that panel is
 * shown, the outer OK and Cancel buttons are disabled, and the panel's own OK and Cancel buttons
 * bring the main view back. The outer OK and Cancel buttons raise events that the host handles.
 * The check box handlers keep one argument kind selected and store a type code in a static field.
 */
#region NameSpaces
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
#endregion

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for LaunchApplicationsOptions.xaml
    /// </summary>
    public partial class LaunchApplicationsOptions : UserControl
    {
        /// <summary>
        /// Static, so every instance of the control shares one value. The image choice sets 1 and
        /// the custom choice sets 3.
        /// </summary>
        public static int CmdArgumentType;

        /// <summary>
        /// Raised by OKBtn_Click with the clicked button as sender, so the host should subscribe
        /// before the control is shown.
        /// </summary>
        public event LaunchApplicationsOptionsOKSelectedEvent LaunchApplicationsOKSelected;
        public event LaunchApplicationsOptionsCancelSelectedEvent LaunchApplicationsCancelSelected;

        #region Constructor
        public LaunchApplicationsOptions()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        
        private void AdvancedBtn_Click(object sender, RoutedEventArgs e)
        {
            AdvancedBtn.Visibility =Visibility.Hidden;
            ApplicationsWorksOnPanel.Visibility = Visibility.Hidden;
            CommandLinePanel.Visibility = Visibility.Visible;
            // Must run after the visibility changes, because the validation reads
            // CommandLinePanel.Visibility to decide the button state.
            LaunchAppButtonsValidate();
        }

        private void CommandLineOKBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplicationsWorksOnPanel.Visibility = Visibility.Visible;
            CommandLinePanel.Visibility = Visibility.Hidden;
            AdvancedBtn.Visibility = Visibility.Visible;
            LaunchAppButtonsValidate();
        }

        private void CommandLineCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplicationsWorksOnPanel.Visibility = Visibility.Visible;
            CommandLinePanel.Visibility = Visibility.Hidden;
            AdvancedBtn.Visibility = Visibility.Visible;
            LaunchAppButtonsValidate();
        }

        #region Launching Application buttons validations

        /// <summary>
        /// Derives the outer button state from the command-line panel alone. When the panel is
        /// visible, OK and Cancel are disabled and drawn at half opacity, so the control can't be
        /// closed until the panel is dismissed.
        /// </summary>
        private void LaunchAppButtonsValidate()
        {
            if (CommandLinePanel.Visibility == Visibility.Visible)
            {
                OKBtn.IsEnabled = false;
                CancelBtn.IsEnabled = false;
                OKBtn.Opacity = 0.5;
                CancelBtn.Opacity = 0.5;
            }
            else
            {
                OKBtn.IsEnabled = true;
                CancelBtn.IsEnabled = true;
                OKBtn.Opacity = 1;
                CancelBtn.Opacity = 1;
            }
        }
        #endregion

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Invoked with no null check, so clicking OK before a handler is attached throws.
            LaunchApplicationsOKSelected(sender);
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            LaunchApplicationsCancelSelected(sender);
        }

        private void LaunchProgramBrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofdlgempty = new OpenFileDialog();
            ofdlgempty.Title = Localization.Resources.BrowseLaunchProgramDlgTitle;
            ofdlgempty.Tag = "\\Images\\NST.ico";
            ofdlgempty.Filter = (Localization.Resources.ApplicationsFilter + "|*.exe|" + Localization.Resources.AllFilesFilter + "|*.*");
            ofdlgempty.DefaultExt = "*.exe";
            // The dialog opens in the folder of the path already typed. For example,
            // "C:\Tools\app.exe" gives "C:\Tools". If the box is empty, InitialDirectory stays
            // empty and the dialog uses its own default folder.
            string currentPath = ProgramFileTxtBox.Text;
            string initialDirPath = string.Empty;
            if (!String.IsNullOrEmpty(currentPath))
            {
                initialDirPath = System.IO.Path.GetDirectoryName(currentPath);
            }
            ofdlgempty.InitialDirectory = initialDirPath;
            ofdlgempty.CheckFileExists = true;
            ofdlgempty.CheckPathExists = true;
            ofdlgempty.ShowReadOnly = false;
            ofdlgempty.ValidateNames = true;
            ofdlgempty.DereferenceLinks = true;
            bool? browseDlgResult = ofdlgempty.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file. Cancel leaves the text box unchanged.
            if (browseDlgResult == true)
            {
                // GetFullPath normalises the chosen name into an absolute path before it is shown.
                ProgramFileTxtBox.Text = System.IO.Path.GetFullPath(ofdlgempty.FileName);
            }
        }

        private void ImageChkBox_Checked(object sender, RoutedEventArgs e)
        {
            CmdArgumentType = 1;
            // Checked can fire while InitializeComponent is still building the XAML, before later
            // controls are assigned, hence the null checks on each control.
            if(ImageChkBox!=null)
            {
                if (CustomChkBox != null)
                {
                    CustomChkBox.IsChecked = false;
                }
                // Fills the parameter box with the "<Image>" token in place of free text.
                if (CmdLineParamTxtBox != null)
                    CmdLineParamTxtBox.Text = "<Image>";
            }
        }

        private void CustomChkBox_Checked(object sender, RoutedEventArgs e)
        {

            CmdArgumentType = 3;
            if (CustomChkBox != null)
            {
                if(ImageChkBox!=null)
                {
                    ImageChkBox.IsChecked = false;
                }
                if (TextDocumentChkBox != null)
                {
                    TextDocumentChkBox.IsChecked = false;
                }
                // Clears the parameter box so the user can type a custom argument.
                if (CmdLineParamTxtBox != null)
                    CmdLineParamTxtBox.Text = string.Empty;
            }
        }

        private void ImageChkBox_Unchecked(object sender, RoutedEventArgs e)
        {

            // Keeps at least one kind selected. If neither other box is checked, unchecking Image
            // is undone by checking it again. If another box is checked, Image stays cleared. The
            // later handlers apply the same rule to their own boxes.
            if (ImageChkBox != null && TextDocumentChkBox != null && CustomChkBox != null)
            {
                if (TextDocumentChkBox.IsChecked == false && CustomChkBox.IsChecked == false)
                {
                    ImageChkBox.IsChecked = true;
                }
                else if (TextDocumentChkBox.IsChecked == true || CustomChkBox.IsChecked == true)
                {
                    ImageChkBox.IsChecked = false;
                }
            }
        }
        private void TextDocumentChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (TextDocumentChkBox != null && ImageChkBox != null && CustomChkBox != null)
            {
                if (ImageChkBox.IsChecked == false && CustomChkBox.IsChecked == false)
                {
                    TextDocumentChkBox.IsChecked = true;
                }
                else if (ImageChkBox.IsChecked == true || CustomChkBox.IsChecked == true)
                {
                    TextDocumentChkBox.IsChecked = false;
                }
            }
        }
        private void CustomChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CustomChkBox != null && ImageChkBox != null && TextDocumentChkBox != null)
            {
                if (TextDocumentChkBox.IsChecked == false && ImageChkBox.IsChecked == false)
                {
                    CustomChkBox.IsChecked = true;
                }
                else if (TextDocumentChkBox.IsChecked == true || ImageChkBox.IsChecked == true)
                {
                    CustomChkBox.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Help is delegated to the application-wide user manual handler.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            App.UserManual_Click();
        }
        #endregion
    }

}
