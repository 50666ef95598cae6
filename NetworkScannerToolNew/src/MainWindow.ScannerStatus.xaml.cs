using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SerializeManager;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Mfpngbh;
using NstWizardNew.Model.NetworkScan;
using ProfileOperations;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Functions
        private void DeleteRemoteScannedFileConfirmation()
        {
            try
            {   
                MessageWindowResult result = MessageWindow.Show(Localization.Resources.ConfirmDeleteImgTextExit, Localization.Resources.DisplayNST, MessageWindowButton.YesNoCancel, MessageWindowImage.Question);
                if (result == MessageWindowResult.Yes)
                {
                    _isRemoteScanExecuted = false;
                    for (int i = 0; i < App.ReceivedFiles.Count; i++)
                    {
                        try
                        {
                            System.IO.File.Delete(App.ReceivedFiles[i]);
                        }
                        catch (Exception ex)
                        {
                            LogUtility.Logger.WriteLog(ex.Message, "DeleteRemoteScannedFileConfirmation");
                        }
                    }
                    App.ReceivedFiles.Clear();
                    Close();
                }
                else if (result == MessageWindowResult.No)
                {
                    for (int i = 0; i < App.ReceivedFiles.Count; i++)
                    {
                        try
                        {
                            if (System.IO.File.Exists(App.ReceivedFiles[i]))
                            {
                                string scanDestination = GetRemoteScanDestinationFromNSTDataXML();
                                if (!string.IsNullOrEmpty(scanDestination))
                                {
                                    if (!System.IO.Directory.Exists(scanDestination))
                                    {   // 927875 - Scan on Sharpdesk stopped working - scan settings path was not found and hence throwing exception.
                                        System.IO.Directory.CreateDirectory(scanDestination);    
                                    }
                                }
                                string destPath = System.IO.Path.Combine(scanDestination, System.IO.Path.GetFileName(App.ReceivedFiles[i]));
                                System.IO.File.Move(App.ReceivedFiles[i], destPath);
                                _isRemoteScanExecuted = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtility.Logger.WriteLog(ex.Message, "DeleteRemoteScannedFileConfirmation");
                        }
                    }
                    Close();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DeleteRemoteScannedFileConfirmation");
            }
        }
        
        /// <summary>
        /// Display MFP settings window
        /// </summary>
        /// <param name="userControl"></param>
        private void DisplayUIElement(UserControl userControl)
        {
            var transform = new TranslateTransform();
            transform.X = 2150;
            userControl.RenderTransform = transform;
            this.RegisterName("AnimatedTranslateTransform", transform);

            var animation = new DoubleAnimationUsingKeyFrames();
            animation.SpeedRatio = 0.5;

            var keyFrame = new EasingDoubleKeyFrame();
            keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(55)); // 0.055
            keyFrame.Value = 0.0;

            animation.KeyFrames.Add(keyFrame);
            Storyboard.SetTargetName(animation, "AnimatedTranslateTransform");
            Storyboard.SetTargetProperty(animation, new PropertyPath(TranslateTransform.XProperty));

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.SpeedRatio = 0.5;
            storyboard.Begin(this);
            this.UnregisterName("AnimatedTranslateTransform");
            AddNewProfileCtrl.IsEnabled = false;
            AddNewProfileCtrl.Opacity = 0.3;
        }
      
        /// <summary>
        /// Hide MFP settings window
        /// </summary>
        /// <param name="userControl"></param>
        private void HideUIElement(UserControl userControl)
        {
            var transform = new TranslateTransform();
            userControl.RenderTransform = transform;
            this.RegisterName("AnimatedTranslateTransform", transform);

            var animation = new DoubleAnimationUsingKeyFrames();
            animation.SpeedRatio = 0.5;

            var keyFrame = new SplineDoubleKeyFrame();
            keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(55));  // 0.055
            keyFrame.Value = 2150;

            animation.KeyFrames.Add(keyFrame);
            Storyboard.SetTargetName(animation, "AnimatedTranslateTransform");
            Storyboard.SetTargetProperty(animation, new PropertyPath(TranslateTransform.XProperty));

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.SpeedRatio = 0.5;
            storyboard.Begin(this);
            this.UnregisterName("AnimatedTranslateTransform");
            AddNewProfileCtrl.IsEnabled = true;
            AddNewProfileCtrl.Opacity = 1;
        }

        /// <summary>
        /// Display Profiles or Scanner list item list view
        /// </summary> 454614 - Network Scan Tool does not display profile list when a profile is removed from a copier even if there are profiles. 
        public void DisplayListView()
        {
            EnableLeftPanels();     // 678597, 734951, 713677
            if (App.CurrentPage == Page.Scanners)
            {
                EnableScannerViewRightPanels();
                ScannersListItemListView.Visibility = Visibility.Visible;   // 454614
                ProfilesListItemListView.Visibility = Visibility.Hidden;
                ProfileApplyButton.Visibility = Visibility.Visible;               // Enable - MFP update button

                if (_observableScannersList.Count > 0)      // 563038 
                {
                    GridView gridView = ScannersListItemListView.View as GridView;
                    gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                }
                else    
                {
                    GridView gridView = ScannersListItemListView.View as GridView;       // 563038
                    gridView.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
                }
            }
            else if (App.CurrentPage == Page.Profiles)
            {
                EnableProfileViewRightPanels();
                ProfilesListItemListView.Visibility = Visibility.Visible;       // 454614
                ScannersListItemListView.Visibility = Visibility.Hidden;
                ProfileApplyButton.Visibility = Visibility.Visible;               // Enable - MFP update button

                if (_observableProfileList.Count > 0)   // 563038 
                {
                    GridView gridView = ProfilesListItemListView.View as GridView;
                    gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                }
                else    
                {
                    GridView gridView = ProfilesListItemListView.View as GridView;        // 563038
                    gridView.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
                }
            }
            else if (App.CurrentPage == Page.FolderMonitoring)  // 646073
            {
                EnableMonitoringProfileViewRightPanels();
                ProfilesListItemListView.Visibility = Visibility.Hidden;                
                ScannersListItemListView.Visibility = Visibility.Hidden;                
                FolderMonitoringProfilesList_View.Visibility = Visibility.Visible;      // 900525
                ProfileApplyButton.Visibility = Visibility.Hidden;                      // 732565 - Hide MFP update button.
                if (_observableMonitorProfileList.Count > 0)   // 563038 
                {
                    GridView gridView = FolderMonitoringProfilesList_View.View as GridView;
                    gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                }
                else
                {                    
                    GridView gridView = FolderMonitoringProfilesList_View.View as GridView; // 563038
                    gridView.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
                }
            }
            EnableDisableApplyButton(false, true);
        }
      
        /// <summary>
        /// Fetches the status of the copier.
        /// </summary>
        public async void GetStatusOfCopier()
        {
            NSTData nSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            if (nSTData != null)
            {
                Scanners scanners = nSTData.ScannerData;
                if (scanners.Count > 0)
                {
                    // Create a new Background worker for every enabled scanner.
                    // If we use the same background worker for all enabled scanners 
                    // the current thread will be blocked for progress update of some time
                    // Creating multiple object of background worker to fetch the status of each scanner 
                    // by those object will not confuse other thread and progress will be faster
                    foreach (Scanner scanner in scanners.Items)
                    {
                        BackgroundWorker scannerNetworkInfo = new BackgroundWorker();
                        scannerNetworkInfo.DoWork += ScannerNetworkInfo;
                        scannerNetworkInfo.RunWorkerAsync(scanner);
                    }
                }    
            }
        }

        /// <summary>
        /// Fetching the MFPs network status information
        /// </summary>
        private void ScannerNetworkInfo(object sender, DoWorkEventArgs e)
        {
            try
            {
                Scanner mfp = e.Argument as Scanner;
                Mfpngbh.CopierStatus copierStatus = new Mfpngbh.CopierStatus();
                if (!mfp.Blocked)
                {
                    Tuple<bool, bool, bool> tuple = copierStatus.GetDiscardedOrGrayedOutSacnner(ref mfp);
                    if (tuple.Item2)
                    {
                        UpdateStatusOfCopierInUI(mfp, Scanner.ScannerStatus.CommunicationError);
                    }
                    if ((tuple.Item3) && (tuple.Item2 == false))
                    {
                        UpdateStatusOfCopierInUI(mfp, Scanner.ScannerStatus.Offline);
                    }
                    if ((tuple.Item3 == false) && (tuple.Item2 == false))
                    {
                        UpdateStatusOfCopierInUI(mfp, Scanner.ScannerStatus.Online);
                    }
                }
                else
                {
                    UpdateStatusOfCopierInUI(mfp, Scanner.ScannerStatus.Blocked);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetEnableOrDisableMfps");
            }
        }

        /// <summary>
        /// The status will be updated for only those copiers 
        /// whose status is going to change
        /// </summary>
        /// <param name="scanner"></param>
        /// <param name="status"></param>
        private void UpdateStatusOfCopierInUI(Scanner scanner, Scanner.ScannerStatus status)
        {
            List<object> arguments = new List<object>();
            arguments.Add(scanner);
            arguments.Add(status);
            BackgroundWorker checkScanner = new BackgroundWorker();
            checkScanner.DoWork += ScannerWorker;
            checkScanner.RunWorkerAsync(arguments);
        }

        /// <summary>
        /// Checks the scanner.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void ScannerWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<object> arguments = e.Argument as List<object>;
                Scanner scanner = arguments[0] as Scanner;
                Scanner.ScannerStatus status = (Scanner.ScannerStatus)arguments[1];
                Dispatcher.Invoke(new Action(() =>
                {
                    Scanner disabledScanner = _observableScannersList.FirstOrDefault(item => item.IPAddress == scanner.IPAddress);
                    if (disabledScanner != null && disabledScanner.ScannerStatusInfo != status)
                    {
                        // NST has changed the behaviour of prob power limit check. 
                        // Now it will trigger everytime a copier goes to sleep mode.
                        if ((disabledScanner.ScannerStatusInfo == Scanner.ScannerStatus.Offline) && (status == Scanner.ScannerStatus.CommunicationError))
                        {
                            // Copier is not disabled yet, but probe is holding the power to copier
                            // hence sharpdesk thought copier is still up while it went to sleep already
                            // we don't discard this copier and also will not disable as well
                            disabledScanner.CurrentProfileFailTime = scanner.CurrentProfileFailTime;
                            disabledScanner.InitialProfileFailTime = scanner.InitialProfileFailTime;
                            disabledScanner.ProfileFailCount = scanner.ProfileFailCount;
                        }
                        else if ((disabledScanner.ScannerStatusInfo == Scanner.ScannerStatus.Blocked) && (status == Scanner.ScannerStatus.CommunicationError))
                        {
                            disabledScanner.AllowAccessStatus = true;
                            disabledScanner.Blocked = false;
                        }
                        disabledScanner.ScannerStatusInfo = status;
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetEnableOrDisableMfps");
            }
        }
      
        /// <summary>
        /// Convert UserAction To OPcode
        /// </summary>
        /// <param name="UserAction"></param>
        /// <returns>Returns modified opCode</returns>
        public ProfileRegistrationMode ConvertUserActionToOPcode(ProfileOrCopierUserAction UserAction)
        {
            ProfileRegistrationMode opCode = ProfileRegistrationMode.Add;
            if (UserAction == ProfileOrCopierUserAction.New || UserAction == ProfileOrCopierUserAction.Check)
            {
                opCode = ProfileRegistrationMode.Add;
            }
            if (UserAction == ProfileOrCopierUserAction.UnCheck || UserAction == ProfileOrCopierUserAction.Delete)
            {
                opCode = ProfileRegistrationMode.Delete;
            }
            if (UserAction == ProfileOrCopierUserAction.Update)
            {
                opCode = ProfileRegistrationMode.Update;
            }
            return opCode;
        }

        /// <summary>
        /// Serializes the dirty profiles list into scanner data.
        /// </summary>
        public void SerializeDirtyProfilesIntoScannerData()     // 454615: Deployment Monitoring, Folder Monitoring profile will fail to apply when NST is closed, reopened or exported.
        {
            try
            {
                /* This method is to serialize the profile from "App.DirtyProfilesList"(which is dirty and updated by user) to the scannerdata */
                if (App.DirtyProfilesList == null || App.DirtyProfilesList.Count == 0)
                {
                    return;
                }
                NSTData nSTdata = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                Scanners scanners = nSTdata.ScannerData;
                MyScanners myScanners = nSTdata.MyScanners;     // Deserialize the MyScanner from XML to identify enabled or disabled scanner
                string host = string.Empty;
                foreach (var scanner in scanners.Items)     // Iterate the available copiers from scanner data
                {
                    if (myScanners.Items.Exists(item => item.ID == scanner.ID)) // Updates the existing or new profiles only for enabled copier, To refer proper host IP.
                    {
                        host = CorrectHostProperty(scanner.IPAddress);  // To correct host ip address or to update network host ip in profiles
                        ProfilesInScanner profileData = scanner.ProfileData;
                        if (profileData.Count > 0)  // Nested for loop, because iterated once only
                        {
                            foreach (var dirty in App.DirtyProfilesList)    // Iterate dirty profile list for existign or new profiles
                            {
                                ProfileInfo copierProfile = profileData.Items.FirstOrDefault(Item => Item.Name == dirty.ProfileName);   // Finds the profile in copier profile list
                                if (copierProfile != null && dirty.ProfileName == copierProfile.Name)    // Existing profile will have same name int dirty list and copier profile list
                                {
                                    if (copierProfile.OpCode == ProfileOpCode.Add.ToString())   // EP - CC - Add.  When existing profile is in add mode.
                                    {
                                        if ((dirty.UserAction == ProfileOrCopierUserAction.Delete 
                                            || dirty.UserAction == ProfileOrCopierUserAction.UnCheck)   // Case to update the profile which is already in add mode and deleted.
                                            )
                                        {
                                            profileData.Remove(copierProfile); // 468541 - When add and delete action is performed in Console, on NST restart same profile appears in the list again
                                        }
                                        else if (dirty.UserAction == ProfileOrCopierUserAction.Update 
                                            || dirty.UserAction == ProfileOrCopierUserAction.New 
                                            || dirty.UserAction == ProfileOrCopierUserAction.Check)
                                        {
                                            copierProfile.OpCode = ProfileOpCode.Add.ToString();
                                        }
                                    }
                                    else if (copierProfile.OpCode == ProfileOpCode.Noop.ToString()) // EP - CC - Noop.  When existing profile is in Noop mode.
                                    {
                                        if (dirty.UserAction == ProfileOrCopierUserAction.Check ||
                                            dirty.UserAction == ProfileOrCopierUserAction.Update)   // Case to update the profile which is already in noop mode.
                                        {
                                            copierProfile.OpCode = ProfileOpCode.Update.ToString();
                                        }

                                        if (dirty.UserAction == ProfileOrCopierUserAction.Delete || dirty.UserAction == ProfileOrCopierUserAction.UnCheck)    // Case to delete the profile 
                                        {
                                            copierProfile.OpCode = Convert.ToString(ConvertUserActionToOPcode(dirty.UserAction));
                                        }
                                    }
                                    copierProfile.PostStatus = true;
                                    copierProfile.Host = host;
                                }
                                else
                                {
                                    if (dirty.UserAction != ProfileOrCopierUserAction.Delete && dirty.UserAction != ProfileOrCopierUserAction.UnCheck)
                                    {
                                        ProfileOrCopierUserAction recentUserAction = dirty.UserAction;
                                        if (recentUserAction == ProfileOrCopierUserAction.Update)
                                        {
                                            recentUserAction = ProfileOrCopierUserAction.New;
                                        }
                                        ProfileInfo profileInfo = new ProfileInfo();
                                        profileInfo.Name = dirty.ProfileName;
                                        profileInfo.OpCode = Convert.ToString(ConvertUserActionToOPcode(recentUserAction));
                                        profileInfo.Host = host;
                                        profileInfo.User = nSTdata.Service.ActiveFTPUsers;
                                        profileInfo.PostStatus = true;
                                        profileInfo.Port = nSTdata.Service.Port.ToString();
                                        Profiles profileList = nSTdata.Profiles;
                                        if (profileList != null)
                                        {
                                            var result = profileList.Items.FirstOrDefault(item => item.Name == dirty.ProfileName);
                                            if (result != null)
                                            {
                                                profileInfo.flow = result.Flow; // To handle adding profile for a copier.
                                            }
                                        }
                                        profileData.Add(profileInfo);
                                    }
                                }
                            }
                        }
                        else    // Serialize the new profile, when copier is not having profile
                        {
                            foreach (var dirty in App.DirtyProfilesList)    // Iterate dirty profile list for existign or new profiles
                            {
                                if (dirty.UserAction != ProfileOrCopierUserAction.Delete && dirty.UserAction != ProfileOrCopierUserAction.UnCheck)
                                {
                                    ProfileOrCopierUserAction recentUserAction = dirty.UserAction;
                                    if (recentUserAction == ProfileOrCopierUserAction.Update)
                                    {
                                        recentUserAction = ProfileOrCopierUserAction.New;
                                    }

                                    ProfileInfo profileInfo = new ProfileInfo();
                                    profileInfo.Name = dirty.ProfileName;
                                    profileInfo.OpCode = Convert.ToString(ConvertUserActionToOPcode(recentUserAction));
                                    profileInfo.Host = host;
                                    profileInfo.User = nSTdata.Service.ActiveFTPUsers;
                                    profileInfo.Port = nSTdata.Service.Port.ToString();
                                    profileInfo.PostStatus = true;
                                    Profiles profileList = nSTdata.Profiles;
                                    if (profileList != null)
                                    {
                                        var result = profileList.Items.FirstOrDefault(item => item.Name == dirty.ProfileName);
                                        if (result != null)
                                        {
                                            profileInfo.flow = result.Flow; // To handle adding profile for a copier.
                                        }
                                    }
                                    profileData.Add(profileInfo);
                                }
                            }
                        }
                    }
                }
                XmlHelper.SerializeToFileWithIPSyncObj(nSTdata, App.NSTDataXML);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SerializeDirtyProfilesIntoScannerData");
            }
        }

        /// <summary>
        /// Serializes the dirty scanners data.
        /// </summary>
        public void SerializeDirtyScannersData()
        {
            try
            {
                /* This method is to serialize the dirty profile to the scannerdata. 
                   In dirty profile list only profile name is updating, so this methid will update the same profile in copier profile list as dirty one.
                */
                if (App.DirtyScannersList == null || App.DirtyScannersList.Count == 0)
                {
                    return;
                }
                NSTData nSTdata = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                Scanners scanners = nSTdata.ScannerData;
                string host = string.Empty;
                foreach (var dirty in App.DirtyScannersList)    // Dirty profile list will have the item, which is checked and updated.
                {
                    var result = scanners.Items.FirstOrDefault(Item => Item.ID == dirty.ID);
                    if (result != null && dirty.ID == result.ID)    // Compare the each item from updated profile list to the original profile
                    {
                        host = CorrectHostProperty(result.IPAddress);  // To correct host ip address or to update network host ip in profiles
                        ProfilesInScanner profileData = result.ProfileData;
                        if (profileData.Count > 0)
                        {
                            foreach (var item in profileData.Items)
                            {
                                if (item.OpCode == ProfileOpCode.Add.ToString()) //If existing profile is already in "Add" mode
                                {
                                    if (dirty.UserAction == ProfileOrCopierUserAction.Update
                                        || dirty.UserAction == ProfileOrCopierUserAction.New
                                        || dirty.UserAction == ProfileOrCopierUserAction.Check)
                                    {
                                        item.OpCode = ProfileOpCode.Add.ToString();
                                        item.PostStatus = true;
                                        item.Port = nSTdata.Service.Port.ToString();
                                    }
                                }
                                if (item.OpCode == ProfileOpCode.Noop.ToString())   // If existing profile is already in "Noop" mode
                                {
                                    if (dirty.UserAction == ProfileOrCopierUserAction.Check ||
                                        dirty.UserAction == ProfileOrCopierUserAction.Update)
                                    {
                                        item.OpCode = ProfileOpCode.Update.ToString();
                                    }

                                    if (dirty.UserAction == ProfileOrCopierUserAction.Delete || dirty.UserAction == ProfileOrCopierUserAction.UnCheck)    // Case to delete the profile 
                                    {
                                        item.OpCode = Convert.ToString(ConvertUserActionToOPcode(dirty.UserAction));
                                    }
                                    item.PostStatus = true;
                                    item.Port = nSTdata.Service.Port.ToString();
                                }
                                if (item.SaveError != 0)
                                {
                                    if (dirty.UserAction == ProfileOrCopierUserAction.Delete
                                                        || dirty.UserAction == ProfileOrCopierUserAction.UnCheck)   // Case to update the profile that is to be deleted.
                                    {
                                        item.PostStatus = false; // 468541 - When add and delete action is performed in Console, on NST restart same profile appears in the list again.
                                    }
                                }
                                item.Host = host;
                            }
                        }
                        else
                        {
                            MyProfiles profiles = nSTdata.MyProfiles; // To get the available profile list
                            if (profiles.Count > 0)
                            {
                                foreach (var item in profiles.Items)
                                {
                                    ProfileOrCopierUserAction recentUserAction = dirty.UserAction;
                                    if (dirty.UserAction != ProfileOrCopierUserAction.Delete && dirty.UserAction != ProfileOrCopierUserAction.UnCheck)
                                    {
                                        if (recentUserAction == ProfileOrCopierUserAction.Update)
                                        {
                                            recentUserAction = ProfileOrCopierUserAction.New;
                                        }
                                        ProfileInfo profileInfo = new ProfileInfo();
                                        profileInfo.Name = item.Name;
                                        profileInfo.OpCode = Convert.ToString(ConvertUserActionToOPcode(recentUserAction));
                                        profileInfo.User = nSTdata.Service.ActiveFTPUsers;
                                        profileInfo.Port = nSTdata.Service.Port.ToString();
                                        profileInfo.Host = host;
                                        profileInfo.PostStatus = true;
                                        Profiles profileListTemp = nSTdata.Profiles;
                                        if (profileListTemp != null)
                                        {
                                            var results = profileListTemp.Items.FirstOrDefault(Item => Item.Name == profileInfo.Name);
                                            if (results != null)
                                            {
                                                profileInfo.flow = results.Flow; // To handle adding profile for a copier.
                                            }
                                        }
                                        profileData.Add(profileInfo);
                                    }
                                }
                            }
                        }
                    }
                }
                XmlHelper.SerializeToFileWithIPSyncObj(nSTdata, App.NSTDataXML);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SerializeDirtyScannersData");
            }
        }

        /// <summary>
        /// Serializes the deleted copier and profile.
        /// </summary>
        public void SerializeDeletedCopierAndProfile()
        {
            NSTData nSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            try
            {
                // This function is to serialize the deleted profile.
                if (nSTData != null)
                {
                    DeletedScanners deletedScannerList = nSTData.DeletedScanners;
                    DeletedProfiles deletedProfileList = nSTData.DeletedProfiles;

                    if (App.DeletedScanners != null)
                    {
                        foreach (var scanner in App.DeletedScanners)
                        {
                            deletedScannerList.Add(scanner);
                            nSTData.MyScanners.Items.RemoveAll(item => item.ID == scanner.ID);
                        }
                    }

                    if (App.DeletedProfiles != null)
                    {
                        foreach (var profile in App.DeletedProfiles)
                        {
                            deletedProfileList.Add(profile);
                            nSTData.MyProfiles.Items.RemoveAll(item => item.Name == profile.Name);
                        }
                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(nSTData, App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SerializeDeletedCopierAndProfile");
            }
        }
      
        /// <summary>
        /// Correct the host.
        /// </summary>
        /// <param name="IpAddress"></param>
        /// <returns>Returns updated IP</returns>
        public string CorrectHostProperty(string IpAddress)
        {
            string correctedIP = string.Empty;
            string currentIP = string.Empty;
            NSTData nSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            Scanners scanners = nSTData.ScannerData;
            string currentHostIpVer = CopierStatus.CheckIpAddressVersionOfMFP(IpAddress);   // To check the IP address is Ipv6 or Ipv4
            if (currentHostIpVer == "Ipv4")
            {
                currentIP = ProfileOperations.GenUtilsInternal.GetValidV4HostIP();
            }
            else if (currentHostIpVer == "Ipv6")
            {
                currentIP = ProfileOperations.GenUtilsInternal.GetValidV6HostIP();
            }
            correctedIP = currentIP; // Assumption, not yet modified.
            bool bDnsResolutionResult = false;
            try
            {
                // Rework the logic for correct host property.. 485557
                Scanner currentScanner = scanners.Items.FirstOrDefault(item => item.IPAddress == IpAddress);
                if (currentScanner != null)
                {
                    if (currentScanner.HostAddressing == 0 ||
                        currentScanner.HostAddressing == 2)
                    {
                        Tuple<string, string> dnsNames = GetPrimaryAndSecondaryDns(IpAddress);
                        string primaryDns = dnsNames.Item1;
                        string secondaryDns = dnsNames.Item2;
                        string remoteMachineNetBiosName = GetHostNameOfPC();
                        if (string.IsNullOrEmpty(primaryDns) == false)
                        {
                            bDnsResolutionResult = SNMPInvoker.ResolveDNSWrapperFunc(currentIP, primaryDns, remoteMachineNetBiosName);
                            if (bDnsResolutionResult)
                            {
                                correctedIP = GetHostNameOfPC(); // DNS route explored to use FQDN
                                return correctedIP;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(secondaryDns) == false)
                                {
                                    bDnsResolutionResult = SNMPInvoker.ResolveDNSWrapperFunc(currentIP, secondaryDns, remoteMachineNetBiosName);
                                    if (bDnsResolutionResult)
                                    {
                                        correctedIP = GetHostNameOfPC(); // DNS route explored to use FQDN
                                        return correctedIP;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CorrectHostProperty");
            }
            // Ipv4 or Ipv6 probe IP should be the default host property value of profile.
            if (string.IsNullOrEmpty(correctedIP))
            {
                correctedIP = currentIP;
            }
            return correctedIP;    // Final result will be passed on as corrected host property
        }

        /// <summary>
        /// Corrects the host property of the copier.
        /// </summary>
        /// <param name="scanner">The scanner.</param>
        /// <param name="bPerformResolution">bool indicating whether DNS resolution needs to be done, or already done and this is the result.</param>
        /// <param name="bIsDNSResult">bool indicating the value to be used when "bPerformResolution" is false.</param>
        public void CorrectHostPropertyOfScanner(ref Scanner scanner, bool bPerformResolution, bool bIsDNSResult = false)
        {
            string correctedIP = string.Empty;
            string currentIP = string.Empty;
            string remoteMachineNetBiosName = string.Empty;
            if (scanner != null)
            {
                try
                {
                    NSTData nSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                    MyScanners myScanners = nSTData.MyScanners;

                    string primaryDns = scanner.PrimaryDnsName;
                    string secondaryDns = scanner.SecondaryDnsName;

                    string currentHostIpVer = CopierStatus.CheckIpAddressVersionOfMFP(scanner.IPAddress);
                    if (currentHostIpVer == "Ipv4")
                    {
                        currentIP = ProfileOperations.GenUtilsInternal.GetValidV4HostIP();
                    }
                    else if (currentHostIpVer == "Ipv6")
                    {
                        currentIP = ProfileOperations.GenUtilsInternal.GetValidV6HostIP();
                    }
                    remoteMachineNetBiosName = GetHostNameOfPC();

                    correctedIP = currentIP; // Assumption, not yet modified.

                    bool bDnsResolutionResult = false;
                    if (bPerformResolution)
                    {
                        if (string.IsNullOrEmpty(primaryDns) == false)
                        {
                            bDnsResolutionResult = SNMPInvoker.ResolveDNSWrapperFunc(currentIP, primaryDns, remoteMachineNetBiosName);
                            if (bDnsResolutionResult == false && string.IsNullOrEmpty(secondaryDns) == false)
                            {
                                bDnsResolutionResult = SNMPInvoker.ResolveDNSWrapperFunc(currentIP, secondaryDns, remoteMachineNetBiosName);
                            }
                        }
                        Validator.UpdateScannerInfoBasedOnDNSResult(ref scanner, bDnsResolutionResult);
                    }
                    else
                    {
                        bDnsResolutionResult = bIsDNSResult;
                    }

                    if (scanner.HostAddressing == 0 ||
                        scanner.HostAddressing == 2)
                    {
                        correctedIP = remoteMachineNetBiosName;
                    }

                    string scannerID = scanner.ID;
                    if ((myScanners != null) && (myScanners.Items.Exists(item => item.ID == scannerID)))    // Updates the existing or new profiles only for enabled copier, To refer proper host IP and condition added for architecture changes - AddNewCopier
                    {
                        ProfilesInScanner profileData = scanner.ProfileData;
                        if (profileData.Count > 0)  // Nested for loop, because iterated once only
                        {
                            bool bAnyProfileUpdated = false;
                            foreach (var item in profileData.Items)
                            {
                                #region Update the host property on DNS name resolution
                                if (item.Host != correctedIP)
                                {
                                    if (ProfileOperations.GenUtilsInternal.IsNewIPValid(item.Host, correctedIP))
                                    {
                                        // Update the opcode if Opcode in copier is Noop
                                        if (item.OpCode == ProfileOpCode.Noop.ToString())
                                        {
                                            item.OpCode = "Update";
                                            bAnyProfileUpdated = true;
                                        }
                                        item.Host = correctedIP;
                                    }
                                }
                                #endregion
                            }
                            if (bAnyProfileUpdated)
                            {
                                EnableDisableApplyButton(true, true);
                                /* After updating the ipaddress in the profileinfo from DNS, whatever the result of updation is this aprofileinfo will be updated in MFP.
                                   So, to update the profiles make apply button as enable */
                            }                            
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "CorrectHostPropertyOfScanner");
                }
            }
        } // End of function
        #endregion
    }
}
