/*
 * Main window of a WPF tool that manages scanners, scan profiles, folder monitoring profiles,
 * system options and remote scans. ShowPage decides which lists, editors and option panels are
 * visible. Profile and scanner edits are written at once to the NSTData XML file through
 * XmlHelper, and each edit is also recorded in App-level pending lists (dirty, deleted,
 * set-as-default). Apply serializes those lists into the scanner data, clears them, and hands the
 * work to ProfileOperation. On the remote scan page, ScanImpl receives the scanned pages, and the
 * IsRemoteScanMFP property locks the left panels while a scan runs. Window_Loaded loads the data
 * and starts a status timer; Window_Closing stops the timer and scanImpl's FTP server and saves
 * the window size.
 */
using NetworkScannerToolNew.Color_Schemes;
using NetworkScannerToolNew.RemoteScan;
using ProfileOperations;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// MainWindow main part: start, closing, pages and the tool buttons
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        /// <summary>
        /// Name of the profile being saved. BtnProperties_Click sets it to the selected profile's
        /// name when editing, and SaveProfile looks the profile (and any same-named entry) up by
        /// it.
        /// </summary>
        private string _profileName;
        /// <summary>
        /// Format strings filled by LoadAcquireProperties on first use. The combo's SelectedIndex
        /// is used as an index into this list, so it must stay aligned item by item with alldates.
        /// </summary>
        private List<string> dateFormats = new List<string>();
        /// <summary>
        /// Display items bound to the date format combo. Entry i must stand for dateFormats[i],
        /// because AcquirePropertiesClosed maps the selected index back through dateFormats.
        /// </summary>
        private List<string> alldates = new List<string>();
        /// <summary>
        /// Cleared by DisplayToolArea whenever a page is shown.
        /// </summary>
        private bool IsToolsAreaHidden = false;
        /// <summary>
        /// Read by GetAutoHideOption: true shows the auto-hidden strip, false shows the wide side
        /// panel.
        /// </summary>
        private bool _isSidePanelHidden = false;

        #endregion Fields

        #region Properties

        public double SubWinTop
        {
            get { return subWinTop; }
            set { subWinTop = value; }
        }

        public double SubWinLeft
        {
            get { return subWinLeft; }
            set { subWinLeft = value; }
        }

        /// <summary>
        /// Stored in the IsRemoteScanMFPProperty dependency property through GetValue/SetValue
        /// rather than in a field. OnIsRemoteScanMFPChanged below is the handler for changes of
        /// this value.
        /// </summary>
        public bool IsRemoteScanMFP
        {
            get { return (bool)GetValue(IsRemoteScanMFPProperty); }
            set { SetValue(IsRemoteScanMFPProperty, value); }
        }

        private static void OnIsRemoteScanMFPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // While a remote scan runs the pages stay locked; when it ends its result is shown
            MainWindow mainWindow = d as MainWindow;
            // e.NewValue is the boxed bool just set. With false, the panels are enabled before the
            // result is shown, so the result appears with the pages already usable again.
            if ((bool)e.NewValue)
            {
                mainWindow.DisableLeftPanels();
            }
            else
            {
                mainWindow.EnableLeftPanels();
                mainWindow.ShowRemoteScanResult();
            }
        }

        private static void WinNonClientFrameEdges_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The frame edges only matter to the Windows glass frame; nothing to redraw here.
        }

        #endregion Properties

        #region Constructor, Loaded and Closing

        public MainWindow()
        {
            // InitializeComponent creates the named controls from XAML, so it must run before any
            // of them is used below; otherwise AddNewProfileCtrl and the rest would still be null.
            InitializeComponent();
            // The embedded panels raise their events without a null check: each one has its handler
            AddNewProfileCtrl.OKSelected += AddProfileOK_Click;
            AddNewProfileCtrl.CancelSelected += AddProfileCancel_Click;
            AddNewProfileCtrl.SendToFolderSelected += SendToFolderSelected;
            AddNewProfileCtrl.ImageProcessingSelected += ProfileOption_Selected;
            AddNewProfileCtrl.OCRPropertiesSelected += ProfileOption_Selected;
            AddNewProfileCtrl.LaunchProgramSelected += LaunchProgramSelected;
            AddNewProfileCtrl.OverrideScannerFileNameSelected += OverrideScannerFileNameSelected;
            // The checked and unchecked events of all five profile options go to one handler, so
            // the OCR, image processing and recently-received states are recomputed after any
            // toggle.
            AddNewProfileCtrl.ImageProcessingCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.ImageProcessingUnCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.OCRPropertiesCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.OCRPropertiesUnCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.LaunchProgramCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.LaunchProgramUnCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.OverrideScannerCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.OverrideScannerUnCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.SendToFolderCheckedEvent += ProfileOption_Changed;
            AddNewProfileCtrl.SendToFolderUnCheckedEvent += ProfileOption_Changed;
            // OK and Cancel of each option panel share one handler. The handler tells them apart
            // by comparing the sender with that panel's OKBtn.
            SendToFolderControl.SendToFolderOKSelected += SendToFolderClosed;
            SendToFolderControl.SendToFolderCancelSelected += SendToFolderClosed;
            LaunchApplicationsOptionsCtrl.LaunchApplicationsOKSelected += LaunchApplicationsClosed;
            LaunchApplicationsOptionsCtrl.LaunchApplicationsCancelSelected += LaunchApplicationsClosed;
            AcquirePropertiesCtrl.AcquirePropertiesOKSelected += AcquirePropertiesClosed;
            AcquirePropertiesCtrl.AcquirePropertiesCancelSelected += AcquirePropertiesClosed;
            AddNewFolderMonitorProfileCtrl.OKSelected += AddFolderMonitorProfileOK_Click;
            AddNewFolderMonitorProfileCtrl.CancelSelected += AddFolderMonitorProfileCancel_Click;
            // The three collections are created before they are bound as ItemsSource. The shown
            // code only adds, removes or replaces items in these instances, so the lists follow
            // the changes through collection change notifications.
            _observableScannersList = new System.Collections.ObjectModel.ObservableCollection<Scanner>();
            _observableProfileList = new System.Collections.ObjectModel.ObservableCollection<Profile>();
            _observableMonitorProfileList = new System.Collections.ObjectModel.ObservableCollection<MonitoringProfile>();
            ProfilesListItemListView.ItemsSource = _observableProfileList;
            ScannersListItemListView.ItemsSource = _observableScannersList;
            FolderMonitoringProfilesList_View.ItemsSource = _observableMonitorProfileList;
            ThumbnailList.ItemsSource = _imageThumbs;
            // The saved size is used only when the config was loaded and both dimensions are
            // positive. For example, a width of 0 (no size saved yet) keeps the size from the
            // XAML.
            if (App.config != null && App.config.WindowWidth > 0 && App.config.WindowHeight > 0)
            {
                Width = App.config.WindowWidth;
                Height = App.config.WindowHeight;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reset runs on the data file before LoadScannersFromXML, so the scanners list
                // is built from the file after the blocked status has been reset.
                ResetBlockedScannerStatus(App.NSTDataXML);
                LoadScannersFromXML();
                LoadFolderMonitorDataFromXML();
                UpdateWizardCancelledOrNotLaunchedStatus();
                // After the lists' own Loaded handlers, which show their "no profiles" panels
                Dispatcher.BeginInvoke(new Action(() => ShowPage(App.CurrentPage)), DispatcherPriority.Loaded);

                // The status is queried once right away and then on every tick. The interval in
                // milliseconds comes from the timeout settings, with the default constant used
                // when the setting is absent.
                GetStatusOfCopier();
                _scannerStatusTmr = new DispatcherTimer();
                _scannerStatusTmr.Interval = TimeSpan.FromMilliseconds(App.QueryConfigValue(App.NSTTimeOutSettingsNode.MFPNASTimerInterval, App.NSTTimeoutSettingsDefault.MFPNASTimerInterval));
                _scannerStatusTmr.Tick += (s, args) => GetStatusOfCopier();
                _scannerStatusTmr.Start();
            }
            catch (Exception ex)
            {
                // A failure is only logged. The window stays open with whatever loaded before the
                // exception, and if the timer was not started yet, it is not started.
                LogUtility.Logger.WriteLog(ex.Message, "Window_Loaded");
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Scanned files not saved yet: ask first, the question closes the window itself
                if (_isRemoteScanExecuted && App.ReceivedFiles.Exists(File.Exists))
                {
                    // Queued with BeginInvoke, so the confirmation opens after this Closing
                    // handler has returned. The early return also skips stopping the timer and the
                    // FTP server and saving the size for this attempt; the later close does them.
                    // Exists(File.Exists) is true only when at least one received path is still on
                    // disk.
                    e.Cancel = true;
                    Dispatcher.BeginInvoke(new Action(DeleteRemoteScannedFileConfirmation));
                    return;
                }

                // Stopping the timer prevents GetStatusOfCopier ticks from running while the
                // window shuts down.
                if (_scannerStatusTmr != null)
                {
                    _scannerStatusTmr.Stop();
                }
                // scanImpl exists only after ExecuteScanButton_Click has created it for a remote
                // scan.
                if (scanImpl != null)
                {
                    scanImpl.StopFtpServer();
                }

                // The config file is read again and written back with only the two size fields
                // changed. The size is kept only in the Normal state, so closing while maximized
                // keeps the previously saved size; the cast truncates, e.g. 1024.8 becomes 1024.
                NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                if (config != null && WindowState == WindowState.Normal)
                {
                    config.WindowWidth = (int)ActualWidth;
                    config.WindowHeight = (int)ActualHeight;
                    XmlHelper.SerializeToFileWithIPSyncObj(config, App.NstConfigXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Window_Closing");
            }
        }

        #endregion Constructor, Loaded and Closing

        #region Pages

        private void PagePanel_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag holds the name of a Page member. Convert.ToString turns it
            // into text, and Enum.Parse maps it to the member.
            Page page = (Page)Enum.Parse(typeof(Page), Convert.ToString(((FrameworkElement)sender).Tag));
            // The check applies only when leaving the remote scan page after a scan has run and
            // files were received. SaveRemoteScannedFile returning false keeps the user on the
            // page; clicking remote scan again, or switching between other pages, skips it.
            if (App.CurrentPage == Page.RemoteScan && page != Page.RemoteScan && _isRemoteScanExecuted && App.ReceivedFiles.Count > 0 && !SaveRemoteScannedFile())
            {
                return;
            }
            ShowPage(page);
        }

        private void ShowPage(Page page)
        {
            // Set first so the handlers that test App.CurrentPage (list Loaded, selection) see the
            // new page during the changes below.
            App.CurrentPage = page;

            // Every list, empty-state panel and editor is collapsed first, and the switch turns
            // back on only what the page needs. An editor left open on one page therefore never
            // stays over another.
            ProfilesListItemListView.Visibility = Visibility.Collapsed;
            ScannersListItemListView.Visibility = Visibility.Collapsed;
            FolderMonitoringProfilesList_View.Visibility = Visibility.Collapsed;
            NoProfilePanel.Visibility = Visibility.Collapsed;
            NoProfilesFMPanel.Visibility = Visibility.Collapsed;
            AddNewProfileCtrl.Visibility = Visibility.Collapsed;
            SendToFolderControl.Visibility = Visibility.Collapsed;
            AddNewFolderMonitorProfileCtrl.Visibility = Visibility.Collapsed;
            AddScannerManuallyGrid.Visibility = Visibility.Collapsed;
            SystemOptionsGrid.Visibility = page == Page.SystemOptions ? Visibility.Visible : Visibility.Collapsed;
            RemoteScanGrid.Visibility = page == Page.RemoteScan ? Visibility.Visible : Visibility.Collapsed;

            // Only the option panel of the current page stays visible in the tools area, which
            // DisplayToolArea then shows.
            ProfileOptionsPanel.Visibility = page == Page.Profiles ? Visibility.Visible : Visibility.Collapsed;
            ScannersOptionsPanel.Visibility = page == Page.Scanners ? Visibility.Visible : Visibility.Collapsed;
            RemoteScanOptionsPanel.Visibility = page == Page.RemoteScan ? Visibility.Visible : Visibility.Collapsed;
            FolderMonitoringOptionsPanel.Visibility = page == Page.FolderMonitoring ? Visibility.Visible : Visibility.Collapsed;
            DisplayToolArea();

            switch (page)
            {
                case Page.Profiles:
                    DisplayListView();
                    // The empty-state panel shows only on the Profiles page when the list has no
                    // profiles; e.g. 0 profiles makes it visible.
                    NoProfilePanel.Visibility = _observableProfileList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                    break;
                case Page.Scanners:
                    DisplayListView();
                    break;
                case Page.FolderMonitoring:
                    DisplayListView();
                    ShowHideNoProfilesPanel();
                    break;
                case Page.SystemOptions:
                    // System options and remote scan hide Apply. The other pages leave its
                    // visibility as it was.
                    ProfileApplyButton.Visibility = Visibility.Collapsed;
                    // Each visit starts with the custom FTP login unchecked and its fields
                    // disabled, so SystemOptionsSave_Click does nothing until the user checks the
                    // box again.
                    CustomFTPLoginChkBox.IsChecked = false;
                    EnableDisableCustomFTPLogin(false);
                    break;
                case Page.RemoteScan:
                    ProfileApplyButton.Visibility = Visibility.Collapsed;
                    // Only scanners flagged RemoteScan are offered. ToList takes a snapshot, so
                    // scanners added later appear only after the page is shown again.
                    UCScanChoose.ItemsSource = _observableScannersList.Where(item => item.RemoteScan).ToList();
                    break;
            }
        }

        private void DisplayToolArea()
        {
            ToolsArea.Visibility = Visibility.Visible;
            IsToolsAreaHidden = false;
        }

        private void BtnHideSidePanel_Click(object sender, RoutedEventArgs e)
        {
            _isSidePanelHidden = true;
            GetAutoHideOption();
        }

        private void BtnWidePane_Click(object sender, RoutedEventArgs e)
        {
            _isSidePanelHidden = false;
            GetAutoHideOption();
        }

        /// <summary>
        /// Shows the side panel wide or in its auto-hidden form
        /// </summary>
        public void GetAutoHideOption()
        {
            // The two panels are kept mutually exclusive: exactly one of them is visible for
            // either value of the flag.
            SidePanel.Visibility = _isSidePanelHidden ? Visibility.Collapsed : Visibility.Visible;
            AutoHiddenOptions.Visibility = _isSidePanelHidden ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CmnHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            App.UserManual_Click();
        }

        private void BtnPreferences_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally with this window as owner, so it stays on top of it and the call
            // returns only after it closes.
            Preferences preferences = new Preferences();
            preferences.Owner = this;
            preferences.ShowDialog();
        }

        private void BtnAboutImg_Click(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.Owner = this;
            about.ShowDialog();
        }

        #endregion Pages

        #region Lists

        private void ProfilesListItemListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Other methods also call this handler with null arguments (cancel and delete) to
            // resize the columns and refresh the empty-state panel after the list changed.
            ProfilesListItemListView_SizeChanged(sender, null);
            // Limited to the Profiles page, so the empty-state panel cannot appear over another
            // page when the list loads.
            if (App.CurrentPage == Page.Profiles)
            {
                NoProfilePanel.Visibility = _observableProfileList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void ProfilesListItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared. App.SelectedProfile then keeps
            // the last profile, while the profile options are disabled.
            Profile profile = ProfilesListItemListView.SelectedItem as Profile;
            if (profile != null)
            {
                App.SelectedProfile = profile;
            }
            if (App.CurrentPage == Page.Profiles)
            {
                EnableDisableProfileOptions(profile != null);
            }
        }

        private void UpdateColumnsWidth(ListView listView)
        {
            UpdateScannerColumnsWidth(listView);
        }

        /// <summary>
        /// Walks up the visual tree and returns the element itself if it already is a T, or null
        /// when the root is passed without a match. For example, a CheckBox in a ListBoxItem
        /// template returns that ListBoxItem; a null start returns null.
        /// </summary>
        private static T GetVisualAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as T;
        }

        private void ProfileCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ProfileCheckChanged(sender, true);
        }

        private void ProfileCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            ProfileCheckChanged(sender, false);
        }

        /// <summary>
        /// A profile checked or unchecked by the user: kept in MyProfiles and pushed to the scanners on Apply
        /// </summary>
        private void ProfileCheckChanged(object sender, bool isChecked)
        {
            try
            {
                // The sender is the row's CheckBox, and its ListBoxItem ancestor holds the bound
                // Profile as Content.
                ListBoxItem listBoxItem = GetVisualAncestor<ListBoxItem>(sender as DependencyObject);
                // The early return covers changes that change nothing: checking a profile already
                // in CheckedProfiles, or unchecking one that is not there. For example, checking
                // "A" while "A" is listed returns at once.
                Profile profile = listBoxItem == null ? null : listBoxItem.Content as Profile;
                // The binding sets the boxes of checked profiles while the list loads: nothing changed then
                if (profile == null || App.CheckedProfiles.Exists(item => item.Name == profile.Name) == isChecked)
                {
                    return;
                }

                // NSTData is read from disk for each change, so the update works on the current
                // file content. A null result drops the change without touching the App lists.
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (nstData == null)
                {
                    return;
                }
                Profile storedProfile = nstData.Profiles.Items.FirstOrDefault(item => item.Name == profile.Name);
                if (storedProfile != null)
                {
                    storedProfile.CheckedProfile = isChecked;
                }
                ProfileItem myProfile = nstData.MyProfiles.Items.FirstOrDefault(item => item.Name == profile.Name);
                // Both directions are guarded, so MyProfiles never gets a duplicate entry and a
                // missing entry is not removed. For example, checking a profile that already has
                // an entry adds nothing.
                if (isChecked && myProfile == null)
                {
                    nstData.MyProfiles.Add(new ProfileItem() { Name = profile.Name });
                }
                else if (!isChecked && myProfile != null)
                {
                    nstData.MyProfiles.Remove(myProfile);
                }
                // The file is written before the in-memory lists change. If serialization throws,
                // the catch only logs, and App.CheckedProfiles and the row keep their old state.
                XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);

                if (isChecked)
                {
                    App.CheckedProfiles.Add(profile);
                }
                else
                {
                    App.CheckedProfiles.RemoveAll(item => item.Name == profile.Name);
                }
                profile.CheckedProfile = isChecked;
                // Selecting the row also raises SelectionChanged for it, which updates
                // App.SelectedProfile and the profile options.
                listBoxItem.IsSelected = true;
                // Recorded as Check or UnCheck. AddDirtyProfile replaces any earlier pending
                // action for this name.
                AddDirtyProfile(profile.Name, isChecked ? ProfileOrCopierUserAction.Check : ProfileOrCopierUserAction.UnCheck);
                EnableDisableApplyButton(true);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProfileCheckChanged");
            }
        }

        private void ScannerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only checking is handled here: a scanner already in CheckedScanners (matched by
                // IPAddress) returns at once.
                ListBoxItem listBoxItem = GetVisualAncestor<ListBoxItem>(sender as DependencyObject);
                Scanner clickedScanner = listBoxItem == null ? null : listBoxItem.Content as Scanner;
                if (clickedScanner == null || App.CheckedScanners.Exists(item => item.IPAddress == clickedScanner.IPAddress))
                {
                    return;
                }

                NSTData objNstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (objNstData == null)
                {
                    return;
                }
                // MyScanners entries are matched by ID, while the ScannerData entry below is found
                // by IPAddress.
                if (!objNstData.MyScanners.Items.Exists(item => item.ID == clickedScanner.ID))
                {
                    objNstData.MyScanners.Add(new CopierItem() { ID = clickedScanner.ID });
                }
                // The stored scanner is marked both checked and selected. If no stored entry has
                // this address, only MyScanners changes in the file.
                Scanner managingScanner = objNstData.ScannerData.Items.Find(item => item.IPAddress == clickedScanner.IPAddress);
                if (managingScanner != null)
                {
                    managingScanner.CheckedScanner = true;
                    managingScanner.SelectedScanner = true;
                }
                XmlHelper.SerializeToFileWithIPSyncObj(objNstData, App.NSTDataXML);

                // Same order as for profiles: the file is saved first, then the App list, the list
                // item and the pending scanner changes are updated.
                App.CheckedScanners.Add(clickedScanner);
                clickedScanner.CheckedScanner = true;
                listBoxItem.IsSelected = true;
                AddDirtyScanner(clickedScanner.ID, ProfileOrCopierUserAction.Check);
                EnableDisableApplyButton(true);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ScannerCheckBox_Checked");
            }
        }

        #endregion Lists

        #region Pending device changes

        private void AddDirtyProfile(string profileName, ProfileOrCopierUserAction userAction)
        {
            // A profile still new stays new until it has reached the scanners
            if (userAction == ProfileOrCopierUserAction.Update && App.DirtyProfilesList.Exists(item => item.ProfileName == profileName && item.UserAction == ProfileOrCopierUserAction.New))
            {
                return;
            }
            // Each profile name keeps at most one pending entry, holding the latest action; e.g.
            // Check and then UnCheck of "A" leaves only UnCheck. An Update after New is the
            // exception: it is skipped above, so the profile is still sent as new.
            App.DirtyProfilesList.RemoveAll(item => item.ProfileName == profileName);
            App.DirtyProfilesList.Add(new DirtyProfile() { ProfileName = profileName, UserAction = userAction });
        }

        private void AddDirtyScanner(string scannerId, ProfileOrCopierUserAction userAction)
        {
            // Same rule by scanner ID, without the New exception: a later Update replaces a
            // pending New.
            App.DirtyScannersList.RemoveAll(item => item.ID == scannerId);
            App.DirtyScannersList.Add(new DirtySacnner() { ID = scannerId, UserAction = userAction });
        }

        /// <summary>
        /// Enables Apply when changes wait for the scanners: the given flag, the user's changes not applied yet,
        /// and (checkScannerData) profile entries in NSTData still waiting to be added, updated or deleted
        /// </summary>
        private void EnableDisableApplyButton(bool enable, bool checkScannerData = true)
        {
            // Any pending in-memory change enables the button without reading the file. For
            // example, enable false with one deleted scanner still gives true.
            bool isEnabled = enable || App.DirtyProfilesList.Count > 0 || App.DirtyScannersList.Count > 0
                || App.DeletedProfiles.Count > 0 || App.DeletedScanners.Count > 0 || App.SetasDefaultList.Count > 0;
            try
            {
                // The file is read only when nothing is pending in memory and the caller asked for
                // it. If the read throws, isEnabled stays false, and the lines after the catch
                // still update the button.
                if (!isEnabled && checkScannerData)
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                    // OpCodes are stored as strings, so the enum names are compared as text.
                    // Blocked scanners and scanners without ProfileData do not count. For example,
                    // one unblocked scanner with an entry whose OpCode is "Delete" enables Apply.
                    string[] pending = { ProfileOpCode.Add.ToString(), ProfileOpCode.Update.ToString(), ProfileOpCode.Delete.ToString() };
                    isEnabled = nstData != null && nstData.ScannerData.Items.Exists(scanner => !scanner.Blocked && scanner.ProfileData != null
                        && scanner.ProfileData.Items.Exists(item => pending.Contains(item.OpCode)));
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EnableDisableApplyButton");
            }
            // The state before this call is kept in bApplyButtonPrevState, and then the new state
            // is applied.
            bApplyButtonPrevState = ProfileApplyButton.IsEnabled;
            ProfileApplyButton.IsEnabled = isEnabled;
            ProfileApplyButton.Opacity = isEnabled ? 1 : 0.5;
        }

        /// <summary>
        /// Apply: writes the pending changes into NSTData and pushes them to the scanners
        /// </summary>
        private void ProfileApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The three writes read the App pending lists, so they must run before the lists
                // are cleared. If any of them throws, the lists stay as they were and the catch
                // only logs.
                SerializeDeletedCopierAndProfile();
                SerializeDirtyProfilesIntoScannerData();
                SerializeDirtyScannersData();
                App.DirtyProfilesList.Clear();
                App.DirtyScannersList.Clear();
                App.DeletedProfiles.Clear();
                App.DeletedScanners.Clear();
                App.SetasDefaultList.Clear();

                // The scanner communication window shows each result; when it closes, Apply shows what still waits
                profilsave = new ProfileOperation();
                // When the communication window closes, false with the file check means the button
                // reflects only changes made since, plus profile entries still pending in the
                // file.
                profilsave.ApplicationCloseEvent += (s, args) => EnableDisableApplyButton(false);
                profilsave.DoProfileOperationForUpdateNow(false);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProfileApplyButton_Click");
            }
        }

        private void UpdateProfileOpcodeOfScanner(Scanner scanner, ProfileOpCode fromOpCode, ProfileOpCode toOpCode)
        {
            try
            {
                // The scanner is matched by ID in a freshly read file. Each of its profile entries
                // with fromOpCode is rewritten to toOpCode, e.g. Add to Update. Nothing is written
                // when the scanner or its ProfileData is missing.
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                Scanner storedScanner = nstData == null ? null : nstData.ScannerData.Items.FirstOrDefault(item => item.ID == scanner.ID);
                if (storedScanner != null && storedScanner.ProfileData != null)
                {
                    foreach (ProfileInfo item in storedScanner.ProfileData.Items.Where(item => item.OpCode == fromOpCode.ToString()))
                    {
                        item.OpCode = toOpCode.ToString();
                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateProfileOpcodeOfScanner");
            }
        }

        private void RemoveProfileItemsFromScanner(Scanner scanner, ProfileOpCode opCode)
        {
            try
            {
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                Scanner storedScanner = nstData == null ? null : nstData.ScannerData.Items.FirstOrDefault(item => item.ID == scanner.ID);
                if (storedScanner != null && storedScanner.ProfileData != null)
                {
                    // ToList copies the matches first, so removing items from ProfileData does not
                    // change the sequence being enumerated.
                    foreach (ProfileInfo item in storedScanner.ProfileData.Items.Where(item => item.OpCode == opCode.ToString()).ToList())
                    {
                        storedScanner.ProfileData.Remove(item);
                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "RemoveProfileItemsFromScanner");
            }
        }

        private bool ProgramIsRunning(string path)
        {
            // Matches by process name, which is the file name without extension. For example,
            // "C:\Tools\viewer.exe" matches any running process named "viewer", whatever its
            // folder.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path)).Length > 0;
        }

        #endregion Pending device changes

        #region Profiles page

        private void AddProfileCancel_Click(object sender)
        {
            AddNewProfileCtrl.Visibility = Visibility.Collapsed;
            SendToFolderControl.Visibility = Visibility.Collapsed;
            // Edit mode is cleared, so the next open of the editor starts as an add. The Loaded
            // call then refreshes the column widths and the empty-state panel.
            _isEditProfile = false;
            DisplayListView();
            ProfilesListItemListView_Loaded(ProfilesListItemListView, null);
        }

        private void ProfileOption_Changed(object sender)
        {
            // Called after every option toggle and after BtnProperties_Click has loaded a profile,
            // so the dependent states follow the current checkbox values.
            CheckOCRDetailEnableDisable();
            CheckImageProcessingDetailEnableDisable();
            EnableDisableDisplayInRecentReceivedOption();
        }

        private void ProfileOption_Selected(object sender)
        {
            // The image processing and OCR detail settings have no panel in this program
        }

        private void ShowProfileOptionPanel(UserControl panel)
        {
            // Visibility is set before DisplayUIElement runs, and it is cleared only after
            // HideUIElement in the hide method, so both helpers act on a panel that is still
            // visible.
            panel.Visibility = Visibility.Visible;
            DisplayUIElement(panel);
        }

        private void HideProfileOptionPanel(UserControl panel)
        {
            HideUIElement(panel);
            panel.Visibility = Visibility.Collapsed;
        }

        private void SendToFolderSelected(object sender)
        {
            // The panel is reloaded from _moveToFolder on each open. Each rule box is checked only
            // when the stored rule equals its text, so a rule other than these three leaves all
            // three unchecked.
            SendToFolderControl.SaveInTxtBox.Text = _moveToFolder.TargetPath;
            SendToFolderControl.CreateSubFolderChkBox.IsChecked = _moveToFolder.CreateSubFolder;
            SendToFolderControl.TimeRule.IsChecked = _moveToFolder.SubFolderRule == "Y/M/D/H";
            SendToFolderControl.DateRule.IsChecked = _moveToFolder.SubFolderRule == "Y/M/D";
            SendToFolderControl.MonthRule.IsChecked = _moveToFolder.SubFolderRule == "Y/M";
            ShowProfileOptionPanel(SendToFolderControl);
        }

        /// <summary>
        /// The folder and the date sub folder (the rules the flow reads: Y/M/D/H, Y/M/D, Y/M)
        /// </summary>
        private void SendToFolderClosed(object sender)
        {
            // Only OK copies the values back. Cancel just hides the panel and leaves _moveToFolder
            // as it was.
            if (sender == SendToFolderControl.OKBtn)
            {
                _moveToFolder.TargetPath = SendToFolderControl.SaveInTxtBox.Text.Trim();
                _moveToFolder.CreateSubFolder = SendToFolderControl.CreateSubFolderChkBox.IsChecked == true;
                // The time rule wins, then the month rule, and anything else gives "Y/M/D"; e.g.
                // with no box checked the rule becomes "Y/M/D".
                _moveToFolder.SubFolderRule = SendToFolderControl.TimeRule.IsChecked == true ? "Y/M/D/H" : SendToFolderControl.MonthRule.IsChecked == true ? "Y/M" : "Y/M/D";
            }
            HideProfileOptionPanel(SendToFolderControl);
        }

        private void LaunchProgramSelected(object sender)
        {
            LaunchApplicationsOptionsCtrl.ProgramFileTxtBox.Text = _launchPgm.AppPath;
            // Type 3 checks the custom box and any other type checks the image box. The type
            // itself goes to the static CmdArgumentType, which LaunchApplicationsClosed reads back
            // on OK.
            if (_launchPgm.CmdArg.Type == 3)
            {
                LaunchApplicationsOptionsCtrl.CustomChkBox.IsChecked = true;
            }
            else
            {
                LaunchApplicationsOptionsCtrl.ImageChkBox.IsChecked = true;
            }
            LaunchApplicationsOptions.CmdArgumentType = _launchPgm.CmdArg.Type;
            LaunchApplicationsOptionsCtrl.CmdLineParamTxtBox.Text = _launchPgm.CmdArg.Value;
            ShowProfileOptionPanel(LaunchApplicationsOptionsCtrl);
        }

        private void LaunchApplicationsClosed(object sender)
        {
            if (sender == LaunchApplicationsOptionsCtrl.OKBtn)
            {
                // The program path is trimmed, while the command-line value is kept exactly as
                // typed.
                _launchPgm.AppPath = LaunchApplicationsOptionsCtrl.ProgramFileTxtBox.Text.Trim();
                _launchPgm.CmdArg.Type = LaunchApplicationsOptions.CmdArgumentType;
                _launchPgm.CmdArg.Value = LaunchApplicationsOptionsCtrl.CmdLineParamTxtBox.Text;
            }
            HideProfileOptionPanel(LaunchApplicationsOptionsCtrl);
        }

        /// <summary>
        /// Scan file name: a date in one of the culture's formats, or a custom prefix
        /// </summary>
        private void OverrideScannerFileNameSelected(object sender)
        {
            // The formats are loaded only once, when the list is still empty. SaveProfile uses the
            // same lazy load.
            if (dateFormats.Count == 0)
            {
                LoadAcquireProperties();
            }
            AcquirePropertiesCtrl.CurrentDateFormatCombo.ItemsSource = alldates;
            // IndexOf gives -1 for a stored format that is not in the list (or a null value), and
            // Math.Max turns that into 0, so the first format is selected.
            AcquirePropertiesCtrl.CurrentDateFormatCombo.SelectedIndex = Math.Max(0, dateFormats.IndexOf(_overrdScanfileName.DateFormat.Value));
            AcquirePropertiesCtrl.CustomPrefixTxtBox.Text = _overrdScanfileName.CustomPrefix.Value;
            // The two radios are set from one flag, so exactly one of them starts checked.
            AcquirePropertiesCtrl.CustomPrefixRadio.IsChecked = _overrdScanfileName.CustomPrefix.Enabled;
            AcquirePropertiesCtrl.CurrentDateFormatRadio.IsChecked = !_overrdScanfileName.CustomPrefix.Enabled;
            ShowProfileOptionPanel(AcquirePropertiesCtrl);
        }

        private void AcquirePropertiesClosed(object sender)
        {
            if (sender == AcquirePropertiesCtrl.OKBtn)
            {
                bool isCustomPrefix = AcquirePropertiesCtrl.CustomPrefixRadio.IsChecked == true;
                // An empty custom prefix shows a message and returns before the panel is hidden,
                // so the panel stays open for correction.
                if (isCustomPrefix && string.IsNullOrWhiteSpace(AcquirePropertiesCtrl.CustomPrefixTxtBox.Text))
                {
                    MessageWindow.Show(Localization.Resources.CustomPrefixEmptyMsg, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                    return;
                }
                _overrdScanfileName.CustomPrefix.Enabled = isCustomPrefix;
                _overrdScanfileName.CustomPrefix.Value = AcquirePropertiesCtrl.CustomPrefixTxtBox.Text.Trim();
                _overrdScanfileName.DateFormat.Enabled = !isCustomPrefix;
                // A SelectedIndex of -1 (no selection) maps to the first format. With no formats
                // loaded, the value becomes empty.
                _overrdScanfileName.DateFormat.Value = dateFormats.Count > 0 ? dateFormats[Math.Max(0, AcquirePropertiesCtrl.CurrentDateFormatCombo.SelectedIndex)] : string.Empty;
            }
            HideProfileOptionPanel(AcquirePropertiesCtrl);
        }

        /// <summary>
        /// "Display in recently received" needs the scanned files kept in a folder
        /// </summary>
        private void EnableDisableDisplayInRecentReceivedOption()
        {
            bool isEnabled = AddNewProfileCtrl.MoveFileToFolderChkBox.IsChecked == true;
            AddNewProfileCtrl.RecentReceivedChkBX.IsEnabled = isEnabled;
            AddNewProfileCtrl.RecentReceivedChkBX.Opacity = isEnabled ? 1 : 0.5;
            // Unchecking it as well keeps a profile from keeping this option without a target
            // folder.
            if (!isEnabled)
            {
                AddNewProfileCtrl.RecentReceivedChkBX.IsChecked = false;
            }
        }

        private void BtnProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Profile selected = ProfilesListItemListView.SelectedItem as Profile;
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                // The file is read before the checks. A missing selection, an unreadable file or a
                // disabled Properties button ends the call without opening the editor.
                if (selected == null || nstData == null || !BtnProperties.IsEnabled)
                {
                    return;
                }
                // The profile's Flow holds the ID of its flow entry. If no flow matches, the
                // editor shows only the name, initial and description.
                Flow flow = nstData.Flows.Items.FirstOrDefault(item => item.ID == selected.Flow);

                // AddProfile_Click opens the editor in add mode. The lines after it switch the
                // editor to edit mode, so they must come after this call.
                AddProfile_Click(sender, e);
                _isEditProfile = true;
                _profileName = selected.Name;
                AddProfileImg.Source = (ImageSource)FindResource("AddProfilesDefault");
                AddNewProfileCtrl.AddNewProfileTxtBlk.Text = Localization.Resources.ProfilePropertiesText;
                AddNewProfileCtrl.ProfileNameTxtBox.Text = selected.Name;
                // The name is locked in edit mode, because SaveProfile finds the stored profile by
                // _profileName.
                AddNewProfileCtrl.ProfileNameTxtBox.IsEnabled = false;
                AddNewProfileCtrl.ProfileNameTxtBox.Opacity = 0.5;
                AddNewProfileCtrl.InitialTxtBox.Text = selected.Initial;
                AddNewProfileCtrl.DescriptionTxtBox.Text = selected.Description;
                if (flow != null)
                {
                    _enhanceImage = flow.EnhanceImage;
                    _launchPgm = flow.LaunchPgm;
                    _ocr = flow.Ocr;
                    _moveToFolder = flow.MoveToFolder;
                    _overrdScanfileName = flow.OverrdScanfileName;
                    _moveToCPOFolder = flow.MoveToCPOFolder;
                    // Option boxes that are disabled stay unchecked whatever the flow says. For
                    // example, OCR enabled in the flow with the OCR box disabled leaves the box
                    // unchecked.
                    AddNewProfileCtrl.ImgProcessingChkBox.IsChecked = AddNewProfileCtrl.ImgProcessingChkBox.IsEnabled && _enhanceImage.Enabled;
                    AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked = AddNewProfileCtrl.ConvertByOCRChkBox.IsEnabled && _ocr.Enabled;
                    AddNewProfileCtrl.OptimizePDFChkBox.IsChecked = AddNewProfileCtrl.OptimizePDFChkBox.IsEnabled && flow.OptimizeWebView.Enabled;
                    AddNewProfileCtrl.EmailChkBox.IsChecked = AddNewProfileCtrl.EmailChkBox.IsEnabled && flow.SendEmail.Enabled;
                    AddNewProfileCtrl.LaunchPgmChkBox.IsChecked = _launchPgm.Enabled;
                    AddNewProfileCtrl.OverrideScannerChkBox.IsChecked = _overrdScanfileName.Enabled;
                    AddNewProfileCtrl.MoveToCPOChkBox.IsChecked = _moveToCPOFolder.Enabled;
                    AddNewProfileCtrl.MoveFileToFolderChkBox.IsChecked = _moveToFolder.Enabled;
                    SendToFolderControl.SaveInTxtBox.Text = _moveToFolder.TargetPath;
                }
                ProfileOption_Changed(sender);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "BtnProperties_Click");
            }
        }

        /// <summary>
        /// Saves the profile of the profile panel with its flow into NSTData
        /// </summary>
        private void SaveProfile(bool isEdit)
        {
            try
            {
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (nstData == null)
                {
                    return;
                }
                // In edit mode the stored profile is found by name. In add mode a stored profile
                // with the same name is looked for instead, so it can be removed below.
                Profile profile = isEdit ? nstData.Profiles.Items.FirstOrDefault(item => item.Name == _profileName) : null;
                Profile deleted = isEdit ? null : nstData.Profiles.Items.FirstOrDefault(item => item.Name == _profileName);
                // Reached only in add mode. The old entry and its AvailableProfiles, MyProfiles
                // and deleted entries go, so the new profile does not sit next to a second profile
                // with the same name.
                if (deleted != null)
                {
                    // A new profile under a deleted profile's name replaces the pending deletion
                    nstData.Profiles.Remove(deleted);
                    nstData.AvailableProfiles.Items.RemoveAll(item => item.Name == _profileName);
                    nstData.MyProfiles.Items.RemoveAll(item => item.Name == _profileName);
                    nstData.DeletedProfiles.Items.RemoveAll(item => item.Name == _profileName);
                    App.DeletedProfiles.RemoveAll(item => item.Name == _profileName);
                }
                // Reached for every add, and for an edit whose profile is no longer stored. The
                // new profile gets a fresh GUID as flow ID, starts checked and selected, takes the
                // service port and the active FTP user, and is listed in AvailableProfiles and
                // MyProfiles.
                if (profile == null)
                {
                    profile = new Profile();
                    profile.Name = _profileName;
                    profile.Flow = Guid.NewGuid().ToString();
                    profile.CheckedProfile = true;
                    profile.SelectedProfile = true;
                    profile.Port = nstData.Service.Port;
                    profile.User = nstData.Service.ActiveFTPUsers;
                    nstData.Profiles.Add(profile);
                    nstData.AvailableProfiles.Add(new ProfileItem() { Name = profile.Name });
                    nstData.MyProfiles.Add(new ProfileItem() { Name = profile.Name });
                }
                // A flow is created under the profile's flow ID when none exists yet, so every
                // saved profile has a matching flow.
                Flow flow = nstData.Flows.Items.FirstOrDefault(item => item.ID == profile.Flow);
                if (flow == null)
                {
                    flow = new Flow();
                    flow.ID = profile.Flow;
                    nstData.Flows.Add(flow);
                }

                profile.Initial = AddNewProfileCtrl.InitialTxtBox.Text.Trim();
                profile.Description = AddNewProfileCtrl.DescriptionTxtBox.Text.Trim();
                flow.EnhanceImage = _enhanceImage;
                flow.LaunchPgm = _launchPgm;
                flow.Ocr = _ocr;
                flow.MoveToFolder = _moveToFolder;
                if (_overrdScanfileName.Enabled && !_overrdScanfileName.DateFormat.Enabled && !_overrdScanfileName.CustomPrefix.Enabled)
                {
                    // The panel was not opened: its default, the first of the culture's date formats
                    if (dateFormats.Count == 0)
                    {
                        LoadAcquireProperties();
                    }
                    _overrdScanfileName.DateFormat.Enabled = true;
                    _overrdScanfileName.DateFormat.Value = dateFormats.Count > 0 ? dateFormats[0] : string.Empty;
                }
                flow.OverrdScanfileName = _overrdScanfileName;
                flow.MoveToCPOFolder = _moveToCPOFolder;
                // Only when the option is enabled are the user name, password and MainUID read
                // from the editor.
                if (_moveToCPOFolder.Enabled)
                {
                    _moveToCPOFolder.UserName = AddNewProfileCtrl.CPOUserNameTxtBox.Text.Trim();
                    _moveToCPOFolder.Password = AddNewProfileCtrl.CPOPasswordBox.Password;
                    _moveToCPOFolder.MainUID = AddNewProfileCtrl.MainUID;
                }
                // These two flags are taken straight from the checkboxes, with no separate option
                // object kept for them.
                flow.SendEmail.Enabled = AddNewProfileCtrl.EmailChkBox.IsChecked == true;
                flow.OptimizeWebView.Enabled = AddNewProfileCtrl.OptimizePDFChkBox.IsChecked == true;
                // The file is saved before the list changes. If the save throws, the list,
                // App.CheckedProfiles and the pending changes stay as they were.
                XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);

                Profile listedProfile = _observableProfileList.FirstOrDefault(item => item.Name == profile.Name);
                if (listedProfile != null)
                {
                    // An existing row is replaced in place, keeping its position, and its old
                    // CheckedProfiles entry is dropped so that the new object is added back below.
                    // A new name is appended instead, and the per-user suffix moves on.
                    _observableProfileList[_observableProfileList.IndexOf(listedProfile)] = profile;
                    App.CheckedProfiles.RemoveAll(item => item.Name == profile.Name);
                }
                else
                {
                    _observableProfileList.Add(profile);
                    UpdateProfileSuffixInConfigFile();
                }
                if (profile.CheckedProfile)
                {
                    App.CheckedProfiles.Add(profile);
                }
                App.SelectedProfile = profile;
                ProfilesListItemListView.SelectedItem = profile;
                // Only checked profiles are marked as pending, as New or Update depending on
                // isEdit. An unchecked profile is saved in the file but not sent to the scanners.
                if (profile.CheckedProfile)
                {
                    AddDirtyProfile(profile.Name, isEdit ? ProfileOrCopierUserAction.Update : ProfileOrCopierUserAction.New);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SaveProfile");
            }
        }

        /// <summary>
        /// Next default profile name of the current user (GetProfileName reads this suffix)
        /// </summary>
        private void UpdateProfileSuffixInConfigFile()
        {
            NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
            // The user entry is the one whose Prefix equals the Windows identity name, compared
            // without case. With no match, or no config, nothing is written.
            ConfigUser user = config == null ? null : config.nstConfig.users.Items.FirstOrDefault(item => item.Prefix.Equals(App.WindowsIdentityName, StringComparison.OrdinalIgnoreCase));
            if (user != null)
            {
                // The suffix wraps from 999 back to 1; e.g. 5 becomes 6 and 999 becomes 1.
                user.Suffix = user.Suffix < 999 ? user.Suffix + 1 : 1;
                XmlHelper.SerializeToFileWithIPSyncObj(config, App.NstConfigXML);
            }
        }

        private void BtnDeleteProfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Profile profile = ProfilesListItemListView.SelectedItem as Profile;
                if (profile == null)
                {
                    return;
                }
                // The button shows its selected image while the dialog is open. ShowDialog blocks
                // until the dialog closes, and then the default image returns.
                DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesSelected");
                ProfileDelete profileDelete = new ProfileDelete();
                profileDelete.ShowActivated = true;
                profileDelete.Owner = this;
                profileDelete.MessageSubTxtBlk.Visibility = Visibility.Collapsed;
                // A default profile gets a different confirmation text. Both texts take the
                // profile name as {0}.
                profileDelete.SetMessageForDialog(string.Format(profile.DefaultProfile ? Localization.Resources.ConfirmDefaultProfileDeletion : Localization.Resources.ConfirmDelProfilesText, profile.Name));
                profileDelete.ShowDialog();
                DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesDefault");
                // Only button index 1 confirms. Any other result, including closing the dialog,
                // leaves the profile untouched.
                if (profileDelete.GetButtonIndex != 1)
                {
                    return;
                }

                // The deletion waits in App.DeletedProfiles and as a pending Delete until Apply.
                // The profile leaves the list and the checked profiles right away.
                App.DeletedProfiles.Add(new ProfileItem() { Name = profile.Name });
                AddDirtyProfile(profile.Name, ProfileOrCopierUserAction.Delete);
                App.CheckedProfiles.RemoveAll(item => item.Name == profile.Name);
                _observableProfileList.Remove(profile);
                GAUpdateNSTProfile(false, profile.Name, true);
                DisplayListView();
                ProfilesListItemListView_Loaded(ProfilesListItemListView, null);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "BtnDeleteProfile_Click");
            }
        }

        private void BtnSetAsDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Profile selected = ProfilesListItemListView.SelectedItem as Profile;
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (selected == null || nstData == null)
                {
                    return;
                }
                // Each stored profile whose flag must change is flipped and recorded. For example,
                // moving the default from A to B records A false and B true. Choosing the current
                // default again records nothing.
                foreach (Profile profile in nstData.Profiles.Items)
                {
                    bool isDefault = profile.Name == selected.Name;
                    if (profile.DefaultProfile != isDefault)
                    {
                        profile.DefaultProfile = isDefault;
                        App.SetasDefaultList.Add(new SetAsDefaultProfile() { ProfileName = profile.Name, profileStatus = isDefault });
                        // Only checked profiles go pending as Update, since only they are sent to
                        // the scanners.
                        if (profile.CheckedProfile)
                        {
                            AddDirtyProfile(profile.Name, ProfileOrCopierUserAction.Update);
                        }
                    }
                }
                XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);
                // The list objects are updated separately from the file's objects, and
                // Items.Refresh redraws the rows so the new default shows.
                foreach (Profile profile in _observableProfileList)
                {
                    profile.DefaultProfile = profile.Name == selected.Name;
                }
                ProfilesListItemListView.Items.Refresh();
                // false: Apply turns on because SetasDefaultList now holds entries, or stays as
                // the other pending changes decide if nothing changed.
                EnableDisableApplyButton(false);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "BtnSetAsDefault_Click");
            }
        }

        #endregion Profiles page

        #region Scanners page

        private void ScannerAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // OK and the advanced settings need a non-blank scanner address or host name.
            bool hasAddress = !string.IsNullOrWhiteSpace(GetCopierIdentifier());
            OKBtn.IsEnabled = hasAddress;
            OKBtn.Opacity = hasAddress ? 1 : 0.5;
            ShowAdvancedSettings.IsEnabled = hasAddress;
        }

        private void AddScannerCancel_Click(object sender, RoutedEventArgs e)
        {
            AddScannerManuallyGrid.Visibility = Visibility.Collapsed;
            ScannerNameDescriptionTxtBox.Text = string.Empty;
            // Clearing _addScanner and the edit flag means the next open of the editor starts a
            // fresh add. The OK handler also calls this method to close the editor.
            _addScanner = null;
            _isEditScanner = false;
            DisplayListView();
        }

        private async void AddScannerOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Scanner current = ScannersListItemListView.SelectedItem as Scanner;
                Scanner scanner = null;
                System.Xml.XmlDocument soapResponse = null;
                string soapText = null;
                // Editing with an unchanged IP skips validation and reuses the listed scanner,
                // e.g. when only the alias changed.
                if (_isEditScanner && current != null && current.IPAddress == IPAddressTxtBox.Text.Trim())
                {
                    scanner = current;
                }
                else
                {
                    Scanner validated = _addScanner ?? new Scanner();
                    if (IPAddressRadio.IsChecked == true)
                    {
                        // The IP is set only in IP mode. In host name mode, the identifier goes to
                        // validation with the host name flag set.
                        validated.IPAddress = GetCopierIdentifier().Trim();
                    }
                    if (_isEditScanner && current != null)
                    {
                        // The edited scanner keeps its ID, so SaveScanner replaces the stored
                        // entry instead of adding one.
                        validated.ID = current.ID;
                    }
                    // The animation covers the awaited validation. The catch calls EndAnimation as
                    // well, so a throw does not leave it running.
                    BeginAnimation();
                    var result = await DoValidateOperation(GetCopierIdentifier().Trim(), HostNameRadio.IsChecked == true, validated);
                    EndAnimation();
                    // A null result ends the call before the editor is closed, so the entered
                    // values stay for another try.
                    if (result == null)
                    {
                        return;
                    }
                    scanner = result.Item1;
                    soapText = result.Item2;
                    soapResponse = result.Item3;
                }
                SaveScanner(scanner, _isEditScanner ? current : null, soapText, soapResponse);
                AddScannerCancel_Click(sender, e);
            }
            catch (Exception ex)
            {
                EndAnimation();
                LogUtility.Logger.WriteLog(ex.Message, "AddScannerOK_Click");
            }
        }

        /// <summary>
        /// Keeps a validated (or edited) scanner in NSTData and the list; its profiles reach it on Apply
        /// </summary>
        private void SaveScanner(Scanner scanner, Scanner replaced, string soapText, System.Xml.XmlDocument soapResponse)
        {
            NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            if (nstData == null)
            {
                return;
            }
            // oldId is the edited scanner's ID, or the scanner's own ID when adding. The stored
            // entry, the list row and the checked entry are all found by it.
            string oldId = replaced == null ? scanner.ID : replaced.ID;
            Scanner stored = nstData.ScannerData.Items.FirstOrDefault(item => item.ID == oldId);
            // Three cases. A different validated object keeps the stored profile data and checked
            // flag. The stored object itself, or an unchanged-IP edit, uses the file's copy.
            // Nothing stored means a new scanner that starts checked.
            if (stored != null && stored != scanner && scanner != replaced)
            {
                scanner.ProfileData = stored.ProfileData;
                scanner.CheckedScanner = stored.CheckedScanner;
            }
            else if (stored != null)
            {
                scanner = stored;
            }
            else
            {
                scanner.CheckedScanner = true;
            }
            scanner.Alias = ScannerNameDescriptionTxtBox.Text.Trim();
            // The addressing mode change applies only to edits. Its flag is reset, so the change
            // is applied once.
            if (_isEditScanner && _CopierPropertiesUpdated.bIsHostAddressingModeUpdated)
            {
                scanner.HostAddressingMode = _CopierPropertiesUpdated.HostAddressingModeNew;
                SetHostAddressingBasedOnHostAddressingMode(ref scanner);
                _CopierPropertiesUpdated.bIsHostAddressingModeUpdated = false;
            }
            if (stored == null)
            {
                nstData.ScannerData.Add(scanner);
            }
            else
            {
                // Replaced in place, so the scanner keeps its position in ScannerData.
                nstData.ScannerData.Items[nstData.ScannerData.Items.IndexOf(stored)] = scanner;
            }
            // A scanner that is saved again is removed from DeletedScanners in the file.
            CopierItem deleted = nstData.DeletedScanners.Items.FirstOrDefault(item => item.ID == scanner.ID);
            if (deleted != null)
            {
                nstData.DeletedScanners.Remove(deleted);
            }
            // MyScanners lists only checked scanners. AvailableScanners lists every saved one, and
            // both are guarded against duplicates.
            if (scanner.CheckedScanner && !nstData.MyScanners.Items.Exists(item => item.ID == scanner.ID))
            {
                nstData.MyScanners.Add(new CopierItem() { ID = scanner.ID });
            }
            if (!nstData.AvailableScanners.Items.Exists(item => item.ID == scanner.ID))
            {
                nstData.AvailableScanners.Add(new CopierItem() { ID = scanner.ID });
            }
            XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);

            // The saved device answer is what ProfileData reads to build the profile posts
            string soapResponseFile = Path.Combine(Path.GetDirectoryName(App.NSTDataXML), scanner.IPAddress.Replace(":", ".") + "_SoapResponse.xml");
            // The XmlDocument is used when present, else the raw text; with neither, an earlier
            // file stays. The answer is stored next to NSTData, with colons replaced, e.g.
            // "fe80::1" gives "fe80..1_SoapResponse.xml".
            if (soapResponse != null)
            {
                soapResponse.Save(soapResponseFile);
            }
            else if (soapText != null)
            {
                File.WriteAllText(soapResponseFile, soapText, System.Text.Encoding.UTF8);
            }

            Scanner listed = _observableScannersList.FirstOrDefault(item => item.ID == oldId);
            if (listed != null)
            {
                // The row is replaced in place. The checked list is then rebuilt for this scanner
                // under its current object.
                _observableScannersList[_observableScannersList.IndexOf(listed)] = scanner;
            }
            else
            {
                _observableScannersList.Add(scanner);
            }
            App.CheckedScanners.RemoveAll(item => item.ID == oldId);
            if (scanner.CheckedScanner)
            {
                App.CheckedScanners.Add(scanner);
            }
            // New when adding, Update when replacing an edited scanner.
            AddDirtyScanner(scanner.ID, replaced == null ? ProfileOrCopierUserAction.New : ProfileOrCopierUserAction.Update);
            ScannersListItemListView.SelectedItem = scanner;
        }

        private void BtnScannerProperties_Click(object sender, RoutedEventArgs e)
        {
            Scanner scanner = ScannersListItemListView.SelectedItem as Scanner;
            if (scanner == null)
            {
                return;
            }
            // Opens the editor in add mode first. The following lines switch it to edit mode and
            // fill it from the selected scanner.
            AddScannerButton_Click(sender, e);
            _isEditScanner = true;
            AddScannerImg.Source = (ImageSource)FindResource("AddScannerDefault");
            AddScannerTxtBlk.Text = Localization.Resources.ScannerPropertiesText;
            ScannerNameDescriptionTxtBox.Text = scanner.Alias;
            HostNameTxtBox.Text = scanner.HostName;
            IPAddressTxtBox.Text = scanner.IPAddress;
        }

        private void DeleteScanner(Scanner scanner)
        {
            // The deletion waits until Apply. The scanner leaves the list at once, and it leaves
            // the checked list by IPAddress.
            App.DeletedScanners.Add(new CopierItem() { ID = scanner.ID });
            AddDirtyScanner(scanner.ID, ProfileOrCopierUserAction.Delete);
            App.CheckedScanners.RemoveAll(item => item.IPAddress == scanner.IPAddress);
            _observableScannersList.Remove(scanner);
        }

        private void BtnDeleteScanner_Click(object sender, RoutedEventArgs e)
        {
            Scanner scanner = ScannersListItemListView.SelectedItem as Scanner;
            if (scanner == null)
            {
                return;
            }
            ScannerDelete scannerDelete = new ScannerDelete();
            scannerDelete.Owner = this;
            scannerDelete.MessageSubTxtBlk.Visibility = Visibility.Collapsed;
            scannerDelete.SetMessageForDialog(string.Format(Localization.Resources.ConfirmDelscannerText, scanner.IPAddress));
            scannerDelete.ShowDialog();
            // Only button index 1 confirms the deletion.
            if (scannerDelete.GetButtonIndex == 1)
            {
                DeleteScanner(scanner);
                DisplayListView();
            }
        }

        private void BtnResetList_Click(object sender, RoutedEventArgs e)
        {
            if (MessageWindow.Show(Localization.Resources.ResetConfirmMessage, Localization.Resources.DisplayNST, MessageWindowButton.YesNo, MessageWindowImage.Question) == MessageWindowResult.Yes)
            {
                // ToList copies the list first, because DeleteScanner removes items from the
                // collection being iterated.
                foreach (Scanner scanner in _observableScannersList.ToList())
                {
                    DeleteScanner(scanner);
                }
                DisplayListView();
            }
        }

        private async void BtnAutoDetect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutoDetectSettingsCtrl autoDetectSettings = new AutoDetectSettingsCtrl();
                autoDetectSettings.Owner = this;
                autoDetectSettings.ShowDialog();
                // Cancel returns before anything is saved or searched.
                if (autoDetectSettings.IsCancelClicked)
                {
                    return;
                }
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (nstData != null)
                {
                    // The chosen settings are saved before the search runs.
                    nstData.AutoDetectConfig = autoDetectSettings.AutoDetectConfig;
                    XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);
                }

                // The flag and the disabled panels last for the whole search. The flag is reset
                // after the try/catch, so a throw still clears it.
                isAutoDetectInProgress = true;
                DisableScannerViewRightPanels();
                BeginAnimation();
                ScannersList scannersList = new ScannersList();
                // Discovery runs on a pool thread, so the window stays responsive. After the
                // await, the results are read on the UI thread.
                await System.Threading.Tasks.Task.Run(() => scannersList.AutoDiscovery());
                // Addresses already listed are skipped; e.g. 3 found with 1 listed leaves 2. These
                // are validated one by one, and a null result skips that scanner.
                List<Scanner> detected = scannersList.DetectedMfpList.Where(item => !_observableScannersList.Any(listed => listed.IPAddress == item.IPAddress)).ToList();
                foreach (Scanner mfp in detected)
                {
                    var result = await DoValidateOperation(mfp.IPAddress, false, mfp);
                    if (result != null)
                    {
                        SaveScanner(result.Item1, null, result.Item2, result.Item3);
                    }
                }
                EndAnimation();
                // The count is taken before validation. The message shows only when nothing new
                // was found, so new scanners that all fail validation give no message.
                if (detected.Count == 0)
                {
                    MessageWindow.Show(Localization.Resources.NoScannerDetectText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Information);
                }
            }
            catch (Exception ex)
            {
                EndAnimation();
                LogUtility.Logger.WriteLog(ex.Message, "BtnAutoDetect_Click");
            }
            isAutoDetectInProgress = false;
            DisplayListView();
        }

        private void BtnWebSetup_Click(object sender, RoutedEventArgs e)
        {
            Scanner scanner = ScannersListItemListView.SelectedItem as Scanner;
            if (scanner != null)
            {
                string host = scanner.IPAddress.Contains(":") ? "[" + scanner.IPAddress + "]" : scanner.IPAddress;
                // UseShellExecute lets the shell open the URL with the default browser.
                Process.Start(new ProcessStartInfo("http://" + host) { UseShellExecute = true });
            }
        }

        #endregion Scanners page

        #region System options page

        private void CustomFTPLoginChkBox_Changed(object sender, RoutedEventArgs e)
        {
            EnableDisableCustomFTPLogin(CustomFTPLoginChkBox.IsChecked == true);
        }

        /// <summary>
        /// Saves the FTP login the scanners send the scans with; every checked profile is updated on Apply
        /// </summary>
        private void SystemOptionsSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is saved unless the custom login box is checked.
                if (CustomFTPLoginChkBox.IsChecked != true)
                {
                    return;
                }
                _systemOptionsUpdated.AutoGenerateCheckBoxNew = AutoGenerateUNPWChkBox.IsChecked == true;
                // With auto-generate, both values come from FileHelper; otherwise they are the
                // typed name (trimmed) and the password as entered.
                _systemOptionsUpdated.UserNameNew = _systemOptionsUpdated.AutoGenerateCheckBoxNew ? FileHelper.GetFTPUserName() : UseNameTxtBox.Text.Trim();
                _systemOptionsUpdated.PasswordNew = _systemOptionsUpdated.AutoGenerateCheckBoxNew ? FileHelper.GetFTPPassword() : PasswordBox.Password;
                // An empty name or password shows a message, and nothing is written.
                if (string.IsNullOrEmpty(_systemOptionsUpdated.UserNameNew) || string.IsNullOrEmpty(_systemOptionsUpdated.PasswordNew))
                {
                    MessageWindow.Show(Localization.Resources.InvalidUsernameOrPasswordText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                    return;
                }

                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                // The account changed is the service user whose ID equals ActiveFTPUsers. Without
                // it, neither file is written.
                User user = nstData == null ? null : nstData.Service.Users.Items.FirstOrDefault(item => item.ID == nstData.Service.ActiveFTPUsers);
                if (user == null)
                {
                    return;
                }
                user.Name = _systemOptionsUpdated.UserNameNew;
                user.Password = _systemOptionsUpdated.PasswordNew;
                XmlHelper.SerializeToFileWithIPSyncObj(nstData, App.NSTDataXML);

                NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                if (config != null)
                {
                    // The config keeps only the user name as the custom FTP user ID.
                    config.nstConfig.CustomFTPUserID = user.Name;
                    XmlHelper.SerializeToFileWithIPSyncObj(config, App.NstConfigXML);
                }
                // Each checked profile goes pending as Update, so Apply sends the new login with
                // it.
                foreach (Profile profile in App.CheckedProfiles)
                {
                    AddDirtyProfile(profile.Name, ProfileOrCopierUserAction.Update);
                }
                // Unchecking ends the edit, so the next save requires the box to be checked again.
                CustomFTPLoginChkBox.IsChecked = false;
                EnableDisableApplyButton(true);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SystemOptionsSave_Click");
            }
        }

        #endregion System options page

        #region Folder monitoring page

        private void GreyedOutUserControl(bool isEnabled, double opacity)
        {
            AddNewFolderMonitorProfileCtrl.IsEnabled = isEnabled;
            AddNewFolderMonitorProfileCtrl.Opacity = opacity;
        }

        private System.Threading.Tasks.Task<Tuple<bool, string, string>> ValidateMonitorTargetPath(string targetPath, string user, string pass)
        {
            return new FolderMonitorOptions().ValidateMonitorTargetPath(targetPath, user, pass);
        }

        #endregion Folder monitoring page

        #region Remote scan page

        private void RemoteScanCancel_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only when the received files were handled does the page return to the state for a
            // new scan.
            if (SaveRemoteScannedFile())
            {
                RSSaveOptionsPanel.Visibility = Visibility.Collapsed;
                ExecuteScanButton.Visibility = Visibility.Visible;
                EnableRemoteScanOptions(true);
            }
        }

        /// <summary>
        /// Starts the scan receiver and shows the scan confirmation; the scanner then sends the pages
        /// </summary>
        private async void ExecuteScanButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No scanner chosen shows a message, and nothing is started.
                if (!IsRemoteScannerChosen())
                {
                    return;
                }
                NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                if (config != null)
                {
                    // The static port is set from the config before StartScan, which then uses it.
                    ScanImpl.FTPPort = config.nstConfig.RemoteScanFTPPort;
                }
                // Cleared so that the closing and page checks see only the files of this scan.
                App.ReceivedFiles.Clear();
                // The receiver is created once, with its two handlers attached once, and reused
                // for later scans.
                if (scanImpl == null)
                {
                    scanImpl = new ScanImpl();
                    scanImpl.ReceiveStarted += scanImpl_ReceiveStarted;
                    scanImpl.ReceiveCompleted += scanImpl_ReceiveCompleted;
                }
                // Stopped first, so every scan starts a fresh receiver.
                scanImpl.StopFtpServer();
                // If CheckScanPortInUse returns false, StartScan is not called. Either failure
                // shows the same port message and ends the call.
                if (!CheckScanPortInUse() || !await scanImpl.StartScan())
                {
                    MessageWindow.Show(Localization.Resources.FTPPortInUse, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error);
                    return;
                }
                string userName = App.WindowsIdentityName.Substring(App.WindowsIdentityName.IndexOf('\\') + 1);
                // Next(1000, 10000) excludes its upper bound, so the code has four digits, from
                // 1000 to 9999.
                ScanConfirmCtrl scanConfirm = new ScanConfirmCtrl(userName, new Random().Next(1000, 10000).ToString(), this);
                GdScan.Children.Add(scanConfirm);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ExecuteScanButton_Click");
            }
        }

        private bool IsRemoteScannerChosen()
        {
            // A null or empty address means no scanner was chosen.
            if (string.IsNullOrEmpty(App.RemoteScanSelected.IPAddress))
            {
                MessageWindow.Show(Localization.Resources.PleaseChooseScannerText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                return false;
            }
            return true;
        }

        private async void BtnOriginal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsRemoteScannerChosen())
                {
                    return;
                }
                var osaStatus = await GetOSAportStatus(App.RemoteScanSelected.IPAddress);
                // The handler is created only on the first click. Later clicks reuse the instance
                // built then.
                if (App.RemoteScanInstance == null)
                {
                    App.RemoteScanInstance = new global::RemoteScan.RemoteScanHandler(App.RemoteScanSelected.IPAddress, osaStatus.Item2, osaStatus.Item1, ScanImpl.FTPPort, UCScanChoose.previousMFPIP);
                }
                // The dialog is also kept in the originalSettings field.
                originalSettings = new OriginalSettings(App.RemoteScanSelected.IPAddress, osaStatus.Item2);
                ShowScanSettingDialog(originalSettings);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "BtnOriginal_Click");
            }
        }

        private void BtnDuplex_Click(object sender, RoutedEventArgs e)
        {
            ShowScanSettingDialog(new DuplexSettings());
        }

        private void BtnFileType_Click(object sender, RoutedEventArgs e)
        {
            ShowScanSettingDialog(new FileFormat());
        }

        private void BtnResolution_Click(object sender, RoutedEventArgs e)
        {
            ShowScanSettingDialog(new ResolutionSettings());
        }

        private void BtnColorMode_Click(object sender, RoutedEventArgs e)
        {
            ShowScanSettingDialog(new ColorModeSettings());
        }

        private void BtnOtherSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowScanSettingDialog(new OtherSettings());
        }

        private void ShowScanSettingDialog(Window dialog)
        {
            // Modal and owned by this window, so the call returns only after the dialog closes.
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void ResetSettings_Click(object sender, RoutedEventArgs e)
        {
            if (MessageWindow.Show(Localization.Resources.ResetSettingsText, Localization.Resources.DisplayNST, MessageWindowButton.YesNo, MessageWindowImage.Question) == MessageWindowResult.Yes)
            {
                // The session is one shared instance: its saved settings take the values of a new (default) session
                global::RemoteScan.ScanSettings.RemoteScanSession session = global::RemoteScan.ScanSettings.RemoteScanSession.GetInstance();
                global::RemoteScan.ScanSettings.RemoteScanSession defaults = new global::RemoteScan.ScanSettings.RemoteScanSession();
                foreach (System.Reflection.PropertyInfo property in session.GetType().GetProperties())
                {
                    // Read-only properties, CustomSizeItemsList and XmlIgnore properties are
                    // skipped, so only the serialized settings are reset. Reference-type values
                    // receive the defaults object's own instances.
                    if (property.CanWrite && property.Name != "CustomSizeItemsList" && !Attribute.IsDefined(property, typeof(System.Xml.Serialization.XmlIgnoreAttribute)))
                    {
                        property.SetValue(session, property.GetValue(defaults));
                    }
                }
            }
        }

        #endregion Remote scan page
    }
}
