/*
 * Runs the main window's profile and scanner screens. When a scanner is selected, it saves that
 * choice to the shared XML data file. It also toggles the options panels and drives the
 * add-profile form from reset through validation to save. Paired helpers grey out (disabled,
 * opacity 0.5) or restore (enabled, opacity 1) groups of buttons and panels, and the add flow
 * depends on them: AddProfile_Click disables the side and right panels and fills the form with
 * defaults, then AddProfileOK_Click validates the input and saves. AddProfile_Click creates fresh
 * option objects that AddProfileOK_Click later fills from the checkboxes, so the first must run
 * before the second.
 */
using ProfileOperations;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPF = System.Windows.Input;
using System.Windows.Media.Animation;
using System.Net;
using FirewallUnblockUtility;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;
using NetworkScannerToolNew.Localization;
using ImageConverterLib;
using IO = System.IO;
using static ProfileOperations.ProfileOperation;
using AnalyticsLogger;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region ScannersList Events

        /// <summary>
        /// Runs on every selection change in the scanner list. It writes the selection into the
        /// stored scanner data, then sets the scanner buttons according to whether the list holds
        /// any scanners, not whether an item is selected. Any exception is logged and swallowed, so
        /// a failed file read or write leaves the controls as they were at that point.
        /// </summary>
        private void ScannersListItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               
                // On the scanners page, the profile and remote-scan option panels are collapsed so
                // that only the scanner options panel shows.
                if (App.CurrentPage == Page.Scanners)
                {
                    ProfileOptionsPanel.Visibility = Visibility.Collapsed;
                    ScannersOptionsPanel.Visibility = Visibility.Visible;
                    RemoteScanOptionsPanel.Visibility = Visibility.Collapsed;
                }
                // SelectedItem is null when the selection is cleared; in that case the data file
                // is left alone and only the button states below are updated.
                Scanner SelScnInfo = ScannersListItemListView.SelectedItem as Scanner;
                if (SelScnInfo != null)
                {
                    App.SelectedScanner = SelScnInfo;
                    NSTData nSTData;
                    // Reads the whole data file, updates the flags and writes it back. Every
                    // stored scanner whose IP address equals the selection's gets true and all
                    // others get false; if the read returns null, nothing is written.
                    nSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                    if (nSTData != null)
                    {
                        Scanners scannerData = nSTData.ScannerData;
                        foreach (Scanner delScnInfo in scannerData.Items)
                        {
                            // Matching uses only the IP address field, so two stored entries
                            // sharing one address would both be marked as selected.
                            if (delScnInfo.IPAddress.Equals(SelScnInfo.IPAddress))
                            {
                                delScnInfo.SelectedScanner = true;
                            }
                            else
                            {
                                delScnInfo.SelectedScanner = false;
                            }
                        }
                        // The write runs even when no stored scanner matched, so the file is
                        // rewritten on every non-null selection.
                        XmlHelper.SerializeToFileWithIPSyncObj(nSTData, App.NSTDataXML);
                    }
                }
                // With at least one scanner, the delete, properties and web-setup buttons are
                // enabled and the visible header style is applied. With an empty list they are
                // greyed out and the header-hiding style is used.
                if (_observableScannersList.Count > 0)
                {
                    BtnDeleteScanner.IsEnabled = true;
                    BtnDeleteScanner.Opacity = 1;
                    BtnScannerProperties.IsEnabled = true;
                    BtnScannerProperties.Opacity = 1;
                    BtnWebSetup.IsEnabled = true;
                    BtnWebSetup.Opacity = 1;
                    GridView gridView = ScannersListItemListView.View as GridView;
                    gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                }
                else
                {
                    BtnDeleteScanner.IsEnabled = false;
                    BtnDeleteScanner.Opacity = 0.5;
                    BtnScannerProperties.IsEnabled = false;
                    BtnScannerProperties.Opacity = 0.5;
                    BtnWebSetup.IsEnabled = false;
                    BtnWebSetup.Opacity = 0.5;
                    GridView gridView = ScannersListItemListView.View as GridView;
                    gridView.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
                }
            }
            catch (Exception ex)
            {
               
                // Only the exception message and the handler name are logged.
                LogUtility.Logger.WriteLog(ex.Message, "ScannersListItemListView_SelectionChanged");
            }
        }

        #endregion 
        #region Profiles Options Events
        /// <summary>
        /// Toggles the options panel for the current page; on any page other than Profiles or
        /// Scanners, nothing happens.
        /// </summary>
        private void AdvancedSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Logged on every click, before the page is checked.
            LogUtility.Logger.WriteLog("Start of AdvancedSettingsButton_Click", "AdvancedSettingsButton_Click");
            if (App.CurrentPage == Page.Profiles)
            {
                if (ProfileOptionsPanel.Visibility == Visibility.Collapsed)
                {
                    ProfileOptionsPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    ProfileOptionsPanel.Visibility = Visibility.Collapsed;
                }
            }
            else if (App.CurrentPage == Page.Scanners)
            {
                if (ScannersOptionsPanel.Visibility == Visibility.Collapsed)
                {
                    ScannersOptionsPanel.Visibility = Visibility.Visible;
                    // Opening the scanner options panel greys out the per-scanner buttons and the
                    // remote-scan panel when the list is non-empty. The selection-change handler
                    // later re-enables the three buttons but not the remote-scan panel.
                    if (_observableScannersList.Count > 0)
                    {
                        BtnDeleteScanner.IsEnabled = false;
                        BtnDeleteScanner.Opacity = 0.5;
                        BtnScannerProperties.IsEnabled = false;
                        BtnScannerProperties.Opacity = 0.5;
                        BtnWebSetup.IsEnabled = false;
                        BtnWebSetup.Opacity = 0.5;
                        RemoteScanPanel.IsEnabled = false;
                        RemoteScanPanel.Opacity = 0.5;
                        GridView gridView = ScannersListItemListView.View as GridView;
                        gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                    }
                }
                else
                {
                    ScannersOptionsPanel.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
        #region OCR Detail
        /// <summary>
        /// Enables the OCR details button at full opacity only when the OCR checkbox is both
        /// enabled and checked; otherwise the button is disabled at 0.5. Call it after changing the
        /// checkbox's IsEnabled or IsChecked, as AddProfile_Click does.
        /// </summary>
        public void CheckOCRDetailEnableDisable()
        {
            if (AddNewProfileCtrl.ConvertByOCRChkBox.IsEnabled == true)
            {
                if (AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked.Value == true)
                {
                    AddNewProfileCtrl.BtnConvertByOCRDetails.IsEnabled = true;
                    AddNewProfileCtrl.BtnConvertByOCRDetails.Opacity = 1;
                }
                else
                {
                    AddNewProfileCtrl.BtnConvertByOCRDetails.IsEnabled = false;
                    AddNewProfileCtrl.BtnConvertByOCRDetails.Opacity = 0.5;
                }
            }
            else
            {
                AddNewProfileCtrl.BtnConvertByOCRDetails.IsEnabled = false;
                AddNewProfileCtrl.BtnConvertByOCRDetails.Opacity = 0.5;
            }
        }

        #endregion
        #region Image Processing Detail

        /// <summary>
        /// Applies the same rule as CheckOCRDetailEnableDisable to the image-processing checkbox
        /// and its details button.
        /// </summary>
        public void CheckImageProcessingDetailEnableDisable()
        {
            if (AddNewProfileCtrl.ImgProcessingChkBox.IsEnabled == true)
            {
                if (AddNewProfileCtrl.ImgProcessingChkBox.IsChecked.Value == true)
                {
                    AddNewProfileCtrl.BtnImgProcessingDetails.IsEnabled = true;
                    AddNewProfileCtrl.BtnImgProcessingDetails.Opacity = 1;
                }
                else
                {
                    AddNewProfileCtrl.BtnImgProcessingDetails.IsEnabled = false;
                    AddNewProfileCtrl.BtnImgProcessingDetails.Opacity = 0.5;
                }
            }
            else
            {
                AddNewProfileCtrl.BtnImgProcessingDetails.IsEnabled = false;
                AddNewProfileCtrl.BtnImgProcessingDetails.Opacity = 0.5;
            }
        }

        #endregion
        #region New Profiles Events
        /// <summary>
        /// Prepares the form for a new profile. It disables the left and right panels, marks the
        /// operation as an add, replaces the option objects with new instances and resets every
        /// form control to its default. Folder output starts enabled with the application's default
        /// path, which matches the checked move-to-folder box set further down.
        /// </summary>
        private void AddProfile_Click(object sender, RoutedEventArgs e)
        {
            DisableLeftPanels();
            DisableProfileViewRightPanels();
            AddProfileImg.Source = (ImageSource)FindResource("AddProfilesSelected");
            AddNewProfileCtrl.AddNewProfileTxtBlk.Text = Localization.Resources.AddNewProfileText;

            // Cleared so that AddProfileOK_Click treats the save as an add and checks for a
            // duplicate name.
            _isEditProfile = false;
            // Each add starts from new option objects, so settings from a previously added or
            // edited profile do not carry over.
            _enhanceImage = new EnhanceImage();
            _launchPgm = new LaunchPgm();
            _ocr = new Ocr();
            // Setting for Profiles
            _moveToFolder = new MoveToFolder();
            _moveToFolder.Enabled = true;
            // This chained assignment stores the default path in the option object and shows it in
            // the text box in one step. AddProfileOK_Click clears it later if folder output is
            // unchecked.
            SendToFolderControl.SaveInTxtBox.Text = _moveToFolder.TargetPath = App.GetDefaultPath();
            SendToFolderControl.SubFolderNamePanel1.IsEnabled = false;
            SendToFolderControl.SubFolderNamePanel1.Opacity = 0.5;
            SendToFolderControl.FolderLevel1Rule.IsChecked = true;
            SendToFolderControl.CreateSubFolderChkBox.IsChecked = false;
            SendToFolderControl.CreateFoldrSavedDateChkBox.IsChecked = false;
            SendToFolderControl.CreateHierarchicalRadioBtn.IsChecked = false;

            SendToFolderControl.SubFolderNamePanel.IsEnabled = false;
            SendToFolderControl.SubFolderNamePanel.Opacity = 0.5;

            SendToFolderControl.CreateDateTimeFolderRadioBtn.IsChecked = true;
            SendToFolderControl.TimeRule.IsChecked = true;
            SendToFolderControl.MakeHierarchyDateChkBox.IsChecked = false;
            _overrdScanfileName = new OverrdScanfileName();
            _moveToCPOFolder = new MoveToCPOFolder();

            //Add new profile
            string defaultProfileName = GetProfileName();
            // Both availability checks run before the form is shown; their results decide below
            // whether the OCR group and the email option can be used.
            bool isOCRInstalled = IsOCRInstalled();
            bool isEMAILInstalled = IsEMAILInstalled();

            // The profile and scanner lists stay hidden while the form is visible;
            // AddProfileOK_Click calls DisplayListView after saving.
            ProfilesListItemListView.Visibility = Visibility.Collapsed;
            ScannersListItemListView.Visibility = Visibility.Collapsed;

            AddNewProfileCtrl.Visibility = Visibility.Visible;
            AddNewProfileCtrl.ProfileNameTxtBox.Focus();

            ProfileApplyButton.Visibility = Visibility.Collapsed;

            AddNewProfileCtrl.ProfileNameTxtBox.IsEnabled = true;
            AddNewProfileCtrl.ProfileNameTxtBox.Opacity = 1;
            AddNewProfileCtrl.ProfileNameTxtBox.Text = defaultProfileName;

            AddNewProfileCtrl.InitialTxtBox.Text = GetProfileInitial();
            AddNewProfileCtrl.DescriptionTxtBox.Text = string.Empty;

            NoProfilePanel.Visibility = Visibility.Collapsed;
            NoProfilesFMPanel.Visibility = Visibility.Collapsed;
            App.PropertyPage = PropertiesPage.Profile;

            AddNewProfileCtrl.RecentReceivedChkBX.IsChecked = false;

            EnableDisableDisplayInRecentReceivedOption();

            // OCR availability also controls PDF optimisation and image processing. In either
            // branch, all three boxes end unchecked.
            if (isOCRInstalled)
            {
                AddNewProfileCtrl.ConvertByOCRChkBox.IsEnabled = true;
                AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked = false;
                AddNewProfileCtrl.ConvertByOCRChkBox.Opacity = 1;
                AddNewProfileCtrl.ConvertByOCRTxtBlk.Opacity = 1;

                AddNewProfileCtrl.OptimizePDFChkBox.IsEnabled = true;
                AddNewProfileCtrl.OptimizePDFChkBox.IsChecked = false;
                AddNewProfileCtrl.OptimizePDFChkBox.Opacity = 1;
                AddNewProfileCtrl.OptimizePDFTxtBlk.Opacity = 1;

                AddNewProfileCtrl.ImgProcessingChkBox.IsEnabled = true;
                AddNewProfileCtrl.ImgProcessingChkBox.Opacity = 1;
                AddNewProfileCtrl.ImgProcessingTxtBlk.Opacity = 1;
                AddNewProfileCtrl.ImgProcessingChkBox.IsChecked = false;

                // These calls must follow the checkbox updates above because they read the boxes'
                // IsEnabled and IsChecked. With every box unchecked, both details buttons end
                // disabled.
                CheckOCRDetailEnableDisable();
                CheckImageProcessingDetailEnableDisable();
            }
            else
            {
                AddNewProfileCtrl.ConvertByOCRChkBox.IsEnabled = false;
                AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked = false;
                AddNewProfileCtrl.ConvertByOCRChkBox.Opacity = 0.5;
                AddNewProfileCtrl.ConvertByOCRTxtBlk.Opacity = 0.5;

                AddNewProfileCtrl.OptimizePDFChkBox.IsEnabled = false;
                AddNewProfileCtrl.OptimizePDFChkBox.IsChecked = false;
                AddNewProfileCtrl.OptimizePDFChkBox.Opacity = 0.5;
                AddNewProfileCtrl.OptimizePDFTxtBlk.Opacity = 0.5;

                AddNewProfileCtrl.ImgProcessingChkBox.IsEnabled = false;
                AddNewProfileCtrl.ImgProcessingChkBox.IsChecked = false;
                AddNewProfileCtrl.ImgProcessingChkBox.Opacity = 0.5;
                AddNewProfileCtrl.ImgProcessingTxtBlk.Opacity = 0.5;

                CheckOCRDetailEnableDisable();
                CheckImageProcessingDetailEnableDisable();
            }

            if (isEMAILInstalled)
            {
                AddNewProfileCtrl.EmailChkBox.IsEnabled = true;
                AddNewProfileCtrl.EmailChkBox.IsChecked = false;
                AddNewProfileCtrl.EmailChkBox.Opacity = 1;
                AddNewProfileCtrl.EmailTxtBlk.Opacity = 1;
            }
            else
            {
                AddNewProfileCtrl.EmailChkBox.IsEnabled = false;
                AddNewProfileCtrl.EmailChkBox.Opacity = 0.5;
                AddNewProfileCtrl.EmailTxtBlk.Opacity = 0.5;
            }
            AddNewProfileCtrl.LaunchPgmChkBox.IsChecked = false;
            // Move to folder is the only output preselected, so the form passes
            // AddProfileOK_Click's at-least-one-output check if the user changes nothing.
            AddNewProfileCtrl.MoveFileToFolderChkBox.IsChecked = true;
            AddNewProfileCtrl.OverrideScannerChkBox.IsChecked = false;
            // When the integration is unavailable, all its controls are collapsed; nothing in this
            // method makes them visible again.
            if (IsCpoIntegrationAvailable())
            {
                AddNewProfileCtrl.MoveToCPOChkBox.IsChecked = false;
                AddNewProfileCtrl.CPOUserNameTxtBox.Text = string.Empty;
                AddNewProfileCtrl.CPOPasswordBox.Password = string.Empty;
            }
            else
            {
                AddNewProfileCtrl.MoveToCPOChkBox.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.MoveToCPOTxtBlk.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPOUserNameTxtBlk.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPOUserNameTxtBox.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPOPasswordTxtBlk.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPOPasswordBox.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPORememberCredentialsChkBox.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.CPORememberCredentialsTextBox.Visibility = Visibility.Collapsed;
                AddNewProfileCtrl.LoginBtn.Visibility = Visibility.Collapsed;
            }
            AddNewProfileCtrl.ProfileHelp.Visibility = Visibility.Collapsed;
            NoProfilesFMPanel.Visibility = Visibility.Collapsed;
            // DisableLeftPanels collapsed the help button at the start of this method, so it is
            // shown again here for the form.
            CmnHelpBtn.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns true when the COM ProgID looked up here is registered on this machine.
        /// Type.GetTypeFromProgID returns null for an unregistered ProgID, which gives false.
        /// </summary>
        private bool IsEMAILInstalled()
        {
            Type type = Type.GetTypeFromProgID("Outlook.Application");

            bool myBool = false;

            if (type != null)
            {
                myBool = true;
            }
            else
            {
                myBool = false;
            }
            return myBool;
        }
        /// <summary>
        /// Returns true only when all of these hold: the registry value under HKEY_LOCAL_MACHINE
        /// reads "Y", CPOAccess.dll exists in the application base directory, the resource locale
        /// parses to the EN_US id, and App.IsCPOEnabled is true. Side effects: it sets
        /// App.ShouldShowCPOSettings once the locale matches, even when IsCPOEnabled is false, and
        /// sets App.CPOURL when the CPOUrl app setting is empty.
        /// </summary>
        public bool IsCpoIntegrationAvailable()
        {
            //Registry Integration
            object objCPOIntegration = null;
            RegistryWrapper objRegWrapper = new RegistryWrapper();
            bool CPOExists = false;
            objCPOIntegration = objRegWrapper.Read(@"SOFTWARE\FenlaBex\Sharpdesk", "CPOIntegration", RegistryHive.LocalMachine);
            if (objCPOIntegration != null)
            {
                string CPOIntegration = objCPOIntegration.ToString();
                string CPOCliPath = System.AppDomain.CurrentDomain.BaseDirectory + "CPOAccess.dll";

                if (CPOIntegration.Equals("Y") && File.Exists(CPOCliPath) && App.ResourceLocale != null && !string.IsNullOrEmpty(App.ResourceLocale.ToString()))
                {
                    // The locale text must parse as a 16-bit integer; otherwise Convert.ToInt16
                    // throws a FormatException or OverflowException.
                    int resourceLocale = Convert.ToInt16(App.ResourceLocale.ToString());

                    if (resourceLocale == (int)SupportedLocaleIds.EN_US)
                    {
                        // Reading Value requires IsCPOEnabled to have a value by this point; a
                        // nullable without one throws InvalidOperationException.
                        if (App.IsCPOEnabled.Value)
                        {
                            if (String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["CPOUrl"]))
                            {
                                App.CPOURL = "https://cpo.cloudportal.example";
                            }
                            CPOExists = true;
                        }
                        App.ShouldShowCPOSettings = true;
                    }
                }
            }
            return CPOExists;
        }
        /// <summary>
        /// Restores the default add-profile icon that AddProfile_Click replaced with the selected
        /// one.
        /// </summary>
        private void AddProfile_LostFocus(object sender, RoutedEventArgs e)
        {
            AddProfileImg.Source = (ImageSource)FindResource("AddProfilesDefault");
        }
        /// <summary>
        /// Enabling shows the options panel, enables the per-profile buttons and marks the tools
        /// area as not hidden. Disabling greys out the buttons and resets the delete icon but
        /// leaves the panel's visibility unchanged.
        /// </summary>
        private void EnableDisableProfileOptions(bool enable)
        {
            if (enable)
            {
                ProfileOptionsPanel.Visibility = Visibility.Visible;
                BtnProperties.IsEnabled = true;
                BtnProperties.Opacity = 1;
                BtnDeleteProfile.IsEnabled = true;
                BtnDeleteProfile.Opacity = 1;
                BtnSetAsDefault.IsEnabled = true;
                IsToolsAreaHidden = false;
                BtnSetAsDefault.Opacity = 1;
            }
            else
            {
                BtnProperties.IsEnabled = false;
                BtnProperties.Opacity = 0.5;
                BtnDeleteProfile.IsEnabled = false;
                BtnDeleteProfile.Opacity = 0.5;
                DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesDefault");
                BtnSetAsDefault.IsEnabled = false;
                BtnSetAsDefault.Opacity = 0.5;
            }
        }
        /// <summary>
        /// Disables and greys out every left-side navigation control and panel and hides the help
        /// button, so the user cannot navigate away from an open form. EnableLeftPanels reverses
        /// each step.
        /// </summary>
        private void DisableLeftPanels()
        {
            BtnHideSidePanel.IsEnabled = false;
            BtnHideSidePanel.Opacity = 0.5;

            AutoHiddenOption1.IsEnabled = false;
            AutoHiddenOption1.Opacity = 0.5;

            AutoHiddenOption2.IsEnabled = false;
            AutoHiddenOption2.Opacity = 0.5;

            AutoHiddenOption3.IsEnabled = false;
            AutoHiddenOption3.Opacity = 0.5;

            AutoHiddenOption4.IsEnabled = false;
            AutoHiddenOption4.Opacity = 0.5;

            AutoHiddenOption5.IsEnabled = false;
            AutoHiddenOption5.Opacity = 0.5;

            BtnWidePane.IsEnabled = false;
            BtnWidePane.Opacity = 0.5;

            ProfilesPanel.IsEnabled = false;
            ProfilesPanel.Opacity = 0.5;

            ScannersPanel.IsEnabled = false;
            ScannersPanel.Opacity = 0.5;

            SystemOptionsPanel.IsEnabled = false;
            SystemOptionsPanel.Opacity = 0.5;

            RemoteScanPanel.IsEnabled = false;
            RemoteScanPanel.Opacity = 0.5;

            FolderMonitoringPanel.IsEnabled = false;
            FolderMonitoringPanel.Opacity = 0.5;

            CmnHelpBtn.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The inverse of DisableLeftPanels: restores each control to enabled at full opacity and
        /// shows the help button.
        /// </summary>
        private void EnableLeftPanels()
        {
            BtnHideSidePanel.IsEnabled = true;
            BtnHideSidePanel.Opacity = 1;

            AutoHiddenOption1.IsEnabled = true;
            AutoHiddenOption1.Opacity = 1;

            AutoHiddenOption2.IsEnabled = true;
            AutoHiddenOption2.Opacity = 1;

            AutoHiddenOption3.IsEnabled = true;
            AutoHiddenOption3.Opacity = 1;

            AutoHiddenOption4.IsEnabled = true;
            AutoHiddenOption4.Opacity = 1;

            AutoHiddenOption5.IsEnabled = true;
            AutoHiddenOption5.Opacity = 1;

            BtnWidePane.IsEnabled = true;
            BtnWidePane.Opacity = 1;

            ProfilesPanel.IsEnabled = true;
            ProfilesPanel.Opacity = 1;

            ScannersPanel.IsEnabled = true;
            ScannersPanel.Opacity = 1;

            SystemOptionsPanel.IsEnabled = true;
            SystemOptionsPanel.Opacity = 1;

            RemoteScanPanel.IsEnabled = true;
            RemoteScanPanel.Opacity = 1;

            FolderMonitoringPanel.IsEnabled = true;
            FolderMonitoringPanel.Opacity = 1;

            CmnHelpBtn.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Disables all profile-view toolbar buttons, including add, preferences and about, while a
        /// form is open.
        /// </summary>
        private void DisableProfileViewRightPanels()
        {
            BtnProperties.IsEnabled = false;
            BtnProperties.Opacity = 0.5;
            BtnDeleteProfile.IsEnabled = false;
            BtnDeleteProfile.Opacity = 0.5;
            BtnAddProfile.IsEnabled = false;
            BtnAddProfile.Opacity = 0.5;
            BtnSetAsDefault.IsEnabled = false;
            BtnSetAsDefault.Opacity = 0.5;
            BtnPreferences.IsEnabled = false;
            BtnPreferences.Opacity = 0.5;
            BtnAboutImg.IsEnabled = false;
            BtnAboutImg.Opacity = 0.5;
        }

        /// <summary>
        /// Add, preferences and about are always restored. Properties, delete and set-as-default
        /// return only when at least one profile exists; with zero profiles, three buttons come
        /// back enabled and three stay at 0.5 as DisableProfileViewRightPanels left them.
        /// </summary>
        private void EnableProfileViewRightPanels()
        {
            if (_observableProfileList.Count > 0)
            {
                BtnProperties.IsEnabled = true;
                BtnProperties.Opacity = 1;
                BtnDeleteProfile.IsEnabled = true;
                BtnDeleteProfile.Opacity = 1;
                BtnSetAsDefault.IsEnabled = true;
                BtnSetAsDefault.Opacity = 1;

                GridView gridView = ProfilesListItemListView.View as GridView;
                gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
            }
            BtnAddProfile.IsEnabled = true;
            BtnAddProfile.Opacity = 1;
            BtnPreferences.IsEnabled = true;
            BtnPreferences.Opacity = 1;
            BtnAboutImg.IsEnabled = true;
            BtnAboutImg.Opacity = 1;
        }

        /// <summary>
        /// The scanner-view counterpart of DisableProfileViewRightPanels; it greys out all eight
        /// scanner toolbar buttons.
        /// </summary>
        private void DisableScannerViewRightPanels()
        {
            BtnAddScanner.IsEnabled = false;
            BtnAddScanner.Opacity = 0.5;
            BtnDeleteScanner.IsEnabled = false;
            BtnDeleteScanner.Opacity = 0.5;
            BtnScannerProperties.IsEnabled = false;
            BtnScannerProperties.Opacity = 0.5;
            BtnResetList.IsEnabled = false;
            BtnResetList.Opacity = 0.5;
            BtnAutoDetect.IsEnabled = false;
            BtnAutoDetect.Opacity = 0.5;
            BtnPreferences.IsEnabled = false;
            BtnPreferences.Opacity = 0.5;
            BtnAboutImg.IsEnabled = false;
            BtnAboutImg.Opacity = 0.5;
            BtnWebSetup.IsEnabled = false;
            BtnWebSetup.Opacity = 0.5;
        }

        /// <summary>
        /// Add, auto-detect, reset, preferences and about are always restored. Delete, properties
        /// and web setup return only when the scanner list is non-empty, which also applies the
        /// visible header style.
        /// </summary>
        private void EnableScannerViewRightPanels()
        {
            if (_observableScannersList.Count > 0)
            {
                BtnDeleteScanner.IsEnabled = true;
                BtnDeleteScanner.Opacity = 1;
                BtnScannerProperties.IsEnabled = true;
                BtnScannerProperties.Opacity = 1;
                BtnWebSetup.IsEnabled = true;
                BtnWebSetup.Opacity = 1;

                GridView gridView = ScannersListItemListView.View as GridView;
                gridView.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
            }
            BtnAddScanner.IsEnabled = true;
            BtnAddScanner.Opacity = 1;
            BtnAutoDetect.IsEnabled = true;
            BtnAutoDetect.Opacity = 1;
            BtnResetList.IsEnabled = true;
            BtnResetList.Opacity = 1;
            BtnPreferences.IsEnabled = true;
            BtnPreferences.Opacity = 1;
            BtnAboutImg.IsEnabled = true;
            BtnAboutImg.Opacity = 1;
        }

        /// <summary>
        /// Returns true when the code lies in the inclusive range 12354 to 12438, so 12354 and
        /// 12438 pass while 12353 and 12439 fail. AddProfileOK_Click uses this check together with
        /// IsEnglishAlpha to accept a profile initial.
        /// </summary>
        private bool IsHiragana(int nInitial)
        {
            if ((12354 <= nInitial) &&
                (12438 >= nInitial))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true for codes 65 to 90 or 97 to 122, the ASCII upper- and lower-case Latin
        /// letters. For example, 'Q' (81) and 'q' (113) pass, while '5' (53) fails and so does '_'
        /// (95), which falls in the gap between the two ranges.
        /// </summary>
        private bool IsEnglishAlpha(int nInitial)
        {
            if (((65 <= nInitial) &&
                     (90 >= nInitial)) ||
                ((97 <= nInitial) &&
                     (122 >= nInitial)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the add form and saves the profile. Checks run in this order: name, initial,
        /// initial character range, at least one output option, then a duplicate name for an add.
        /// The first failing check shows its message, moves focus where relevant and returns
        /// without saving. The method relies on the option objects created by AddProfile_Click and
        /// on _isEditProfile to choose between adding and updating.
        /// </summary>
        private void AddProfileOK_Click(object sender)
        {
            String profileName = AddNewProfileCtrl.ProfileNameTxtBox.Text.Trim();
            string profileInitial = AddNewProfileCtrl.InitialTxtBox.Text.Trim();
            char chrInitial = '\0';
            bool bEnglish = false;
            bool bHiragana = false;

            HashSet<char> myHashSet = new HashSet<char>
            {
                'ß',
                'α',
                'Γ',
                'π',
                'Σ',
                'σ',
                'µ',
                'τ',
                'Φ',
                'Ω',
                'δ',
                'Θ',
                'Ω',
                'δ',
                'φ',
                'ε',
                '∩',
                '≡'
            };

            // The trimmed name and the add op code are stored before validation, so they change
            // even when a check below rejects the input.
            _profileName = profileName;

            _opCode = ProfileOpCode.Add;

            // The name is trimmed above, so a name made only of spaces counts as empty here.
            if (string.IsNullOrEmpty(profileName))
            {
                var profiles = _observableProfileList.FirstOrDefault(item => item.Name == profileName);
                if (profiles != null)
                {
                    MessageWindow.Show(Localization.Resources.ScannerPresentInListText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                    AddNewProfileCtrl.ProfileNameTxtBox.Focus();
                    return;
                }
                else if (string.IsNullOrEmpty(profileName))
                {
                    MessageWindow.Show(Localization.Resources.EnterProfileNameText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                    AddNewProfileCtrl.ProfileNameTxtBox.Focus();
                    return;
                }
                else if (string.IsNullOrEmpty(profileInitial))
                {
                    MessageWindow.Show(Localization.Resources.EnterInitialText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                    AddNewProfileCtrl.InitialTxtBox.Focus();
                    return;
                }
            }
            else if (string.IsNullOrEmpty(profileInitial))
            {
                MessageWindow.Show(Localization.Resources.EnterInitialText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                AddNewProfileCtrl.InitialTxtBox.Focus();
                return;
            }

            // Convert.ToChar(string) accepts only a one-character string, so the initial must be
            // exactly one character at this point. The char then converts implicitly to its int
            // code for the two range tests.
            if (!string.IsNullOrEmpty(profileInitial))
            {
                chrInitial = Convert.ToChar(profileInitial);
                bHiragana = IsHiragana(chrInitial);
                bEnglish = IsEnglishAlpha(chrInitial);

                // The initial must pass at least one of the two range tests: for example, 'a'
                // passes IsEnglishAlpha, while a digit fails both and is rejected.
                if ((bEnglish | bHiragana) == false)
                {
                    MessageWindow.Show(Localization.Resources.InvalidInitialMsg, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                    AddNewProfileCtrl.InitialTxtBox.Focus();
                    return;
                }
            }

            // Convert.ToBoolean gives false for an unchecked or indeterminate box, so each option
            // is enabled only when its box is checked.
            _enhanceImage.Enabled = Convert.ToBoolean(AddNewProfileCtrl.ImgProcessingChkBox.IsChecked);
            _launchPgm.Enabled = Convert.ToBoolean(AddNewProfileCtrl.LaunchPgmChkBox.IsChecked);
            _ocr.Enabled = Convert.ToBoolean(AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked);
            _moveToFolder.Enabled = Convert.ToBoolean(AddNewProfileCtrl.MoveFileToFolderChkBox.IsChecked);
            _overrdScanfileName.Enabled = Convert.ToBoolean(AddNewProfileCtrl.OverrideScannerChkBox.IsChecked);
            _moveToCPOFolder.Enabled = Convert.ToBoolean(AddNewProfileCtrl.MoveToCPOChkBox.IsChecked);

            // At least one output must be chosen: launch program, email, move to folder, override
            // file name or CPO. OCR and image processing do not count, so a profile with only
            // those checked is rejected.
            if ((((_launchPgm.Enabled == false) &&
                (Convert.ToBoolean(AddNewProfileCtrl.EmailChkBox.IsChecked) == false)) &&
                (_moveToFolder.Enabled == false)) && (_overrdScanfileName.Enabled == false) && (_moveToCPOFolder.Enabled == false))
            {
                MessageWindow.Show(Localization.Resources.NoOutputOptionsSelected, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                return;
            }
            else
            {
                // Clears the default path set in AddProfile_Click, so a profile without folder
                // output saves no target path.
                if (_moveToFolder.Enabled == false)
                {
                    _moveToFolder.TargetPath = string.Empty;
                }

                // Only adds are checked for a duplicate name. The == comparison is exact and
                // case-sensitive, so "Scan" and "scan" can coexist.
                if (!_isEditProfile)
                {
                    var profiles = _observableProfileList.FirstOrDefault(item => item.Name == profileName);
                    if (profiles != null)
                    {
                        MessageWindow.Show(Localization.Resources.ProfileNameAlreadyExistText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                        return;
                    }
                    // SaveProfile receives false for an add and true for an edit.
                    SaveProfile(false);
                }
                else
                {
                    SaveProfile(true);
                }
                //To update the Profile event information
                GAUpdateNSTProfile(_isEditProfile, profileName);

                // After saving, the form is hidden, the list view is restored, the apply button is
                // disabled, and the list's Loaded handler is called directly with null event args
                // to repeat its load-time setup.
                AddNewProfileCtrl.Visibility = Visibility.Collapsed;

                DisplayListView();
                EnableDisableApplyButton(false, false);

                ProfilesListItemListView_Loaded(ProfilesListItemListView, null);
            }
        }
        /// <summary>
        /// Sends an analytics event for a profile add, edit or delete. A delete reports only the
        /// name; an add or edit also reports six checkbox states read from the form at call time,
        /// so the call must come before the form is reset. The name is passed through
        /// GAEventsLog.TrimString with a limit of 98 before sending.
        /// </summary>
        private void GAUpdateNSTProfile(bool isEditProfile,string profileName, bool isProfileDelete = false)
        {
            Dictionary<string, string> eventDictionary = null;
            string strEventName = string.Empty;
            string encodeText = GAEventsLog.TrimString(profileName, 98);
            if (isProfileDelete)
            {
                eventDictionary = new Dictionary<string, string>
                {
                    { "profile_name", encodeText }
                };
                strEventName = NSTGAEvent.ProfileDelete.ToString();
            }
            else
            {
                // Calling ToString on a nullable bool yields "True" or "False", or an empty string
                // when a box is indeterminate.
                eventDictionary = new Dictionary<string, string>
                {
                    { "profile_name", encodeText },
                    { "is_image_processing_enable", AddNewProfileCtrl.ImgProcessingChkBox.IsChecked.ToString() },
                    { "is_optimize_pdf_fast_web_view", AddNewProfileCtrl.OptimizePDFChkBox.IsChecked.ToString() },
                    { "is_ocr_enable", AddNewProfileCtrl.ConvertByOCRChkBox.IsChecked.ToString() },
                    { "is_check_Email", AddNewProfileCtrl.EmailChkBox.IsChecked.ToString() },
                    { "is_check_launch_program", AddNewProfileCtrl.LaunchPgmChkBox.IsChecked.ToString() },
                    { "is_check_move_file_to_folder", AddNewProfileCtrl.MoveFileToFolderChkBox.IsChecked.ToString() }
                };

                // isEditProfile chooses between the edit and new events only when isProfileDelete
                // is false; a delete ignores it.
                if (isEditProfile)
                {
                    strEventName = NSTGAEvent.ProfileEdit.ToString();
                }
                else
                {
                    strEventName = NSTGAEvent.ProfileNew.ToString();
                }
            }
            GAEventsLog.GALogger.GAWriteLog(strEventName, eventDictionary);
        }
        #endregion
    }
}
