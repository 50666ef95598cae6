/*
 * Shows a confirmation panel inside the main window for a remote scan and keeps it in step with
 * the device's status. The constructor fills in the profile name and verification code, locks the
 * main window's tools, shows its scan area and disables the scan chooser. Once loaded, a
 * background loop polls the device every two seconds, builds a fresh RemoteScanHandler for the
 * selected address and refreshes the Scan button. The loop stops when Scan or Cancel clears the
 * static _isControlLoaded flag, and a static semaphore keeps UpdateControls and the loop from
 * overlapping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NetworkScannerToolNew.Localization;
using RemoteScan;
using RemoteScan.ScanSettings;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for ScanConfirmCtrl.xaml
    /// Handles Remote Scan Confirm Control
    /// </summary>
    public partial class ScanConfirmCtrl : UserControl
    {
        /// <summary>
        /// Static with an initial count of 1, so it is shared by every instance; UpdateControls
        /// holds it while reading the session and setting the button.
        /// </summary>
        private static SemaphoreSlim _lockSession = new SemaphoreSlim(1);
        private RemoteScanSession _session = null;
        /// <summary>
        /// Static loop flag: Loaded sets it, and the Scan and Cancel handlers clear it, which ends
        /// the polling loop after its current pass.
        /// </summary>
        private static bool _isControlLoaded = false;
        public static bool IsScanClicked = false;
        private int _osaPort = 0;
        private MainWindow _main = null;
        string profileName = string.Empty;
        string verificationCode = string.Empty;

        /// <summary>
        /// Initialization of Remote Scan Confirm Control
        /// </summary>
        /// <param name="profileName">Profile name</param>
        /// <param name="verificationCode">Verification Code of the profile</param>
        public ScanConfirmCtrl(string profileName, string verificationCode, MainWindow main)
        {
            InitializeComponent();

            // A null main falls back to the application's main window cast to MainWindow.
            if (main == null)
            {
                _main = System.Windows.Application.Current.MainWindow as MainWindow;
            }
            else
            {
                _main = main;
            }

            tbDispNameLbl.Text = Localization.Resources.DisplayNameText + " " + profileName;
            tbVerifyCodeLbl.Text = Localization.Resources.VerificationCodeText + " " + verificationCode;
            _session = RemoteScanSession.GetInstance();
            UpdateControls();
            DoLock();

            _main.UCScanChoose.IsEnabled = false;
            _main.UCScanChoose.Opacity = 0.5;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _isControlLoaded = true;
            // Runs the poll on a thread-pool thread, so the loop reaches UI elements only through
            // the Dispatcher.
            Task.Run(() => { DoGetDeviceStatus(); });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _main.ScanConfirmCtrl_Closed(null, null);
        }

        /// <summary>
        /// Gets device status of an MFP
        /// </summary>
        private async void DoGetDeviceStatus()
        {
            try
            {
                while (_isControlLoaded)
                {
                    // Item1 of the returned tuple is passed to the handler and Item2 becomes the
                    // port; a new handler replaces App.RemoteScanInstance on every pass.
                    var osaStatus = await _main.GetOSAportStatus(App.RemoteScanSelected.IPAddress);
                    _osaPort = osaStatus.Item2;
                    App.RemoteScanInstance = new RemoteScanHandler(App.RemoteScanSelected.IPAddress, _osaPort, osaStatus.Item1, ScanImpl.FTPPort, _main.UCScanChoose.previousMFPIP);
                    App.RemoteScanInstance.MFPErrorNotifier += _main.RemoteScanInstance_MFPErrorNotifier;
                    if (await App.RemoteScanInstance.GetDeviceStatus())
                    {
                        // Waiting for the semaphore and releasing it at once blocks until any
                        // UpdateControls in progress has finished, without holding it afterwards.
                        await _lockSession.WaitAsync();
                        _lockSession.Release();
                    }
                    else if (RemoteScanHandler.RemoteScanClickedBtn == RemoteScanHandler.EXECUTE_MODE.SCAN_CANCEL)
                    {
                        // Reached when the status call fails and the last recorded button is
                        // SCAN_CANCEL. The cancel handler and message run on the UI thread, and
                        // the cancel handler also clears _isControlLoaded, which ends the loop.
                        this.Dispatcher.Invoke(() =>
                        {
                            btnCancel_Click(null, null);
                            MessageWindow.Show(Localization.Resources.ScanCancelledMFPText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                        });
                    }

                    // Awaiting BeginInvoke waits for UpdateControls to run on the UI thread before
                    // the two-second delay starts.
                    await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(UpdateControls));
                    await Task.Delay(2000);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop after logging, leaving the Scan button in its last
                // state.
                LogUtility.Logger.WriteLog(ex.Message, "DoGetDeviceStatus");
            }
        }

        /// <summary>
        /// Updates Remote Scan Confirm Control UI
        /// </summary>
        private void UpdateControls()
        {
            // Blocking Wait on the calling thread; the finally block releases the semaphore even
            // if reading a session property throws.
            _lockSession.Wait();
            try
            {
                // Scan stays disabled when the original size is auto or long and both platen and
                // feeder report "unknown"; any other combination enables it.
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
            }
            finally
            {
                _lockSession.Release();
            }
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            RemoteScanHandler.RemoteScanClickedBtn = RemoteScanHandler.EXECUTE_MODE.SCAN_OK;
            IsScanClicked = true;
            _isControlLoaded = false;
            // Leaves ExecuteScanButton disabled, whereas Cancel re-enables it afterwards.
            DoRealease();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RemoteScanHandler.RemoteScanClickedBtn = RemoteScanHandler.EXECUTE_MODE.SCAN_CANCEL;
            IsScanClicked = false;
            _isControlLoaded = false;            
            DoRealease();

            // Runs after DoRealease so these settings override its disabling of ExecuteScanButton.
            _main.UCScanChoose.IsEnabled = _main.ExecuteScanButton.IsEnabled = true;
            _main.UCScanChoose.Opacity = _main.ExecuteScanButton.Opacity = 1;            
        }

        /// <summary>
        /// Reverses DoLock: re-enables the tools area, clears IsRemoteScanMFP, and hides and
        /// empties the scan grid.
        /// </summary>
        private void DoRealease()
        {
            _main.ExecuteScanButton.IsEnabled = false;
            _main.ExecuteScanButton.Opacity = 0.5;
            _main.ToolsArea.IsEnabled = true;
            _main.IsRemoteScanMFP = false;
            _main.GdScan.Visibility = Visibility.Collapsed;
            _main.GdScan.Children.Clear();
        }

        private void DoLock()
        {
            _main.IsRemoteScanMFP = true;
            _main.ToolsArea.IsEnabled = false;
            _main.GdScan.Visibility = Visibility.Visible;
            _main.GdScan.Children.Clear();
        }
    }
}
