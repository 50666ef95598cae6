/*
 * Shows a borderless progress dialog that builds one result row for each profile and device as a
 * profile operation runs. The caller calls UpdateStatusInCommunicationDlg once per result. That
 * call turns the raw response code into display text, moves the progress bar and appends a Status
 * row to the list shown in the ListView. The expander switches the window between a 150-pixel
 * summary and a 400-pixel view with the list. Closing cancels the main window's token source. The
 * position is read from MainWindow in the constructor and written back on closing, so the next
 * dialog opens where this one was left.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProfileOperations;

namespace NetworkScannerToolNew.ScannerCommunicationUI
{
    /// <summary>
    /// Interaction logic for ScannerCommunication.xaml
    /// </summary>
    public partial class ScannerCommunication : Window
    {
        #region Private Variables

        /// <summary>
        /// Holds the result rows, which are only ever appended. StatusList and the ListView both
        /// use this field.
        /// </summary>
        public ObservableCollection<Status> _statusList = new ObservableCollection<Status>();

        #endregion

        #region public declarations
        /// <summary>
        /// Only LoadPostionIniti reads this, during construction, so a value set after the
        /// constructor returns leaves Owner unchanged.
        /// </summary>
        public Window OwnerWindow
        {
            get { return (Window)GetValue(OwnerWindowProperty); }
            set { SetValue(OwnerWindowProperty, value); }
        }
        
        // Using a DependencyProperty as the OwnerWindowProperty
        public static readonly DependencyProperty OwnerWindowProperty = DependencyProperty.Register("OwnerWindow", typeof(Window), typeof(ScannerCommunication), new
            PropertyMetadata(null));        
        public ScannerCommunication()
        {
            InitializeComponent();
            LoadPostionIniti();
            // The window has no system title bar, so this text appears through the TitlePanel
            // TextBlock that binds to Title.
            this.Title = "Scanner Communication";
        }
        #endregion

        #region Dependancy Properties
        /// <summary>
        /// Bound to the close button's Content; the empty default leaves the button blank until the
        /// caller sets it.
        /// </summary>
        public static readonly DependencyProperty CloseBtnContentProperty = DependencyProperty.Register("CloseBtnContent", typeof(string),
    typeof(ScannerCommunication), new UIPropertyMetadata(""));

        public string CloseBtnContent
        {
            get { return (string)GetValue(CloseBtnContentProperty); }
            set { SetValue(CloseBtnContentProperty, value); }
        }        
        
        /// <summary>
        /// Bound to StatusTxtBlk, the line above the progress bar.
        /// </summary>
        public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string),
typeof(ScannerCommunication), new
    UIPropertyMetadata(""));

        public string StatusText
        {
            get { return (string)GetValue(StatusTextProperty); }
            set { SetValue(StatusTextProperty, value); }
        }

        /// <summary>
        /// StatusList which inturn displays the list of Network failure status and Url to resolve if pertaining.
        /// </summary>
        public ObservableCollection<Status> StatusList
        {
            get { return _statusList; }

            // If the collection is replaced here, the ListView only shows it after the next
            // UpdateStatusInCommunicationDlg call reassigns ItemsSource.
            set { _statusList = value; }
        }


        #endregion

        #region Control Events
        /// <summary>
        /// Expands the components inside the window in order to display list of network failures and also url to resolve if
        /// pertaining.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // BaseGrid has a fixed height in XAML, so it must grow along with the window or the
            // list is clipped; DetailsRow goes from 0 to 280 to make room for the list.
            BaseGrid.Height = 400;
            Height = 400;
            DetailsRow.Height = new GridLength(280, GridUnitType.Pixel);
            ProfileScannerListGrid.Visibility = Visibility.Visible;
            ShowDetailsExpander.Header = Localization.Resources.HideDetailsText;
        }

        /// <summary>
        /// Collapses the window to display Just status indication of settings(Success,Fail etc).
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Restores the 150-pixel summary height and hides the list border.
            BaseGrid.Height = 150;
            Height = 150;
            DetailsRow.Height = new GridLength(0, GridUnitType.Pixel);
            ProfileScannerListGrid.Visibility = Visibility.Collapsed;
            ShowDetailsExpander.Header = Localization.Resources.ShowDetailsText;
        }

        /// <summary>
        /// Close the communication status if Network Error or a successful completion has happened.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            // If the main window is not a MainWindow, the dialog closes without cancelling the
            // running operation.
            var mainwindow = Application.Current.MainWindow as MainWindow;
            if(mainwindow != null)
            {
                mainwindow.profilsave.cTokenSource.Cancel();
            }

            this.Close();
        }

        /// <summary>
        /// Status list updated and the elements are displayed immediately.
        /// </summary>
        /// <param name="updateInfo">Class con return Error and update the MFP IP Address as well</param>
        /// <param name="progressValue">for progress status bar update</param>
        public void UpdateStatusInCommunicationDlg(ref UpdateInformation updateInfo, double progressValue)
        {
            // Because updateInfo is passed by ref, the caller's HttpsResponseCode is replaced with
            // the display text. HttpsResponseCode must not be null, since Contains is called on
            // it.
            string errorResponse = string.Empty;
            bool hyperlinkEnabled = false;

            // Prefix the failure text to an error code
            if (!updateInfo.HttpsResponseCode.Contains("Fail") && updateInfo.HttpsResponseCode != "0")
            {
                // For example, "404" becomes FailedText + "404", while a code that already
                // contains "Fail" is left as it is.
                updateInfo.HttpsResponseCode = Localization.Resources.FailedText + updateInfo.HttpsResponseCode;
            }

            // This runs after the prefixing step, so only an untouched "0" reaches the switch. For
            // example, "0" with Opcode "Update" becomes UpdatedText.
            if (updateInfo.HttpsResponseCode == "0")
            {
                switch (updateInfo.Opcode)
                {
                    case "Add":
                        updateInfo.HttpsResponseCode = Localization.Resources.SavedText;
                        break;
                    case "Delete":
                        updateInfo.HttpsResponseCode = Localization.Resources.DeletedText;
                        break;
                    case "Update":
                        updateInfo.HttpsResponseCode = Localization.Resources.UpdatedText;
                        break;
                    // An unknown opcode leaves "0" as the shown status.
                    default:
                        break;
                }
            }

            // The XAML sets Minimum 0 and Maximum 100, so progressValue is a percentage, and the
            // ProgressBar clamps values outside that range.
            ScannerCommunicationProgress.Value = progressValue;

            // A null or empty HelpUrl disables the hyperlink in the row's URL column.
            if (string.IsNullOrEmpty(updateInfo.HelpUrl))
            {
                hyperlinkEnabled = false;
            }
            else
            {
                hyperlinkEnabled = true;
            }
            _statusList.Add(new Status { ProfileName = updateInfo.ProfileName, MfpIpAddress = updateInfo.IpAddress, StatusCode = updateInfo.HttpsResponseCode, HelpUrl = updateInfo.HelpUrl, HyperLinkEnabled = hyperlinkEnabled });
            // The first call binds the list; later calls pass the same instance unless StatusList
            // was replaced.
            ProfilesListView.ItemsSource = _statusList;
        }

        /// <summary>
        /// If Help Url length greater than zero open the browser.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Hands the absolute URI to the shell, which opens the default handler; setting
            // Handled stops any further navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Drag and Move of application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, so other buttons are ignored and
                // any exception is only logged.
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ScannerCommunicationDialog_MouseDown");
            }
        }
        /// <summary>
        /// Initial load position
        /// </summary>
        private void LoadPostionIniti()
        {
            // When OwnerWindow is set it becomes the owner; otherwise the main window becomes the
            // owner only if no owner is set yet. Nothing here runs without a MainWindow.
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                if (this.Owner == null && OwnerWindow == null)
                {
                    this.Owner = mainWindow as MainWindow;
                }
                else if (OwnerWindow != null)
                {
                    this.Owner = OwnerWindow;
                }

                // Top and Left are copied even when both are 0, but CenterOwner then overrides
                // them.
                this.Topmost = false;
                this.Top = mainWindow.SubWinTop;
                this.Left = mainWindow.SubWinLeft;
                // A saved position of exactly 0,0 is treated as never saved, so the window is
                // centred on its owner. For example, 120,300 places it manually at Top 120 and
                // Left 300.
                if (!((mainWindow.SubWinTop == 0) && (mainWindow.SubWinLeft == 0)))
                {
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                }
                else
                {
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
        }

        /// <summary>
        /// Stores the current window position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the last position so the next dialog opened by LoadPostionIniti appears in the
            // same place.
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.SubWinTop = Top;
                mainWindow.SubWinLeft = Left;
            }
        }
        #endregion

    }

    /// <summary>
    /// Status Class 
    /// </summary>
    public class Status
    {
        /// <summary>
        /// One row per result, shown by the GridView columns; StatusCode holds the display text
        /// made in UpdateStatusInCommunicationDlg rather than the raw response code.
        /// </summary>
        public string ProfileName { set; get; }
        public string MfpIpAddress { set; get; }
        public string StatusCode { set; get; }
        public string HelpUrl { get; set; }

        /// <summary>
        /// Bound to the hyperlink's IsEnabled and set true only when HelpUrl is non-empty.
        /// </summary>
        public bool HyperLinkEnabled { get; set; }
    }
}
