/*
 * Loads the scanner, profile and folder-monitoring data files into the observable lists that back
 * the window's list views. When a file is missing, it writes a default one in its place. It also
 * starts the FolderMonitor.exe helper and validates a scanner address by IP check or DNS lookup,
 * then ping, then the Validator. The remaining methods carry scanner blocked state across a
 * network change, drive the spinner and slide animations, toggle the custom FTP login controls and
 * delete remotely scanned files. The load methods clear their observable lists before refilling
 * them, but only add to the App-level checked and selected collections. DoValidateOperation reads
 * the shared _isEditScanner flag to choose between add and update wording.
 */
using Mfpngbh;
using NstWizardNew.Model.NetworkScan;
using ProfileOperations;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using Line = System.Windows.Shapes.Line;

namespace NetworkScannerToolNew

{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Methods

        /// <summary>
        /// Takes one of two paths. If App.NSTDataXML is missing, it writes a default NSTData and
        /// leaves the observable lists untouched. Otherwise it rebuilds both lists from the file
        /// and records checked and selected items in App. Either way it then binds the current
        /// page's list, sets panel and header visibility, calls SetOrResetScannerBlockedStatus and
        /// disables Apply. An exception at any step is logged and every later step is skipped.
        /// </summary>
        private void LoadScannersFromXML()
        {
            try
            {
                string filepath = App.NSTDataXML;

                //New user create Xml
                if (!File.Exists(filepath))
                {
                    // FileMode.Create makes an empty file, or truncates an existing one. The using
                    // block releases the handle at once, so the serializer below can open the same
                    // path.
                    using (File.Open(filepath, FileMode.Create))
                    { }
                    NSTData nstConfigData = new NSTData();

                    // The same GUID becomes both the user's ID and ActiveFTPUsers, which ties the
                    // active FTP user to this single entry.
                    var defaultUserId = Guid.NewGuid().ToString();

                    nstConfigData.Service.Prefix = App.WindowsIdentityName;

                    nstConfigData.Service.Users.Add(new User()
                    {
                        ID = defaultUserId,
                        Name = FileHelper.GetFTPUserName(),
                        Password = FileHelper.GetFTPPassword()
                    });
                    nstConfigData.Service.ActiveFTPUsers = defaultUserId;
                    // Stores the current network ID and host IP as the "previous" values.
                    // RetainScannerBlockedStatus and ResetBlockedScannerStatus compare PrevNetID
                    // with the live network ID to detect a network change.
                    nstConfigData.Service.PrevNetID = ProfileOperations.GenUtilsInternal.GetNetWorkId();
                    nstConfigData.Service.PrevHostIP = ProfileOperations.GenUtilsInternal.GetValidHostIP();

                    //Default proxy user creation
                    string name = App.WindowsIdentityName;
                    // The default proxy entry is keyed by the Windows identity name, with empty
                    // address and credentials.
                    nstConfigData.Service.ProxyList.Add(new ProxyServer()
                    {
                        LoginName = name,
                        Address = "",
                        ProxyUserName = "",
                        ProxyPassword = ""
                    });

                    // Persists the default data before the config sync below, so NST data exists
                    // even if the sync step throws.
                    XmlHelper.SerializeToFileWithIPSyncObj(nstConfigData, filepath);

                    //Sync userOptions.xml with NST.Data.xml
                    if (File.Exists(App.NstConfigXML))
                    {
                        // The as cast yields null when deserialization returns null or another
                        // type, and the next line checks for that.
                        NstConfigEntry nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry; ;
                        if (nstConfigEntry != null && string.IsNullOrEmpty(nstConfigEntry.nstConfig.CustomFTPUserID))
                        {
                            // First() has at least one user to return, because one was added
                            // above. The user's Name, not its ID, is copied, and only when
                            // CustomFTPUserID is empty, so an existing value is kept.
                            nstConfigEntry.nstConfig.CustomFTPUserID = nstConfigData.Service.Users.Items.First().Name;
                            XmlHelper.SerializeToFileWithIPSyncObj(nstConfigEntry, App.NstConfigXML);
                        }
                    }
                }
                else
                {
                    object retObj = XmlHelper.DeserializeFromFileWithIPSyncObj(filepath, typeof(NSTData));

                    // A null result skips all list rebuilding, so both observable lists keep
                    // whatever they already held.
                    if (retObj != null)
                    {
                        // Clearing first keeps a repeated load from duplicating items. The
                        // App.CheckedScanners and App.CheckedProfiles collections are not cleared
                        // here.
                        _observableProfileList.Clear();
                        _observableScannersList.Clear();
                        NSTData scannerDataListObj = retObj as NSTData;

                        Scanners scannerList = scannerDataListObj.ScannerData;
                        DeletedScanners deletedScannersList = scannerDataListObj.DeletedScanners;

                        // populating scanner list with non-deleted scanners
                        if (scannerList.Count > 0)
                        {
                            for (var scannerIndex = 0; scannerIndex < scannerList.Count; scannerIndex++)
                            {
                                if (deletedScannersList != null && deletedScannersList.Count > 0)
                                {
                                    // Deleted scanners are matched by ID. For example, with
                                    // scanners A, B and C and a deleted list holding B, only A and
                                    // C reach the observable list.
                                    CopierItem deletedScanner = deletedScannersList.Items.FirstOrDefault(item => item.ID == scannerList[scannerIndex].ID);
                                    if (deletedScanner != null)
                                        continue;
                                }

                                if (scannerIndex >= 0)
                                    _observableScannersList.Add(scannerList[scannerIndex]);
                            }
                        }

                        Profiles profileList = scannerDataListObj.Profiles;
                        DeletedProfiles deletedProfilesList = scannerDataListObj.DeletedProfiles;
                        ProfileItem deletedProfile = null;

                        // populating profile list with non-deleted profiles
                        if (profileList.Count > 0)
                        {
                            for (var profilesIndex = 0; profilesIndex < profileList.Count; profilesIndex++)
                            {
                                if (deletedProfilesList != null && deletedProfilesList.Count > 0)
                                {
                                    // Profiles are matched against the deleted list by Name, not
                                    // ID, so any profile sharing a name with a deleted entry is
                                    // hidden.
                                    deletedProfile = deletedProfilesList.Items.FirstOrDefault(item => item.Name == profileList[profilesIndex].Name);
                                }

                                if (deletedProfile == null)
                                {
                                    _observableProfileList.Add(profileList[profilesIndex]);
                                }
                                else
                                {
                                    // deletedProfile is declared outside the loop, so resetting it
                                    // here keeps a match from one profile out of the next
                                    // iteration's test.
                                    deletedProfile = null;
                                }
                            }
                        }

                        // Walks the already-filtered list, so deleted scanners are never marked
                        // checked or selected. If several scanners have SelectedScanner set, the
                        // last one wins. If none does, App.SelectedScanner keeps its previous
                        // value.
                        foreach (Scanner scanner in _observableScannersList)
                        {
                            if (scanner.CheckedScanner)
                                App.CheckedScanners.Add(scanner);
                            if (scanner.SelectedScanner)
                                App.SelectedScanner = scanner;
                        }

                        // Works the same way as the scanner pass. Checked profiles are appended,
                        // and the last profile flagged as selected becomes App.SelectedProfile.
                        foreach (Profile profile in _observableProfileList)
                        {
                            if (profile.CheckedProfile)
                            {
                                App.CheckedProfiles.Add(profile);
                            }

                            if (profile.SelectedProfile)
                                App.SelectedProfile = profile;
                        }
                    }
                }

                //Set Profile/Scanner List in UI
                if (App.CurrentPage == Page.Profiles)
                {
                    // Only the list for the current page gets an ItemsSource. On any other page
                    // neither list view is bound here.
                    ProfilesListItemListView.ItemsSource = _observableProfileList;
                }
                else if (App.CurrentPage == Page.Scanners)
                {
                    ScannersListItemListView.ItemsSource = _observableScannersList;
                }

                DisplayToolArea();

                if (App.CurrentPage == Page.Profiles)
                {
                    // Only the Profiles and Scanners pages switch the option panels. On any other
                    // page all three panels keep their current visibility.
                    ProfileOptionsPanel.Visibility = Visibility.Visible;
                    ScannersOptionsPanel.Visibility = Visibility.Collapsed;
                    RemoteScanOptionsPanel.Visibility = Visibility.Collapsed;
                }
                else if (App.CurrentPage == Page.Scanners)
                {
                    ProfileOptionsPanel.Visibility = Visibility.Collapsed;
                    ScannersOptionsPanel.Visibility = Visibility.Visible;
                    RemoteScanOptionsPanel.Visibility = Visibility.Collapsed;
                }

                // Both list views are counted, even though only the current page's view was just
                // bound. For example, on the Profiles page with no profiles, a scanner view still
                // holding items from an earlier bind takes the header-shown branch.
                if (ProfilesListItemListView.Items.Count > 0 || ScannersListItemListView.Items.Count > 0)
                {
                    NoProfilePanel.Visibility = Visibility.Collapsed;
                    NoProfilesFMPanel.Visibility = Visibility.Collapsed;

                    GridView gridview = ProfilesListItemListView.View as GridView;
                    // FindResource throws when the key is missing, and a null GridView throws on
                    // the property set. Either lands in the outer catch and skips the remaining
                    // steps.
                    gridview.ColumnHeaderContainerStyle = this.FindResource("HeaderStyle") as Style;

                    GridView scannerGridView = ScannersListItemListView.View as GridView;
                    scannerGridView.ColumnHeaderContainerStyle = this.FindResource("HeaderStyle") as Style;
                }
                else
                {
                    // in following situation we show "no profile available" message.
                    //
                    // 1 First time user has just started nst
                    // 2 There are no profile available to display in nst app
                    //
                    NoProfilePanel.Visibility = Visibility.Visible;
                    // NoProfilesFMPanel is collapsed in both branches, so this method never shows
                    // it.
                    NoProfilesFMPanel.Visibility = Visibility.Collapsed;

                    GridView gridview = ProfilesListItemListView.View as GridView;
                    // HideHeaderStyle replaces the column header style while there are no rows to
                    // show.
                    gridview.ColumnHeaderContainerStyle = this.FindResource("HideHeaderStyle") as Style;

                    GridView scannerGridView = ScannersListItemListView.View as GridView;
                    scannerGridView.ColumnHeaderContainerStyle = this.FindResource("HideHeaderStyle") as Style;
                }

                // Runs on both the new-file and the existing-file path, after the lists and panels
                // are set.
                ProfileOperations.CopierProfileInfo.SetOrResetScannerBlockedStatus();

                // Apply is disabled after every successful load, including the path that only
                // wrote a default file.
                EnableDisableApplyButton(false);
            }
            catch (Exception e)
            {
                // Only the message is logged, under this method's name. A failure in
                // deserialization or UI setup leaves the later bindings and panel states
                // unchanged.
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Follows the same create-or-load pattern for folder-monitoring profiles, without any
        /// deleted-item filtering. It then starts the FolderMonitor helper whenever no exception
        /// occurred first.
        /// </summary>
        private void LoadFolderMonitorDataFromXML()
        {
            try
            {
                string filepath = App.FolderMonitorDataXML;

                //New user create Xml
                bool isFileExist = (File.Exists(filepath) || File.Exists(Path.ChangeExtension(filepath, "bak")));
                // The data counts as present when either the XML file or its .bak sibling exists;
                // Path.ChangeExtension turns "x.xml" into "x.bak". With only the .bak present, the
                // else branch still deserializes from filepath itself.
                if (!isFileExist)
                {
                    using (File.Open(filepath, FileMode.Create))
                    { }
                    FolderMonitorData folderMonitorData = new FolderMonitorData();

                    // The default user is added, and the file written, only when
                    // MonitoringProfileConfig is non-null. Otherwise the empty file created above
                    // is all that remains.
                    if (folderMonitorData.MonitoringProfileConfig != null)
                    {
                        //Default windows user creation
                        string userName = App.WindowsIdentityName;
                        // The first default user gets the Windows identity name as Prefix and 1 as
                        // Suffix.
                        folderMonitorData.MonitoringProfileConfig.FolderMonitoringUsers.Add(new FolderMonitoringUser()
                        {
                            Prefix = userName,
                            Suffix = 1
                        });

                        XmlHelper.SerializeToFileWithIPSyncObj(folderMonitorData, filepath);
                    }
                }
                else
                {
                    object retObj = XmlHelper.DeserializeFromFileWithIPSyncObj(filepath, typeof(FolderMonitorData));

                    if (retObj != null)
                    {
                        // Cleared before refill so reloads do not duplicate entries. Every stored
                        // monitoring profile is copied; none are filtered out.
                        _observableMonitorProfileList.Clear();
                        FolderMonitorData folderMonitorDataListObj = retObj as FolderMonitorData;

                        MonitoringProfiles monitoringProfileList = folderMonitorDataListObj.Profiles;

                        for (var profilesIndex = 0; profilesIndex < monitoringProfileList.Count; profilesIndex++)
                        {
                            _observableMonitorProfileList.Add(monitoringProfileList[profilesIndex]);
                        }

                        // Checked profiles are appended to App.CheckedMonitoringProfiles. The last
                        // profile flagged as selected becomes App.SelectedMonitoringProfile.
                        foreach (MonitoringProfile profile in _observableMonitorProfileList)
                        {
                            if (profile.CheckedProfile)
                            {
                                App.CheckedMonitoringProfiles.Add(profile);
                            }
                            if (profile.SelectedProfile)
                            {
                                App.SelectedMonitoringProfile = profile;
                            }
                        }
                    }
                }

                // The list view is bound only while the folder-monitoring page is current.
                if (App.CurrentPage == Page.FolderMonitoring)
                {
                    //Set Profile List in UI
                    FolderMonitoringProfilesList_View.ItemsSource = _observableMonitorProfileList;
                }

                // Reached on both branches, so the helper process is started even for a brand-new
                // user.
                StartFolderMonitorSvcIfNotRunning();
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
            }
        }

        private void StartFolderMonitorSvcIfNotRunning()
        {
            try
            {
                // BaseDirectory is the application folder path. The executable name is appended to
                // it directly by string concatenation.
                var strDefFolder = AppDomain.CurrentDomain.BaseDirectory;
                var strPath = strDefFolder + "FolderMonitor.exe";
                // When ProgramIsRunning reports true, nothing is launched, so repeated calls do
                // not start extra copies.
                bool isFolderMonitorSvcRunning = ProgramIsRunning(strPath);

                if (!isFolderMonitorSvcRunning)
                {
                    try
                    {
                        // Disposing the Process object releases only the local handle; the started
                        // program keeps running.
                        using (Process process = new Process())
                        {
                            process.StartInfo.FileName = strPath;
                            process.Start();
                        }
                    }
                    catch (Exception ex2)
                    {
                        // The inner catch logs a launch failure under the same tag as the outer
                        // one, so both failures look alike in the log.
                        LogUtility.Logger.WriteLog(ex2.Message, "launchFolderMonitorSvc");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, "launchFolderMonitorSvc");
            }
        }

        /// <summary>
        /// In NST v6.1, scanner blocked status is not being ON/OFF from NST
        /// (SetBlockedStatus in ScannerUtility.cs is not getting called by NST application). But ScannersPing.exe tool
        /// will toggle the based on the reachability status.
        /// 
        /// This is causing issue while changing in user option, scanner file will get replaced and blocked status will
        /// revert back even if scanner is not reachable.
        /// 
        /// Retain the blocked status while saving the file, if the network id has changed.
        /// 
        /// </summary>
        /// <param name="nstData"></param>
        private void RetainScannerBlockedStatus(NSTData nstData)
        {
            try
            {
                // Both _nstDataBak, the stored copy, and the incoming nstData must be present with
                // a Service section. Otherwise nothing changes.
                if (_nstDataBak != null
                    && _nstDataBak.Service != null
                    && nstData != null
                    && nstData.Service != null)
                {
                    string currentSubNetId = ProfileOperations.GenUtilsInternal.GetNetWorkId();
                    string previousSubNetId = _nstDataBak.Service.PrevNetID;
                    // Acts only when the network ID stored in _nstDataBak differs from the live
                    // one, and the live ID passes IsIDValid.
                    if (previousSubNetId != currentSubNetId
                        && ProfileOperations.GenUtilsInternal.IsIDValid(currentSubNetId))
                    {
                        Scanners prevScanner = _nstDataBak.ScannerData;
                        Scanners currScanner = nstData.ScannerData;

                        if (prevScanner != null && currScanner != null
                            && currScanner.Items.Count > 0 && prevScanner.Items.Count > 0)
                        {
                            // Scanners are paired by list position, not by ID, and the loop stops
                            // at the shorter list. For example, with three stored scanners and two
                            // new ones, only indexes 0 and 1 are copied. The copy runs from
                            // nstData into _nstDataBak.
                            for (int iIndex = 0; iIndex < prevScanner.Count && iIndex < currScanner.Count; ++iIndex)
                            {
                                prevScanner[iIndex].Blocked = currScanner[iIndex].Blocked;
                                prevScanner[iIndex].AllowAccessStatus = currScanner[iIndex].AllowAccessStatus;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
            }
        }

        //KM-0027 NST v6.1. Change sub network, still scanner is blocked.
        // Feature: On changing netwok, blocked status should be reset and 
        // Allow access, show as unchecked
        private void ResetBlockedScannerStatus(string fileName)
        {
            try
            {
                // isSave records whether any scanner changed, so the file is rewritten only when
                // something was actually unblocked.
                bool isSave = false;
                object retObj = XmlHelper.DeserializeFromFileWithIPSyncObj(fileName, typeof(NSTData));
                if (retObj != null)
                {
                    NSTData scannerDataListObj = retObj as NSTData;
                    Scanners scannerList = scannerDataListObj.ScannerData;
                    if (scannerList.Count > 0)
                    {
                        // PrevNetID comes from the same file being edited. This method does not
                        // update it, so the network-change test stays true on later calls until
                        // something else rewrites PrevNetID.
                        string currentSubNetId = ProfileOperations.GenUtilsInternal.GetNetWorkId();
                        string previousSubNetId = scannerDataListObj.Service.PrevNetID;
                        if (previousSubNetId != currentSubNetId
                            && ProfileOperations.GenUtilsInternal.IsIDValid(currentSubNetId))
                        {
                            PingIcmp pingClass = null;

                            // 2000 is used only when the map is null. Once the map exists, timeOut
                            // holds whatever TryGetValue writes to its out parameter.
                            int timeOut = 2000;
                            if (App.NSTTimeoutSettingsMap != null)
                            {
                                App.NSTTimeoutSettingsMap.TryGetValue(App.NSTTimeOutSettingsNode.Ping, out timeOut);
                            }

                            pingClass = new PingIcmp(timeOut);

                            for (int iIndex = 0; iIndex < scannerList.Count; ++iIndex)
                            {
                                // Short-circuit evaluation means only blocked scanners are pinged.
                                // A blocked scanner that does not answer stays blocked, and one
                                // that answers is unblocked with access allowed.
                                if (scannerList[iIndex].Blocked
                                    && pingClass.IsReachable(scannerList[iIndex].IPAddress))
                                {
                                    scannerList[iIndex].Blocked = false;
                                    scannerList[iIndex].AllowAccessStatus = true;
                                    isSave = true;
                                }
                            }

                            if (isSave)
                            {
                                // KM-0036 NST v6.1. While saving the file, Remote scan location should be preserved.
                                // The scanner that has been previously saved does not have os, remote scan location.
                                // Fixed to save object to file directly, instead of savetoxml
                                XmlHelper.SerializeToFileWithIPSyncObj(retObj, fileName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Starts the same endless rotation of spin that BeginAnimation uses. The line objects
        /// built in the loop are the ones the rotation would carry.
        /// </summary>
        private void BeginAnimationDiscovery()
        {
            for (int i = 0; i < 12; ++i)
            {
                double d = i / 12.0;
                const double startAt = 50;

                Line l = new Line()
                {
                    X1 = startAt,
                    X2 = startAt,
                    Y1 = 0,
                    Y2 = 20,
                    StrokeThickness = 5,
                    Stroke = Brushes.LightBlue,
                    Width = 100,
                    Height = 100
                };

                l.VerticalAlignment = VerticalAlignment.Center;
                l.HorizontalAlignment = HorizontalAlignment.Center;
                l.RenderTransformOrigin = new Point(.5, .5);
                l.RenderTransform = new RotateTransform(i * 30);
                l.Opacity = d;
            }

            // Turns from 0 to 360 degrees without end. A From/To animation with no Duration set
            // runs one second, so SpeedRatio 0.5 makes each turn take two seconds.
            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 360;

            da.RepeatBehavior = RepeatBehavior.Forever;

            da.SpeedRatio = 0.5;

            spin.BeginAnimation(RotateTransform.AngleProperty, da);
        }

        /// <summary>
        /// Draws a ring of 12 ticks on canvas1, shows canvas2 and starts spin rotating. Clearing
        /// canvas1 first keeps repeated calls from stacking extra ticks.
        /// </summary>
        private void BeginAnimation()
        {
            canvas1.Children.Clear();

            for (int i = 0; i < 12; ++i)
            {
                Brush borderBrushColor = (Brush)Application.Current.Resources["ContentBorderBrushColor"];

                // Opacity rises with the index while the angle rises 30 degrees per tick. For
                // example, i=0 gives opacity 0 at 0 degrees, i=6 gives 0.5 at 180 degrees, and
                // i=11 gives about 0.92 at 330 degrees, so the ring fades around its circle.
                double d = i / 12.0;
                // X 20 is the horizontal middle of the 40-wide element. Y from 0 to 10 draws a
                // short tick at the top edge, which the rotation about the element's center then
                // swings around the ring.
                const double startAt = 20;

                Line l = new Line()
                {
                    X1 = startAt,
                    Y1 = 0,
                    X2 = startAt,
                    Y2 = 10,
                    StrokeThickness = 3,
                    Stroke = borderBrushColor,
                    Width = 40,
                    Height = 40
                };

                l.VerticalAlignment = VerticalAlignment.Center;
                l.HorizontalAlignment = HorizontalAlignment.Center;
                l.RenderTransformOrigin = new Point(.5, .5);
                l.RenderTransform = new RotateTransform(i * 30);
                l.Opacity = d;

                canvas1.Children.Add(l);
            }

            canvas2.Visibility = Visibility.Visible;

            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 360;

            da.RepeatBehavior = RepeatBehavior.Forever;

            da.SpeedRatio = 0.5;

            spin.BeginAnimation(RotateTransform.AngleProperty, da);
        }

        private void EndAnimation()
        {
            // Hides canvas2 only when continueSpin is false. The rotation on spin is not removed
            // here, only hidden.
            if (continueSpin == false)
            {
                canvas2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Checks the input as an IP address, or resolves it as a host name, then pings it and asks
        /// the Validator to identify the device. Every failure shows a modal message and returns
        /// null. Success returns the scanner, the device information string and the XML document.
        /// _isEditScanner switches all messages between add and update wording.
        /// </summary>
        public async Task<Tuple<Scanner, string, XmlDocument>> DoValidateOperation(string IPAddressOrName, bool _isHostName, Scanner scanner)
        {
            Validator validatorObj = new Validator();
            //
            int timeOut = 2000;
            if (App.NSTTimeoutSettingsMap != null)
            {
                App.NSTTimeoutSettingsMap.TryGetValue(App.NSTTimeOutSettingsNode.Ping, out timeOut);
            }

            // Uses the same timeout rule as ResetBlockedScannerStatus: 2000 only when the settings
            // map is null.
            PingIcmp pingClass = new PingIcmp(timeOut);

            MFPValidatorMsgWindow _validatorMessages = new MFPValidatorMsgWindow();
            // Owner ties every validation dialog below to this window.
            _validatorMessages.Owner = Window.GetWindow(this);

            string message = string.Empty;
            string description = string.Empty;
            // Starts as the raw input. For a host name it is replaced below with the resolved
            // address, which the ping and the Validator then use.
            string IPAddress = IPAddressOrName;
            string messageToDisplay = string.Empty;

            //
            // First check whether it is an IP address or host name
            //
            // This is done because in the case of IP address a reverse lookup is not necessary.
            if (!_isHostName)
            {
                //
                // Validate the IP Address if and only if it is not a host name
                //
                if (!validatorObj.ValidateIPAddress(IPAddressOrName))
                {
                    // The add message names the rejected input. The update message is formatted
                    // with an empty string instead.
                    if (!_isEditScanner)
                        message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                    else
                        message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                    _validatorMessages.SetMessageForDialogue(message, Localization.Resources.IllegalIPOrHostName);
                    _validatorMessages.ShowDialog();
                    return null;
                }
            }
            else
            {
                //
                // Try to resolve the host name
                //
                System.Net.IPAddress[] hostAddresses = null;
                try
                {
                    // A lookup failure is only logged. It leaves hostAddresses null, which leads
                    // to the error branch further down.
                    hostAddresses = Dns.GetHostAddresses(IPAddressOrName);
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "DoValidateOperation");
                }

                if (hostAddresses != null)
                {
                    // An empty result means the lookup returned only loopback or IPv6 link-local
                    // addresses, or none usable at all.
                    IPAddress = DnsToIP(hostAddresses);
                    if (string.IsNullOrEmpty(IPAddress))
                    {
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        _validatorMessages.SetMessageForDialogue(message, Localization.Resources.E_INVALIDDNS);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                    // Only the host-name path writes the resolved address into scanner.IPAddress.
                    // On the IP path the scanner's address is left as it was.
                    scanner.IPAddress = DnsToIP(hostAddresses);
                }
                else
                {
                    // Add and edit give different details for a failed lookup: IllegalIPOrHostName
                    // when adding, E_INVALIDDNS when editing.
                    if (!_isEditScanner)
                    {
                        messageToDisplay = Localization.Resources.IllegalIPOrHostName;
                        message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                    }
                    else
                    {
                        messageToDisplay = Localization.Resources.E_INVALIDDNS;
                        message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);
                    }

                    _validatorMessages.SetMessageForDialogue(message, messageToDisplay);
                    _validatorMessages.ShowDialog();
                    return null;
                }
            }
            //
            // Ping the device. If the copier is not reachable 
            // then the device is not a MFP
            //
            if (pingClass.IsReachable(IPAddress))
            {
                //
                // Now try to identify the device as a valid MFP
                // This is done by extracting the device information 
                // using DISCOVERY protocol.
                //
                Tuple<Scanner, string, string, XmlDocument> retVal = await validatorObj.ValidateScanner(IPAddress, scanner, _isEditScanner);

                // Proxy information is saved after every ValidateScanner call, before its result
                // is inspected, so it is saved on failure too.
                validatorObj.SaveProxyInfoToNstDataFile();
                // Item1 is null on failure, and Item2 then carries an error code. The codes are
                // compared with ==, which is exact and case-sensitive, so they must match
                // ValidateScanner's strings character for character.
                if (retVal.Item1 == null)
                {
                    //
                    // Scanner object is NULL.
                    // Check for error string
                    //
                    //
                    if (retVal.Item2 == "AlredyExist")
                    {
                        //
                        //The scanner that the user is trying to add already exists in the 
                        //scannerlist. display appropriate results
                        //
                        {
                            // An address already present in the scanner list is rejected with
                            // ScannerPresentInListText.
                            if (!_isEditScanner)
                                message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                            else
                                message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                            _validatorMessages.SetMessageForDialogue(message, Localization.Resources.ScannerPresentInListText);
                            _validatorMessages.ShowDialog();
                            return null;
                        }
                    }
                    else if (retVal.Item2 == "MFPNotOfSameType")
                    {
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        _validatorMessages.SetMessageForDialogue(message, Localization.Resources.E_IPNOTSAMEDEVICE);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                    else if (retVal.Item2 == "NotSameTypeOfCopier")
                    {
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        _validatorMessages.SetMessageForDialogue(message, Localization.Resources.E_IPNOTOFTHISTYPE);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                    else if (retVal.Item2 == "ServerNotFound")
                    {
                        //
                        // The copier did not reply to Discovery protocol message
                        //
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        // This description shows the resolved IPAddress, whereas the first message
                        // line shows the original input.
                        description = string.Format(Localization.Resources.DeviceIsNotValidText, IPAddress);

                        _validatorMessages.SetMessageForDialogue(message, description);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                    else if (string.Compare(retVal.Item2, MFPFeatures.NetScanDisabledMfp.ToString(), true) == 0)
                    {
                        //The copier didn't reply info messages. Because NetScanner app is not installed.
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        // This code alone is matched case-insensitively, through string.Compare
                        // with ignoreCase true against the enum member's name.
                        description = string.Format(Localization.Resources.NSTErrorNetScanNotInstalled, IPAddress);

                        _validatorMessages.SetMessageForDialogue(message, description);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                    else
                    {
                        // Any other code, including a null Item2, falls through to the generic
                        // unexpected-error message.
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        _validatorMessages.SetMessageForDialogue(message, Localization.Resources.E_UNEXPECTEDVALIDATIONERR);
                        _validatorMessages.ShowDialog();
                        return null;
                    }
                }
                else
                {
                    //
                    // If all is well, we get the result as a Scanner object
                    //

                    //Check Device information received or not
                    if (string.IsNullOrEmpty(retVal.Item3) && retVal.Item1.MfpModel == 1)
                    {
                        // A validated scanner is still rejected when Item3 is empty and MfpModel
                        // is 1. Other model values pass even with empty device information.
                        if (!_isEditScanner)
                            message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        else
                            message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                        _validatorMessages.SetMessageForDialogue(message, string.Format(Localization.Resources.DeviceIsNotValidText, IPAddress));
                        _validatorMessages.ShowDialog();

                        return null;
                    }

                    // Item2, the error code, is dropped; callers receive only the scanner, the
                    // device information and the XML document.
                    return new Tuple<Scanner, string, XmlDocument>(retVal.Item1, retVal.Item3, retVal.Item4);
                }
            }
            else
            {
                //
                // Ping was unsuccessful. The given ip address is not reachable
                //
                if (!_isEditScanner)
                    message = string.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                else
                    message = string.Format(Localization.Resources.CopierUnableToUpdateText, string.Empty);

                // The unreachable message names the original input, not the resolved IP. For
                // example, a host "scanner1" that resolves but does not answer is reported as
                // "scanner1".
                description = string.Format(Localization.Resources.MFPCannotBeReach, IPAddressOrName);

                _validatorMessages.SetMessageForDialogue(message, description);
                _validatorMessages.ShowDialog();
                return null;
            }
        }

        public string DnsToIP(System.Net.IPAddress[] ipEntry)
        {
            //
            // try to extract out the IP address from the list of
            // addresses resolved for the host name
            //
            string resolvedIP = string.Empty;

            try
            {
                for (int index = 0; index < ipEntry.Length; ++index)
                {
                    //
                    // Check to see if the current IP Address is a IP4 IP address
                    // or an IPV6 IP address
                    //
                    //
                    // If the ip address is loop back, continue with the iteration
                    //
                    var addr = ipEntry[index];

                    // Loopback covers 127.x and ::1. The link-local test removes fe80:: addresses,
                    // which are usable only on the local link.
                    if (System.Net.IPAddress.IsLoopback(addr) || addr.IsIPv6LinkLocal)
                    {
                        continue;
                    }

                    //
                    // Try to parse the IP Address
                    //
                    string dnsAddressString = addr.ToString();

                    System.Net.IPAddress resultParsedIPAddress;

                    // The ToString and TryParse round trip gives back an equivalent address. Only
                    // IPv4 and IPv6 families are accepted, and the loop stops at the first match.
                    if (System.Net.IPAddress.TryParse(dnsAddressString, out resultParsedIPAddress))
                    {
                        if (resultParsedIPAddress.AddressFamily == AddressFamily.InterNetwork)
                        {
                            resolvedIP = resultParsedIPAddress.ToString();
                            break;
                        }
                        else if (resultParsedIPAddress.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            resolvedIP = resultParsedIPAddress.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
            }
            return resolvedIP;
        }

        //
        // Check to allow only numeric
        //
        public static bool OnlyNumeric(string text)
        {
            Regex regex = new Regex("[^0-9.]");
            return !regex.IsMatch(text);
        }

        private void HideAdvancedScreen()
        {
            // A fresh TranslateTransform starts at X 0, so the grid slides from its normal
            // position every time this runs.
            TranslateTransform plcTransform = new TranslateTransform();
            AdvancedScannerSettingsGrid.RenderTransform = plcTransform;
            // Storyboard.SetTargetName finds its target by a name registered in this window's
            // namescope, so the transform must be registered before Begin.
            this.RegisterName("AnimatedTranslateTransform", plcTransform);

            DoubleAnimationUsingKeyFrames doubleAni = new DoubleAnimationUsingKeyFrames();
            doubleAni.SpeedRatio = 0.5;

            SplineDoubleKeyFrame key1 = new SplineDoubleKeyFrame();
            key1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.1));
            // The single spline key frame reaches 2150 at 0.1 seconds of animation time.
            // SpeedRatio 0.5 stretches that to 0.2 seconds, and the default spline moves at a
            // linear rate.
            key1.Value = 2150; // Positive, because move to right

            doubleAni.KeyFrames.Add(key1);

            Storyboard.SetTargetName(doubleAni, "AnimatedTranslateTransform");
            Storyboard.SetTargetProperty(doubleAni, new PropertyPath(TranslateTransform.XProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAni);
            storyboard.Begin(this);

            // Unregistering lets the next call register the same name again; RegisterName throws
            // when a name is already registered.
            this.UnregisterName("AnimatedTranslateTransform");
            // The flag is cleared as soon as the slide starts, not when it finishes.
            _isAdvancedDisplayed = false;
        }

        private void EnableDisableCustomFTPLogin(bool status)
        {
            // Enabling only restores IsEnabled and full opacity. Disabling also dims the controls
            // to half opacity and clears the typed credentials and the pending option values.
            if (status)
            {
                CustomFTPLoginTxtBlk.IsEnabled = true;
                CustomFTPLoginTxtBlk.Opacity = 1;

                CustomFTPPanel.IsEnabled = true;
                CustomFTPPanel.Opacity = 1;

                CustomFTPBorder.IsEnabled = true;
                CustomFTPBorder.Opacity = 1;

                CustomFTPGrid.IsEnabled = true;
                CustomFTPGrid.Opacity = 1;
            }
            else
            {
                CustomFTPLoginTxtBlk.IsEnabled = false;
                CustomFTPLoginTxtBlk.Opacity = .5;
                CustomFTPPanel.IsEnabled = false;
                CustomFTPPanel.Opacity = .5;
                CustomFTPBorder.IsEnabled = false;
                CustomFTPBorder.Opacity = .5;
                CustomFTPGrid.IsEnabled = false;
                CustomFTPGrid.Opacity = .5;

                UseNameTxtBox.Text = string.Empty;
                PasswordBox.Password = string.Empty;
                // The chained assignment sets AutoGenerateCheckBoxNew to false first, then gives
                // the checkbox that same false value.
                AutoGenerateUNPWChkBox.IsChecked = _systemOptionsUpdated.AutoGenerateCheckBoxNew = false;
                _systemOptionsUpdated.UserNameNew = string.Empty;
                _systemOptionsUpdated.PasswordNew = string.Empty;
            }
        }

        private bool SaveRemoteScannedFile()
        {
            try
            {
                // Asks for confirmation. Yes deletes every received file and returns true; No
                // returns false and may switch back to remote scanning.
                MessageWindowResult result = MessageWindow.Show(Localization.Resources.ConfirmDeleteImgText, Localization.Resources.DisplayNST, MessageWindowButton.YesNo, MessageWindowImage.Question);

                if (result == MessageWindowResult.Yes)
                {
                    // The flag is cleared before deletion, so a delete that throws still leaves it
                    // false.
                    _isRemoteScanExecuted = false;
                    for (int index = 0; index < App.ReceivedFiles.Count; index++)
                    {
                        // File.Delete does not throw for a missing file, but a locked file ends
                        // the loop. Files deleted before it stay deleted, the list is not cleared
                        // and the method returns false through the catch.
                        File.Delete(App.ReceivedFiles[index]);
                    }
                    // The scan list UI is reset before App.ReceivedFiles is cleared.
                    ResetScanFileList();
                    App.ReceivedFiles.Clear();
                    return true;
                }
                else
                {
                    if (App.CurrentPage != Page.RemoteScan && _isRemoteScanExecuted)
                    {
                        // Raising Button.ClickEvent runs AutoHiddenOption4's click handlers as if
                        // the user had clicked it. This happens only when the user is off the
                        // remote scan page and a remote scan has run.
                        AutoHiddenOption4.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        #endregion Methods
    }
}
