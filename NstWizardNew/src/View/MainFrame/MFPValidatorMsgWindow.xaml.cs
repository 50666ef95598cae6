/*
 * Shows a message dialog whose main text and description are filled in by the caller. An expander
 * toggles a details grid and resizes the window between a short and a tall layout, swapping the
 * expander header text each time. The OK button closes the dialog, and left-dragging the title
 * panel moves it.
 */
#region Using directives.

using System;
using System.Windows;
using System.Windows.Controls;
using NstWizardNew.View.Localization;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using LogUtility;
using NstWizardNew.ViewModel;
using System.Windows.Input;

#endregion Using directives.

namespace NstWizardNew.View.MainFrame
{
    /// <summary>
    /// Interaction logic for MFPValidatorMsgWindow.xaml
    /// </summary>
    public partial class MFPValidatorMsgWindow : Window
    {
        #region Constructor

        public MFPValidatorMsgWindow()
        {
            InitializeComponent();
            // Points XAML bindings at the window's own members.
            DataContext = this;
        }
        #endregion Constructor

        #region Events
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The grid and the window get the same height so the 200-pixel details row fits inside
            // the window.
            BaseGrid.Height = 320;
            this.Height = 320;
            //Change row height of details expander.
            DetailsRow.Height = new GridLength(200, GridUnitType.Pixel);
            ProfileScannerListGrid.Visibility = Visibility.Visible;
            ShowDetailsExpander.Header = Localization.Resources.HideDetailsText;
        }
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Returns both heights to the collapsed 160 and hides the details list.
            BaseGrid.Height = 160;
            this.Height = 160;
            ProfileScannerListGrid.Visibility = Visibility.Collapsed;
            ShowDetailsExpander.Header = Localization.Resources.ShowDetailsText;
        }
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public void SetMessageForDialogue(string messageBoxText, string descriptionText)
        {
            // Sets the text blocks directly rather than through bindings.
            MsgTxtBlk.Text = messageBoxText;
            DescriptionTexrBlk.Text = descriptionText;
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button held down, so other buttons are ignored and any
                // exception is logged rather than rethrown.
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "Window_MouseDown");
            }
        }
        #endregion Events

    }
}
