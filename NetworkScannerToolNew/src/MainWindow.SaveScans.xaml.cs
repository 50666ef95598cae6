/*
 * Finishes a remote scan once its files are in App.ReceivedFiles. Save moves each file, keeping
 * its name, into the folder given by GetRemoteScanDestinationFromNSTDataXML. Save As moves the
 * files to a name picked in a save dialog. Both then clear _isRemoteScanExecuted, put the scan
 * panel back to its start state and offer to open the folder. The file also swaps hover icons on
 * the save menu, sizes the last column of the profile and scanner list views, clears the wizard
 * status in the NST config XML, and swallows some Alt key combinations.
 */
namespace NetworkScannerToolNew {
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Input;
    using System.Diagnostics;
    using NetworkScannerToolNew.Localization;
    using NetworkScannerToolNew.Model;
    using SerializeManager;

    public partial class MainWindow {

        /// <summary>
        /// Save As handler. The dialog filter follows the first received file's extension. On OK, a
        /// single file is moved to exactly the chosen name. With several files, each gets the
        /// chosen base name plus "_" as a prefix: choosing C:\Out\Job.pdf for scan1.pdf and
        /// scan2.pdf gives C:\Out\Job_scan1.pdf and C:\Out\Job_scan2.pdf. With App.ReceivedFiles
        /// empty, the [0] index throws and the outer catch only logs it.
        /// </summary>
        private void RemoteScan_JobSaveTo(object sender, RoutedEventArgs e) {
            try {
                string destinationPath;
                string fileName = string.Empty;
                string saveAsPath;
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog {
                    OverwritePrompt = true,
                    CheckPathExists = true,
                    FileName = string.Empty
                };
                // The extension is lowercased only for the switch, while DefaultExt keeps the
                // original case. Extensions not listed leave Filter unset.
                var ext = System.IO.Path.GetExtension(App.ReceivedFiles[0]).ToLower();
                saveFileDialog.DefaultExt = System.IO.Path.GetExtension(App.ReceivedFiles[0]);
                switch (ext) {
                    case ".jpeg":
                    case ".jpg":
                        saveFileDialog.Filter = Localization.Resources.IDSSaveAs_JPEGFILES;
                        break;
                    case ".tiff":
                    case ".tif":
                        saveFileDialog.Filter = Localization.Resources.IDSSaveAs_TIFFFILES;
                        break;
                    case ".pdf":
                        saveFileDialog.Filter = Localization.Resources.OCR_FORMAT_PDF1 + "|*.pdf";
                        break;
                    //DR-2015-07-139 - Added support docx format
                    case ".docx":
                        saveFileDialog.Filter = "DOCX (*.docx)|*.docx";
                        break;
                    //DR-2016-17-0671 - Added support pptx format start
                    case ".pptx":
                        saveFileDialog.Filter = "PPTX (*.pptx)|*.pptx";
                        break;
                    //DR-2016-17-0671 - Added support pptx format end
                    //DR-2016-17-0671 - Added support xlsx format start
                    case ".xlsx":
                        saveFileDialog.Filter = "XLSX (*.xlsx)|*.xlsx";
                        break;
                        //DR-2016-17-0671 - Added support xlsx format end
                }

                // ShowDialog returns a nullable bool, and only an explicit true goes on. Cancel
                // leaves the files, App.ReceivedFiles and the UI untouched.
                var jobValue = saveFileDialog.ShowDialog();
                // After a cancel this is empty, but it is only used inside the OK branch.
                var tempFileName = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName);

                //DR-13953
                if (jobValue == true) {
                    destinationPath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                    for (int i = 0; i < App.ReceivedFiles.Count; i++) {
                        try {
                            // A received file that no longer exists on disk is skipped without
                            // notice.
                            if (System.IO.File.Exists(App.ReceivedFiles[i])) {
                                if (App.ReceivedFiles.Count == 1) {
                                    saveAsPath = saveFileDialog.FileName;
                                    fileName = System.IO.Path.GetFileName(saveFileDialog.FileName);
                                } else {
                                    saveAsPath = System.IO.Path.Combine(destinationPath, tempFileName + "_" + System.IO.Path.GetFileName(App.ReceivedFiles[i]));
                                    // fileName is what the Open Folder step later selects in
                                    // Explorer. With several files it is built from the first
                                    // received file, so that file is the one highlighted.
                                    fileName = tempFileName + "_" + System.IO.Path.GetFileName(App.ReceivedFiles[0]);
                                }
                                // File.Move throws when the target exists, so the target is
                                // deleted first. OverwritePrompt only confirmed the chosen name,
                                // not the prefixed names built for several files.
                                if (System.IO.File.Exists(saveAsPath))
                                    System.IO.File.Delete(saveAsPath);

                                System.IO.File.Move(App.ReceivedFiles[i], saveAsPath);
                            }

                        } catch (Exception saveFile) {
                            LogUtility.Logger.WriteLog(saveFile.Message, "Exception while moving files-RemoteScan_JobSaveTo()");
                            // The rethrow stops the loop, and files after this one stay where they
                            // were. The outer catch then logs again, and the panel reset below and
                            // the clearing of App.ReceivedFiles are skipped.
                            throw;
                        }
                    }
                    // From here the panel goes back to its pre-scan look: thumbnails hidden, save
                    // options hidden, scan button and "no image" preview shown, scan controls
                    // enabled. RemoteScan_JobSave repeats the same steps, so a change to one
                    // should go to both.
                    _isRemoteScanExecuted = false;
                    ResetScanFileList();
                    //NST_BUG_FIX_START
                    FileThumbnailArea.Visibility = System.Windows.Visibility.Collapsed;
                    RSSaveOptionsPanel.Visibility = System.Windows.Visibility.Collapsed;
                    ExecuteScanButton.Visibility = System.Windows.Visibility.Visible;
                    ExecuteScanImage.Source = (System.Windows.Media.ImageSource)this.FindResource("StartScanIcon");
                    ExecuteScanImage.ToolTip = Localization.Resources.DisplayScan;
                    ImagePreview.Width = ImagePreview.Height = 80;
                    ImagePreviewPanel.Margin = new System.Windows.Thickness(-150, 0, 0, 0);
                    ImagePreview.Source = (System.Windows.Media.ImageSource)this.FindResource("NoImageIcon");
                    ImagePreview.Visibility = System.Windows.Visibility.Visible;
                    NoImageText.Visibility = System.Windows.Visibility.Visible;
                    NoImageText.Text = Localization.Resources.DisplayNoImage;
                    UCScanChoose.IsEnabled = true;
                    UCScanChoose.Opacity = 1;
                    EnableRemoteScanOptions(true);
                    //NST_BUG_FIX_END
                    MessageWindowResult result = MessageWindow.Show(Localization.Resources.ImageSavedSuccessText, Localization.Resources.DisplayNST,
                                                     MessageWindowButton.OpenFolderOK, MessageWindowImage.Information);
                    // The No result is the one this code treats as a request to open the
                    // destination folder; any other result just closes the message.
                    if (result == MessageWindowResult.No) {
                        string fullFilePath = System.IO.Path.Combine(destinationPath, fileName);
                        // If the saved file is not at the expected path, the shell opens its
                        // folder. Otherwise Explorer is started with /select, so the file is
                        // highlighted.
                        if (!System.IO.File.Exists(fullFilePath)) {
                            ProcessStartInfo info = new ProcessStartInfo(System.IO.Path.GetDirectoryName(fullFilePath));
                            //PR_8052 - Pop up not displayed to select the image viewer on clicking OpenFolder button if there is any issue in opening folder. Fix is done to pop up the selection of default image viewer
                            info.UseShellExecute = true;
                            info.Verb = "Open";
                            Process.Start(info);
                        } else {
                            Process.Start("explorer.exe", string.Format("/select,\"{0}\"", fullFilePath));
                        }
                    }
                    //DR-13565
                    App.ReceivedFiles.Clear();
                }
            } catch (Exception exception) {
                // Any failure above, including a rethrown move error, ends here and is only
                // logged; no message is shown to the user.
                LogUtility.Logger.WriteLog(exception.Message, "RemoteScan_JobSaveTo()");
            }
        }

        /// <summary>
        /// Opens the save-options image's context menu above that image on a left click. Setting
        /// PlacementTarget anchors the menu to the image. A sender that isn't an Image with a
        /// ContextMenu causes an exception, which is logged.
        /// </summary>
        private void SaveOptionsPanel_PrvwMouseLeftBtn(object sender, MouseButtonEventArgs e) {
            try {
                (sender as System.Windows.Controls.Image).ContextMenu.IsEnabled = true;
                (sender as System.Windows.Controls.Image).ContextMenu.PlacementTarget = (sender as System.Windows.Controls.Image);
                (sender as System.Windows.Controls.Image).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                (sender as System.Windows.Controls.Image).ContextMenu.IsOpen = true;

            } catch (Exception exception) {
                LogUtility.Logger.WriteLog(exception.Message, "SaveOptionsPanel_PrvwMouseLeftBtn");
            }
        }

        /// <summary>
        /// Save handler. Every file moves, keeping its name, into the default profile flow's folder
        /// or the default path, and a missing folder is created first. Unlike Save As, nothing is
        /// overwritten: if a file of the same name exists, File.Move throws, the rethrow reaches
        /// the outer catch, and the UI reset is skipped. App.ReceivedFiles is not cleared here, and
        /// the Open Folder step below reads its first entry.
        /// </summary>
        private void RemoteScan_JobSave(object sender, MouseButtonEventArgs e) {
            try {
                for (int i = 0; i < App.ReceivedFiles.Count; i++) {
                    try {
                        if (System.IO.File.Exists(App.ReceivedFiles[i])) {
                            // The destination is read again from the NST data XML for each file.
                            // It falls back to App.GetDefaultPath() when no enabled flow folder is
                            // found.
                            string destinationPath = GetRemoteScanDestinationFromNSTDataXML();

                            if (!string.IsNullOrEmpty(destinationPath) && !System.IO.Directory.Exists(destinationPath)) {
                                System.IO.Directory.CreateDirectory(destinationPath);
                            }

                            string fullFilePath = System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(App.ReceivedFiles[i]));
                            //PR_8140 - Clear the scan list as we are moving hot folder files to the destination path
                            ResetScanFileList();
                            System.IO.File.Move(App.ReceivedFiles[i], fullFilePath);
                            _isRemoteScanExecuted = false;
                        }
                    } catch (Exception move) {

                        // The log entry is tagged ExecuteScan_Click, not this method's name, so
                        // search the log under that tag.
                        LogUtility.Logger.WriteLog(move.Message, "ExecuteScan_Click");
                        throw;
                    }
                }
                // Blocks the UI thread for 200 ms after the moves, before the panel is reset.
                System.Threading.Thread.Sleep(200);
                //NST_BUG_FIX_START
                FileThumbnailArea.Visibility = System.Windows.Visibility.Collapsed;
                _imageThumbs.Clear();
                RSSaveOptionsPanel.Visibility = System.Windows.Visibility.Collapsed;
                ExecuteScanButton.Visibility = System.Windows.Visibility.Visible;
                ExecuteScanImage.Source = (System.Windows.Media.ImageSource)this.FindResource("StartScanIcon");
                ExecuteScanImage.ToolTip = Localization.Resources.DisplayScan;
                ImagePreview.Width = ImagePreview.Height = 80;
                ImagePreviewPanel.Margin = new System.Windows.Thickness(-150, 0, 0, 0);
                ImagePreview.Source = (System.Windows.Media.ImageSource)this.FindResource("NoImageIcon");
                ImagePreview.Visibility = System.Windows.Visibility.Visible;
                NoImageText.Visibility = System.Windows.Visibility.Visible;
                NoImageText.Text = Localization.Resources.DisplayNoImage;
                UCScanChoose.IsEnabled = true;
                UCScanChoose.Opacity = 1;
                EnableRemoteScanOptions(true);
                //NST_BUG_FIX_END
                MessageWindowResult result = MessageWindow.Show(Localization.Resources.ImageSavedSuccessText, Localization.Resources.DisplayNST,
                                                 MessageWindowButton.OpenFolderOK, MessageWindowImage.Information);
                if (result == MessageWindowResult.No) {
                    // The folder is worked out again in the same way, and the file name comes from
                    // the first received file. With no received files, the index throws and the
                    // outer catch only logs it.
                    string destinationPath = GetRemoteScanDestinationFromNSTDataXML();
                    string fullFilePath = System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(App.ReceivedFiles[0]));
                    if (!System.IO.File.Exists(fullFilePath)) {
                        ProcessStartInfo info = new ProcessStartInfo(System.IO.Path.GetDirectoryName(fullFilePath));
                        //PR_8052 - Pop up not displayed to select the image viewer on clicking OpenFolder button if there is any issue in opening folder. Fix is done to pop up the selection of default image viewer
                        info.UseShellExecute = true;
                        info.Verb = "Open";
                        Process.Start(info);
                    } else {
                        Process.Start("explorer.exe", string.Format("/select,\"{0}\"", fullFilePath));
                    }
                }
            } catch (Exception exception) {
                LogUtility.Logger.WriteLog(exception.Message, "RemoteScan_JobSave()");
            }
        }

        /// <summary>
        /// The hover handlers swap each menu image between its normal resource and its Focus
        /// resource. FindResource throws if a key is missing from the resources.
        /// </summary>
        private void SaveAsMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            SaveAsMenuImg.Source = (System.Windows.Media.ImageSource)this.FindResource("ScanSaveToIcon");

        }

        private void SaveAsMenu_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            SaveAsMenuImg.Source = (System.Windows.Media.ImageSource)this.FindResource("ScanSaveToIconFocus");
        }

        private void CancelMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            CancelImg.Source = (System.Windows.Media.ImageSource)this.FindResource("ScanCancelIcon");

        }

        private void CancelMenu_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            CancelImg.Source = (System.Windows.Media.ImageSource)this.FindResource("ScanCancelIconFocus");
        }

        #region CR698

        /// <summary>
        /// Sizes the profile list. When maximized, UpdateColumnsWidth does the work. Otherwise the
        /// widths of every column except the last are taken from the list's width. If the last
        /// column is in auto mode (NaN), it first gets that remainder less 5, and then it goes back
        /// to NaN. For example, a 600 wide list with columns of 200 and 150 gives 245 before the
        /// reset.
        /// </summary>
        private void ProfilesListItemListView_SizeChanged(object sender, SizeChangedEventArgs e) {
            try {
                if (sender != null) {
                    if (this.WindowState == System.Windows.WindowState.Maximized) {
                        UpdateColumnsWidth(sender as System.Windows.Controls.ListView);
                    } else {
                        System.Windows.Controls.ListView lstView = (sender as System.Windows.Controls.ListView);
                        // This assumes View is a GridView with at least one column; otherwise the
                        // exception is caught and logged.
                        int lastColNbr = (lstView.View as System.Windows.Controls.GridView).Columns.Count - 1;
                        if ((lstView.ActualWidth == double.NaN))
                            lstView.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

                        double restOfStuffColumnWidth = lstView.ActualWidth;
                        for (int i = 0; i < (lstView.View as System.Windows.Controls.GridView).Columns.Count; ++i) {
                            if (i != lastColNbr)
                                restOfStuffColumnWidth -= (lstView.View as System.Windows.Controls.GridView).Columns[i].ActualWidth;
                        }
                        //NST_CHANGES_START
                        if (double.IsNaN((lstView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width)) {
                            (lstView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width = Math.Abs(restOfStuffColumnWidth - 5);
                        }

                        (lstView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width = double.NaN;
                        //NST_CHANGES_END
                    }
                }
            } catch (Exception columnSize) {
                LogUtility.Logger.WriteLog(columnSize.Message, "ProfilesListItemListView_SizeChanged");
            }
        }

        private void ScannersListItemListView_Loaded(object sender, RoutedEventArgs e) {
            if (sender != null)
                UpdateScannerColumnsWidth(sender as System.Windows.Controls.ListView);
        }

        private void ScannersListItemListView_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (sender != null)
                UpdateScannerColumnsWidth(sender as System.Windows.Controls.ListView);
        }

        /// <summary>
        /// Called from both Loaded and SizeChanged of the scanner list. When maximized, the last
        /// column fills what is left: a width of 800 with other columns of 300 and 200 leaves 300,
        /// so it gets 295. A negative remainder gives 0.
        /// </summary>
        private void UpdateScannerColumnsWidth(System.Windows.Controls.ListView listView) {
            try {
                int lastColNbr = (listView.View as System.Windows.Controls.GridView).Columns.Count - 1;
                if ((listView.ActualWidth == double.NaN))
                    listView.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                double restOfStuffColumnWidth = listView.ActualWidth;
                if (this.WindowState == System.Windows.WindowState.Maximized) {
                    // An ActualWidth of 0, as before the list has been laid out, skips the resize.
                    if (restOfStuffColumnWidth != 0) {
                        for (int i = 0; i < (listView.View as System.Windows.Controls.GridView).Columns.Count; ++i) {
                            if (i != lastColNbr)
                                restOfStuffColumnWidth -= (listView.View as System.Windows.Controls.GridView).Columns[i].ActualWidth;
                        }

                        (listView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width = (restOfStuffColumnWidth >= 0) ? restOfStuffColumnWidth - 5 : 0;
                    }
                } else {
                    // When not maximized it does the same as the profile list: it sets the
                    // remainder less 5 on an auto-width last column, then sets the column back to
                    // NaN.
                    if (restOfStuffColumnWidth != 0) {
                        for (int i = 0; i < (listView.View as System.Windows.Controls.GridView).Columns.Count; ++i) {
                            if (i != lastColNbr)
                                restOfStuffColumnWidth -= (listView.View as System.Windows.Controls.GridView).Columns[i].ActualWidth;
                        }

                        if (double.IsNaN((listView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width)) {
                            (listView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width = Math.Abs(restOfStuffColumnWidth - 5);
                        }
                        (listView.View as System.Windows.Controls.GridView).Columns[lastColNbr].Width = double.NaN;
                    }
                }
            } catch (Exception columnSize) {
                // The log tag reads UpdateColumnsWidth(), not this method's name.
                LogUtility.Logger.WriteLog(columnSize.Message, "UpdateColumnsWidth()");
            }
        }

        /// <summary>
        /// Clears the wizard cancelled or not launched status for the current user
        /// </summary>
        private void UpdateWizardCancelledOrNotLaunchedStatus() {
            // The config is read with the IP sync object. Each user whose Prefix matches the
            // Windows identity name, ignoring case, gets both flags cleared and the file written
            // back. This only happens if the shared wizard flag or that user's DisplayAgain is
            // still set. A missing or unreadable config does nothing.
            try {
                string windowsPrefix = App.WindowsIdentityName;
                var result = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;

                if (result != null) {
                    var users = result.nstConfig.users;
                    foreach (ConfigUser user in users.Items) {
                        if (user.Prefix.Equals(windowsPrefix, StringComparison.OrdinalIgnoreCase)) {
                            if (result.nstConfig.WizardCancelledOrNotLaunched || user.DisplayAgain) {
                                user.DisplayAgain = false;
                                result.nstConfig.WizardCancelledOrNotLaunched = false;
                                XmlHelper.SerializeToFileWithIPSyncObj(result, App.NstConfigXML);
                            }
                        }
                    }
                }
            } catch (Exception exe) {
                LogUtility.Logger.WriteLog(exe.Message, "UpdateWizardCancelledOrNotLaunchedStatus in mainwindow.cs");
            }
        }
        #endregion

        /// <summary>
        /// Marks the key as handled when the modifiers are exactly Alt, Ctrl+Alt or Shift+Alt, so
        /// controls in the window never get it. The checks need an exact match, so Ctrl+Shift+Alt
        /// still gets through.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            //DR-16367 -  User is  able to open file location using ( Ctrl + Alt + Pht Sc ) and ( Shft + Alt + Pht Sc). Fix start
            if ((Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt))
                || (Keyboard.Modifiers == (ModifierKeys.Shift | ModifierKeys.Alt))
                || (Keyboard.Modifiers == ModifierKeys.Alt)) {
                e.Handled = true;
            }
            //DR-16367 - Fix End
        }
    }
}
