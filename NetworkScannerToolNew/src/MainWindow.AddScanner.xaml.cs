/*
 * Drives the add-scanner form and its advanced host-addressing panel, and handles unchecking a
 * scanner in the list. The NSTData XML file at App.NSTDataXML is the shared state: handlers
 * deserialize it, change the matching scanner entries and serialize it back through XmlHelper's
 * IPSync methods. Host addressing is chosen from a stored mode (Auto, IP address, host name) and
 * from ResolveDnsInternally. That method reads the scanner's primary and secondary DNS names from
 * the same file and asks SNMPInvoker to resolve the PC's host name through them. The
 * _isEditScanner and _isAdvancedDisplayed fields tell BtnAdvanced_Click whether to prepare a new
 * Scanner or load and update a stored one.
 */
using  SerializeManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// MainWindow.xaml.cs - This file contains Event handling logic of 
    /// MainWindow that is Network Scanner Tool UI
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        #region Add Scanner

        /// <summary>
        /// AddScannerButton_Click
        /// Called when user click add scanner button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddScannerButton_Click(object sender, RoutedEventArgs e)
        {

            // Shows the selected image on the add button; AddScanner_LostFocus puts the default
            // image back.
            AddScannerImg.Source = (ImageSource)this.FindResource("AddScannerSelected");

            // Hides every list view, the empty-state panels and the profile Apply button so that
            // only the add-scanner grid shown below is visible.
            ScannersListItemListView.Visibility = Visibility.Hidden;
            ProfilesListItemListView.Visibility = Visibility.Hidden;
            FolderMonitoringProfilesList_View.Visibility = Visibility.Hidden;
            NoProfilePanel.Visibility = Visibility.Hidden;
            NoProfilesFMPanel.Visibility = Visibility.Hidden;
            ProfileApplyButton.Visibility = Visibility.Hidden;

            // Records the scanner page as the current property page in the shared App state.
            App.PropertyPage = PropertiesPage.Scanner;

            // With this cleared, BtnAdvanced_Click builds a new Scanner instead of loading a
            // stored one from the XML file.
            _isEditScanner = false;

            AddScannerManuallyGrid.Visibility = Visibility.Visible;
            AddScannerTxtBlk.Text = Localization.Resources.AddNewScannerText;
            // Resets the form to empty fields with IP addressing chosen. OK starts disabled and
            // drawn at half opacity, and the advanced-settings control starts disabled.
            ScannerNameDescriptionTxtBox.Text = string.Empty;
            HostNameTxtBox.Text = string.Empty;
            IPAddressTxtBox.Text = string.Empty;
            ShowAdvancedSettings.IsEnabled = false;
            IPAddressRadio.IsChecked = true;
            HostNameRadio.IsChecked = false;
            OKBtn.IsEnabled = false;
            OKBtn.Opacity = 0.5;
            DisableLeftPanels();
            DisableScannerViewRightPanels();

            // The horizontal scroll is reset to the left edge only when the scroll viewer exists
            // and its horizontal bar is set to Auto.
            if (AddScannerScroll != null)
            {
                if (AddScannerScroll.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)
                {
                    AddScannerScroll.ScrollToHorizontalOffset(0);
                }
            }
        }

        #endregion

        #region Lost Focus events

        /// <summary>
        /// AddScanner_LostFocus
        /// Called when the user mousedown somewhere else after the mousedown on Add Scanner button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddScanner_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the default button image that AddScannerButton_Click replaced with the
            // selected one.
            AddScannerImg.Source = (ImageSource)this.FindResource("AddScannerDefault");
        }
        #endregion


        #region Display Advanced Scanner Setting

        /// <summary>
        /// Animating AdvancedScreen,Slides left to right
        /// </summary>
        private void DisplayAdvancedCtrl()
        {
            // The grid starts 2150 units to the right and slides to X = 0.
            var tl = new TranslateTransform();
            tl.X = 2150;
            AdvancedScannerSettingsGrid.RenderTransform = tl;

            // The storyboard finds its target by name, so the transform must be registered in this
            // window's namescope before Begin(this) runs.
            this.RegisterName("AnimatedTranslateTransform", tl);

            var animation = new DoubleAnimationUsingKeyFrames();
            // Timing: the key frame sits at 25 ms of animation time. A SpeedRatio of 0.5 on the
            // animation stretches this to 50 ms of storyboard time, and 0.5 again on the
            // storyboard gives about 100 ms of real time.
            animation.SpeedRatio = 0.50;

            var kfRight = new SplineDoubleKeyFrame();
            kfRight.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(25));
            kfRight.Value = 0;
            animation.KeyFrames.Add(kfRight);

            Storyboard.SetTargetName(animation, "AnimatedTranslateTransform");
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath(TranslateTransform.XProperty));


            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.SpeedRatio = 0.50;
            storyboard.Begin(this);
            // Names are resolved when Begin runs, so unregistering here leaves the animation
            // running. It also lets the next call register the same name again, which RegisterName
            // would otherwise reject as a duplicate.
            this.UnregisterName("AnimatedTranslateTransform");

        }
        #endregion

        #region Button Events

        /// <summary>
        /// BtnAdvanced_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Adding a scanner prepares a fresh Scanner in memory. Editing reads the stored
            // scanner, recomputes its addressing and writes the file back before the panel is
            // shown.
            if (!_isEditScanner)
            {
                // Each click replaces any Scanner built by an earlier click.
                _addScanner = new Scanner();

                // The radios are reset only when the panel is not already open, so choices made
                // while it is open survive another click. The default is Use IP Address, with Use
                // Host Name enabled but unchecked.
                if (!_isAdvancedDisplayed)
                {
                    AutoSelectRadio.IsChecked = false;
                    AutoSelectRadio.Opacity = 1;
                    AutoSelectTxtBlk.Opacity = 1;
                    UseIPAddressRadio.IsChecked = true;
                    UseIPAddressRadio.Opacity = 1;
                    UseIPAddressTxtBlk.Opacity = 1;
                    UseHostNameRadio.IsEnabled = true;
                    UseHostNameRadio.IsChecked = false;
                    UseHostNameRadio.Opacity = 1;
                    UseHostNameTxtBlk.Opacity = 1;

                    // A value of 1 means IpAddress in both HostAddressing and HostAddressingType.
                    _addScanner.HostAddressing = 1;
                    _addScanner.HostAddressingMode = 1;
                }
            }
            else
            {
                var objNstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                
                // The lookup first uses an exact, case-sensitive match on the IP text and falls
                // back to the host-name text. If neither matches, the null passed on fails inside
                // SetScannerHostAddressing's try and is logged, and the file is written back
                // without changes.
                var managingScanner = objNstData.ScannerData.Items.FirstOrDefault(item => item.IPAddress == IPAddressTxtBox.Text);
                if (managingScanner == null)
                {
                    managingScanner = objNstData.ScannerData.Items.FirstOrDefault(item => item.HostName == HostNameTxtBox.Text);
                }

                // Scanner is a reference type taken from objNstData's list, so the addressing
                // values set inside the call are part of what the next line serializes.
                SetScannerHostAddressing(ref managingScanner);

                XmlHelper.SerializeToFileWithIPSyncObj(objNstData, App.NSTDataXML);

            }

            // The sbShowAdvanced resource storyboard reveals the panel and the show button is
            // hidden. BtnHideAdvancedSettings_Click reverses both.
            Storyboard advanced = this.FindResource("sbShowAdvanced") as Storyboard;
            advanced.Begin(ShowAdvancedSettingsPanel);
            ShowAdvancedSettings.Visibility = Visibility.Hidden;
            _isAdvancedDisplayed = true;

            AddScannerScroll.ScrollToBottom();
        }

        /// <summary>
        /// Set Scanner Host Addressing
        /// </summary>
        /// <param name="scanner"></param>
        private void SetScannerHostAddressing(ref Scanner scanner)
        {
            try
            {
                // The stored HostAddressing picks the outer case and HostAddressingMode the inner
                // branch. The DNS result decides whether Use Host Name is enabled and, in Auto
                // mode, which addressing is stored. A HostAddressing other than 1 or 2 matches no
                // case and leaves both the radios and the scanner unchanged.
                int hostAddressing = scanner.HostAddressing;
                // An exception thrown by the DNS check, or by a null scanner on the line above, is
                // caught below, and no radio is touched.
                bool isDeviceThroughDns = ResolveDnsInternally(scanner.IPAddress);
                switch (hostAddressing)
                {
                    case 1:  // IP Address
                        {
                            // In Auto mode the Auto radio is checked and the DNS result chooses
                            // the addressing. For example, mode 0 with HostAddressing 1 becomes
                            // HostAddressing 2 when resolution succeeds and stays 1 when it fails.
                            if (scanner.HostAddressingMode == 0) // Auto
                            {
                                AutoSelectRadio.IsEnabled = true;
                                AutoSelectRadio.IsChecked = true;
                                AutoSelectRadio.Opacity = 1;
                                AutoSelectTxtBlk.Opacity = 1;

                                UseIPAddressRadio.IsEnabled = true;
                                UseIPAddressRadio.IsChecked = false;
                                UseIPAddressRadio.Opacity = 1;
                                UseIPAddressTxtBlk.Opacity = 1;

                                if (isDeviceThroughDns)
                                {
                                    UseHostNameRadio.IsEnabled = true;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 1;
                                    UseHostNameTxtBlk.Opacity = 1;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.HostName;
                                }
                                else
                                {
                                    UseHostNameRadio.IsEnabled = false;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 0.5;
                                    UseHostNameTxtBlk.Opacity = 0.5;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.IpAddress;
                                }
                                scanner.HostAddressingMode = (int)Enums.HostAddressingType.Auto;
                            }
                            else // Use IP Address
                            {
                                AutoSelectRadio.IsEnabled = true;
                                AutoSelectRadio.IsChecked = false;
                                AutoSelectRadio.Opacity = 1;
                                AutoSelectTxtBlk.Opacity = 1;

                                UseIPAddressRadio.IsEnabled = true;
                                UseIPAddressRadio.IsChecked = true;
                                UseIPAddressRadio.Opacity = 1;
                                UseIPAddressTxtBlk.Opacity = 1;

                                if (isDeviceThroughDns)
                                {
                                    UseHostNameRadio.IsEnabled = true;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 1;
                                    UseHostNameTxtBlk.Opacity = 1;
                                }
                                else
                                {
                                    UseHostNameRadio.IsEnabled = false;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 0.5;
                                    UseHostNameTxtBlk.Opacity = 0.5;
                                }
                                scanner.HostAddressingMode = (int)Enums.HostAddressingType.IpAddress;
                                scanner.HostAddressing = (int)Enums.HostAddressing.IpAddress;
                            }

                            break;
                        }
                    case 2:  // Host Name
                        {
                            // As in case 1, Auto stores HostName only when DNS resolves and
                            // otherwise falls back to IpAddress, while keeping mode 0.
                            if (scanner.HostAddressingMode == (int)Enums.HostAddressingType.Auto) // Auto
                            {
                                AutoSelectRadio.IsEnabled = true;
                                AutoSelectRadio.IsChecked = true;
                                AutoSelectRadio.Opacity = 1;
                                AutoSelectTxtBlk.Opacity = 1;

                                UseIPAddressRadio.IsEnabled = true;
                                UseIPAddressRadio.IsChecked = false;
                                UseIPAddressRadio.Opacity = 1;
                                UseIPAddressTxtBlk.Opacity = 1;

                                if (isDeviceThroughDns)
                                {
                                    UseHostNameRadio.IsEnabled = true;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 1;
                                    UseHostNameTxtBlk.Opacity = 1;
                                    scanner.HostAddressingMode = (int)Enums.HostAddressingType.Auto;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.HostName;
                                }
                                else
                                {
                                    UseHostNameRadio.IsEnabled = false;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 0.5;
                                    UseHostNameTxtBlk.Opacity = 0.5;

                                    scanner.HostAddressingMode = (int)Enums.HostAddressingType.Auto;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.IpAddress;
                                }
                            }
                            else if (scanner.HostAddressingMode == (int)Enums.HostAddressingType.HostName) // Use host name
                            {
                                AutoSelectRadio.IsEnabled = true;
                                AutoSelectRadio.IsChecked = false;
                                AutoSelectRadio.Opacity = 1;
                                AutoSelectTxtBlk.Opacity = 1;

                                if (isDeviceThroughDns)
                                {
                                    UseHostNameRadio.IsEnabled = true;
                                    UseHostNameRadio.IsChecked = true;
                                    UseHostNameRadio.Opacity = 1;
                                    UseHostNameTxtBlk.Opacity = 1;

                                    UseIPAddressRadio.IsEnabled = true;
                                    UseIPAddressRadio.IsChecked = false;
                                    UseIPAddressRadio.Opacity = 1;
                                    UseIPAddressTxtBlk.Opacity = 1;

                                    scanner.HostAddressingMode = (int)Enums.HostAddressingType.HostName;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.HostName;
                                }
                                else
                                {
                                    UseHostNameRadio.IsEnabled = false;
                                    UseHostNameRadio.IsChecked = false;
                                    UseHostNameRadio.Opacity = 0.5;
                                    UseHostNameTxtBlk.Opacity = 0.5;

                                    UseIPAddressRadio.IsEnabled = true;
                                    UseIPAddressRadio.IsChecked = true;
                                    UseIPAddressRadio.Opacity = 1;
                                    UseIPAddressTxtBlk.Opacity = 1;

                                    scanner.HostAddressingMode = (int)Enums.HostAddressingType.IpAddress;
                                    scanner.HostAddressing = (int)Enums.HostAddressing.IpAddress;
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Radios already changed before an exception keep their new state, and the scanner
                // keeps whatever values were set up to that point.
                LogUtility.Logger.WriteLog("SetScannerHostAddressing()" + ex.Message, "NetworkScannerTool");
            }
        }

        /// <summary>
        /// Occurs when either of the Radio Button - Auto Host Addressing, Use IP Address, Use Host Name is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopierHostRadio_Clicked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // Only a radio that currently holds keyboard focus is handled, so checked-state
            // changes made on an unfocused radio are ignored.
            if (radioButton != null && radioButton.IsFocused)
            {
                // The flag is set before the switch, so it is raised even when the clicked radio
                // turns out to be disabled and nothing else changes.
                _CopierPropertiesUpdated.bIsHostAddressingModeUpdated = true;

                // Each case clears the other two radios itself and records the mode as 0 (Auto), 1
                // (IP address) or 2 (host name) in HostAddressingModeNew.
                switch (radioButton.Name)
                {
                    case "AutoSelectRadio":
                        {
                            if (AutoSelectRadio.IsEnabled)
                            {
                                UseIPAddressRadio.IsChecked = false;
                                UseHostNameRadio.IsChecked = false;
                                AutoSelectRadio.IsChecked = true;
                                _CopierPropertiesUpdated.HostAddressingModeNew = (int)Enums.HostAddressingType.Auto;
                            }
                            break;
                        }
                    case "UseIPAddressRadio":
                        {
                            if (UseIPAddressRadio.IsEnabled)
                            {
                                AutoSelectRadio.IsChecked = false;
                                UseHostNameRadio.IsChecked = false;
                                UseIPAddressRadio.IsChecked = true;
                                _CopierPropertiesUpdated.HostAddressingModeNew = (int)Enums.HostAddressingType.IpAddress;
                            }
                            break;
                        }
                    case "UseHostNameRadio":
                        {
                            if (UseHostNameRadio.IsEnabled)
                            {
                                AutoSelectRadio.IsChecked = false;
                                UseIPAddressRadio.IsChecked = false;
                                UseHostNameRadio.IsChecked = true;
                                _CopierPropertiesUpdated.HostAddressingModeNew = (int)Enums.HostAddressingType.HostName;
                            }
                            break;
                        }
                }
            }
        }

         /// <summary>
         /// Set Host Addressing Based On Host Addressing Mode
         /// </summary>
         /// <param name="scanner"></param>
        private void SetHostAddressingBasedOnHostAddressingMode(ref Scanner scanner)
        {
            // The stored mode is mapped to the addressing to send. Auto keeps the stored
            // addressing unless DNS resolves, in which case it becomes HostName. For example, mode
            // 0 with addressing 2 stays 2 when resolution fails.
            int hostAddressing = scanner.HostAddressing;
            int hostAddressingMode = scanner.HostAddressingMode;
            switch(hostAddressingMode)
            {
                case (int)Enums.HostAddressingType.Auto:
                    // The DNS lookup runs only for Auto. This method has no try, so exceptions
                    // from the lookup outside its own try reach the caller.
                    bool isDeviceThroughDns = ResolveDnsInternally(scanner.IPAddress);
                    if(isDeviceThroughDns)
                    {
                        hostAddressing = (int)Enums.HostAddressing.HostName;
                    }
                    break;
                case (int)Enums.HostAddressingType.IpAddress:
                    hostAddressing = (int)Enums.HostAddressing.IpAddress;
                    break;
                case (int)Enums.HostAddressingType.HostName:
                    hostAddressing = (int)Enums.HostAddressing.HostName;
                    break;
                default:
                    // Any unknown mode value falls back to IP addressing.
                    hostAddressing = (int)Enums.HostAddressing.IpAddress;
                    break;
            }

            scanner.HostAddressing = hostAddressing;
        }

        /// <summary>
        /// Resolving DNS from IPAddress Internally
        /// </summary>
        /// <returns></returns>
        private bool ResolveDnsInternally(string IPAddress)
        {
            // Step 1. Query Primary and Secondary DNS name for Scanner from XML 

            Tuple<string, string> primaryAndSecondaryDns = this.GetPrimaryAndSecondaryDns(IPAddress);

            // The version string picks which local address family is passed to the resolver.
            string ipVersionOfDevice = Mfpngbh.CopierStatus.CheckIpAddressVersionOfMFP(IPAddress);
            
            string primaryDnsName = primaryAndSecondaryDns.Item1;
            string secondaryDnsName = primaryAndSecondaryDns.Item2;
            string hostAddress = string.Empty;

            // Any version string other than "Ipv4" or "Ipv6" leaves hostAddress empty, and the
            // empty value is still passed to the resolver below.
            if (ipVersionOfDevice == "Ipv4")
            {
                hostAddress = ProfileOperations.GenUtilsInternal.GetValidV4HostIP();
            }
            else if (ipVersionOfDevice == "Ipv6")
            {
                hostAddress = ProfileOperations.GenUtilsInternal.GetValidV6HostIP();
            }
            
            string hostName = GetHostNameOfPC();
            bool isHostNameResolved = false;

            // Only the resolver calls are inside this try. Failures in the DNS lookup from the
            // XML, the version check or GetHostNameOfPC reach the caller.
            try
            {
                // The primary DNS name is required. Without it the result is false and the
                // secondary name is never tried, and the secondary is tried only after the primary
                // fails.
                if (!string.IsNullOrEmpty(primaryDnsName))
                {
                    isHostNameResolved = SNMPInvoker.ResolveDNSWrapperFunc(hostAddress, primaryDnsName, hostName);

                    if (isHostNameResolved)
                    {
                        return isHostNameResolved;
                    }

                    if (!string.IsNullOrEmpty(secondaryDnsName))
                    {
                        isHostNameResolved = SNMPInvoker.ResolveDNSWrapperFunc(hostAddress, secondaryDnsName, hostName);
                        if (isHostNameResolved)
                        {
                            return isHostNameResolved;
                        }
                        else
                        {
                            return isHostNameResolved = false;
                        }
                    }
                    else
                    {
                        return isHostNameResolved = false;
                    }
                }
                else
                {
                    return isHostNameResolved = false;
                }
            }
            catch (Exception ex)
            {
                // Any true result has already returned, so after an exception the method falls
                // through and returns false.
                LogUtility.Logger.WriteLog(ex.Message, "ResolveDnsInternally");
            }

            return isHostNameResolved;
        }

        /// <summary>
        /// Get Primary and Secondary Dns
        /// </summary>
        /// <returns></returns>
        public Tuple<string,string> GetPrimaryAndSecondaryDns(string sIpAddress)
        {
            string primaryDnsName = string.Empty;
            string secondaryDnsName = string.Empty;

            // The XML file is read on every call. The scanner is matched on exact IP text only.
            var objNstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            var Scanners = objNstData.ScannerData;
            var SelectedScanner = Scanners.Items.FirstOrDefault(item => item.IPAddress == sIpAddress);
            // With no matching scanner both names stay empty, which makes ResolveDnsInternally
            // return false. Names stored as null are also handled there by the IsNullOrEmpty
            // check.
            if (SelectedScanner != null)
            {
                primaryDnsName = SelectedScanner.PrimaryDnsName;
                secondaryDnsName = SelectedScanner.SecondaryDnsName;
            }

            return new Tuple<string, string>(primaryDnsName, secondaryDnsName);
        }

        /// <summary>
        /// AdvancedOKBtn_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedOKBtn_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel both only call HideAdvancedScreen; this handler itself neither saves
            // nor discards anything.
            HideAdvancedScreen();
        }

        /// <summary>
        /// AdvancedCancelBtn_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            HideAdvancedScreen();
        }

        #endregion

        #region Event Handlers

        #region Text box changed

        private void IPAddressTxtBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private string GetCopierIdentifier()
        {

            string sCopierIdentifier = string.Empty;
            // A null IsChecked counts as unchecked, so the host-name text is returned in that
            // case.
            if (IPAddressRadio.IsChecked ?? false)
            {
                sCopierIdentifier = IPAddressTxtBox.Text;
            }
            else
            {
                sCopierIdentifier = HostNameTxtBox.Text;
            }

            return sCopierIdentifier;
        }

        #endregion

        #region ListBox Events

        /// <summary>
        /// ScannerCheckBox_UnChecked
        /// uncheck action on checked checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScannerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // The scanner is taken from the Content of the ListBoxItem that contains the checkbox.
            ListBoxItem listBoxItem = GetVisualAncestor<ListBoxItem>(sender as DependencyObject);
            Scanner clickedScanner;
            clickedScanner = listBoxItem.Content as Scanner;

            try
            {
                NSTData objNstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;

                // If the file cannot be read as NSTData, the checkbox is set back so that it does
                // not show a change that was never saved.
                if (objNstData == null)
                {
                    CheckBox checkBoxSender = (CheckBox)sender;
                    checkBoxSender.IsChecked = !(checkBoxSender.IsChecked.Value);
                    return;
                }

                if (clickedScanner != null)
                {
                    AvailableScanners availableScanners = objNstData.AvailableScanners;
                    if (availableScanners != null)
                    {
                        // The scanner is added to AvailableScanners by ID only when it is not
                        // already there, so repeated unchecks do not add duplicates.
                        var availableItem = availableScanners.Items.Find(item => item.ID.Equals(clickedScanner.ID));
                        if ((availableItem == null))
                        {
                            availableItem = new CopierItem();
                            availableItem.ID = clickedScanner.ID;
                            availableScanners.Add(availableItem);
                        }
                    }

                    MyScanners myScanners = objNstData.MyScanners;
                    if (myScanners != null)
                    {
                        var myScannersItem = myScanners.Items.Find(item => item.ID.Equals(clickedScanner.ID));
                        if (myScannersItem != null)
                        {
                            myScanners.Remove(myScannersItem);
                        }
                    }

                    // The managing entry is matched by IP address and marked as not checked but
                    // selected. The observable list entry gets the same values below, so the list
                    // view and the file agree.
                    var managingScanner = objNstData.ScannerData.Items.Find(item => item.IPAddress == clickedScanner.IPAddress);
                    if (managingScanner != null)
                    {
                        managingScanner.CheckedScanner = false;
                        managingScanner.SelectedScanner = true;
                    }

                    // The file is saved before the profile opcodes and App.CheckedScanners are
                    // updated.
                    XmlHelper.SerializeToFileWithIPSyncObj(objNstData, App.NSTDataXML);

                    UpdateProfileOpcodeOfScanner(clickedScanner, ProfileOperations.ProfileOpCode.Delete, ProfileOperations.ProfileOpCode.New);
                    UpdateProfileOpcodeOfScanner(clickedScanner, ProfileOperations.ProfileOpCode.Update, ProfileOperations.ProfileOpCode.New);
                    RemoveProfileItemsFromScanner(clickedScanner, ProfileOperations.ProfileOpCode.None);

                    if (App.CheckedScanners.Exists(Item => Item.IPAddress.Equals(clickedScanner.IPAddress)))
                    {
                        App.CheckedScanners.Remove(clickedScanner);
                    }

                    Scanner tempScanner = _observableScannersList.FirstOrDefault(item => item.IPAddress.Equals(clickedScanner.IPAddress));
                    tempScanner.CheckedScanner = false;
                    tempScanner.SelectedScanner = true;

                    listBoxItem.IsSelected = true;
                    EnableDisableApplyButton(false, false);
                }
            }
            catch (Exception ex)
            {
                // An exception here, unlike the unreadable-file case, leaves the checkbox as the
                // user set it.
                LogUtility.Logger.WriteLog(ex.Message, "ScannerCheckBox_UnChecked");
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// HideAdvancedScreen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnHideAdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            Storyboard advanced = this.FindResource("sbHideAdvanced") as Storyboard;
            // The storyboard is a shared resource that is started on every click. Removing the
            // handler before adding it keeps exactly one sb_Completed attached, instead of one
            // more per click.
            advanced.Completed -= new EventHandler(sb_Completed);
            advanced.Completed += new EventHandler(sb_Completed);
            advanced.Begin(ShowAdvancedSettingsPanel);
            // The flag is cleared at once, while the show button reappears only when the hide
            // animation finishes, in sb_Completed.
            _isAdvancedDisplayed = false;
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            // Restores the show-advanced button that BtnAdvanced_Click hid.
            ShowAdvancedSettings.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// CheckIpAddressVersionOfMFP
        /// </summary>
        /// <param name="IpAddress"></param>
        /// <returns></returns>
        private string CheckIpAddressVersionOfMFP(string IpAddress)
        {
            string sIpVersion = string.Empty;
            if (IpAddress.Contains(":"))
            {
                sIpVersion = "Ipv6";
            }
            else if (IpAddress.Contains("."))
            {
                sIpVersion = "Ipv4";
            }
            return sIpVersion;
        }
        #endregion
    }
}
