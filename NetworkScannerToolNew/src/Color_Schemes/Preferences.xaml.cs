/*
 * Drives the preferences dialog, which covers the colour theme, the optional CPO switch, the
 * notifier day limit and a restore-to-defaults action. The theme is picked by clicking one of
 * three rectangles, which sets the shared selectedIndex and the hasUnSavedChanges flag and enables
 * Apply. Apply and OK swap the application's merged resource dictionaries, update the App statics
 * and write the changes back into the XML config. OK and Cancel close the window only after the
 * "UnloadAnimation" storyboard completes. Restore stops helper processes, deletes data files,
 * relaunches the executable with a FactoryReset argument and exits the current process.
 */
using LogUtility;
using Microsoft.Shell;
using NetworkScannerToolNew.Localization;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnalyticsLogger;
using GAEventsLog;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace NetworkScannerToolNew.Color_Schemes
{
    /// <summary>
    /// Interaction logic for Preferences.xaml
    /// </summary>

    public partial class Preferences : Window
    {
        /// <summary>
        /// Static, so the value outlives this window; the constructor reloads it from
        /// App.ThemeIndex. 1 is Blue, 2 is Gray and 3 is Black, and any other value is handled as
        /// Blue.
        /// </summary>
        public static int selectedIndex = 1;
        /// <summary>
        /// Set by every change handler and cleared once content has rendered; Apply and OK skip all
        /// theme and config work while it is false.
        /// </summary>
        bool hasUnSavedChanges = false;
        /// <summary>
        /// Matches paths ending in an underscore, a date-and-time stamp in digit groups with three
        /// final digits, and ".xml". Restore keeps files that match and deletes every other file in
        /// the common data folder.
        /// </summary>
        private string TimeStampPattern = "_\\d{4}-\\d{2}-\\d{2} \\d{2}-\\d{2}-\\d{2}-\\d{3}\\.xml$";
        /// <summary>
        /// Used as the source name for each event-log entry written during restore.
        /// </summary>
        const string ModuleName = "Sharp.SerializeManager.dll";
        public event System.EventHandler CancelClicked;
        public event System.EventHandler ApplyClicked;

        /// <summary>
        /// The CPO row stays hidden unless App.ShouldShowCPOSettings is true; when shown, the
        /// dialog grows 40 units taller so it fits.
        /// </summary>
        public Preferences()
        {
            InitializeComponent();

            // Colors
            selectedIndex = App.ThemeIndex;
            if (App.ShouldShowCPOSettings)
            {
                CPOSettingsPanel.Visibility = Visibility.Visible;
                PreferencesDialog.Height += 40;
                CPOSettingsCheckBox.IsChecked = App.IsCPOEnabled;
                // The label follows the checkbox state, using the localized enabled or disabled
                // text.
                CPOSettingsTextBlock.Text = ((bool)CPOSettingsCheckBox.IsChecked) ? Localization.Resources.EnabledText : Localization.Resources.DisabledText;
            }
        }

        /// <summary>
        /// Puts the highlight stroke on the rectangle for the current theme and clears the other
        /// two. It also fills the day-limit box from the config file.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (selectedIndex == 3)
            {
                selectedIndex = 3;
                this.BlackRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
                BlueRect.Stroke = new SolidColorBrush(Colors.Transparent);
                GrayRect.Stroke = new SolidColorBrush(Colors.Transparent);
            }
            else if (selectedIndex == 2)
            {
                selectedIndex = 2;
                this.GrayRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
                BlueRect.Stroke = new SolidColorBrush(Colors.Transparent);
                BlackRect.Stroke = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                // Any index other than 2 or 3 falls back to Blue here and is normalised to 1.
                selectedIndex = 1;
                this.BlueRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
                GrayRect.Stroke = new SolidColorBrush(Colors.Transparent);
                BlackRect.Stroke = new SolidColorBrush(Colors.Transparent);
            }

            //Load days limit
            NstConfigEntry cfg = (NstConfigEntry)SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry));
            // If the config cannot be read, the day-limit box keeps its XAML default.
            if (cfg != null)
            {
                this.DaysLimitTextBox.Text = cfg.nstConfig.ScanNotifier.DisplayNotifierLimitInDays.ToString();
            }


        }

        /// <summary>
        /// Commits the changes and leaves the window open. When nothing has changed it does
        /// nothing, including sending no analytics events.
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (hasUnSavedChanges)
            {

                //Colors
                if (selectedIndex == 3)
                {
                    // Clearing removes every merged dictionary, including the font dictionary.
                    // Because of this, SetFontFamily has to run after each theme is added.
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/BlackTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }
                else if (selectedIndex == 2)
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/GrayTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/BlueTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }

                // Lets a subscriber restyle itself once the new theme dictionary has been loaded.
                if (ApplyClicked != null) ApplyClicked(sender, e); //to change color in mainwindow

                // Disable ApplyBtn and Set opacity equal to 0.5                 
                ApplyBtn.IsEnabled = false;
                // Apply stays greyed out until another change handler re-enables it.
                ApplyBtn.Opacity = 0.5;

                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                mainWindow.GetAutoHideOption();
                // Reloads the config from disk and changes only the preference fields, so the
                // other settings in the file are written back as they were read.
                NstConfigEntry cfg = (NstConfigEntry)SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry));               
                if (cfg != null)
                {
                    cfg.ThemeIndex = selectedIndex.ToString();
                    cfg.IsCPOEnabled = CPOSettingsCheckBox.IsChecked.ToString();
                    App.config = cfg;
                    // selectedIndex is only ever 1 to 3 at this point, so the conversion to a
                    // short cannot overflow.
                    App.ThemeIndex = Convert.ToInt16(selectedIndex.ToString());
                    App.IsCPOEnabled = CPOSettingsCheckBox.IsChecked;

                    //Days limit
                    if (String.IsNullOrEmpty(DaysLimitTextBox.Text) || String.IsNullOrWhiteSpace(DaysLimitTextBox.Text) || DaysLimitTextBox.Text.Equals("0"))
                    {
                        // Empty, whitespace or "0" becomes the default of 7 days, and the box
                        // shows the corrected value.
                        DaysLimitTextBox.Text = "7";
                    }
                    short daysLimit;
                    // Catches text that the typing filter does not block, such as pasted
                    // non-digits. Such text falls back to 7 as well.
                    if (!Int16.TryParse(DaysLimitTextBox.Text, out daysLimit))
                    {
                        DaysLimitTextBox.Text = "7";
                        daysLimit = 7;
                    }
                    cfg.nstConfig.ScanNotifier.DisplayNotifierLimitInDays = daysLimit;
                    // Only the fields updated in memory above reach the file; if the config could
                    // not be read, nothing is saved.
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(cfg, App.NstConfigXML);
                }

                GAUpdateThemeColor();
                GAUpdateFMLimit();
                GAUpdatePreferencesRestore();
            }

        }

        /// <summary>
        /// Same commit as Apply, but ApplyClicked is not raised and the Apply button is not
        /// touched. The window then closes through the unload animation.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            if (hasUnSavedChanges)
            {
                //Colors
                if (selectedIndex == 3)
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/BlackTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }
                else if (selectedIndex == 2)
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/GrayTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/Color Schemes/BlueTheme.xaml", System.UriKind.Relative) });
                    SetFontFamily();
                }
                //Autohide option
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                mainWindow.GetAutoHideOption();
                NstConfigEntry cfg = (NstConfigEntry)SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry));
                if (cfg != null)
                {
                    cfg.ThemeIndex = selectedIndex.ToString();

                    cfg.IsCPOEnabled = CPOSettingsCheckBox.IsChecked.ToString();
                    App.config = cfg;
                    App.ThemeIndex = Convert.ToInt16(selectedIndex.ToString());
                    App.IsCPOEnabled = CPOSettingsCheckBox.IsChecked;
                    //Days limit
                    if (String.IsNullOrEmpty(DaysLimitTextBox.Text) || String.IsNullOrWhiteSpace(DaysLimitTextBox.Text) || DaysLimitTextBox.Text.Equals("0"))
                    {
                        DaysLimitTextBox.Text = "7";
                    }
                    short daysLimit;
                    if (!Int16.TryParse(DaysLimitTextBox.Text, out daysLimit))
                    {
                        DaysLimitTextBox.Text = "7";
                        daysLimit = 7;
                    }
                    cfg.nstConfig.ScanNotifier.DisplayNotifierLimitInDays = daysLimit;
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(cfg, App.NstConfigXML);
                }
            }

            // Closing is deferred: animation_Completed closes the window when the storyboard
            // finishes.
            Storyboard storyboard1 = TryFindResource("UnloadAnimation") as Storyboard;
            storyboard1.Completed += new EventHandler(animation_Completed);
            storyboard1.Begin(this);

            // These analytics events fire whenever OK is pressed, even if nothing changed.
            GAUpdateThemeColor();
            GAUpdateFMLimit();
            GAUpdatePreferencesRestore();
        }

       

        /// <summary>
        /// Discards the changes by closing without touching resources or config. The App statics
        /// keep their old values, and the constructor reloads selectedIndex the next time the
        /// dialog opens.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Storyboard storyboard = TryFindResource("UnloadAnimation") as Storyboard;
            storyboard.Completed += new EventHandler(animation_Completed);
            // The second argument makes the storyboard controllable.
            storyboard.Begin(this, true);

        }

        /// <summary>
        /// The close analytics event is logged here, so it is recorded for both OK and Cancel.
        /// </summary>
        void animation_Completed(object sender, EventArgs e)
        {
            GALogger.GAWriteLog(NSTGAEvent.GASSClosed.ToString(), null);
            this.Close();
        }

        /// <summary>
        /// The three rectangle handlers differ only in the index they set and the rectangle they
        /// highlight.
        /// </summary>
        private void BlueRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            selectedIndex = 1;
            hasUnSavedChanges = true;

            //set btn enable
            ApplyBtn.IsEnabled = true;
            ApplyBtn.Opacity = 1;

            this.BlueRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
            GrayRect.Stroke = new SolidColorBrush(Colors.Transparent);
            BlackRect.Stroke = new SolidColorBrush(Colors.Transparent);
        }

        private void GrayRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            selectedIndex = 2;
            hasUnSavedChanges = true;

            //set btn enable
            ApplyBtn.IsEnabled = true;
            ApplyBtn.Opacity = 1;

            this.GrayRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
            BlueRect.Stroke = new SolidColorBrush(Colors.Transparent);
            BlackRect.Stroke = new SolidColorBrush(Colors.Transparent);
        }

        private void BlackRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            selectedIndex = 3;
            hasUnSavedChanges = true;

            //set btn enable
            ApplyBtn.IsEnabled = true;
            ApplyBtn.Opacity = 1;

            this.BlackRect.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F69");
            BlueRect.Stroke = new SolidColorBrush(Colors.Transparent);
            GrayRect.Stroke = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Runs after the first render and clears any change flag raised while controls were being
        /// filled, so the dialog opens with Apply disabled.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (ApplyBtn != null)
            {
                hasUnSavedChanges = false;

                //set btn disable
                ApplyBtn.IsEnabled = false;
                ApplyBtn.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Lets the borderless window be dragged by its title area with the left button only.
        /// </summary>
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void CPOSettingsCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // The null checks cover the case where the event fires during XAML loading, before the
            // named elements are assigned.
            if (CPOSettingsCheckBox != null && CPOSettingsTextBlock != null)
            {
                if (this.CPOSettingsCheckBox.IsChecked.GetValueOrDefault())
                {
                    CPOSettingsTextBlock.Text = Localization.Resources.EnabledText;
                }
                else
                {
                    CPOSettingsTextBlock.Text = Localization.Resources.DisabledText;
                }
                hasUnSavedChanges = true;

                //set btn enable
                ApplyBtn.IsEnabled = true;
                ApplyBtn.Opacity = 1;
            }
        }

        /// <summary>
        /// Appends the default font dictionary after a theme dictionary. Failures are logged and
        /// not rethrown.
        /// </summary>
        private void SetFontFamily()
        {
            try
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("/FontFamilySetting/LanguageDefaultDictionary.xaml", System.UriKind.Relative) });
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetFontFamily");
            }
        }

        /// <summary>
        /// Runs only after the user confirms. It kills the FTPServer and FolderMonitor processes,
        /// waiting for each to exit, and then deletes data files. Finally it starts a new copy of
        /// this executable and ends the current process.
        /// </summary>
        private void RestoreSettingClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageWindowResult res = MessageWindow.Show(Localization.Resources.RestoreDefaultMsgTxt, Localization.Resources.RestoreDefaultTxt, MessageWindowButton.YesNo, MessageWindowImage.ResetFactory, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                if (res == MessageWindowResult.Yes)
                {
                    LogUtility.Logger.WriteLog("Start of Restoring NST", "RestoreToDefaultSettingClicked()");

                    Process[] processes1 = Process.GetProcessesByName("FTPServer");
                    foreach (Process p in processes1)
                    {
                        // GetProcessesByName already filters by name, so this check matches every
                        // process returned.
                        if (p.ProcessName == "FTPServer")
                        {
                            p.Kill();
                            p.WaitForExit();
                            LogUtility.Logger.WriteLog("Terminated process " + p.ProcessName, "RestoreToDefaultSettingClicked()");

                            string message = "Terminated process " + p.ProcessName + " - NST Restore to Default Settings executed"; ;
                            EventLogger.WriteToEventLog(ModuleName, message, System.Diagnostics.EventLogEntryType.Information);
                        }
                    }

                    Process[] processes2 = Process.GetProcessesByName("FolderMonitor");
                    foreach (Process p in processes2)
                    {
                        if (p.ProcessName == "FolderMonitor")
                        {
                            p.Kill();
                            p.WaitForExit();
                            LogUtility.Logger.WriteLog("Terminated process " + p.ProcessName, "RestoreToDefaultSettingClicked()");

                            string message = "Terminated process " + p.ProcessName + " - NST Restore to Default Settings executed";
                            EventLogger.WriteToEventLog(ModuleName, message, System.Diagnostics.EventLogEntryType.Information);
                        }
                    }

                    //2.0.10 data folder - ALL files but TimeStamp files
                    string commonAppDataFolder = FileHelper.GetNstAppDataPath("2.0.10", "", false);
                    // Only top-level files are listed here, so subfolders and their contents are
                    // left in place.
                    if (Directory.Exists(commonAppDataFolder))
                    {
                        string[] AppDataFolder = Directory.GetFiles(commonAppDataFolder, "*");
                        if (AppDataFolder.Length>0)
                        {
                            foreach (string file in AppDataFolder)
                            {
                                if (!Regex.IsMatch(file, TimeStampPattern))
                                {
                                    System.IO.File.Delete(file);
                                }                          
                            }
                            LogUtility.Logger.WriteLog("Deleted files in the folder " + commonAppDataFolder, "RestoreToDefaultSettingClicked()");

                            string message = "Deleted files in the folder " + commonAppDataFolder + " - NST Restore to Default Settings executed";
                            EventLogger.WriteToEventLog(ModuleName, message, System.Diagnostics.EventLogEntryType.Information);
                        }
                    }


                    //All files in the local NST folder
                    string localAppDataFolder = FileHelper.GetNstLocalAppDataPath();
                    if (Directory.Exists(localAppDataFolder))
                    {
                        // Unlike the common folder, this removes files in all subdirectories. The
                        // directories themselves remain.
                        string[] Files = Directory.GetFiles(localAppDataFolder, "*", System.IO.SearchOption.AllDirectories);
                        if (Files.Length>0)
                        {
                            foreach (string file2 in Files)
                            {
                                System.IO.File.Delete(file2);
                            }

                            LogUtility.Logger.WriteLog("Deleted files in the folder " + localAppDataFolder, "RestoreToDefaultSettingClicked()");

                            string message = "Deleted files in the folder " + localAppDataFolder + " - NST Restore to Default Settings executed";
                            EventLogger.WriteToEventLog(ModuleName, message, System.Diagnostics.EventLogEntryType.Information);
                        }
                    }

                    

                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = Forms.Application.ExecutablePath;
                    // The relaunched instance receives "FactoryReset" followed by a comma and this
                    // process's id, for example "FactoryReset,1234".
                    startInfo.Arguments = "FactoryReset" + "," + System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
                    proc.StartInfo = startInfo;
                    proc.Start();
                                        
                    // Exits immediately after launching, so code after this point runs only when
                    // the user answers No.
                    System.Environment.Exit(0);
                }

                //Refocus the control
                DependencyObject scope = FocusManager.GetFocusScope(RestoreBtn);
                FocusManager.SetFocusedElement(scope, null);
                this.Focus();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "RestoreToDefaultSettingClicked");
                // Any failure during restore logs the message and terminates the application, even
                // if the user answered No.
                System.Environment.Exit(0);
            }

        }

        /// <summary>
        /// The Button found in OriginalSource picks the tab. DesktopPanel shows the desktop row,
        /// and any other button shows the colour row.
        /// </summary>
        private void Panel_Click(object sender, RoutedEventArgs e)
        {
            var routedEvent = e;
            Button btn = routedEvent.OriginalSource as Button;

            if (btn.Name.Equals("DesktopPanel"))
            {
                
                HighlightRect.Width = 142.5;
                // Slides the highlight under the desktop tab at left margin 20. The colour tab
                // uses 184.5.
                ThicknessAnim(20);
                
                DesktopRow.Visibility = Visibility.Visible;
                ColorPreferencesRow.Visibility = Visibility.Hidden;
            }
            else
            {
              
                DesktopRow.Visibility = Visibility.Hidden;
                ColorPreferencesRow.Visibility = Visibility.Visible;

                SolidColorBrush bursh = ColorPreferencesTxtBlk.Foreground as SolidColorBrush;
                
                HighlightRect.Width = 142.5;
                ThicknessAnim(184.5);
            }

        }

        /// <summary>
        /// Animates only the left margin of HighlightRect. A 400 ms duration at speed ratio 2.5
        /// plays in 160 ms.
        /// </summary>
        private void ThicknessAnim(double leftMargin)
        {
            ThicknessAnimation move = new ThicknessAnimation();
            move.To = new Thickness(leftMargin, 0, 0, 0);
            move.SpeedRatio = 2.5;
            move.Duration = TimeSpan.FromMilliseconds(400);
            
            HighlightRect.BeginAnimation(MarginProperty, move);
        }

        private void HelpImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.UserManual_Click();
        }

        /// <summary>
        /// Checks the current text plus the typed characters. For example, "1" followed by "5"
        /// gives "15", which is out of range and rejected.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !IsValid(((TextBox)sender).Text + e.Text);
        }

        /// <summary>
        /// Accepts only integers from 1 to 14. "0", "15" and non-numeric text fail.
        /// </summary>
        public static bool IsValid(string str)
        {
            int i;
            return Int32.TryParse(str, out i) && i >= 1 && i <= 14;
        }


        /// <summary>
        /// Marks changes only when Apply is disabled. Once Apply is enabled, later edits leave the
        /// flag and button as they are.
        /// </summary>
        private void PreferencesControl_Changed(object sender, TextChangedEventArgs e)
        {
            if (ApplyBtn != null)
            {
                if (ApplyBtn.IsEnabled == false)
                {
                    hasUnSavedChanges = true;
                    ApplyBtn.Opacity = 1;
                    ApplyBtn.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Sends the raw text of the day-limit box, which after Apply or OK holds the value that
        /// was saved.
        /// </summary>
        private void GAUpdateFMLimit()
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("FolderMonitorFileLimit_daysCount", this.DaysLimitTextBox.Text);
            GALogger.GAWriteLog(NSTGAEvent.FolderMonitorFileLimit.ToString(), attributes);
        }

        /// <summary>
        /// Maps the index to a colour name the same way the theme code does, so any unknown value
        /// reports Blue.
        /// </summary>
        private void GAUpdateThemeColor()
        {
            string color = "";
            //Colors
            if (selectedIndex == 3)
            {
                color = "Black";
            }
            else if (selectedIndex == 2)
            {
                color = "Grey";
            }
            else
            {
                color = "Blue";
            }

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("theme_change_to", color);
            GALogger.GAWriteLog(NSTGAEvent.ThemeColour.ToString(), attributes);
        }

        private void GAUpdatePreferencesRestore()
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("null", "null");
            GALogger.GAWriteLog(NSTGAEvent.PreferenceRestore.ToString(), attributes);
        }

        /// <summary>
        /// Swallows key presses while exactly Alt, or exactly Ctrl+Alt, is held.
        /// </summary>
        private void PreferencesDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control)) || (Keyboard.Modifiers == ModifierKeys.Alt))
            {
                e.Handled = true;
            }
        }
    }
}
