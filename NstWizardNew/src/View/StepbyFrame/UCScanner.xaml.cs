/*
 * Discovers scanners on the network, shows them in a checkable list and keeps the user's choices
 * in the NST data XML file. The constructor loads or creates that file and fills the observable
 * list. The first Loaded event then starts AutoDetect. AutoDetect runs discovery on a worker task
 * and hands IPs that are not yet listed to a Validator, whose ProgressEvent appends results and
 * moves the progress bar. It then merges the list into the file's MyScanners, AvailableScanners
 * and ScannerData sections. The checkbox handlers re-read and rewrite the file and update
 * App.SelectedScanners and App.DirtyScannersList, while the preview mouse handlers let the control
 * drag the main window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NstWizardNew.Model.NetworkScan;
using SerializeManager;
using LogUtility;
using ProfileOperations;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;
using static NstWizardNew.MainWindow;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

namespace NstWizardNew.View.StepbyFrame
{
    /// <summary>
    /// Interaction logic for UCScanner.xaml
    /// </summary>
    public partial class UCScanner : UserControl
    {
        /// <summary>
        /// Host window: its Back, Next, Cancel and AddDevice buttons are switched by SwitchControl,
        /// its position is changed by dragging, and it receives the NSTData backup.
        /// </summary>
        private MainWindow _main;
        /// <summary>
        /// False until AutoDetect has started once; UserControl_Loaded checks it so that loading
        /// the control again does not start a second scan.
        /// </summary>
        private bool fristboot;
        public bool Fristboot
        {
            get
            {
                return this.fristboot;
            }
            set
            {
                this.fristboot = value;
            }
        }
        /// <summary>
        /// List bound to lbScanner, holding scanners read from ScannerData plus those added by
        /// discovery; every add path first checks that the IPAddress is not already present.
        /// </summary>
        private ObservableCollection<Scanner> _ObservableScannersList;
        public ObservableCollection<Scanner> _observableScannersList
        {
            get
            {
                return this._ObservableScannersList;
            }
            set
            {
                this._ObservableScannersList = value;
            }
        }

        private ObservableCollection<Scanner> _tempobservableScannersList;
        public ObservableCollection<Scanner> _TempobservableScannersList
        {
            get
            {
                return this._tempobservableScannersList;
            }

            set
            {
                _tempobservableScannersList = value;
            }
        }

        /// <summary>
        /// Scanners found by AutoDiscovery whose IP was not already listed; these are validated,
        /// and its Count is the divisor for the progress steps in ProgressBarEvent.
        /// </summary>
        private  List<Scanner> ScannerList;
        public  List<Scanner> scannerList
        {
            get
            {
                return this.ScannerList;
            }
            set
            {
                this.ScannerList = value;
            }
        }

        /// <summary>
        /// A new Validator is created on each AutoDetect run, and its ProgressEvent is wired to
        /// ProgressBarEvent.
        /// </summary>
        private Validator Validate;

        public Validator validate
        {
            get
            {
                return this.Validate;
            }
            set
            {
                this.Validate = value;
            }
        }
        /// <summary>
        /// Cleared when a press lands inside a ScrollBar, so that dragging a scrollbar thumb does
        /// not move the window; set again only when a press originates on a ScrollViewer.
        /// </summary>
        private bool AllowDragging = true;
        public bool allowDragging
        {
            get { return AllowDragging; }
            set { AllowDragging = value; }
        }
        /// <summary>
        /// Mouse position relative to _main at the last left press; the move handler subtracts it
        /// from the current position.
        /// </summary>
        private Point startPosition;
        /// <summary>
        /// _main must be set before SwitchControl, which disables the main window's buttons, and
        /// the list must exist before CheckNSTDataXML fills it.
        /// </summary>
        public UCScanner(MainWindow Main)
        {
            InitializeComponent();
            this._main = Main;
            _observableScannersList = new System.Collections.ObjectModel.ObservableCollection<Scanner>();
            SwitchControl("Finish");
            CheckNSTDataXML();
        }
        /// <summary>
        /// Recursive walk up the visual tree that starts at the parent, so the element itself is
        /// never returned; it matches T or a subclass and returns null at the root.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }
            if (parentObject is T)
            {
                return (T)parentObject;
            }

            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Iterative walk that matches the exact runtime type only, so subclasses of parentItem are
        /// skipped; returns null when no ancestor matches.
        /// </summary>
        private parentItem FindVisualParent<parentItem>(DependencyObject obj) where parentItem : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null && !parent.GetType().Equals(typeof(parentItem)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as parentItem;
        }

        /// <summary>
        /// Replaces App.SelectedScanners with the checked items and reports whether any exist; for
        /// example, with three items and only the second checked, the list holds one scanner and
        /// true is returned, while an empty list gives false.
        /// </summary>
        public bool CheckScannerSelected()
        {
            bool retvalue = false;
            App.SelectedScanners = new List<Scanner>();
            foreach (Scanner mfp in _observableScannersList)
            {
                if (mfp.CheckedScanner)
                {
                    App.SelectedScanners.Add(mfp);
                }
            }
            foreach (Scanner item in _observableScannersList)
            {
                if (item.CheckedScanner)
                {
                    retvalue = true;
                    break;
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Progress goes to 10 before discovery, 20 after filtering, then from 20 towards 100
        /// during validation, and back to 0 at the end. An exception is logged and resets the bar,
        /// and in both cases SwitchControl("Search") re-enables navigation.
        /// </summary>
        private async Task AutoDetect()
        {
            try
            {

                // Stop stays disabled during discovery and is enabled at full opacity only once a
                // Validator exists.
                this.BtnScanStop.IsEnabled = false;
                this.lbScanner.IsEnabled = true;
                _TempobservableScannersList = new ObservableCollection<Scanner>();
                
                SwitchControl("Finish");
                // Set before any await so that a Loaded event during the scan does not start
                // another run.
                Fristboot = true;
                ProgressStatus(0);
                ScannersList listObj = new ScannersList();
                ProgressStatus(10);
                // Discovery runs on a thread-pool task so the UI stays responsive; the await
                // resumes on the UI thread, so the control accesses that follow are allowed.
                await Task.Factory.StartNew(() =>listObj.AutoDiscovery());
                scannerList = new List<Scanner>();
                foreach (Scanner scanner in listObj.DetectedMfpList)
                {
                    // Every discovered scanner is pre-checked, but only those with an IP not
                    // already in the list are sent for validation.
                    scanner.CheckedScanner = true;
                    if (_observableScannersList.FirstOrDefault(item => item.IPAddress == scanner.IPAddress) == null)
                    {
                        scannerList.Add(scanner);
                    }
                }
                ProgressStatus(20);

                validate = new Validator();
                validate.ProgressEvent += ProgressBarEvent;
                this.BtnScanStop.IsEnabled = true;
                this.BtnScanStop.Opacity = 1;
                // ProgressBarEvent may already have added validated scanners, so the IP check
                // below keeps the returned results from adding duplicates.
                var res =await validate.ValidateAutoDetectedIPs(scannerList);
                validate.SaveProxyInfoToNstDataFile();
                // Set when validation returns null or an empty list; the no-scan message is then
                // shown together with any scanners already listed.
                bool foundShortBusyScanner = false;
                if (res != null && res.Count > 0)
                {
                    foreach (Scanner mfp in res)
                    {
                        if (_observableScannersList.FirstOrDefault(item => item.IPAddress == mfp.IPAddress) == null)
                        {
                            _observableScannersList.Add(mfp);
                        }
                    }
                }
                else
                {
                    foundShortBusyScanner = true;
                }

                // The file is re-read here, and any missing section is created so that the merge
                // below can add entries to it.
                var objnstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (objnstData != null)
                {
                    MyScanners myscanners = objnstData.MyScanners;
                    if (myscanners == null) objnstData.MyScanners = myscanners = new MyScanners();
                    AvailableScanners availablescanners = objnstData.AvailableScanners;
                    if (availablescanners == null) objnstData.AvailableScanners = availablescanners = new AvailableScanners();
                    Scanners scanners = objnstData.ScannerData;
                    if (scanners == null) objnstData.ScannerData = scanners = new Scanners();
                    // MyScanners gains an ID entry only for checked scanners, and
                    // AvailableScanners for every scanner. ScannerData receives new scanners
                    // whole, or copies check, selection and host addressing onto an existing entry
                    // with the same ID. Entries of unchecked scanners are not removed from
                    // MyScanners here.
                    foreach (Scanner scanner in _observableScannersList)
                    {
                        if (myscanners != null)
                        {
                            var value = myscanners.Items.FirstOrDefault(item => item.ID == scanner.ID);
                            if (value == null && scanner.CheckedScanner)
                            {
                                value = new CopierItem();
                                value.ID = scanner.ID;
                                myscanners.Add(value);
                            }
                        }
                        if (availablescanners != null)
                        {
                            var value = availablescanners.Items.FirstOrDefault(item => item.ID == scanner.ID);
                            if (value == null)
                            {
                                value = new CopierItem();
                                value.ID = scanner.ID;
                                availablescanners.Add(value);
                            }
                        }

                        if (scanners != null)
                        {
                            var value = scanners.Items.FirstOrDefault(item => item.ID == scanner.ID);
                            if (value == null)
                            {
                                scanners.Add(scanner);
                            }
                            else
                            {
                                value.CheckedScanner = scanner.CheckedScanner;
                                value.SelectedScanner = scanner.SelectedScanner;
                                value.HostAddressing = scanner.HostAddressing;
                                value.HostAddressingMode = scanner.HostAddressingMode;
                            }
                        }
                    }
                    // Ensures AutoDetectConfig exists before the file is written back.
                    if (objnstData.AutoDetectConfig == null) objnstData.AutoDetectConfig = new AutoDetectSettings();
                    XmlHelper.SerializeToFileWithIPSyncObj(objnstData, App.NSTDataXML);
                }

                this.lbScanner.ItemsSource = _observableScannersList;
                ProgressStatus(100);

                // When scanners are listed and the stopped message is hidden, the found-status
                // text is shown, plus the no-scan text when validation returned nothing. If the
                // stopped message is visible, the status texts are left as they are. An empty list
                // shows only the no-scan text.
                if (_observableScannersList.Count > 0)
                {
                    if (txtscanstatusStopped.Visibility != Visibility.Visible)
                    {
                        this.txtscanstatusStopped.Visibility = this.txtscanstatusNoScan.Visibility = this.txtAddscanstatus.Visibility = this.txtscanstatus.Visibility = this.txtscanstatusSearch.Visibility = Visibility.Collapsed;
                        this.txtscanstatus.Visibility = Visibility.Visible;
                        if (foundShortBusyScanner)
                        {
                            this.txtscanstatusNoScan.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    this.txtscanstatusStopped.Visibility = this.txtscanstatusNoScan.Visibility = this.txtAddscanstatus.Visibility = this.txtscanstatus.Visibility = this.txtscanstatusSearch.Visibility = Visibility.Collapsed;
                    this.txtscanstatusNoScan.Visibility = Visibility.Visible;
                }
                ProgressStatus(0);
            }
            catch (Exception ex)
            {
                ProgressStatus(0);
                Logger.WriteLog(ex.Message, "AutoDetect");
            }
            // Runs after both success and failure: returns the UI to its idle state and clears
            // focus in the focus scope of the main window's Next button.
            SwitchControl("Search");
            lbScanner.IsEnabled = true;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this._main.BtnNext), null);
        }

        /// <summary>
        /// The sender is a List&lt;object&gt; holding the Scanner at [0] and an index at [1], and
        /// progress is 20 + (80 / count) * (index + 1) with integer division. For example, with 3
        /// scanners the step is 26, so index 0 gives 46 and index 2 gives 98; AutoDetect later sets
        /// 100. Invoke blocks the raising thread until the UI update finishes.
        /// </summary>
        private void ProgressBarEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                var vanueList = sender as List<object>;
                _observableScannersList.Add(vanueList[0] as Scanner);
                int count = scannerList.Count;
                int pbarCount = 80 / count;
                int progress = 20 + (pbarCount * (Convert.ToInt32(vanueList[1]) + 1));
                ProgressStatus(progress);
                this.lbScanner.ItemsSource = _observableScannersList;
                if (_observableScannersList.Count > 0)
                {
                    // Scrolls the newest entry into view so the user sees each scanner as it
                    // arrives.
                    lbScanner.ScrollIntoView(lbScanner.Items[_observableScannersList.Count - 1]);
                }
            }));
        }

        /// <summary>
        /// Marshals to the UI dispatcher so it can be called from worker threads; the value is
        /// converted to double for the ProgressBar.
        /// </summary>
        private void ProgressStatus(Object obj)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                PgbarScanner.Value = Convert.ToDouble(obj);
            }));
        }

        /// <summary>
        /// If the file is absent, it writes a new NSTData whose service prefix is the current
        /// Windows user. That data holds an anonymous FTP user with a fresh GUID ID, set as active,
        /// plus the network ID, host IP and a proxy entry for the user with empty fields. Otherwise
        /// it loads ScannerData into the list and appends scanners marked SelectedScanner to
        /// App.SelectedScanners without clearing it.
        /// </summary>
        private void CheckNSTDataXML()
        {
            string path = App.NSTDataXML;
            if (!File.Exists(path))
            {
                // The using block closes the new empty file before SerializeToFileWithIPSyncObj
                // writes to it.
                using (File.Open(path, FileMode.Create)) { }
                NSTData data = new NSTData();
                var guid = Guid.NewGuid();
                var UserID = guid.ToString();
                string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                data.Service.Prefix = user;
                data.Service.Users.Add(new SerializeManager.User() { ID = UserID, Name = "anonymous", Password = "anonymous" });
                data.Service.ActiveFTPUsers = UserID;
                data.Service.AllowAnonymousFTP = true;
                data.Service.PrevNetID = GenUtilsInternal.GetNetWorkId();
                data.Service.PrevHostIP = ProfileData.GetHostIpAddress();
                data.Service.ProxyList.Add(new SerializeManager.ProxyServer() { LoginName = user, Address = "", ProxyUserName = "", ProxyPassword = "" });
                XmlHelper.SerializeToFileWithIPSyncObj(data, path);
            }
            else
            {
                var nstDataObj = XmlHelper.DeserializeFromFileWithIPSyncObj(path, typeof(NSTData));
                if (nstDataObj != null)
                {
                    // The file is read a second time for _main._nstDataBak instead of sharing
                    // nstDataObj with the list.
                    _main._nstDataBak = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                    _observableScannersList.Clear();
                    Scanners scanners = (nstDataObj as NSTData).ScannerData;
                    for (int i = 0; i < scanners.Count; i++)
                    {
                        _observableScannersList.Add(scanners[i]);
                    }
                    foreach (Scanner mfp in _observableScannersList)
                    {
                        if (mfp.SelectedScanner)
                        {
                            App.SelectedScanners.Add(mfp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds the list only when it has items. A scan starts only if none has run yet, and
        /// otherwise the progress bar is reset. AutoDetect is not awaited, and it catches its own
        /// exceptions.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_observableScannersList != null && _observableScannersList.Count > 0)
            {
                lbScanner.ItemsSource = this._observableScannersList;
            }
            if (!Fristboot)
            {
                AutoDetect();
            }
            else
            {
                ProgressStatus(0);
            }
        }

        /// <summary>
        /// Reruns the full scan; scanners already listed stay in place, and only unseen IPs are
        /// added.
        /// </summary>
        private async void BtnScanStart_Click(object sender, RoutedEventArgs e)
        {
            AutoDetect();
        }

        /// <summary>
        /// "Finish" sets the scanning state: only the search text and a disabled, half-transparent
        /// Stop button are visible, and all four main navigation buttons are disabled. "Search"
        /// sets the idle state: Start is shown and navigation is re-enabled. Input is trimmed, and
        /// any other value changes nothing.
        /// </summary>
        public void SwitchControl(String Value)
        {
            if (Value.Trim() == "Finish")
            {
                this.txtscanstatusSearch.Visibility = this.txtscanstatusStopped.Visibility = this.txtscanstatusNoScan.Visibility = this.txtAddscanstatus.Visibility = this.txtscanstatus.Visibility = this.BtnScanStart.Visibility = Visibility.Collapsed;
                this.txtscanstatusSearch.Visibility = Visibility.Visible;
                this.BtnScanStop.Visibility = Visibility.Visible;
                this.BtnScanStop.Opacity = 0.5;
                this._main.BtnBack.IsEnabled = this._main.BtnAddDevice.IsEnabled = this._main.BtnNext.IsEnabled = this._main.Btncancel.IsEnabled = this.BtnScanStop.IsEnabled = false;
            }
            if (Value.Trim() == "Search")
            {
                this.BtnScanStart.Visibility = Visibility.Visible;
                this.txtscanstatusSearch.Visibility = Visibility.Collapsed;
                this.BtnScanStop.Visibility = Visibility.Collapsed;
                this._main.BtnAddDevice.IsEnabled = true;
                this._main.BtnBack.IsEnabled = true;
                this._main.BtnNext.IsEnabled = true;
                this._main.Btncancel.IsEnabled = true;
            }
        }
        /// <summary>
        /// Work is queued with BeginInvoke, so it runs after the current event has finished; the
        /// try only surrounds the queuing. It returns without saving if the scanner's IP is missing
        /// from ScannerData. Otherwise it marks the scanner checked, records Check as dirty, adds
        /// any missing MyScanners and AvailableScanners entries, saves, and updates
        /// App.SelectedScanners and the in-memory item.
        /// </summary>
        private void ScannerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var listItem = GetVisualAncestor<ListBoxItem>(sender as DependencyObject);
                    if (listItem != null)
                    {
                        Scanner mfp = listItem.Content as Scanner;
                        NSTData nstDataObj = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                        Scanner objMfp = nstDataObj?.ScannerData?.Items?.FirstOrDefault(item => item.IPAddress == mfp.IPAddress);
                        if (objMfp == null)
                        {
                            return;
                        }
                        objMfp.CheckedScanner = true;
                        AddToDirtyScannerList(objMfp.ID, ProfileOrCopierUserAction.Check);
                        MyScanners myscanners = nstDataObj.MyScanners;
                        if (myscanners != null)
                        {
                            var value = myscanners.Items.FirstOrDefault(item => item.ID == mfp.ID);
                            if (value == null)
                            {
                                value = new CopierItem();
                                value.ID = mfp.ID;
                                myscanners.Add(value);
                            }
                        }
                        AvailableScanners availablescanners = nstDataObj.AvailableScanners;
                        if (availablescanners != null)
                        {
                            var value = availablescanners.Items.FirstOrDefault(item => item.ID == mfp.ID);
                            if (value == null)
                            {
                                value = new CopierItem();
                                value.ID = mfp.ID;
                                availablescanners.Add(value);
                            }
                        }
                        XmlHelper.SerializeToFileWithIPSyncObj(nstDataObj, App.NSTDataXML);
                        if (!App.SelectedScanners.Exists(Item => Item.IPAddress == mfp.IPAddress))
                        {
                            App.SelectedScanners.Add(mfp);
                        }
                        Scanner scanner = this._observableScannersList.FirstOrDefault(item => item.IPAddress == mfp.IPAddress);
                        if (scanner != null)
                        {
                            scanner.CheckedScanner = true;
                            scanner.SelectedScanner = true;
                        }
                    }

                }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ScannerCheckBox_Checked");
            }
        }

        /// <summary>
        /// Mirror of the Checked handler: it removes the MyScanners entry but keeps the
        /// AvailableScanners entry, and clears both flags in ScannerData. UnCheck is recorded as
        /// dirty even when the file could not be read.
        /// </summary>
        private void ScannerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var listItem = GetVisualAncestor<ListBoxItem>(sender as DependencyObject);
                    if (listItem != null)
                    {
                        Scanner mfp = listItem.Content as Scanner;
                        NSTData nstDataObj = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                        if (nstDataObj != null)
                        {
                            MyScanners myscanners = nstDataObj.MyScanners;
                            if (myscanners != null)
                            {
                                var value = myscanners.Items.FirstOrDefault(item => item.ID == mfp.ID);
                                if (value != null)
                                {
                                    myscanners.Remove(value);
                                }
                            }
                            var dataObj = nstDataObj.ScannerData.Items.FirstOrDefault(item => item.IPAddress == mfp.IPAddress);
                            if (dataObj != null)
                            {
                                dataObj.CheckedScanner = false;
                                dataObj.SelectedScanner = false;
                            }
                            XmlHelper.SerializeToFileWithIPSyncObj(nstDataObj, App.NSTDataXML);
                        }

                        AddToDirtyScannerList(mfp.ID, ProfileOrCopierUserAction.UnCheck);

                        if (App.SelectedScanners.Exists(Item => Item.IPAddress == mfp.IPAddress))
                        {
                            App.SelectedScanners.Remove(mfp);
                        }
                        Scanner scanner = this._observableScannersList.FirstOrDefault(item => item.IPAddress == mfp.IPAddress);
                        if (scanner != null)
                        {
                            scanner.CheckedScanner = false;
                            scanner.SelectedScanner = false;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ScannerCheckBox_UnChecked");
            }
        }

        /// <summary>
        /// Starts at the parent, so the element itself is never returned, and accepts T or any
        /// subclass; returns null when no ancestor matches.
        /// </summary>
        private static T GetVisualAncestor<T>(DependencyObject o) where T : DependencyObject
        {
            do
            {
                o = VisualTreeHelper.GetParent(o);
            }
            while (o != null && !typeof(T).IsAssignableFrom(o.GetType()));
            return (T)o;
        }

        /// <summary>
        /// Keeps one entry per ID, and a repeated action replaces the old one and moves the entry
        /// to the end. For example, check A, check B, then uncheck A gives [B:Check, A:UnCheck].
        /// </summary>
        public void AddToDirtyScannerList(String ID, ProfileOrCopierUserAction UserAction)
        {
            if (!App.DirtyScannersList.Exists(item => item.ID == ID))
            {
                DirtySacnner dirty = new DirtySacnner();
                dirty.ID = ID;
                dirty.UserAction = UserAction;
                App.DirtyScannersList.Add(dirty);
            }
            else
            {
                DirtySacnner dirty = App.DirtyScannersList.FirstOrDefault(Item => Item.ID == ID);
                App.DirtyScannersList.Remove(dirty);
                dirty.UserAction = UserAction;
                App.DirtyScannersList.Add(dirty);
            }
        }
        private void SubTitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The press position is taken relative to _main and also used as the hit-test point for
        /// this control. If the original source lies inside a ScrollBar, dragging is disabled, and
        /// a ScrollViewer source enables it. Any other source, or a null hit result, leaves the
        /// flag unchanged.
        /// </summary>
        private void SubTitleGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPosition = e.GetPosition(_main);

            var abc = e.OriginalSource;
            var hitResult = VisualTreeHelper.HitTest(this, startPosition);

            if (hitResult != null)
            {
                if (!abc.GetType().Equals(typeof(ScrollViewer)))
                {
                    var ls = FindVisualParent<ScrollBar>(abc as DependencyObject);
                    if (ls != null)
                    {
                        allowDragging = false;
                    }
                }
                else
                {
                    allowDragging = true;
                }
            }
        }
        /// <summary>
        /// Because the window moves with the mouse, the pointer's position relative to the window
        /// returns to startPosition after each move, so startPosition never needs updating. For
        /// example, a start of (100,50) and a current position of (110,45) move the window by +10
        /// and -5.
        /// </summary>
        private void SubTitleGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (allowDragging)
                {
                    Vector currentPosition = e.GetPosition(_main) - startPosition;
                    _main.Left = _main.Left + currentPosition.X;
                    _main.Top = _main.Top + currentPosition.Y;

                }
            }
        }

        private void txtscanstatusStopped_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
