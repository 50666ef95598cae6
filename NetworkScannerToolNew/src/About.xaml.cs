/*
 * Code-behind for a borderless About window that shows the program's version, plays a shrink
 * animation before closing and opens the per-user license folder. The version shown combines
 * Major.Minor from the assembly version with the build and private parts of the file's product
 * version, and key handlers switch between that full string and the short Major.Minor form. The
 * static CopyLicense mirrors the License folder next to the entry executable into the user's
 * application data folder, first pruning extras through CompareAndDelete. Opening the dialog and
 * clicking License each report an analytics event carrying the version or the license file count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for About.xaml.
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// Read once when the window is created and reused by the load and key handlers for the
        /// Major and Minor parts.
        /// </summary>
        Version ver = Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// The class constructor.
        /// </summary>
        public About()
        {
            this.InitializeComponent();
        }

        #region "Event"
        #region AboutDialog_Loaded
        private void AboutDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo exeVersionInfo = FileVersionInfo.GetVersionInfo(exeAssembly.Location);
            this.BuildInfoText.Text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", ver.Major, ver.Minor, exeVersionInfo.ProductBuildPart, exeVersionInfo.ProductPrivatePart);

            //Update About Dialog.
            GAUpdateAboutApplication(BuildInfoText.Text);
        }
        #endregion AboutDialog_Loaded

        #region AboutDialog_KeyDown
        /// <summary>
        /// Shows the full four-part version when B is pressed while Ctrl and Shift are both held;
        /// other modifiers may also be down because only those two bits are checked.
        /// </summary>
        private void AboutDialog_KeyDown(object sender, KeyEventArgs e)
        {
            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo exeVersionInfo = FileVersionInfo.GetVersionInfo(exeAssembly.Location);
            //The build part of the CTRL + SHIFT + B keyboard shortcut. 
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != (ModifierKeys.Control | ModifierKeys.Shift))
            {
                return;
            }

            if (e.Key == Key.B)
            {
                BuildInfoText.Text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", ver.Major, ver.Minor, exeVersionInfo.ProductBuildPart, exeVersionInfo.ProductPrivatePart);
            }
        }
        #endregion AboutDialog_KeyDown

        #region AboutDialog_PreviewKeyUp
        /// <summary>
        /// Set default state to Version number when key is released.
        /// </summary>
        private void AboutDialog_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Falls back to Major.Minor when B is released or when only one of Ctrl or Shift
            // remains held, so the full string shows only during the whole chord.
            if (e.Key == Key.B || Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
            {
                BuildInfoText.Text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ver.Major, ver.Minor);
            }
        }
        #endregion AboutDialog_PreviewKeyUp

        #region OKBtn_Click
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.Animation.Storyboard storyboard;
            // The storyboard scales the grid to zero over 0.2 seconds, and Begin(this) resolves
            // its Scale target in this window's name scope.
            storyboard = TryFindResource("UnloadAnimation") as System.Windows.Media.Animation.Storyboard;
            // Close waits for Completed so the shrink animation is seen before the window goes
            // away.
            storyboard.Completed += new EventHandler(animation_Completed);
            storyboard.Begin(this);
        }
        #endregion OKBtn_Click
        #endregion "Event"

        #region animation_Completed
        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion animation_Completed

        #region TitlePanel_MouseDown
        /// <summary>
        /// With WindowStyle None there is no title bar, so this panel lets the user drag the
        /// window; DragMove throws if the left button is no longer down, and that exception is
        /// logged rather than raised.
        /// </summary>
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AboutMessageDialog_MouseDown");
            }
        }
        #endregion TitlePanel_MouseDown

        #region LicenseKey Folder.
        private void LncButton_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string targetFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sharp\\Sharpdesk\\License");
                if (Directory.Exists(targetFolder))
                {
                    // Starting a process on a folder path opens it in the shell's file browser;
                    // when the folder is missing nothing opens, and the event helper below then
                    // sends no event.
                    Process.Start(targetFolder);
                }
                GAUpdateNumberOfLicense(targetFolder);

                // Clearing the focused element in the button's focus scope and focusing the window
                // takes focus off the License button once the folder has opened.
                var scope = FocusManager.GetFocusScope(LncButton);
                FocusManager.SetFocusedElement(scope, null);
                this.Focus();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LncButton_Clicked");
            }
        }
        #endregion

        #region CopyLicense
        /// <summary>
        /// An existing target is pruned first, then top-level source files are copied only when
        /// missing or when their last-write times differ in either direction, overwriting the
        /// target copy. Subfolders of the source are never copied. Any exception is logged and
        /// stops the sync at that point.
        /// </summary>
        public static void CopyLicense()
        {
            try
            {
                string path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string sourcePath = System.IO.Path.Combine(path, "License");
                string targetPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sharp\\Sharpdesk\\License");
                if (!Directory.Exists(targetPath))
                {
                    //Create folder.
                    Directory.CreateDirectory(targetPath);
                }
                else
                {
                    // If the source folder is missing, no target file or folder has a counterpart,
                    // so all of them are deleted.
                    CompareAndDelete(sourcePath, targetPath);
                }

                // Copy a folder
                DirectoryInfo directory = new DirectoryInfo(sourcePath);
                if (directory.Exists)
                {
                    FileInfo[] files = directory.GetFiles();
                    // Get Files Name.
                    foreach (FileInfo fi in files)
                    {
                        string targetFi = System.IO.Path.Combine(targetPath, fi.Name);
                        // Example: a target file newer than its source still differs in time, so
                        // it is replaced by the source copy.
                        if (!File.Exists(targetFi) || DateTime.Compare(File.GetLastWriteTime(targetFi), File.GetLastWriteTime(fi.FullName)) != 0)
                            fi.CopyTo(targetFi, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CopyLicense");
            }
        }

        /// <summary>
        /// Delete the file which is not exist in the source directory.
        /// </summary>
        /// <param name="sourceDir">License file which is includes in Install package.</param>
        /// <param name="targetDir">License file which is include in local folder .</param>
        private static void CompareAndDelete(String sourceDir, String targetDir)
        {
            try
            {
                //To obtain all files in the directory.
                String[] destFiles = Directory.GetFiles(targetDir, "*.*", SearchOption.AllDirectories);

                //comparison file，delete target folder file not exist in the source folder. 
                foreach (String file in destFiles)
                {
                    // The source counterpart is found by replacing the target folder text in the
                    // full path, so a file in a subfolder of the target maps to the same subfolder
                    // under the install's License folder; Replace is ordinal and case-sensitive.
                    if (!File.Exists(file.Replace(targetDir, sourceDir)))
                        File.Delete(file);
                }

                //To obtain all folders in the directory.
                String[] destDirs = Directory.GetDirectories(targetDir, "*", SearchOption.AllDirectories);

                //comparison file，delete target folder file not exist in the source folder. 
                foreach (String dir in destDirs)
                {
                    // Folders are handled after files and are deleted recursively with their
                    // contents.
                    if (!Directory.Exists(dir.Replace(targetDir, sourceDir)))
                        Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CompareAndDelete");
            }
        }
        #endregion CopyLicense


        #region GA Event
        private void GAUpdateAboutApplication(string BuildInfo)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                {"app_version",BuildInfo }
            };
            // The event name is the enum member's name, sent with the version string as
            // app_version.
            GAEventsLog.GALogger.GAWriteLog(AnalyticsLogger.NSTGAEvent.UpdateAboutNSTApplication.ToString(), parameters);
        }

        private void GAUpdateNumberOfLicense(string targetPath)
        {
            if (Directory.Exists(targetPath))
            {
                // Only files directly in the folder are counted, and no event is sent when the
                // folder does not exist.
                int FileCount = Directory.GetFiles(targetPath, "*", SearchOption.TopDirectoryOnly).Length;
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"number_file_count_in_License_folder",FileCount.ToString() }
                };
                GAEventsLog.GALogger.GAWriteLog(AnalyticsLogger.NSTGAEvent.NumbersOfLicenseFile.ToString(), parameters);
            }
        }
        #endregion
    }
}
