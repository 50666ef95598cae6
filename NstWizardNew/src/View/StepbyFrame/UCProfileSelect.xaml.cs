/*
 * Drives a wizard page where the user enters a profile prefix and a one-letter initial and picks
 * destination types with toggles (desktop, folder, e-mail, OCR and two pen types). It then builds
 * one profile per visible toggle and writes them all to the shared NST data XML. On load it fills
 * the prefix from the account name and the initial from the per-user config file, and it shows
 * only the toggles whose applications the main window reports as installed. Text-change, key-up
 * and focus-loss handlers filter the prefix and initial, and CheckEnableNext keeps the host's Next
 * button in step with the inputs. ProfileSerialXML is the public commit entry: it runs
 * ValidateProfile, which reloads the XML, records the action in App.DirtyProfilesList and calls
 * SaveProfiles; that builds each profile through SaveProfile and serializes once at the end.
 */
using SerializeManager;
using Sharp.SerializeManager;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;


namespace NstWizardNew.View.StepbyFrame
{
    public partial class UCProfileSelect : UserControl
    {
        /// <summary>
        /// Host window whose Back and Next buttons, installed-application flags, path fields and
        /// shared profile list this page reads and changes.
        /// </summary>
        private MainWindow _main;
        /// <summary>
        /// Target folder for folder profiles. It starts at the user's documents path and is
        /// replaced by whatever non-blank folder the user picks in TgFold_Checked.
        /// </summary>
        string FolderProfileTargetPath = App.GetMyDocumentsPath();
        /// <summary>
        /// Account name as WindowsIdentity returns it, normally DOMAIN\name. UserControl_Loaded
        /// uses the part after the last backslash as the default prefix, so DOMAIN\name gives name.
        /// </summary>
        string Prefix = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        /// <summary>
        /// Suffix of the type that should carry the default flag. DefaultProfiletypeSelection sets
        /// it on load, SetDefaultProfileAsPerCheckedState recomputes it before saving, and
        /// CheckDefaultProfile compares against it.
        /// </summary>
        string DefaultProfileSuffix = string.Empty;
        NstWizardNew.View.MainFrame.MessageWindow messageWindow = null;
        bool Fristboot = false;
        /// <summary>
        /// True once ProfileSerialXML has committed successfully. On a later load it locks Back and
        /// leaves Next enabled, and on the next commit ValidateProfile records an Update instead of
        /// a New.
        /// </summary>
        bool ProfileFlag = false;
        /// <summary>
        /// Set when the last prefix filtering pass stripped characters. It stops the blank-prefix
        /// message from also appearing when that stripping left the box empty.
        /// </summary>
        bool ClearInvalidChar = false;
        /// <summary>
        /// Working copies loaded by ValidateProfile from the NST data XML. SaveProfile appends to
        /// them and SerializeProfileData writes them back in one write.
        /// </summary>
        NSTData _nstData;
        Profiles _profiles;
        AvailableProfiles _availableProfiels;
        MyProfiles _myProfiles;
        Scanners _scannerList;
        Flows _flows;
        /// <summary>
        /// Results of the latest character test in ValidateProfileInitial. Its deferred message
        /// callback reads them later, after the method has returned.
        /// </summary>
        bool IsAlpha, IsHiraganaChar;

        /// <summary>
        /// Guards the deferred message boxes so that a second queued callback does not open another
        /// dialog while one is already showing.
        /// </summary>
        bool isErrorMessageDisplaying = false;

        public UCProfileSelect(MainWindow Main)
        {
            // Keeps the host so that later handlers can reach its buttons and lists.
            _main = Main;
            InitializeComponent();
        }
        /// <summary>
        /// Runs every time the page is shown. It fills only empty boxes, so text the user already
        /// typed survives going back and forth.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // After a successful commit the page is being revisited, so Back is locked and Next
            // stays enabled. Otherwise the host rebuilds its profile state and Next starts
            // disabled until CheckEnableNext decides.
            if (ProfileFlag)
            {
                _main.BtnBack.IsEnabled = false;
                _main.BtnNext.IsEnabled = true;
            }
            else if (!ProfileFlag)
            {
                _main.DoProfileConstructor();
                _main.BtnNext.IsEnabled = false;
            }
            if (!Fristboot)
            {
                Fristboot = true;
            }

            // With no backslash in the name, Split returns a one-element array, so the whole
            // account name becomes the prefix.
            string[] ARR_Prefix = Prefix.Split('\\');

            if (TxtPrefix.Text.Trim() == string.Empty)
                TxtPrefix.Text = Convert.ToString(ARR_Prefix[ARR_Prefix.Length - 1]) == null ? string.Empty : Convert.ToString(ARR_Prefix[ARR_Prefix.Length - 1]);

            // GetProfileInitial may also overwrite TxtPrefix and set both Tag values from the
            // config file, so it runs after the account-based default is in place.
            TxtInitial.Text = (TxtInitial.Text.Trim() == string.Empty) ? GetProfileInitial() : TxtInitial.Text;

            // Hidden toggles matter later: SaveProfiles skips them entirely and
            // SetDefaultProfileAsPerCheckedState ignores them.
            if (_main._isSharpDeskInstalled)
                TgDesk.Visibility = Visibility.Visible;
            else
                TgDesk.Visibility = Visibility.Collapsed;
            if (_main._isOcrInstalled)
                TgOcr.Visibility = Visibility.Visible;
            else
                TgOcr.Visibility = Visibility.Collapsed;
            if (_main._isPensoftInstalled)
                TgPensoft.Visibility = Visibility.Visible;
            else
                TgPensoft.Visibility = Visibility.Collapsed;
            if (_main._isPenMobileInstalled)
                TgPenMob.Visibility = Visibility.Visible;
            else
                TgPenMob.Visibility = Visibility.Collapsed;

            // Must come after the visibility settings, because the default type depends on the
            // same installed flag that controls TgDesk.
            @DefaultProfiletypeSelection();

            // Evaluates Next with the values just filled in, before focus lands on the prefix box.
            this.CheckEnableNext();

            TxtPrefix.Focus();

            TxtPrefix.SelectAll();

        }

        /// <summary>
        /// Looks up the current account in the config XML's user list, matching Prefix
        /// case-insensitively, and returns that user's saved initial. It returns an empty string
        /// when the file is absent, unreadable or has no match. On a match it also replaces
        /// TxtPrefix with the stored profile prefix when that is non-blank. It stores the raw
        /// prefix and initial in the two Tag properties, and SaveProfile reads TxtPrefix.Tag to
        /// find profiles saved under the earlier prefix.
        /// </summary>
        string GetProfileInitial()
        {
            string Initial = string.Empty;
            try
            {

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                if (System.IO.File.Exists(App.NstConfigXML) == true)
                {
                    // Deserializes through XmlHelper's synchronized file access. A null result
                    // skips the lookup and leaves Initial empty.
                    NstConfigEntry ConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                    if (ConfigEntry != null)
                    {
                        ConfigUsers users = ConfigEntry.nstConfig.users;
                        // The loop does not stop at the first match, so when several users match,
                        // the last one's values win.
                        for (int i = 0; i < users.Count; i++)
                        {
                            if (users[i].Prefix.Equals(System.Security.Principal.WindowsIdentity.GetCurrent().Name, StringComparison.OrdinalIgnoreCase))
                            {
                                Initial = users[i].Initial;
                                TxtPrefix.Text = users[i].ProfilePrefix.Trim() != string.Empty ? users[i].ProfilePrefix.Trim() : TxtPrefix.Text;
                                TxtPrefix.Tag = users[i].ProfilePrefix;
                                TxtInitial.Tag = Initial;
                            }
                        }

                    }

                }
            }
            catch (Exception Err)
            {
                // Failures are only logged. The caller then gets an empty initial, and the prefix
                // keeps whatever value it had.
                LogUtility.Logger.WriteLog(Err.Message, "GetProfileInitial");
            }
            return Initial;
        }

        /// <summary>
        /// Makes the desktop type the default and checks its toggle when that application is
        /// installed; otherwise it makes the folder type the default and checks TgFold.
        /// </summary>
        private void DefaultProfiletypeSelection()
        {
            if (_main._isSharpDeskInstalled)
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypDesk;
                TgDesk.IsChecked = true;
            }
            else
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypFold;
                // The Checked handler is detached while IsChecked is set in code, so that loading
                // the page does not open the folder browser. It is reattached right after, so user
                // clicks still open the dialog.
                TgFold.Checked -= TgFold_Checked;
                TgFold.IsChecked = true;
                TgFold.Checked += TgFold_Checked;
            }
        }

        /// <summary>
        /// Exact string comparison against the chosen default suffix. For example, with the folder
        /// suffix as default, only the folder profile gets true.
        /// </summary>
        private bool CheckDefaultProfile(string profileSuffix)
        {
            if (DefaultProfileSuffix == profileSuffix)
                return true;

            return false;
        }

        /// <summary>
        /// Reloads the NST data XML into the working fields, or starts from empty collections when
        /// deserialization yields null, then checks the inputs and saves. It returns false when the
        /// initial is not a letter, when the main window's list already holds a profile named
        /// exactly the trimmed prefix, or when an exception is thrown. Otherwise it records the
        /// prefix in the dirty list, builds and writes the profiles, and returns true.
        /// </summary>
        private bool ValidateProfile()
        {

            _nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;

            if (_nstData != null)
            {
                // The fields alias the collections inside _nstData, so SaveProfile's removals
                // through _nstData and its additions through these fields change the same lists.
                _scannerList = _nstData.ScannerData;
                _profiles = _nstData.Profiles;
                _availableProfiels = _nstData.AvailableProfiles;
                _myProfiles = _nstData.MyProfiles;
                _flows = _nstData.Flows;
            }
            else
            {
                // With no readable data, a fresh NSTData supplies ScannerData, while the other
                // collections are new empty instances assigned back in SerializeProfileData.
                _nstData = new NSTData();
                _scannerList = _nstData.ScannerData;
                _profiles = new Profiles();
                _availableProfiels = new AvailableProfiles();
                _myProfiles = new MyProfiles();
                _flows = new Flows();
            }

            bool IsValid = false;

            try
            {
                IsValid = true;

                // Despite its name, profileName holds the bare trimmed prefix; SaveProfile appends
                // the type suffix later.
                var profileName = TxtPrefix.Text.Trim();

                var Initial = TxtInitial.Text.Trim();

                // Convert.ToChar accepts only a one-character string. Longer text throws, the
                // catch below logs it, and the method returns false.
                if (!string.IsNullOrEmpty(Initial) && !char.IsLetter(Convert.ToChar(Initial)))
                {
                    NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.InvalidInitialMsg, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                    _main.BtnNext.IsEnabled = false;
                    this.CheckEnableNext();
                    return false;
                }

                // Compares against the bare prefix, while SaveProfile names profiles
                // prefix-suffix.
                if (!string.IsNullOrEmpty(profileName) && _main._observableProfileList.FirstOrDefault(item => item.Name == profileName) != null)
                {
                    return false;
                }


                // The first commit registers the prefix as New. After a successful commit
                // ProfileFlag is true, and later commits register an Update.
                if (ProfileFlag == false)
                {
                    if (_main._observableProfileList.FirstOrDefault(item => item.Name == profileName) != null)
                    {
                        NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.ProfileNameAlreadyExistText, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Error);
                        return true;
                    }
                    // The dirty entry is recorded before the profiles are built and written.
                    AddToDirtyProfileList(profileName, ProfileOrCopierUserAction.New);

                    SaveProfiles();
                }
                else
                {
                    AddToDirtyProfileList(profileName, ProfileOrCopierUserAction.Update);

                    SaveProfiles();
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "Vaild profile");
                IsValid = false;
            }

            return IsValid;

        }

        /// <summary>
        /// Picks the default suffix from the first toggle that is both visible and checked, in the
        /// order desktop, folder, e-mail, OCR, pen-soft, pen-mobile. For example, with folder and
        /// OCR both checked, folder wins. If none qualifies, the value set by
        /// DefaultProfiletypeSelection stays.
        /// </summary>
        private void SetDefaultProfileAsPerCheckedState()
        {
            if ((TgDesk.Visibility == Visibility.Visible) && (true == TgDesk.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypDesk;
            }
            else if ((TgFold.Visibility == Visibility.Visible) && (true == TgFold.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypFold;
            }
            else if ((TgEmail.Visibility == Visibility.Visible) && (true == TgEmail.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypEmail;
            }
            else if ((TgOcr.Visibility == Visibility.Visible) && (true == TgOcr.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypOcr;
            }
            else if ((TgPensoft.Visibility == Visibility.Visible) && (true == TgPensoft.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypPSoft;
            }
            else if ((TgPenMob.Visibility == Visibility.Visible) && (true == TgPenMob.IsChecked))
            {
                DefaultProfileSuffix = Localization.Resources.ProfileTypPMob;
            }
        }
        /// <summary>
        /// Calls SaveProfile once for each visible toggle, passing its checked state. Unchecked
        /// visible types still get a profile, but it is not marked checked and is not added to
        /// MyProfiles or the scanners. The default suffix is settled first because SaveProfile
        /// reads it, and the single SerializeProfileData call at the end writes every profile
        /// together.
        /// </summary>
        private void SaveProfiles()
        {
            SetDefaultProfileAsPerCheckedState();

            if (TgDesk.Visibility == Visibility.Visible)
            {
                // IsChecked is a nullable bool, and .Value throws if a toggle is in the
                // indeterminate null state.
                if (TgDesk.IsChecked.Value)
                {
                    // Save Profile
                    SaveProfile(Localization.Resources.ProfileTypDesk, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypDesk, false);
                }
            }

            if (TgEmail.Visibility == Visibility.Visible)
            {
                if (TgEmail.IsChecked.Value)
                {
                    SaveProfile(Localization.Resources.ProfileTypEmail, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypEmail, false);
                }
            }

            if (TgFold.Visibility == Visibility.Visible)
            {
                if (TgFold.IsChecked.Value)
                {
                    SaveProfile(Localization.Resources.ProfileTypFold, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypFold, false);
                }
            }

            if (TgOcr.Visibility == Visibility.Visible)
            {
                if (TgOcr.IsChecked.Value)
                {
                    SaveProfile(Localization.Resources.ProfileTypOcr, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypOcr, false);
                }
            }

            if (TgPensoft.Visibility == Visibility.Visible)
            {
                if (TgPensoft.IsChecked.Value)
                {
                    SaveProfile(Localization.Resources.ProfileTypPSoft, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypPSoft, false);
                }
            }

            if (TgPenMob.Visibility == Visibility.Visible)
            {
                if (TgPenMob.IsChecked.Value)
                {
                    SaveProfile(Localization.Resources.ProfileTypPMob, true);
                }
                else
                {
                    SaveProfile(Localization.Resources.ProfileTypPMob, false);
                }
            }

            SerializeProfileData();
        }

        /// <summary>
        /// Copies each non-null working collection back onto _nstData and writes the whole object
        /// to the NST data XML. Errors are logged and not rethrown, so the caller does not learn
        /// about a failed write.
        /// </summary>
        private void SerializeProfileData()
        {
            try
            {
                if (_nstData != null)
                {
                    if (_profiles != null)
                    {
                        _nstData.Profiles = _profiles;
                    }

                    if (_myProfiles != null)
                    {
                        _nstData.MyProfiles = _myProfiles;
                    }

                    if (_availableProfiels != null)
                    {
                        _nstData.AvailableProfiles = _availableProfiels;
                    }

                    if (_flows != null)
                    {
                        _nstData.Flows = _flows;
                    }

                    if (_scannerList != null)
                    {
                        _nstData.ScannerData = _scannerList;
                    }
                }
                XmlHelper.SerializeToFileWithIPSyncObj(_nstData, App.NSTDataXML);

            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "SerializeProfileData");
            }
        }


        /// <summary>
        /// Keeps one entry per profile name in App.DirtyProfilesList. A new name is appended with
        /// the given action. An existing entry is removed, its action overwritten, and the entry
        /// re-appended, so it moves to the end. For example, adding X as New and then X as Update
        /// leaves a single X entry with Update, last in the list.
        /// </summary>
        public void AddToDirtyProfileList(string ProfileName, ProfileOrCopierUserAction UserAction)
        {
            NSTData _nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(NstWizardNew.App.NSTDataXML, typeof(NSTData)) as NSTData;

            if (!App.DirtyProfilesList.Exists(item => item.ProfileName == ProfileName))
            {
                var _dirtyProfileItem = new DirtyProfile();
                _dirtyProfileItem.ProfileName = ProfileName;
                _dirtyProfileItem.UserAction = UserAction;
                App.DirtyProfilesList.Add(_dirtyProfileItem);
                return;
            }

            // The entry is known to exist here, so FirstOrDefault returns it rather than null.
            DirtyProfile DirtyProfileItem = App.DirtyProfilesList.FirstOrDefault(Item => Item.ProfileName == ProfileName);
            App.DirtyProfilesList.Remove(DirtyProfileItem);
            DirtyProfileItem.UserAction = UserAction;
            App.DirtyProfilesList.Add(DirtyProfileItem);
        }

        /// <summary>
        /// Builds or rebuilds the profile named prefix-suffix together with a fresh flow. A profile
        /// saved under the same name, or under the config prefix held in TxtPrefix.Tag, is reused.
        /// It is first removed from the profile, available and my-profile collections, from the
        /// main window's list and from App.SelectedProfiles, and its flow is removed, so each name
        /// appears only once after it is re-added. The suffix decides the flow's settings and the
        /// description.
        /// </summary>
        private void SaveProfile(string profileSuffix, bool isChecked)
        {
            Profile newProfile;
            Flow newFlow = new Flow();
            Service newService = new Service();

            // For example, prefix abc with suffix S gives the profile name abc-S.
            string Profilename = TxtPrefix.Text.Trim() + "-" + profileSuffix;
            ProfileItem profileItem;
            string Initial = TxtInitial.Text.Trim();
            string CheckOldProfile = null;
            // When the config file supplied a prefix, the old profile is looked up as
            // storedPrefix-suffix. A changed prefix then replaces the earlier profile instead of
            // sitting beside it.
            if (TxtPrefix.Tag != null)
            {
                CheckOldProfile = TxtPrefix.Tag.ToString();
            }

            Profile oldProfile;
            if (CheckOldProfile == null)
            {

                oldProfile = _nstData.Profiles.Items.FirstOrDefault(item => item.Name == Profilename);
            }
            else
            {
                CheckOldProfile = CheckOldProfile + "-" + profileSuffix;
                oldProfile = _nstData.Profiles.Items.FirstOrDefault(item => item.Name == CheckOldProfile);
            }
            // Found before any removal. It is used below to decide whether this profile may take
            // the default flag.
            Profile DefaultProfile = _nstData.Profiles.Items.FirstOrDefault(item => item.DefaultProfile == true);
            if (oldProfile != null)
            {
                newProfile = oldProfile;
                // The old profile object itself is reused and overwritten, after it has been taken
                // out of every list that holds it.
                _nstData.Profiles.Remove(oldProfile);
                ProfileItem oldavailableProfile = _nstData.AvailableProfiles.Items.FirstOrDefault(item => item.Name == newProfile.Name);
                if (oldavailableProfile == null)
                {
                    profileItem = new ProfileItem();
                }
                else
                {
                    profileItem = oldavailableProfile;
                    _nstData.AvailableProfiles.Remove(oldavailableProfile);
                }

                ProfileItem oldmyProfile = _nstData.MyProfiles.Items.FirstOrDefault(item => item.Name == newProfile.Name);
                if (oldmyProfile != null)
                {
                    _nstData.MyProfiles.Remove(oldmyProfile);
                }
                // The old flow is found through the GUID stored in the profile's Flow field and
                // discarded, because a new flow replaces it below.
                Flow oldFlow = _nstData.Flows.Items.FirstOrDefault(item => item.ID == newProfile.Flow);
                if (oldFlow != null)
                {
                    _nstData.Flows.Remove(oldFlow);
                }
                // Removed from the host's displayed list and App.SelectedProfiles too, so the
                // re-added object does not show up twice.
                Profile shownProfile = _main._observableProfileList.FirstOrDefault(item => item.Name == newProfile.Name);
                if (shownProfile != null)
                {
                    _main._observableProfileList.Remove(shownProfile);
                }
                Profile selectedProfile = App.SelectedProfiles.FirstOrDefault(item => item.Name == newProfile.Name);
                if (selectedProfile != null)
                {
                    App.SelectedProfiles.Remove(selectedProfile);
                }
            }
            else
            {
                newProfile = new Profile();
                profileItem = new ProfileItem();
            }

            newProfile.Name = Profilename;
            newProfile.Initial = Initial;
            // Every profile gets this type string whatever its suffix; the suffix only shapes the
            // flow and the description.
            newProfile.Type = Localization.Resources.ProfileTypDesk;
            newProfile.DefaultProfile = false;
            // Shared OCR and launch defaults for every flow; the per-type branches below decide
            // whether each step is actually enabled.
            if (newFlow != null)
            {
                newFlow.Ocr.DictionaryEnabled = false;
                newFlow.Ocr.FileFormat = "Converters.Text.DocX";
                newFlow.Ocr.Language = GetCurrentSystemLanguage();
                newFlow.Ocr.Layout = "1";
                newFlow.Ocr.Dictionary = string.Empty;

                // In the case of SharpDesk is not installed
                if (!string.IsNullOrEmpty(_main._sharpDeskInstalledPath))
                {
                    newFlow.LaunchPgm.AppPath = _main._sharpDeskInstalledPath + "Sharpdesk.exe";
                }
                else
                {
                    newFlow.LaunchPgm.AppPath = string.Empty;
                }

                newFlow.OptimizeWebView.Enabled = true;
            }
            // Folder profile
            if (profileSuffix == Localization.Resources.ProfileTypFold)
            {
                // Folder profiles move output to the folder picked in TgFold_Checked, or to the
                // documents path if none was picked.
                if (newFlow != null)
                {
                    newFlow.LaunchPgm.Enabled = false;
                    newFlow.MoveToFolder.Enabled = true;
                    newFlow.MoveToFolder.TargetPath = FolderProfileTargetPath;
                    newFlow.Ocr.Enabled = false;
                }
                newProfile.Description = Localization.Resources.IDS_DESC_FOLDER;
            }
            else if (profileSuffix == Localization.Resources.ProfileTypPSoft)
            {
                // Both pen types move output to the same destination from
                // App.GetPensoftScanDestPath, with launching and OCR off.
                if (newFlow != null)
                {
                    newFlow.Ocr.Enabled = false;
                    newFlow.LaunchPgm.Enabled = false;
                    newFlow.MoveToFolder.Enabled = true;
                    newFlow.MoveToFolder.TargetPath = App.GetPensoftScanDestPath();
                }
                newProfile.Description = Localization.Resources.IDS_DESC_PENSOFT;
            }
            else if (profileSuffix == Localization.Resources.ProfileTypPMob)
            {
                if (newFlow != null)
                {
                    newFlow.LaunchPgm.Enabled = false;
                    newFlow.MoveToFolder.Enabled = true;
                    newFlow.MoveToFolder.TargetPath = App.GetPensoftScanDestPath();
                    newFlow.Ocr.Enabled = false;
                }
                newProfile.Description = Localization.Resources.IDS_DESC_PENMOBILE;
            }
            else if (profileSuffix == Localization.Resources.ProfileTypDesk)
            {
                // Desktop profiles both launch the installed program and move output to
                // App.GetDefaultPath.
                if (newFlow != null)
                {
                    newFlow.Ocr.Enabled = false;
                    newFlow.LaunchPgm.Enabled = true;
                    newFlow.LaunchPgm.AppPath = _main._sharpDeskInstalledPath + "Sharpdesk.exe";
                    newFlow.MoveToFolder.Enabled = true;
                    newFlow.MoveToFolder.TargetPath = App.GetDefaultPath();
                }
                newProfile.Description = Localization.Resources.IDS_DESC_DESKTOP;
            }
            else if (profileSuffix == Localization.Resources.ProfileTypOcr)
            {
                if (newFlow != null)
                {
                    newFlow.Ocr.Enabled = true;
                    newFlow.Ocr.ShowOcrProgress = true;
                    newFlow.LaunchPgm.Enabled = false;
                    newFlow.MoveToFolder.Enabled = true;
                    newFlow.MoveToFolder.TargetPath = App.GetDefaultPath();
                }
                string ocrDesc = string.Empty;
                // The OCR description names a different destination depending on whether the
                // desktop application is installed.
                if (_main._isSharpDeskInstalled)
                {
                    ocrDesc = string.Format(Localization.Resources.IDS_DESC_OCR, Localization.Resources.IDS_SHARPDESK_DESKTOP);
                }
                else
                {
                    ocrDesc = string.Format(Localization.Resources.IDS_DESC_OCR, Localization.Resources.IDS_MY_DOCUMENTS);
                }

                newProfile.Description = ocrDesc;
            }
            else if (profileSuffix == Localization.Resources.ProfileTypEmail)
            {
                // E-mail profiles turn sending on and the move step off, although the target path
                // is still filled in.
                if (newFlow != null)
                {
                    newFlow.LaunchPgm.Enabled = false;
                    newFlow.SendEmail.Enabled = true;
                    newFlow.Ocr.Enabled = false;
                    newFlow.MoveToFolder.TargetPath = App.GetDefaultPath();
                    newFlow.MoveToFolder.Enabled = false;
                }
                newProfile.Description = Localization.Resources.IDS_DESC_EMAIL;
            }

            // The profile may take the default flag only if no default exists yet, or if the
            // existing default is this same profile being rebuilt. Otherwise the earlier default
            // keeps the flag and this profile stays false.
            if (DefaultProfile == null || DefaultProfile == oldProfile)
            {
                newProfile.DefaultProfile = CheckDefaultProfile(profileSuffix);
            }
            // Port and user are taken from the service section of the loaded data.
            newProfile.Port = _nstData.Service.Port;
            newProfile.User = _nstData.Service.ActiveFTPUsers;
            profileItem.Name = newProfile.Name;

            // Each save links profile and flow through a new GUID, so a rebuilt profile never
            // keeps its old flow ID.
            var flowGuid = Guid.NewGuid().ToString();
            newFlow.ID = flowGuid;
            newProfile.Flow = flowGuid;
            // The checked state drives both CheckedProfile and SelectedProfile together.
            if (isChecked)
            {
                newProfile.CheckedProfile = true;
                newProfile.SelectedProfile = true;
            }
            else
            {
                newProfile.CheckedProfile = false;
                newProfile.SelectedProfile = false;
            }

            // Appended to the working collections only; nothing reaches the file until
            // SerializeProfileData runs.
            if (_profiles != null)
            {
                _profiles.Add(newProfile);
            }

            if (_availableProfiels != null)
            {
                _availableProfiels.Add(profileItem);
            }

            if (_flows != null)
            {
                _flows.Add(newFlow);
            }

            // Added to the app-wide and host lists whether checked or not. App.SelectedProfile
            // ends up as the last profile SaveProfiles saved.
            App.SelectedProfiles.Add(newProfile);
            App.SelectedProfile = newProfile;
            _main._observableProfileList.Add(newProfile);

            // Only checked profiles go to MyProfiles and get registered with scanners.
            if (isChecked)
            {
                if (_myProfiles != null)
                {
                    _myProfiles.Add(profileItem);
                }

                // For each selected scanner, an Add entry naming this profile is attached to the
                // scanner with the same IP address in the working scanner list. It is skipped when
                // that scanner is absent or already has an entry with the same name.
                foreach (var scanner in App.SelectedScanners)
                {

                    var _profileInfo = new ProfileInfo();
                    _profileInfo.Name = newProfile.Name;
                    _profileInfo.OpCode = "Add";
                    _profileInfo.User = _nstData.Service.ActiveFTPUsers;
                    // Scanners that address hosts by DNS or NetBIOS name get the PC's host name;
                    // all others get the host IP address.
                    if (scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.DNSName || scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.NETBIOSName)
                    {
                        _profileInfo.Host = GetHostNameOfPC();
                    }
                    else
                    {
                        _profileInfo.Host = ProfileOperations.ProfileData.GetHostIpAddress();
                    }
                    _profileInfo.PostStatus = true;

                    // Matches on IPAddress, so a scanner in App.SelectedScanners with no
                    // counterpart in the loaded data gets no entry.
                    Scanner _scanner = _scannerList.Items.FirstOrDefault(item => item.IPAddress == scanner.IPAddress);
                    if (_scanner != null && !_scanner.ProfileData.Items.Exists(item => item.Name == _profileInfo.Name))
                        _scanner.ProfileData.Add(_profileInfo);
                }
            }
        }

        /// <summary>
        /// Chooses the host value to use for the scanner at the given IP. It reads that scanner's
        /// primary and secondary DNS names from the NST data XML and tries them in that order with
        /// SNMPInvoker.ResolveDNSWrapperFunc; the secondary is tried only if the primary is set but
        /// returns false. On the first success it returns the PC name for DNS or NetBIOS-addressed
        /// scanners, or the host IP address otherwise. When the primary name is empty, nothing
        /// resolves, or an exception is caught, it falls back to the PC's host name.
        /// </summary>
        public string CorrectHostProperty(string IpAddress)
        {
            string _hostname = string.Empty;

            var _scannerList = (XmlHelper.DeserializeFromFileWithIPSyncObj(NstWizardNew.App.NSTDataXML, typeof(NSTData)) as NSTData).ScannerData;

            // Holds the value from GetHostIpAddress, which is returned for scanners that are not
            // name-addressed.
            var hostName = ProfileOperations.ProfileData.GetHostIpAddress();

            var _DnsNames = GetPrimaryAndSecondaryDns(IpAddress);

            var strPrimaryDnsName = _DnsNames.Item1;

            var strSecondaryDnsName = _DnsNames.Item2;

            // Resolved before the try block, so an exception from this lookup is not caught here.
            string otherHostname = GetHostNameOfPC();

            try
            {
                if (!string.IsNullOrEmpty(strPrimaryDnsName))
                {
                    var ping = NstWizardNew.Model.NetworkScan.SNMPInvoker.ResolveDNSWrapperFunc(hostName, strPrimaryDnsName, otherHostname);
                    if (ping == true)
                    {
                        // If no scanner has this IP, the member access throws; the catch logs it,
                        // and the method returns the PC name.
                        var scanner = _scannerList.Items.FirstOrDefault(item => item.IPAddress == IpAddress);
                        {
                            if (scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.DNSName || scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.NETBIOSName)
                                return _hostname = GetHostNameOfPC();
                            else
                                return _hostname = hostName;

                        }
                    }
                    else if (!string.IsNullOrEmpty(strSecondaryDnsName))
                    {
                        var ping1 = NstWizardNew.Model.NetworkScan.SNMPInvoker.ResolveDNSWrapperFunc(hostName, strSecondaryDnsName, otherHostname);
                        if (ping1 == true)
                        {
                            var scanner = _scannerList.Items.FirstOrDefault(item => item.IPAddress == IpAddress);
                            {
                                if (scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.DNSName || scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.NETBIOSName)
                                    return _hostname = GetHostNameOfPC();
                                else
                                    return _hostname = hostName;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "CorrectHostProperty");
            }

            // _hostname is only assigned on the return paths above, so reaching this point always
            // means falling back to the PC name.
            if (_hostname == string.Empty)
                return otherHostname;

            return _hostname;
        }


        /// <summary>
        /// Resolves the local machine name through DNS and returns the entry's HostName, which can
        /// be a fully qualified name. A resolution failure throws to the caller.
        /// </summary>
        string GetHostNameOfPC()
        {
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName;

        }

        /// <summary>
        /// Reads the NST data XML afresh and returns the primary and secondary DNS names of the
        /// scanner with the given IP, or two empty strings when no scanner matches.
        /// </summary>
        Tuple<string, string> GetPrimaryAndSecondaryDns(string sIpAddress)
        {
            string primaryDns = string.Empty;
            string secondaryDns = string.Empty;
            var _scannerList = (XmlHelper.DeserializeFromFileWithIPSyncObj(NstWizardNew.App.NSTDataXML, typeof(NSTData)) as NSTData).ScannerData;

            var _scanner = _scannerList.Items.FirstOrDefault(item => item.IPAddress == sIpAddress);
            {
                if (_scanner != null)
                {
                    primaryDns = _scanner.PrimaryDnsName;
                    secondaryDns = _scanner.SecondaryDnsName;
                }
            }

            return new Tuple<string, string>(primaryDns, secondaryDns);

        }



        /// <summary>
        /// Opens a folder browser at the current target. OK with a non-blank path stores that path
        /// for folder profiles; cancelling unchecks the toggle again, which raises
        /// TgFold_Unchecked. It also clears an initial that fails IsValidInitialLetter and rechecks
        /// Next.
        /// </summary>
        private void TgFold_Checked(object sender, RoutedEventArgs e)
        {
            // Set before the dialog, so the host's move-to-folder setting stays enabled even when
            // the user cancels.
            _main._moveToFolder.Enabled = true;

            var folderDlg = new FolderBrowserDialog();
            folderDlg.SelectedPath = FolderProfileTargetPath;
            if (folderDlg.ShowDialog() == DialogResult.OK)
            {
                if (folderDlg.SelectedPath.Trim() != string.Empty)
                {
                    FolderProfileTargetPath = folderDlg.SelectedPath;
                }
            }
            else
            {
                // Unchecking here keeps the toggle from reading as chosen when no folder was
                // confirmed.
                TgFold.IsChecked = false;
            }
            if (!IsValidInitialLetter(TxtInitial.Text))
            {
                TxtInitial.Text = string.Empty;
            }

            this.CheckEnableNext();
        }

        private void TgFold_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CheckEnableNext();
        }

        /// <summary>
        /// Shared Checked handler for the other toggles. Like TgFold_Checked, it clears an initial
        /// that is not a valid letter before rechecking Next.
        /// </summary>
        private void Toggle_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsValidInitialLetter(TxtInitial.Text))
            {
                TxtInitial.Text = string.Empty;
            }
            this.CheckEnableNext();
        }

        private void Toggle_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CheckEnableNext();
        }

        /// <summary>
        /// Commit entry. It runs ValidateProfile and stores the result in ProfileFlag, which serves
        /// as both the return value and the state the next UserControl_Loaded reads.
        /// </summary>
        public bool ProfileSerialXML()
        {
            if (ValidateProfile())
            {
                ProfileFlag = true;
            }
            else
            {
                ProfileFlag = false;
            }
            return ProfileFlag;
        }

        /// <summary>
        /// Inclusive range test on the UTF-16 code unit: 0x3042 and 0x3096 pass, while 0x3041 and
        /// 0x3097 fail.
        /// </summary>
        private bool IsHiragana(int nInitial)
        {
            if (0x3042 <= nInitial && 0x3096 >= nInitial)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts ASCII letters only. For example, 'é' or a full-width 'Ａ' returns false even
        /// though char.IsLetter accepts both.
        /// </summary>
        private bool IsEnglishAlpha(int nInitial)
        {
            if (('A' <= nInitial && 'Z' >= nInitial) || ('a' <= nInitial && 'z' >= nInitial))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets Next from the current inputs. It is disabled when no toggle is checked or either
        /// box is blank; otherwise it is enabled only if the initial passes IsValidInitialLetter.
        /// It also re-enables the initial box once the prefix is non-blank, while the prefix
        /// filters are what grey it out.
        /// </summary>
        private void CheckEnableNext()
        {
            if (TxtPrefix.Text.Trim() != string.Empty)
            {
                TxtInitial.IsEnabled = true;
                TxtInitial.Opacity = 1;
            }
            // IsChecked is nullable, so != true treats both false and null as unchecked.
            if ((TgFold.IsChecked != true) &&
                (TgOcr.IsChecked != true) &&
                (TgDesk.IsChecked != true) &&
                (TgEmail.IsChecked != true) &&
                (TgPenMob.IsChecked != true) &&
                (TgPensoft.IsChecked != true) &&
                (TgFold.IsChecked != true))
            {
                _main.BtnNext.IsEnabled = false;
                return;
            }
            // Both boxes must hold non-blank text, and the initial must then be a single ASCII
            // letter or hiragana character.
            if (TxtInitial.Text.Trim() != string.Empty && TxtPrefix.Text.Trim() != string.Empty)
            {
                _main.BtnNext.IsEnabled = IsValidInitialLetter(TxtInitial.Text);
            }
            else
            {
                _main.BtnNext.IsEnabled = false;
            }
        }
        /// <summary>
        /// Filters every prefix edit. Characters in the list below are dropped. Separators are kept
        /// only when they are spaces, ordinary or full-width, so line and paragraph separators are
        /// dropped. For example, typing ab/c leaves abc and queues the invalid-prefix message.
        /// </summary>
        private void TxtPrefix_TextChanged(object sender, TextChangedEventArgs e)
        {

            TextBox Tb = sender as TextBox;
            var temSelection = Tb.SelectionStart;
            StringBuilder tempValidCharBuilder = new StringBuilder();

            StringBuilder tempInvalidCharBuilder = new StringBuilder();
            // For Server Label
            char[] ArrayPCNameChar = new char[] { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', '|', '*', ',', '\'' };

            // Builds the kept and dropped characters in parallel, so the kept text preserves the
            // original order.
            foreach (char c in Tb.Text.ToCharArray())
            {
                if (!ArrayPCNameChar.Contains(c) && !char.IsSeparator(c))
                {
                    tempValidCharBuilder.Append(c);
                }
                else if (c.ToString() == " " || (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator))//Single Full byte Space "　"); // Full byte space case (Japanese Language)
                {
                    tempValidCharBuilder.Append(c);
                }
                else
                { //Invalid
                    tempInvalidCharBuilder.Append(c);
                }

            }
            //Error message shows 
            if (tempInvalidCharBuilder.ToString().Trim() != string.Empty)
            {
                ClearInvalidChar = true;
                Tb.SelectionLength = 0;
                // The handler is detached while Text is rewritten, because the assignment would
                // otherwise re-enter this method.
                Tb.TextChanged -= TxtPrefix_TextChanged;
                Tb.Text = tempValidCharBuilder.ToString();
                Tb.TextChanged += TxtPrefix_TextChanged;
                this.CheckEnableNext();

                // The message is queued at background priority so it appears after the text update
                // finishes. The caret is then moved back one place, to where the removed character
                // was.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    if (!isErrorMessageDisplaying)
                    {
                        isErrorMessageDisplaying = true;
                        NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.InvalidPrefix, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                        // For example, typing '/' after ab leaves the caret at 3, and it is moved
                        // to 2, the end of ab. A caret at 0 stays at 0.
                        Tb.SelectionStart = ((temSelection == 0) ? temSelection : (temSelection - 1));
                        isErrorMessageDisplaying = false;
                    }
                }));
            }
            // ok

            else if (!string.IsNullOrEmpty(tempValidCharBuilder.ToString()))
            {
                // Rewriting Text resets the caret, so the saved SelectionStart is restored
                // afterwards.
                ClearInvalidChar = false;
                Tb.TextChanged -= TxtPrefix_TextChanged;
                Tb.Text = tempValidCharBuilder.ToString();
                Tb.TextChanged += TxtPrefix_TextChanged;
                Tb.SelectionStart = temSelection;
                Tb.SelectionLength = 0;
                this.CheckEnableNext();

            }
            else if (!ClearInvalidChar)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                    if (!isErrorMessageDisplaying)
                    {
                        isErrorMessageDisplaying = true;
                        NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.PrefixBlankMsg, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                        isErrorMessageDisplaying = false;
                    }
                }));
                if (TxtPrefix.Text.Trim() == string.Empty)
                {
                    _main.BtnNext.IsEnabled = false;
                }
                TxtInitial.IsEnabled = false;
                TxtInitial.Opacity = 0.5;
            }
        }
        /// <summary>
        /// Get current system language from current CultureInfo
        /// </summary>
        /// <returns _="ret">Langauge Type</returns>
        private string GetCurrentSystemLanguage()
        {
            // Maps the current culture's LCID to one of the language codes in the Resources
            // region, for the OCR flow's Language setting. Any LCID not listed, such as a French
            // culture other than 1036, falls back to the English code.
            string ret = kEnglish;

            switch (CultureInfo.CurrentCulture.LCID)
            {
                //English
                case 1033: //1033 : English - United States
                case 2057: //2057 : English - United Kingdom
                    ret = kEnglish;
                    break;

                //German
                case 1031: //1031 : German - Germany
                    ret = kGerman;
                    break;

                //Spanish
                case 1034: //1034 : Spanish - Spain (Tradional Sort)
                case 3082: //3082 : Spanish - Spain (International Sort)
                    ret = kSpanish;
                    break;

                //French
                case 1036: //1036 : French - France
                    ret = kFrench;
                    break;

                //Italian
                case 1040: //1040 : Italian - Italy
                    ret = kItalian;
                    break;

                //Dutch
                case 1043: //1043 : Dutch - Netherlands
                    ret = kNederlands;
                    break;

                //Swedish
                case 1053: //1053 : Swedish - Sweden
                    ret = kSwedish;
                    break;

                //Japanese
                case 1041: //1041 : Japanese - Japan
                    ret = kJapanese;
                    break;

                //Chinese PRC
                case 2052: //2052 : Chinese - People's Republic of China
                    ret = kChinesePRC;
                    break;

                //Chinese Taiwan
                case 1028: //1028 : Chinese - Taiwan (period - TWN)
                case 31748://31748: Chinese - Traditional (period - HK)
                    ret = kChineseTaiwan;
                    break;

                //Russian
                case 1049: //1049 : Russian - Russia
                    ret = kRussian;
                    break;

                //English
                default: //English
                    ret = kEnglish;
                    break;
            }

            return ret;
        }

        #region Resources
        /// <summary>
        /// Language codes that SaveProfile stores in the flow's OCR settings through
        /// GetCurrentSystemLanguage.
        /// </summary>
        private const string kEnglish = "LANG_ENG";
        private const string kGerman = "LANG_GER";
        private const string kSpanish = "LANG_SPA";
        private const string kFrench = "LANG_FRE";
        private const string kItalian = "LANG_ITA";
        private const string kNederlands = "LANG_DUT";
        private const string kSwedish = "LANG_SWE";
        private const string kJapanese = "LANG_JPN";
        private const string kChinesePRC = "LANG_CHS";
        private const string kChineseTaiwan = "LANG_CHT";
        private const string kRussian = "LANG_RUS";
        #endregion


        /// <summary>
        /// Lets the user drag the whole host window by pressing the left mouse button on the
        /// subtitle area.
        /// </summary>
        private void SubTitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left &&
                e.ButtonState == MouseButtonState.Pressed)
            {
                _main.DragMove();
            }
        }
        /// <summary>
        /// Accepts the initial only if it is a single character that is not in the list below, is
        /// not a digit, punctuation or separator, and is an ASCII letter or hiragana. The box is
        /// rewritten to that character or emptied. On rejection, a background callback restores the
        /// character without a message under the zh-CHT culture when it is not an ASCII letter, not
        /// listed and not a digit. Otherwise the callback shows the invalid-initial message and
        /// moves the caret back one place.
        /// </summary>
        private void ValidateProfileInitial()
        {
            try
            {
                if (string.IsNullOrEmpty(TxtInitial.Text))
                {
                    this.CheckEnableNext();
                    return;
                }

                // Reset before the test, because the deferred callback reads these fields after
                // this method returns.
                IsAlpha = false;
                bool Isvaild = true;
                var temSelection = TxtInitial.SelectionStart;
                StringBuilder tempValidCharBuilder = new StringBuilder();

                StringBuilder tempInvalidCharBuilder = new StringBuilder();

                char[] ArrayPCNameChar = new char[] { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', 'ß', 'α', 'Γ', 'π', 'Σ', 'σ', 'µ', 'τ', 'Φ', 'Ω', 'δ', 'Θ', 'Ω', 'δ', 'φ', 'ε', '∩', '≡', '=' };

                // Text longer than one character throws here. The catch only logs it, so the box
                // keeps its text.
                var Inputchar = Convert.ToChar(TxtInitial.Text);

                ushort unicodeval = Inputchar;

                IsHiraganaChar = IsHiragana(unicodeval);
                IsAlpha = IsEnglishAlpha(unicodeval);

                // Isvaild is true when the character is in the disallowed list.
                Isvaild = ArrayPCNameChar.Contains(Inputchar);
                if (!(Isvaild == false && char.IsDigit(Inputchar) == false && char.IsPunctuation(Inputchar) == false && char.IsSeparator(Inputchar) == false && ((IsAlpha || IsHiraganaChar) == true)))
                {
                    tempInvalidCharBuilder.Append(Inputchar);
                }
                else
                {
                    tempValidCharBuilder.Append(Inputchar);
                }

                // Setting Text raises TxtInitial_TextChanged, which updates Next as well.
                TxtInitial.Text = tempValidCharBuilder.ToString();
                this.CheckEnableNext();

                // The check runs on the saved rejected character, because the box has already been
                // emptied.
                if (tempInvalidCharBuilder.ToString().Trim() != string.Empty)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        // A character restored here still fails IsValidInitialLetter, so Next
                        // remains disabled through TxtInitial_TextChanged.
                        if (App.cultureLang == "zh-CHT" && !IsAlpha && !Isvaild && !Char.IsDigit(tempInvalidCharBuilder.ToString(), 0))
                        {
                            TxtInitial.Text = tempInvalidCharBuilder.ToString().Trim();
                            TxtInitial.SelectionStart = temSelection;
                            return;
                        }

                        if (!isErrorMessageDisplaying)
                        {
                            isErrorMessageDisplaying = true;
                            NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.InvalidInitialMsg, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);

                            TxtInitial.SelectionStart = ((temSelection == 0) ? temSelection : (temSelection - 1));
                            isErrorMessageDisplaying = false;
                        }
                    }));

                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "ValidateProfileInitial");
            }
        }
        /// <summary>
        /// Validates the initial on Return or whenever no IME is active. While an IME is on, only
        /// an ASCII letter triggers a recheck of Next, so composed text waits for Return or focus
        /// loss.
        /// </summary>
        private void TxtInitial_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (TxtInitial.Text.Equals(string.Empty))
                {
                    this.CheckEnableNext();
                    return;
                }
                if (e.Key == Key.Return || System.Windows.Input.InputMethod.Current.ImeState == System.Windows.Input.InputMethodState.Off)
                {
                    ValidateProfileInitial();
                }
                else if (System.Windows.Input.InputMethod.Current.ImeState == System.Windows.Input.InputMethodState.On)
                {
                    // Convert.ToChar throws when composition has left more than one character in
                    // the box; the catch logs it.
                    ushort unicodeval = Convert.ToChar(TxtInitial.Text);
                    if ((IsEnglishAlpha(unicodeval) == true))
                    {
                        this.CheckEnableNext();
                    }
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "TxtInitial_KeyUp");

            }
        }
        /// <summary>
        /// Applies the same filtering as TxtPrefix_TextChanged, on key-up and focus loss. It writes
        /// Text without detaching the TextChanged handler, so that handler runs again over the
        /// already-filtered text.
        /// </summary>
        private void ValidateProfilePrefix()
        {
            try
            {
                if (string.IsNullOrEmpty(TxtPrefix.Text))
                {
                    return;
                }
                var temSelection = TxtPrefix.SelectionStart;
                StringBuilder tempValidCharBuilder = new StringBuilder();

                StringBuilder tempInvalidCharBuilder = new StringBuilder();
                // For Server Label
                char[] ArrayPCNameChar = new char[] { '#', '!', '\\', '?', '<', '>', '"', '&', '/', ':', ';', '|', '*', ',', '\'' };

                foreach (char c in TxtPrefix.Text.ToCharArray())
                {

                    if (!ArrayPCNameChar.Contains(c) && !char.IsSeparator(c))
                    {
                        tempValidCharBuilder.Append(c);
                    }
                    else if (c.ToString() == " " || (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator))//Single Full byte Space "　"); // Full byte space case (Japanese Language)
                    {
                        tempValidCharBuilder.Append(c);
                    }
                    else
                    { //Invalid
                        tempInvalidCharBuilder.Append(c);
                    }
                }

                //Error message shows 
                if (tempInvalidCharBuilder.ToString().Trim() != string.Empty)
                {
                    // The flag is set before Text is written, so the blank-prefix branch stays
                    // quiet if stripping empties the box.
                    ClearInvalidChar = true;
                    TxtPrefix.SelectionLength = 0;
                    TxtPrefix.Text = tempValidCharBuilder.ToString();
                    this.CheckEnableNext();
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        if (!isErrorMessageDisplaying)
                        {
                            isErrorMessageDisplaying = true;
                            NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.InvalidPrefix, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                            TxtPrefix.SelectionStart = ((temSelection == 0) ? temSelection : (temSelection - 1));
                            isErrorMessageDisplaying = false;
                        }
                    }));

                }
                // ok
                else if (!string.IsNullOrEmpty(tempValidCharBuilder.ToString()))
                {
                    ClearInvalidChar = false;
                    TxtPrefix.Text = tempValidCharBuilder.ToString();
                    this.CheckEnableNext();
                }
                else if (!ClearInvalidChar)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        if (!isErrorMessageDisplaying)
                        {
                            isErrorMessageDisplaying = true;
                            NstWizardNew.View.MainFrame.MessageWindow.Show(Localization.Resources.PrefixBlankMsg, Localization.Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                            isErrorMessageDisplaying = false;
                        }
                    }));
                    if (TxtPrefix.Text.Trim() == string.Empty)
                    {
                        _main.BtnNext.IsEnabled = false;
                    }
                    TxtInitial.IsEnabled = false;
                    TxtInitial.Opacity = 0.5;
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "ValidateProfilePrefix");

            }
        }

        /// <summary>
        /// Runs the prefix check on Return or when no IME is active. With an IME on, it waits for
        /// Return or focus loss, so partly composed text is not filtered.
        /// </summary>
        private void TxtPrefix_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (TxtPrefix.Text.Equals(string.Empty))
                {
                    this.CheckEnableNext();
                    return;
                }
                // Return commits IME text, and with the IME off each key-up is final input.
                if (e.Key == Key.Return || System.Windows.Input.InputMethod.Current.ImeState == System.Windows.Input.InputMethodState.Off)
                {
                    ValidateProfilePrefix();
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "TxtInitial_KeyUp");
            }
        }

        /// <summary>
        /// Focus loss validates any non-empty prefix, covering text committed through an IME
        /// without Return.
        /// </summary>
        private void TxtPrefix_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!TxtPrefix.Text.Equals(string.Empty))
                {
                    ValidateProfilePrefix();
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "TxtPrefix_LostFocus");
            }
        }

        /// <summary>
        /// Focus loss validates any non-empty initial, for the same IME case as the prefix.
        /// </summary>
        private void TxtInitial_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!TxtInitial.Text.Equals(string.Empty))
                {
                    ValidateProfileInitial();
                }
            }
            catch (Exception err)
            {
                LogUtility.Logger.WriteLog(err.Message, "TxtInitial_LostFocus");
            }
        }

        /// <summary>
        /// Tests TxtInitial.Text and returns true when it is one ASCII letter or one hiragana
        /// character, or false when it is empty. Convert.ToChar requires exactly one character in
        /// the box.
        /// </summary>
        bool IsValidInitialLetter(string initialTxt)
        {
            if (!string.IsNullOrEmpty(TxtInitial.Text))
            {
                ushort unicodeval = Convert.ToChar(TxtInitial.Text);
                Boolean isValid = IsEnglishAlpha(unicodeval);
                if (!isValid)
                {
                    isValid = IsHiragana(unicodeval);
                }
                return isValid;
            }
            else
                return false;
        }

        /// <summary>
        /// Empty text disables Next directly; otherwise CheckEnableNext decides. Every programmatic
        /// rewrite of the initial therefore refreshes Next too.
        /// </summary>
        private void TxtInitial_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox Tb = sender as TextBox;
            if (Tb != null)
            {
                if (Tb.Text.Length ==  0)
                {
                    _main.BtnNext.IsEnabled = false;
                }
                else
                {
                    this.CheckEnableNext();
                }
            }
        }
    }
}
