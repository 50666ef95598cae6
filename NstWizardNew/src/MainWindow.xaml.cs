/*
 * Hosts the setup wizard's five steps (welcome, scanners, profiles, status and finish) in
 * StepHost, with _step holding the current index. ShowStep sets the buttons for that index and
 * reuses the scanner, profile and status controls once they are created, but it rebuilds the
 * finish control each time to match _FinishMode. Next checks steps 1 and 2 before moving on; on
 * step 4 it can start the main tool, then closes the window. Cancel asks for confirmation,
 * restores or deletes NSTData and jumps to the finish step in Cancel mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using NstWizardNew.Model.NetworkScan;
using NstWizardNew.View.MainFrame;
using NstWizardNew.View.StepbyFrame;
using SerializeManager;

namespace NstWizardNew
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: shows the wizard's steps in turn, with Next, Back,
    /// Add device and Cancel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public enum FinishMode
        {
            Complete,
            NotComplete,
            Cancel
        }

        #region Variables
        /// <summary>
        /// Btncancel_Click sets this to Cancel before showing step 4, and ShowStep reads it when it
        /// builds the finish control.
        /// </summary>
        public FinishMode _FinishMode = FinishMode.Complete;
        public NSTData _nstDataBak;
        public ObservableCollection<Profile> _observableProfileList = new ObservableCollection<Profile>();
        public MoveToFolder _moveToFolder;
        public bool _isSharpDeskInstalled, _isOcrInstalled, _isPensoftInstalled, _isPenMobileInstalled;
        public string _sharpDeskInstalledPath;
        public UCScanner ULscanner;
        public UCProfileSelect ULprofileSel;
        private UCStatusProfile ULstatusProfile;
        private UCFinish ULfinish;
        private int _step;
        /// <summary>
        /// Checked once, when the window is created, so that Cancel can tell whether the file
        /// existed before the wizard started.
        /// </summary>
        private bool _nstDataExisted = File.Exists(App.NSTDataXML);
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            Tuple<bool, string, string> sharpDesk = ProfileOperations.GenUtilsInternal.IsSharpDeskInstalled();
            _isSharpDeskInstalled = sharpDesk.Item1;
            _sharpDeskInstalledPath = sharpDesk.Item3;
            // OCR counts as installed when the SerialNumber value exists, whatever it contains.
            _isOcrInstalled = new RegistryWrapper().Read(@"SOFTWARE\FenlaBex\Sharpdesk\Preferences\SdOcr", "SerialNumber", RegistryHive.LocalMachine) != null;
            // No install check of the pen software is known: its profile types stay hidden.
            ShowStep(0);
        }

        public void DoProfileConstructor()
        {
            _moveToFolder = new MoveToFolder();
            _moveToFolder.Enabled = true;
            _moveToFolder.TargetPath = App.GetDefaultPath();
        }

        private void ShowStep(int step)
        {
            _step = step;
            // For example, step 0 disables Back; step 3 enables Back but disables Cancel; step 4
            // disables both, and Next reads Finish.
            BtnAddDevice.Visibility = (step == 1) ? Visibility.Visible : Visibility.Collapsed;
            BtnBack.IsEnabled = step > 0 && step < 4;
            BtnNext.IsEnabled = true;
            Btncancel.IsEnabled = step < 3;
            BtnNext.Content = (step == 4) ? View.Localization.Resources.FinishText : View.Localization.Resources.NextText;
            switch (step)
            {
                case 0:
                    StepHost.Content = new UCWelcome();
                    break;
                case 1:
                    // The ?? keeps the first instance, so going Back and then Next returns to the
                    // same control with its entries intact.
                    StepHost.Content = ULscanner ?? (ULscanner = new UCScanner(this));
                    break;
                case 2:
                    StepHost.Content = ULprofileSel ?? (ULprofileSel = new UCProfileSelect(this));
                    break;
                case 3:
                    StepHost.Content = ULstatusProfile ?? (ULstatusProfile = new UCStatusProfile(this));
                    break;
                default:
                    // The finish control is recreated each time, so its panels reflect _FinishMode
                    // at the moment it is shown.
                    ULfinish = new UCFinish(this);
                    ULfinish.SpFinish.Visibility = (_FinishMode == FinishMode.Complete) ? Visibility.Visible : Visibility.Collapsed;
                    ULfinish.SpNotCom.Visibility = (_FinishMode == FinishMode.NotComplete) ? Visibility.Visible : Visibility.Collapsed;
                    ULfinish.SpCancel.Visibility = (_FinishMode == FinishMode.Cancel) ? Visibility.Visible : Visibility.Collapsed;
                    StepHost.Content = ULfinish;
                    break;
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (_step)
                {
                    case 1:
                        // With no scanner chosen, the wizard shows a message and stays on step 1.
                        if (!ULscanner.CheckScannerSelected())
                        {
                            MessageWindow.Show(View.Localization.Resources.NeedScannerSelect, View.Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                            return;
                        }
                        break;
                    case 2:
                        // A false result keeps the wizard on step 2, and no message is shown here.
                        if (!ULprofileSel.ProfileSerialXML())
                        {
                            return;
                        }
                        break;
                    case 4:
                        if (ULfinish.Chklaunch.IsChecked == true)
                        {
                            // The main tool is started from the wizard's own base directory. If
                            // Process.Start throws, the catch below logs the error, Close is
                            // skipped and the window stays open.
                            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetworkScannerToolNew.exe"));
                        }
                        Close();
                        return;
                }
                // Steps 0 and 3 have no check and simply advance.
                ShowStep(_step + 1);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "BtnNext_Click()");
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back is enabled only on steps 1 to 3, so this moves to step 0, 1 or 2.
            ShowStep(_step - 1);
        }

        private void BtnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, and because ULscanner is passed by ref, the field holds
            // whatever FindScanner leaves in it.
            new FindScanner(ref ULscanner) { Owner = this }.ShowDialog();
        }

        private void Btncancel_Click(object sender, RoutedEventArgs e)
        {
            if (MessageWindow.Show(View.Localization.Resources.ExitWzrdText, View.Localization.Resources.NSTSetupTitle, MessageWindowButton.YesNo, MessageWindowImage.Question) != MessageWindowResult.Yes)
            {
                return;
            }
            try
            {
                // Put NSTData back as it was before the wizard.
                if (_nstDataBak != null)
                {
                    // A backup, when present, is written back. Otherwise, a file created during
                    // the wizard is deleted, and a file that existed with no backup is left as it
                    // is.
                    XmlHelper.SerializeToFileWithIPSyncObj(_nstDataBak, App.NSTDataXML);
                }
                else if (!_nstDataExisted)
                {
                    File.Delete(App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Btncancel_Click()");
            }
            // This line is reached even when the restore fails, so after confirmation the finish
            // step always shows Cancel mode.
            _FinishMode = FinishMode.Cancel;
            ShowStep(4);
        }
    }
}
