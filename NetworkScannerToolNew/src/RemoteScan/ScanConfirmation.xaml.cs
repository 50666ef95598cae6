/*
 * Shows the remote scan confirmation as a separate window with the profile name and verification
 * code. While the window is open, it polls the device every two seconds and enables Scan only when
 * a document size is known. Scan and Cancel raise ScanOKClicked or ScanCancelClicked, clear the
 * static loop flag and close the window after the UnloadAnimation storyboard completes. The poll
 * loop and UpdateControls share a static semaphore that the loop acquires and UpdateControls
 * releases.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NetworkScannerToolNew.Localization;
using RemoteScan.ScanSettings;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for ScanConfirmation.xaml
    /// </summary>
    public partial class ScanConfirmation : Window
    {
        private static SemaphoreSlim _lockSession = new SemaphoreSlim(1);
        private RemoteScanSession _session = null;
        private static bool _isControlLoaded = false;
        public static bool IsScanClicked = false;

        public event EventHandler ScanOKClicked;
        public event EventHandler ScanCancelClicked;
        string profileName = string.Empty;
        string verificationCode = string.Empty;
        public ScanConfirmation(string profileName, string verificationCode)
        {
            InitializeComponent();
            tbDispNameLbl.Text = Localization.Resources.DisplayNameText + " " + profileName;
            tbVerifyCodeLbl.Text = Localization.Resources.VerificationCodeText + " " + verificationCode;
            _session = RemoteScanSession.GetInstance();
        }

        private void ScanConfirmationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            _isControlLoaded = true;
            // Closing by any route, including from the title bar, clears the flag, so the polling
            // loop stops after its current pass.
            this.Closed += (s, args) => { _isControlLoaded = false; };
            Task.Run(() => { DoGetDeviceStatus(); });
        }

        private async void DoGetDeviceStatus()
        {
            try
            {
                while (_isControlLoaded)
                {
                    // Uses App.RemoteScanInstance as it stands, so it must already be set when the
                    // window loads.
                    if (await App.RemoteScanInstance.GetDeviceStatus())
                    {
                        await _lockSession.WaitAsync();
                        _lockSession.Release();
                    }

                    // Acquired here and released at the end of UpdateControls, so the semaphore is
                    // held across the dispatch.
                    await _lockSession.WaitAsync();
                    await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(UpdateControls));
                    await Task.Delay(2000);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoGetDeviceStatus");
                _lockSession.Release();
            }
        }

        /// <summary>
        /// Must only be called while the semaphore is held, since it releases it at the end. Scan
        /// is disabled only when the size is auto or long and both platen and feeder report
        /// "unknown".
        /// </summary>
        private void UpdateControls()
        {
            if (("auto".Equals(_session.OriginalSize) || "long".Equals(_session.OriginalSize)) && "unknown".Equals(_session.PlatenDetectSize) && "unknown".Equals(_session.FeederDetectSize))
            {
                tbConfirmLbl.Text = Localization.Resources.ConfirmInfoSetDocText;
                btnScan.IsEnabled = false;
                btnScan.Opacity = 0.5;
            }
            else
            {
                tbConfirmLbl.Text = Localization.Resources.ConfirmInfoSelectScanText;
                btnScan.IsEnabled = true;
                btnScan.Opacity = 1;
            }
            _lockSession.Release();
        }
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers are notified before the flag is cleared and the closing animation
            // starts.
            if (ScanOKClicked != null)
            {
                ScanOKClicked(sender, e);
            }

            IsScanClicked = true;
            _isControlLoaded = false;
            // Close waits for the animation; the Closed handler added on load then clears the flag
            // again.
            Storyboard storyboard = TryFindResource("UnloadAnimation") as Storyboard;
            storyboard.Completed += new EventHandler(animation_Completed);
            storyboard.Begin((FrameworkElement)this);
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (ScanCancelClicked != null)
            {
                ScanCancelClicked(sender, e);
            }

            IsScanClicked = false;
            _isControlLoaded = false;
            Storyboard storyboard = TryFindResource("UnloadAnimation") as Storyboard;
            storyboard.Completed += new EventHandler(animation_Completed);
            storyboard.Begin((FrameworkElement)this);
        }
        private void animation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the left button starts a drag; an exception from DragMove is logged rather
                // than propagated.
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ScanConfirmationDialog_MouseDown");
            }
        }
    }
}
