/*
 * Shows a message dialog with a main message, a description and an expandable details area that
 * holds a scanner list grid. Expanding resizes the window to 320 and shows the grid; collapsing
 * resizes it to 160 and hides the grid. Callers fill the texts through SetMessageForDialogue, OK
 * closes the window, and the title panel drags it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MFPValidatorMsgWindow.xaml
    /// </summary>
    public partial class MFPValidatorMsgWindow : Window
    {
        public MFPValidatorMsgWindow()
        {
            InitializeComponent();
            // Lets XAML bindings in this window resolve against the window's own members.
            this.DataContext = this;
            
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            BaseGrid.Height = 320;
            // The grid and the window are resized together so the content fills the enlarged
            // window.
            Height = 320;
            ShowDetailsExpander.Header = NetworkScannerToolNew.Localization.Resources.HideDetailsText;
            DetailsRow.Height = new GridLength(200, GridUnitType.Pixel);
            ProfileScannerListGrid.Visibility = Visibility.Visible;
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            BaseGrid.Height = 160;
            Height = 160;
            ProfileScannerListGrid.Visibility = Visibility.Collapsed;
            ShowDetailsExpander.Header = NetworkScannerToolNew.Localization.Resources.ShowDetailsText;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Writes the two texts straight into their text blocks.
        /// </summary>
        public void SetMessageForDialogue(string messageBoxText, string descriptionText)
        {
            MsgTxtBlk.Text = messageBoxText as string;
            DescriptionTexrBlk.Text = descriptionText as string;
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove is only valid while the left button is pressed, so other buttons are
                // ignored.
                if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex) 
            {
                // Drag errors are logged and swallowed so a failed drag does not crash the dialog.
                LogUtility.Logger.WriteLog(ex.Message, "Window_MouseDown");
            }
        }
    }
}
