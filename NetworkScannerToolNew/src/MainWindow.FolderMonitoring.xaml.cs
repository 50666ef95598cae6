/*
 * Manages the main window's folder-monitoring profiles: it proposes a default name, shows the add
 * or edit form, validates and saves profiles, deletes them and tracks the selection. Each
 * operation reads the FolderMonitorData file fresh through XmlHelper and writes the changes back.
 * The bound _observableMonitorProfileList is kept in step by hand. _isEditProfile is set to false
 * by ShowFolderMonitorProfileCtrl and to true by FolderMonitorProfilePropertiesClicked, so one of
 * them must run before AddFolderMonitorProfileOK_Click reads the flag and the form fields. A
 * slide-in animation helper closes the class.
 */
using AnalyticsLogger;
using FirewallUnblockUtility;
using NetworkScannerToolNew.Localization;
using ProfileOperations;
using SerializeManager;
using Sharp.SerializeManager;
using SharpdeskLicenseAuth;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using System.Windows.Forms;
using FontFamily = System.Windows.Media.FontFamily;
using ListViewItem = System.Windows.Controls.ListViewItem;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region RemoteScan
        /// <summary>
        /// Builds the default name for a new profile from the configuration entry whose Prefix
        /// equals App.WindowsIdentityName, ignoring case. It returns an empty string when no entry
        /// matches, when the suffix is empty, or when an exception is caught and logged.
        /// </summary>
        private string GetFolderMonitortingProfileName()
        {
            string finalStr = string.Empty;
            string suffixStr = string.Empty;
            string prefixStr = string.Empty;

            // The file is read on every call, so the name reflects the suffix stored by the last
            // save rather than a cached value.
            FolderMonitorData tempfolderMonitorData = (XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML, typeof(FolderMonitorData))) as FolderMonitorData;
            string userName = App.WindowsIdentityName;
            try
            {
                // If the cast above yields null or the config section is null, the member access
                // throws into the catch, and the method returns an empty name.
                FolderMonitoringUsers folderMonitoringUsers = tempfolderMonitorData.MonitoringProfileConfig.FolderMonitoringUsers;

                if (folderMonitoringUsers != null)
                {
                    // The loop does not stop at the first match, so when several entries match,
                    // the last one supplies the prefix and suffix.
                    for (int i = 0; i < folderMonitoringUsers.Count; i++)
                    {
                        if (folderMonitoringUsers[i].Prefix.Equals(userName, StringComparison.OrdinalIgnoreCase))
                        {
                            prefixStr = folderMonitoringUsers[i].Prefix;

                            if (!string.IsNullOrEmpty(prefixStr) && prefixStr.Contains('\\'))
                            {
                                prefixStr = prefixStr.Substring(prefixStr.IndexOf("\\") + 1);
                            }

                            suffixStr = folderMonitoringUsers[i].Suffix.ToString();
                        }
                    }
                }

                // Pads the number to at least three digits: suffix 7 gives "user-007", 42 gives
                // "user-042", 123 gives "user-123". An empty suffix, meaning no user matched, fits
                // no branch and leaves the result empty.
                if (suffixStr.Length == 1)
                {
                    finalStr = string.Format("{0}-00{1}", prefixStr, suffixStr);
                }
                else if (suffixStr.Length == 2)
                {
                    finalStr = string.Format("{0}-0{1}", prefixStr, suffixStr);
                }
                else if (suffixStr.Length > 2)
                {
                    finalStr = string.Format("{0}-{1}", prefixStr, suffixStr);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetFolderMonitortingProfileName");
            }

            return finalStr;
        }

        /// <summary>
        /// Function to display the AddNewFolderMonitorProfileCtrl
        /// </summary>
        private void ShowFolderMonitorProfileCtrl()
        {
            try
            {
                // Locks the left panels and the monitoring-profile buttons while the form is open;
                // EnableMonitoringProfileViewRightPanels is the counterpart that turns the
                // right-hand set back on.
                DisableLeftPanels();
                DisableMonitoringProfileViewRightPanels();

                AddNewFolderMonitorProfileCtrl.AddNewProfileTxtBlk.Text = Localization.Resources.FolderMonitorSettingsText;
                // Marks the form as a new profile; the OK handler reads this flag to run the
                // duplicate-name check and to take the add path in SaveFolderMonitorProfile.
                _isEditProfile = false;

                // The suffix used here is only advanced when a profile is actually saved, so
                // cancelling the form leaves the next proposed name unchanged.
                string defaultTempProfileName = GetFolderMonitortingProfileName();

                ProfilesListItemListView.Visibility = Visibility.Collapsed;
                FolderMonitoringProfilesList_View.Visibility = Visibility.Collapsed;

                ScannersListItemListView.Visibility = Visibility.Collapsed;
                AddNewFolderMonitorProfileCtrl.Visibility = Visibility.Visible;
                ProfileApplyButton.Visibility = Visibility.Collapsed;

                // The name box is re-enabled and undimmed because the properties view locks it for
                // editing.
                AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.IsEnabled = true;
                AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Opacity = 1.0;

                AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text = defaultTempProfileName;
                AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Focus();

                AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text = string.Empty;

                NoProfilePanel.Visibility = Visibility.Collapsed;
                NoProfilesFMPanel.Visibility = Visibility.Collapsed;

                App.PropertyPage = PropertiesPage.FolderMonitoring;
                AddNewFolderMonitorProfileCtrl.RecentReceivedChkBX.IsChecked = true;
                // The stored path and the visible path box are cleared together, so no path from
                // an earlier edit carries over; the OK handler rejects the form until a folder is
                // chosen.
                AddNewFolderMonitorProfileCtrl.BrowseFolderPath = AddNewFolderMonitorProfileCtrl.FolderMonitorPathTxtBox.Text = string.Empty;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ShowFolderMonitorProfileCtrl");
            }
        }

        /// <summary>
        /// Checks run in order: a non-empty name, a unique name for new profiles, a chosen folder,
        /// then asynchronous path validation. Any failed check returns and leaves the form open. If
        /// saving throws, the exception is logged here, the form stays visible and _isEditProfile
        /// keeps its value.
        /// </summary>
        private async void AddFolderMonitorProfileOK_Click(object sender)
        {
            try
            {
                string username = string.Empty;
                string password = string.Empty;

                // The name is trimmed first, so a name made only of spaces counts as empty.
                string profileName = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();

                if (string.IsNullOrEmpty(profileName))
                {
                    MessageWindow.Show(Localization.Resources.EnterProfileNameText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                    AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Focus();
                    return;
                }

                if (!_isEditProfile)
                {
                    // Duplicate names are rejected only for new profiles, and the comparison is
                    // exact and case-sensitive, so "Scan" and "scan" can coexist. In edit mode the
                    // name box is locked, so the name is the profile's own.
                    MonitoringProfile monitoringProfile = _observableMonitorProfileList.FirstOrDefault(item => item.Name == profileName);
                    if (monitoringProfile != null)
                    {
                        MessageWindow.Show(Localization.Resources.ProfileNameAlreadyExistText, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error);
                        return;
                    }
                }
                if (string.IsNullOrWhiteSpace(AddNewFolderMonitorProfileCtrl.BrowseFolderPath))
                {
                    MessageWindow.Show(Localization.Resources.SendToFolderPathEmpty, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error);
                    return;
                }

                if (_isEditProfile)
                {
                    // When editing, the stored credentials of this profile are passed to
                    // validation; a new profile starts with empty ones.
                    // GetAccessCredentialsFromXML also returns empty strings when the profile is
                    // not found.
                    NasUserAccount nasUserAccount = GetAccessCredentialsFromXML();

                    username = nasUserAccount.UserName;
                    password = nasUserAccount.Password;
                }

                // Dims the form while the path check is awaited and restores full opacity once the
                // check returns.
                GreyedOutUserControl(false, 0.50);

                // The visible path text is what gets validated. Item1 reports success, and Item2
                // and Item3 carry the user name and password, which are copied onto the control
                // for SaveFolderMonitorProfile to store.
                var validationResult = await ValidateMonitorTargetPath(AddNewFolderMonitorProfileCtrl.FolderMonitorPathTxtBox.Text, username, password);

                GreyedOutUserControl(true, 1.0);

                if (!validationResult.Item1)
                    return;

                AddNewFolderMonitorProfileCtrl.username = validationResult.Item2;
                AddNewFolderMonitorProfileCtrl.password = validationResult.Item3;

                // When OK button clicked, Save the Monitoring procile
                SaveFolderMonitorProfile(_isEditProfile);

                //sending GA even for updating the monitoring profiles
                GAUpdateFolderMonitoring(_isEditProfile);

                AddNewFolderMonitorProfileCtrl.Visibility = Visibility.Collapsed;
                DisplayListView();
                ShowHideNoProfilesPanel();
                // Runs the list view's Loaded handler directly, so its load logic runs again after
                // the save.
                FolderMonitorProfilesListItemListView_Loaded(FolderMonitoringProfilesList_View, null);

                // Returns to add mode only after a save that did not throw.
                _isEditProfile = false;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AddFolderMonitorProfileOK_Click");
            }

        }

        /// <summary>
        /// Sends one analytics event through GAEventsLog.GALogger for a profile save, update or
        /// delete. Name and path are passed through GAEventsLog.TrimString with a limit of 98. A
        /// delete reports only the path passed in, not the form's fields.
        /// </summary>
        private void GAUpdateFolderMonitoring(bool isEditProfile, bool isMonitoringProfileDelete = false, string monitoringFolderPath = "")
        {
            Dictionary<string, string> parameter = null;
            string eventAction = string.Empty;
            string profileName = GAEventsLog.TrimString(AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text, 98);
            string folderPath = GAEventsLog.TrimString(AddNewFolderMonitorProfileCtrl.BrowseFolderPath, 98);

            if (isMonitoringProfileDelete)
            {
                eventAction = NSTGAEvent.DELETE_MONITORING_PROFILE.ToString();
                // A null path is replaced by an empty string before trimming.
                string deletedFolderPath = GAEventsLog.TrimString(monitoringFolderPath ?? string.Empty, 98);
                parameter = new Dictionary<string, string> { { "monitoring_path", deletedFolderPath } };
            }
            else
            {
                parameter = new Dictionary<string, string>
                {
                    { "display_name", profileName.Trim() },
                    { "monitoring_path", folderPath.Trim() }
                };

                // The edit flag only matters when not deleting; it chooses between the update and
                // save actions.
                if (isEditProfile)
                {
                    eventAction = NSTGAEvent.UPDATE_MONITORING_PROFILE.ToString();
                }
                else
                {
                    eventAction = NSTGAEvent.SAVE_MONITORING_PROFILE.ToString();
                }
            }

            GAEventsLog.GALogger.GAWriteLog(eventAction, parameter);

        }

        /// <summary>
        /// Function to show/hide the NoProfilePanel
        /// </summary>
        private void ShowHideNoProfilesPanel()
        {
            // Shows the empty-state panel and hides the column headers when no profiles remain,
            // and the reverse otherwise. NoProfilePanel is collapsed in both cases.
            if (_observableMonitorProfileList.Count > 0)
            {
                NoProfilePanel.Visibility = Visibility.Collapsed;
                NoProfilesFMPanel.Visibility = Visibility.Collapsed;

                // The header style is swapped by resource key; FindResource throws if the key is
                // missing, and the callers in this class run it inside try blocks.
                GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                gridViewFM.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
            }
            else
            {
                NoProfilesFMPanel.Visibility = Visibility.Visible;
                NoProfilePanel.Visibility = Visibility.Collapsed;

                GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                gridViewFM.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
            }
        }

        /// <summary>
        /// Function to disable the buttons of the Monitoring Profile view
        /// </summary>
        private void DisableMonitoringProfileViewRightPanels()
        {
            // Disabled buttons are also dimmed to half opacity, the same 0.50 and 1.0 pairing used
            // throughout the window.
            BtnMonitoringProfileProperties.IsEnabled = false;
            BtnMonitoringProfileProperties.Opacity = 0.50;

            BtnDeleteMonitoringProfile.IsEnabled = false;
            BtnDeleteMonitoringProfile.Opacity = 0.50;

            BtnAddMonitoringProfile.IsEnabled = false;
            BtnAddMonitoringProfile.Opacity = 0.50;

            BtnPreferences.IsEnabled = false;
            BtnPreferences.Opacity = 0.50;

            BtnAboutImg.IsEnabled = false;
            BtnAboutImg.Opacity = 0.50;
        }

        /// <summary>
        /// Reverses DisableMonitoringProfileViewRightPanels. Add, Preferences and About are always
        /// re-enabled. Properties and Delete come back only when at least one profile exists,
        /// because both act on a selected profile.
        /// </summary>
        private void EnableMonitoringProfileViewRightPanels()
        {
            if (_observableMonitorProfileList.Count > 0)
            {
                BtnMonitoringProfileProperties.IsEnabled = true;
                BtnMonitoringProfileProperties.Opacity = 1.0;

                BtnDeleteMonitoringProfile.IsEnabled = true;
                BtnDeleteMonitoringProfile.Opacity = 1.0;

                GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                gridViewFM.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
            }
            else
            {
                BtnMonitoringProfileProperties.IsEnabled = false;
                BtnMonitoringProfileProperties.Opacity = 0.50;

                BtnDeleteMonitoringProfile.IsEnabled = false;
                BtnDeleteMonitoringProfile.Opacity = 0.50;
            }

            BtnAddMonitoringProfile.IsEnabled = true;
            BtnAddMonitoringProfile.Opacity = 1.0;
            BtnPreferences.IsEnabled = true;
            BtnPreferences.Opacity = 1.0;
            BtnAboutImg.IsEnabled = true;
            BtnAboutImg.Opacity = 1.0;
        }

        /// <summary>
        /// Leaves the form without saving: nothing is written to the file and the user's suffix is
        /// not advanced.
        /// </summary>
        private void AddFolderMonitorProfileCancel_Click(object sender)
        {
            try
            {
                DisplayListView();
                AddNewFolderMonitorProfileCtrl.Visibility = Visibility.Collapsed;
                ProfileApplyButton.Visibility = Visibility.Collapsed;
                ShowHideNoProfilesPanel();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AddFolderMonitorProfileCancel_Click");
            }
        }

        /// <summary>
        /// Returns the stored credentials of the profile whose name is in the form's name box,
        /// matched exactly. Both fields stay empty strings when the file cannot be read, the
        /// profile is absent or an exception is logged. The returned object itself is never null.
        /// </summary>
        private NasUserAccount GetAccessCredentialsFromXML()
        {
            NasUserAccount nastUserAcct = new NasUserAccount();
            nastUserAcct.UserName = string.Empty;
            nastUserAcct.Password = string.Empty;

            try
            {
                MonitoringProfile monitoringProfile = new MonitoringProfile();
                FolderMonitorData folderMonitorData = (XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML,
                typeof(FolderMonitorData))) as FolderMonitorData;
                if (folderMonitorData != null)
                {
                    string currentProfileName = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();
                    monitoringProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == currentProfileName);

                    if (monitoringProfile != null)
                    {
                        nastUserAcct.UserName = monitoringProfile.NasAccount.UserName;
                        nastUserAcct.Password = monitoringProfile.NasAccount.Password;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetAccessCredentialsFromXML");
            }

            return nastUserAcct;
        }

        /// <summary>
        /// Function containing code to Save the folder monitoring profile
        /// </summary>
        /// <param name="editProfile">true for editing a profile, false for new profile</param>
        private void SaveFolderMonitorProfile(bool editProfile)
        {
            try
            {
                // For a new profile this fresh object is filled and added; in edit mode it is
                // replaced by the match from the file.
                MonitoringProfile objProfile = new MonitoringProfile();
                FolderMonitorData folderMonitorData = (XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML,
                    typeof(FolderMonitorData))) as FolderMonitorData;
                if (folderMonitorData != null)
                {
                    if (editProfile)
                    {
                        string currentProfileName = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();
                        objProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == currentProfileName);
                    }

                    if (!editProfile)
                    {
                        // The user's suffix is advanced on the same loaded object, so the single
                        // write at the end stores both the new profile and the next number. For
                        // example, suffix 7 becomes 8, and the next form proposes "user-008".
                        UpdateFolderMonitorProfileSuffix(folderMonitorData);

                        objProfile.RecentReceived = Convert.ToBoolean(AddNewFolderMonitorProfileCtrl.RecentReceivedChkBX.IsChecked);
                        objProfile.Name = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();
                        objProfile.Description = AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text.Trim();
                        objProfile.MonitorFolderPath = AddNewFolderMonitorProfileCtrl.BrowseFolderPath;
                        objProfile.CheckedProfile = true;
                        objProfile.SelectedProfile = true;

                        // Credentials are stored only when both the user name and the password are
                        // non-empty; otherwise the profile keeps its default NasAccount values.
                        if (!string.IsNullOrEmpty(AddNewFolderMonitorProfileCtrl.username) && !string.IsNullOrEmpty(AddNewFolderMonitorProfileCtrl.password))
                        {
                            objProfile.NasAccount.UserName = AddNewFolderMonitorProfileCtrl.username;
                            objProfile.NasAccount.Password = AddNewFolderMonitorProfileCtrl.password;
                        }

                        // A name already in the file ends the method before anything is added or
                        // written, which also discards the suffix increment above.
                        if (folderMonitorData.Profiles.Items.Exists(item => item.Name == objProfile.Name))
                            return;

                        // The new profile goes into three places that must stay in step: the file
                        // data, App.CheckedMonitoringProfiles and the bound observable list. It
                        // also becomes the selected profile.
                        folderMonitorData.Profiles.Add(objProfile);
                        App.CheckedMonitoringProfiles.Add(objProfile);

                        App.SelectedMonitoringProfile = objProfile;
                        _observableMonitorProfileList.Add(objProfile);
                        FolderMonitoringProfilesList_View.SelectedIndex = _observableMonitorProfileList.IndexOf(objProfile);
                    }
                    else
                    {
                        string currentProfileName = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();
                        // Matching is by name, which cannot change in edit mode because the name
                        // box is locked, so the name written back below is the same one.
                        objProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == currentProfileName);

                        if (objProfile != null)
                        {
                            objProfile.RecentReceived = Convert.ToBoolean(AddNewFolderMonitorProfileCtrl.RecentReceivedChkBX.IsChecked);
                            objProfile.Name = AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text.Trim();
                            objProfile.Description = AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text.Trim();
                            objProfile.MonitorFolderPath = AddNewFolderMonitorProfileCtrl.BrowseFolderPath;

                            if (!string.IsNullOrEmpty(AddNewFolderMonitorProfileCtrl.username) && !string.IsNullOrEmpty(AddNewFolderMonitorProfileCtrl.password))
                            {
                                objProfile.NasAccount.UserName = AddNewFolderMonitorProfileCtrl.username;
                                objProfile.NasAccount.Password = AddNewFolderMonitorProfileCtrl.password;
                            }
                            
                            // objProfile comes from a fresh load of the file, so it is not the
                            // object held in the list. The list item is found separately, and only
                            // the description and path are copied onto it.
                            MonitoringProfile editProfileItem = _observableMonitorProfileList.FirstOrDefault(item => item.Name == objProfile.Name);
                            int editProfileIndex = _observableMonitorProfileList.IndexOf(editProfileItem);

                            editProfileItem.Description = AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text.Trim();
                            editProfileItem.MonitorFolderPath = objProfile.MonitorFolderPath;

                            // Removing and reinserting at the same index raises collection-change
                            // notifications, so the bound list view redraws the row with the new
                            // values.
                            if (_observableMonitorProfileList.Remove(editProfileItem))
                            {
                                _observableMonitorProfileList.Insert(editProfileIndex, editProfileItem);
                            }

                            FolderMonitoringProfilesList_View.SelectedIndex = editProfileIndex;
                        }
                    }

                    // Reached only when the file was read; in add mode a duplicate name returns
                    // before this write.
                    XmlHelper.SerializeToFileWithIPSyncObj(folderMonitorData, App.FolderMonitorDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SaveFolderMonitorProfile");
                // Rethrown after logging, so AddFolderMonitorProfileOK_Click skips the analytics
                // event and keeps the form open.
                throw;
            }
        }

        /// <summary>
        /// Update Profile Suffix of the current user in the folder monitor data
        /// </summary>
        private void UpdateFolderMonitorProfileSuffix(FolderMonitorData folderMonitordata = null)
        {
            try
            {
                bool writeToXml = false;

                // The method reads and writes the file itself only when no data is supplied. A
                // caller that passes its own loaded object must save it, as
                // SaveFolderMonitorProfile does.
                if (folderMonitordata == null)
                {
                    folderMonitordata = (XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML,
                        typeof(FolderMonitorData))) as FolderMonitorData;
                    writeToXml = true;
                }

                if (folderMonitordata != null)
                {
                    FolderMonitoringUsers folderMonitoringUsers = folderMonitordata.MonitoringProfileConfig.FolderMonitoringUsers;

                    if (folderMonitoringUsers != null)
                    {
                        string userName = App.WindowsIdentityName;
                        for (int i = 0; i < folderMonitoringUsers.Count; i++)
                        {
                            if (folderMonitoringUsers[i].Prefix.Equals(userName, StringComparison.OrdinalIgnoreCase))
                            {
                                FolderMonitoringUser ftpUser = folderMonitoringUsers[i];

                                // Keeps the suffix within 1 to 999 to fit the three-digit names:
                                // 998 becomes 999, and 999 wraps to 1 rather than 1000.
                                if (ftpUser.Suffix < 999)
                                    ftpUser.Suffix += 1;
                                else
                                    ftpUser.Suffix = 1;

                                // Every matching entry is incremented, and when the method loaded
                                // the data itself, the file is written once per match.
                                if (writeToXml)
                                    XmlHelper.SerializeToFileWithIPSyncObj(folderMonitordata, App.FolderMonitorDataXML);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateProfileSuffixInConfigFile");
            }
        }

        /// <summary>
        /// Function to call when Properties button clicked from the Profiles panel List view areas
        /// </summary>
        private void FolderMonitorProfilePropertiesClicked()
        {
            try
            {
                DisableLeftPanels();
                DisableMonitoringProfileViewRightPanels();

                // Edit mode makes the OK handler skip the duplicate check, load the stored
                // credentials and update the profile instead of adding one.
                _isEditProfile = true;

                App.PropertyPage = PropertiesPage.FolderMonitoring;
                ProfileApplyButton.Visibility = Visibility.Collapsed;
                ProfilesListItemListView.Visibility = Visibility.Collapsed;
                ScannersListItemListView.Visibility = Visibility.Collapsed;
                
                FolderMonitoringProfilesList_View.Visibility = Visibility.Collapsed;
                AddNewFolderMonitorProfileCtrl.Visibility = Visibility.Visible;
                // Cleared first, so if the selected profile is not in the file the path stays
                // empty and the OK handler rejects the form until a folder is chosen.
                AddNewFolderMonitorProfileCtrl.BrowseFolderPath = string.Empty;
                
                AddNewFolderMonitorProfileCtrl.AddNewProfileTxtBlk.Text = Localization.Resources.ProfilePropertiesText;

                FolderMonitorData folderMonitorData = (XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML,
                    typeof(FolderMonitorData))) as FolderMonitorData;

                if (folderMonitorData != null)
                {
                    // The form is filled from the file by the name held in
                    // App.SelectedMonitoringProfile, which the selection handler updates.
                    MonitoringProfile monitoringProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == App.SelectedMonitoringProfile.Name);
                    if (monitoringProfile != null)
                    {
                        AddNewFolderMonitorProfileCtrl.RecentReceivedChkBX.IsChecked = monitoringProfile.RecentReceived;
                        AddNewFolderMonitorProfileCtrl.BrowseFolderPath = AddNewFolderMonitorProfileCtrl.FolderMonitorPathTxtBox.Text = monitoringProfile.MonitorFolderPath;
                        
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text = monitoringProfile.Name;
                        // The name is locked because it is the key used to find the profile again
                        // when saving.
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.IsEnabled = false;
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Opacity = 0.50;

                        AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text = monitoringProfile.Description;

                        // The stored credentials are placed on the control; the OK handler later
                        // overwrites them with the ones returned by path validation.
                        AddNewFolderMonitorProfileCtrl.username = monitoringProfile.NasAccount.UserName;
                        AddNewFolderMonitorProfileCtrl.password = monitoringProfile.NasAccount.Password;
                    }
                    else
                    {
                        // Fallback when the selected profile is not in the file: only the name and
                        // description come from the in-memory selection, and the path stays empty.
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Text = App.SelectedMonitoringProfile.Name;
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.IsEnabled = false;
                        AddNewFolderMonitorProfileCtrl.ProfileNameTxtBox.Opacity = 0.50;

                        AddNewFolderMonitorProfileCtrl.DescriptionTxtBox.Text = App.SelectedMonitoringProfile.Description;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMonitorProfilePropertiesClicked");
            }
        }


        private void DeleteFolderMonitoringProfile_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedFolderMonitoringProfile();
        }

        /// <summary>
        /// Asks for confirmation, then removes the selected profile from the file and from the
        /// bound list and selects a neighbouring row.
        /// </summary>
        private void DeleteSelectedFolderMonitoringProfile()
        {
            try
            {
                // The delete icon shows its selected image while the dialog is open and returns to
                // the default image after either answer.
                DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesSelected");
                ProfileDelete monitoringFolderDelete = new ProfileDelete();
                monitoringFolderDelete.ShowActivated = true;
                // Owned by the main window, so the modal dialog stays on top of it.
                monitoringFolderDelete.Owner = System.Windows.Application.Current.MainWindow;

                FolderMonitorData folderMonitorData = (XmlHelper.DeserializeFromFileWithIPSyncObj(
                    App.FolderMonitorDataXML, typeof(FolderMonitorData))) as FolderMonitorData;

                if (folderMonitorData != null)
                {
                    MonitoringProfile profile = FolderMonitoringProfilesList_View.SelectedItem as MonitoringProfile;
                    int index = FolderMonitoringProfilesList_View.SelectedIndex;

                    monitoringFolderDelete.MessageSubTxtBlk.Visibility = Visibility.Collapsed;

                    string selectedMonitortingProfile = string.Format(Localization.Resources.ConfirmDelProfilesText, profile.Name);

                    monitoringFolderDelete.SetMessageForDialog(selectedMonitortingProfile);
                    monitoringFolderDelete.ShowDialog();

                    // A button index of 1 counts as confirmation; any other answer only clears
                    // focus and resets the icon.
                    if (monitoringFolderDelete.GetButtonIndex == 1)
                    {
                        MonitoringProfiles monitoringProfiles = folderMonitorData.Profiles;
                        if (monitoringProfiles != null)
                        {
                            // Removal from the file goes by name because profile is the list's
                            // object, not the one just deserialized.
                            MonitoringProfile deleteProfile = monitoringProfiles.Items.FirstOrDefault(item => item.Name == profile.Name);
                            if (deleteProfile != null)
                            {
                                monitoringProfiles.Remove(deleteProfile);
                            }
                        }

                        _observableMonitorProfileList.Remove(profile);

                        //sending GA event to delete the monitoring profiles
                        GAUpdateFolderMonitoring(false, true, profile.MonitorFolderPath);

                        // Reselection example: deleting index 2 of four rows selects index 1.
                        // Deleting index 0 first sets -1, and the check below moves the selection
                        // back to 0, the new first row.
                        if (_observableMonitorProfileList.Count > 0)
                        {
                            FolderMonitoringProfilesList_View.SelectedIndex = index - 1;

                            GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                            gridViewFM.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                        }

                        if (index == 0)
                        {
                            FolderMonitoringProfilesList_View.SelectedIndex = index;
                        }
                        // Clears keyboard focus in the delete button's focus scope so focus does
                        // not stay on the button.
                        DependencyObject scope = FocusManager.GetFocusScope(BtnDeleteMonitoringProfile);
                        FocusManager.SetFocusedElement(scope, null);
                        Keyboard.ClearFocus();
                        DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesDefault");
                    }
                    else
                    {
                        DependencyObject scope = FocusManager.GetFocusScope(BtnDeleteMonitoringProfile);
                        FocusManager.SetFocusedElement(scope, null);
                        Keyboard.ClearFocus();
                        DeleteProfileImg.Source = (ImageSource)FindResource("DeleteProfilesDefault");
                    }
                    // The file is written back whether or not the deletion was confirmed; after a
                    // cancel it holds the same data that was read.
                    XmlHelper.SerializeToFileWithIPSyncObj(folderMonitorData, App.FolderMonitorDataXML);
                }

                // Once the last profile is gone, the delete button is disabled and dimmed.
                if (_observableMonitorProfileList.Count == 0)
                {
                    BtnDeleteMonitoringProfile.IsEnabled = false;
                    BtnDeleteMonitoringProfile.Opacity = 0.50;
                }

                // Runs the list view's Loaded handler directly so the view reloads after the
                // change.
                FolderMonitorProfilesListItemListView_Loaded(FolderMonitoringProfilesList_View, null);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DeleteSelectedFolderMonitoringProfile");
            }
        }

        

        /// <summary>
        /// Runs on every selection change, including a cleared selection, which sets
        /// App.SelectedMonitoringProfile to null.
        /// </summary>
        private void FolderMonitorProfilesListItemListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                DisplayToolArea();

                // The other pages' option panels are hidden only while the folder-monitoring page
                // is current.
                if (App.CurrentPage == Page.FolderMonitoring)
                {
                    ProfileOptionsPanel.Visibility = Visibility.Collapsed;
                    ScannersOptionsPanel.Visibility = Visibility.Collapsed;
                    RemoteScanOptionsPanel.Visibility = Visibility.Collapsed;
                }

                // Remember the selected monitoring profile
                MonitoringProfile tempProfile = FolderMonitoringProfilesList_View.SelectedItem as MonitoringProfile;
                App.SelectedMonitoringProfile = tempProfile;

                // Only enable the properties and delete button if we have profiles to work with
                if (_observableMonitorProfileList.Count > 0)
                {
                    BtnDeleteMonitoringProfile.IsEnabled = true;
                    BtnDeleteMonitoringProfile.Opacity = 1.0;
                    BtnMonitoringProfileProperties.IsEnabled = true;
                    BtnMonitoringProfileProperties.Opacity = 1.0;

                    GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                    gridViewFM.ColumnHeaderContainerStyle = FindResource("HeaderStyle") as Style;
                }
                else
                {
                    BtnDeleteMonitoringProfile.IsEnabled = false;
                    BtnDeleteMonitoringProfile.Opacity = 0.50;
                    BtnMonitoringProfileProperties.IsEnabled = false;
                    BtnMonitoringProfileProperties.Opacity = 0.50;

                    GridView gridViewFM = FolderMonitoringProfilesList_View.View as GridView;
                    gridViewFM.ColumnHeaderContainerStyle = FindResource("HideHeaderStyle") as Style;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMonitorProfilesListItemListView_SelectionChanged");
            }
        }


        private void PropertiesMonitoringProfileButton_Click(object sender, RoutedEventArgs e)
        {
            FolderMonitorProfilePropertiesClicked();
        }
        #endregion RemoteScan

        #region common

        /// <summary>
        /// Slides a user control in from the right: its X offset starts at 2150 and animates to 0.
        /// The transform's name is registered only long enough for Storyboard.SetTargetName to
        /// resolve it in this window's name scope when Begin is called.
        /// </summary>
        private void DisplayUIControl(System.Windows.Controls.UserControl userControl)
        {
            TranslateTransform transform = new TranslateTransform();
            transform.X = 2150;

            userControl.RenderTransform = transform;
            RegisterName("AnimatedTranslateTransform", transform);

            DoubleAnimationUsingKeyFrames xAnimation = new DoubleAnimationUsingKeyFrames();
            // Both the animation and the storyboard run at half speed, so the 55 ms key frame
            // takes about 55 × 2 × 2 = 220 ms.
            xAnimation.SpeedRatio = 0.5;

            // An EasingDoubleKeyFrame without an easing function interpolates linearly from the
            // starting 2150 to 0.
            EasingDoubleKeyFrame keyFrame2 = new EasingDoubleKeyFrame();
            keyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(55));
            keyFrame2.Value = 0;
            xAnimation.KeyFrames.Add(keyFrame2);

            Storyboard.SetTargetName(xAnimation, "AnimatedTranslateTransform");
            Storyboard.SetTargetProperty(xAnimation, new PropertyPath(TranslateTransform.XProperty));

            Storyboard marqueeStoryboard = new Storyboard();
            marqueeStoryboard.Children.Add(xAnimation);
            marqueeStoryboard.SpeedRatio = 0.5;
            marqueeStoryboard.Begin(this);

            // Unregistered right after Begin, so the next call can register the same name again;
            // RegisterName throws when a name is already registered.
            UnregisterName("AnimatedTranslateTransform");
        }
        #endregion
    }
}
