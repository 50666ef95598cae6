/*
 * Code-behind for the main window's scan preview and remote scan handling. A double-clicked scan
 * file's path is matched in App.ReceivedFiles, its title details are filled in, and
 * LoadImagetoPreview shows it: office, PDF, XPS and TIFF files are converted to PNG pages first,
 * and other files are loaded directly through LoadScannedImage. When a conversion yields several
 * pages, thumbnails go into _imageThumbs, and selecting one reloads the main preview. Status codes
 * reported by the device are turned into message windows, including a paper-jam dialog whose OK
 * button is enabled by a later code and whose closing resumes or cancels the job. Other helpers
 * validate the chosen original size against the detected paper, test the FTP port, and build
 * profile names, initials and date strings from configuration files.
 */
namespace NetworkScannerToolNew
{
    #region NameSpace
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using NetworkScannerToolNew.Localization;
    using NetworkScannerToolNew.Model;
    using NetworkScannerToolNew.RemoteScan;
    using SerializeManager;
    using ProfileOperations;
    using global::RemoteScan.ScanSettings;
    using Microsoft.Win32;
    using RemoteScan;
    #endregion

    /// <summary>
    /// Interaction for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Methods

        /// <summary>
        /// The busy animation wraps the whole load, so it stays visible until the preview and
        /// thumbnails are ready or the failure placeholder is shown.
        /// </summary>
        private async void UcScanCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            BeginAnimation();
            UCScanFile Ctrl = (UCScanFile)sender;
            // The control's Tag holds the file path, so this lookup returns that same path only
            // when it is still among the received files; its index is then passed to
            // LoadImagetoPreview.
            string result = App.ReceivedFiles.FirstOrDefault(item => item == Convert.ToString(Ctrl.Tag));
            int iFileIndex = App.ReceivedFiles.IndexOf(result);
            AssignScanFileTitle(Ctrl, result);
            await LoadImagetoPreview(iFileIndex);
            EndAnimation();
        }

        /// <summary>
        /// Fills the title strip above the preview with the file's creation time, rounded-up size
        /// and trimmed name. The file must exist, because FileInfo.Length throws for a missing
        /// file.
        /// </summary>
        private void AssignScanFileTitle(UCScanFile Ctrl, string path)
        {
            ScanFileTitlePanel.Visibility = Visibility.Visible;
            DateTime dt = File.GetCreationTime(path);
            // Joins the current culture's short date and short time patterns, so the timestamp
            // follows the user's locale instead of a fixed layout.
            TxtScanfileDateTime.Text = dt.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            FileInfo fileInfo = new FileInfo(path);
            // The size is rounded up to whole kilobytes. For example, a 1500-byte file gives 1500
            // / 1024 = 1.46, which becomes "2 KB", and any non-empty file shows at least "1 KB".
            TxtScanfileSize.Text = Convert.ToString(Math.Ceiling((double)fileInfo.Length / 1024)) + " KB";
            TxtScanfileName.ToolTip = Path.GetFileName(path);
            // The tooltip keeps the full name, while the visible text is passed through
            // TrimGivenFileName with a limit of 200.
            TxtScanfileName.Text = Ctrl.TrimGivenFileName(Path.GetFileName(path), 200);
        }

        /// <summary>
        /// Shows the received file at the given index in the main preview, and shows page
        /// thumbnails when a converted document has more than one page. Every path that returns
        /// yields true; a missing file leaves the current view unchanged, and an index outside the
        /// list throws.
        /// </summary>
        private async Task<bool> LoadImagetoPreview(int iFileCount)
        {
            if (File.Exists(App.ReceivedFiles[iFileCount]))
            {
                // The file list and thumbnail strip are hidden and the old thumbnails cleared
                // before loading, so pages from a previously viewed document never mix with the
                // new ones.
                ScanFileCtrl.Visibility = Visibility.Hidden;
                RemoteScanCtrl.Visibility = Visibility.Visible;
                FileThumbnailArea.Visibility = Visibility.Hidden;
                _imageThumbs.Clear();

                ImagePreview.Source = null;
                // The short delay yields to the dispatcher, so the cleared preview and the hidden
                // panels are rendered before the slower conversion starts.
                await Task.Delay(5);

                // Path.Combine returns the second argument unchanged when it is already rooted, so
                // absolute received paths pass through and relative ones resolve against the
                // working directory.
                string sSourceFilePath = Path.Combine(Environment.CurrentDirectory, App.ReceivedFiles[iFileCount]);
                // The extension is lower-cased, so the list below matches regardless of case; a
                // file with no extension skips conversion and is loaded directly as an image.
                string sSourceExtn = Path.GetExtension(sSourceFilePath).ToLower();
                int fileCount = 0, iTotalPages = 1;
                if (!string.IsNullOrEmpty(sSourceExtn))
                {
                    if ((sSourceExtn == ".pptx") || (sSourceExtn == ".ppt") || (sSourceExtn == ".docx") || (sSourceExtn == ".doc")
                    || (sSourceExtn == ".xls") || (sSourceExtn == ".xlsx") || (sSourceExtn == ".pdf") || (sSourceExtn == ".xps") || (sSourceExtn == ".tif") || (sSourceExtn == ".tiff"))
                    {
                        ImageConverterLib.Converter converter = new ImageConverterLib.Converter();
                        string outputDirResult = string.Empty;
                        // Convert2PNG receives an empty output directory and hands back the
                        // directory it actually used as Item2. Item1 reports success, and
                        // ScanFilePassword is passed for protected documents.
                        var CPResult = await converter.Convert2PNG(sSourceFilePath, outputDirResult, false, ScanFilePassword);
                        var result = CPResult.Item1;
                        outputDirResult = CPResult.Item2;
                        string sPreviewImgPath;
                        if (result == true)
                        {
                            // The path of the first converted page is taken from
                            // SourcePath2ImagePath, not from the output directory listing, and it
                            // becomes the initial preview image.
                            var FirstDest = await ImageConverterLib.Converter.SourcePath2ImagePath(sSourceFilePath);
                            sPreviewImgPath = FirstDest;
                            // The page count is the number of files under the output directory,
                            // subfolders included, so each converted page is expected to be one
                            // file there.
                            iTotalPages = Directory.GetFiles(outputDirResult, "*.*", SearchOption.AllDirectories).Length;
                            ImagePreview.Source = LoadScannedImage(sPreviewImgPath);
                        }
                        else
                        {
                            // When conversion fails, a small 80-pixel placeholder icon and a
                            // "preview not available" text are shown instead. The negative left
                            // margin shifts the panel, and UpdateImagePreviewLayout leaves this
                            // layout alone while the text is visible.
                            ImagePreview.Width = ImagePreview.Height = 80;
                            ImagePreviewPanel.Margin = new Thickness(-150, 0, 0, 0);
                            ImagePreview.Visibility = Visibility.Visible;
                            NoImageText.Visibility = Visibility.Visible;
                            ImagePreview.Source = (ImageSource)this.FindResource("NoImageIcon");
                            NoImageText.Text = NetworkScannerToolNew.Localization.Resources.PreviewNotAvailableText;
                            return true;
                        }

                        // Thumbnails are built only for multi-page results; a single converted
                        // page keeps just the main preview set above.
                        if (iTotalPages > 1)
                        {
                            ImagePreviewPanel.Margin = new Thickness(0);
                            FileThumbnailArea.Visibility = Visibility.Visible;
                            // This listing is not recursive, unlike the page count, so the
                            // thumbnails cover only files directly in the output directory, in the
                            // order GetFiles returns them.
                            string[] filePaths = Directory.GetFiles(outputDirResult, "*.*");
                            int tempPagenumber = 1;
                            foreach (string item in filePaths)
                            {
                                FileInfo finfo = new FileInfo(item);
                                BitmapImage bmpImage = new BitmapImage();
                                bmpImage = LoadScannedImage(item);
                                var imageDetails = new ImageDetails()
                                {
                                    ThumbnailImage = bmpImage,
                                    Path = item,
                                    FileName = Path.GetFileName(item),
                                    Extension = Path.GetExtension(item),
                                    CreatedDate = File.GetCreationTime(item),
                                    PageCount = Directory.GetFiles(outputDirResult, "*.*", SearchOption.AllDirectories).Length,
                                    PageNumber = NetworkScannerToolNew.Localization.Resources.PageText + " " + tempPagenumber.ToString()
                                };
                                // Portrait pages get 90×110 thumbnails and landscape or square
                                // pages get 110×90. For example, a 1280-high, 905-wide page is
                                // portrait and gets the 90×110 size.
                                if (bmpImage.Height > bmpImage.Width)
                                {
                                    imageDetails.ImageHeight = 110;
                                    imageDetails.ImageWidth = 90;
                                }
                                else
                                {
                                    imageDetails.ImageHeight = 90;
                                    imageDetails.ImageWidth = 110;
                                }
                                // fileCount is 0 only on the first iteration, so the first page
                                // becomes the main preview and the busy animation stops while the
                                // remaining thumbnails are still being added.
                                if (fileCount == 0)
                                {
                                    EndAnimation();
                                    ImagePreview.Source = imageDetails.ThumbnailImage;
                                    ImagePreview.Width = FilePreviewArea.ActualHeight;
                                    ImagePreview.Height = FilePreviewArea.ActualHeight;
                                    ImagePreview.Visibility = Visibility.Visible;
                                    fileCount++;
                                }

                                // The full image is replaced by a small rendered copy before it is
                                // added to the list, so the thumbnail strip does not hold
                                // full-size bitmaps.
                                imageDetails.ThumbnailImage = CreateResizedImage(imageDetails.ThumbnailImage, Convert.ToInt32(imageDetails.ImageWidth), Convert.ToInt32(imageDetails.ImageHeight));
                                _imageThumbs.Add(imageDetails);
                                tempPagenumber++;
                                // Yielding after each page lets the list show thumbnails one by
                                // one instead of freezing the window until every page is
                                // processed.
                                await Task.Delay(5);
                                bmpImage.Freeze();

                                ThumbnailList.Focus();
                                // Selecting index 0 raises ImageList_SelectionChanged once the
                                // first thumbnail exists, which reloads the first page into the
                                // preview; later iterations set the same index again.
                                ThumbnailList.SelectedIndex = 0;
                            }
                        }

                        // The preview is sized as a square based on the preview area's current
                        // height, so both dimensions follow that height.
                        ImagePreview.Width = FilePreviewArea.ActualHeight;
                        ImagePreview.Height = FilePreviewArea.ActualHeight;
                        NoImageText.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                    // Extensions outside the conversion list, such as common image formats, are
                    // decoded directly; a file that GDI+ cannot read leaves an empty image,
                    // because LoadScannedImage logs the error instead of throwing.
                    ImagePreview.Source = LoadScannedImage(sSourceFilePath);
                    ImagePreview.Width = FilePreviewArea.ActualHeight;
                    ImagePreview.Height = FilePreviewArea.ActualHeight;
                    NoImageText.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                ImagePreview.Source = LoadScannedImage(sSourceFilePath);
                ImagePreview.Width = FilePreviewArea.ActualHeight;
                ImagePreview.Height = FilePreviewArea.ActualHeight;
                NoImageText.Visibility = Visibility.Hidden;
                }
            }
            return true;
        }

        /// <summary>
        /// Resizes the preview to a square matching the preview area's height and clears the
        /// margin, but only when a real image is shown. The placeholder icon and the no-preview
        /// text keep the fixed 80-pixel size and offset set by LoadImagetoPreview.
        /// </summary>
        private void UpdateImagePreviewLayout()
        {
            if (ImagePreview != null && ImagePreview.Source != (ImageSource)this.FindResource("NoImageIcon")
                && NoImageText.Visibility != Visibility.Visible)
            {
                ImagePreview.Width = FilePreviewArea.ActualHeight;
                ImagePreview.Height = FilePreviewArea.ActualHeight;
                ImagePreviewPanel.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Loads an image file through GDI+, scales its longer side to 1280 pixels, and returns a
        /// frozen WPF bitmap decoded from an in-memory PNG copy. Any failure is logged and an
        /// uninitialised BitmapImage is returned instead of an exception.
        /// </summary>
        private BitmapImage LoadScannedImage(string imagePath)
        {
            BitmapImage bmpImage = new BitmapImage();
            try
            {
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(imagePath))
                {
                    int width = 1280;
                    int newwidth = 0;
                    int newheight = 0;
                    // Aspect ratio is kept with integer arithmetic. A 2000×1000 image becomes
                    // 1280×(1000·1280/2000) = 1280×640, and a 1000×2000 image becomes 640×1280;
                    // smaller images are scaled up the same way.
                    if (img.Width > img.Height)
                    {
                        newwidth = width;
                        newheight = (img.Height * width) / img.Width;
                    }
                    else
                    {
                        newheight = width;
                        newwidth = (img.Width * width) / img.Height;
                    }
                    using (Bitmap resizeimg = new Bitmap(newwidth, newheight))
                    {
                        using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(resizeimg))
                        {
                            graph.DrawImage(img, 0, 0, newwidth, newheight);
                            using (Stream outStream = new MemoryStream())
                            {
                                resizeimg.Save(outStream, System.Drawing.Imaging.ImageFormat.Png);
                                outStream.Position = 0;
                                bmpImage.DecodePixelHeight = newheight;
                                bmpImage.BeginInit();
                                bmpImage.StreamSource = outStream;
                                bmpImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                                // With OnLoad caching the bitmap is fully read during EndInit, so
                                // the memory stream can be disposed right after this block.
                                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                                bmpImage.EndInit();
                                // Freezing makes the bitmap read-only, so it can be shared across
                                // threads and bound without change tracking.
                                bmpImage.Freeze();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadScannedImage");
            }
            return bmpImage;
        }

        #region Remote MFP Scan Native SDK

        /// <summary>
        /// Entry point for device error notifications. It forwards the status code and the
        /// skipped-page count, as text, to ShowMFPScanStatusError and logs anything that throws
        /// there.
        /// </summary>
        public void RemoteScanInstance_MFPErrorNotifier(int ErrorCode, int SkipPageCount)
        {
            try
            {
                this.ShowMFPScanStatusError(ErrorCode, Convert.ToString(SkipPageCount));
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "RemoteScanInstance_MFPErrorNotifier");
            }
        }

        /// <summary>
        /// Maps a device status code to UI actions. Codes -1, 3 and 4 end the remote scan state and
        /// stop the FTP server. Code 1 opens the paper-jam dialog, and code 2 enables that dialog's
        /// OK button, so code 2 depends on code 1 having created messageWindow first. Other codes
        /// are ignored.
        /// </summary>
        private async void ShowMFPScanStatusError(int error, string iSkPgCount = "")
        {
            if (error == -1)
            {
                EndAnimation();
                MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.ScanFailed, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                this.IsRemoteScanMFP = false;
                this.ScanFileresult = false;
                this.scanImpl.StopFtpServer();
            }
            else if (error == 1)
            {
                // The skipped-page count is inserted into the paper-jam message text.
                string message = string.Format(NetworkScannerToolNew.Localization.Resources.MsgPaperJamStatus, iSkPgCount);
                messageWindow = new MessageWindow(message, NetworkScannerToolNew.Localization.Resources.DisplayNST,
                    MessageWindowButton.OKCancel, MessageWindowImage.Information, true, NetworkScannerToolNew.Localization.Resources.DisplayScan,
                    NetworkScannerToolNew.Localization.Resources.DisplayCancel);
                messageWindow.OKBtn.Style = (Style)messageWindow.FindResource("OKButtonStyleNON");
                messageWindow.CancelBtn.Style = (Style)messageWindow.FindResource("CancelButtonStyleNON");
                // OK starts disabled and dimmed, so the user can only cancel until a later code 2
                // makes resuming possible.
                messageWindow.OKBtn.IsEnabled = false;
                messageWindow.OKBtn.Opacity = 0.5;
                messageWindow.CancelBtn.Opacity = 1;
                // The closing handler decides between resuming and cancelling the job based on the
                // button the user pressed.
                messageWindow.Closing += new System.ComponentModel.CancelEventHandler(this.messageWindow_Closing);
                messageWindow.Show();
            }
            else if (error == 2)
            {
                messageWindow.OKBtn.Opacity = 1;
                messageWindow.CancelBtn.Opacity = 1;
                messageWindow.OKBtn.IsEnabled = true;
            }
            else if (error == 3)
            {
                // The cancelled message appears only when no file has been received; if some pages
                // arrived, the state is still reset but no message is shown.
                if (App.ReceivedFiles.Count == 0)
                {
                    EndAnimation();
                    MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgScanCancelled, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                    this.ScanFileresult = false;
                }
                this.IsRemoteScanMFP = false;
                this.scanImpl.StopFtpServer();
            }
            else if (error == 4) //show warning dialog, if scan page is blank
            {
                EndAnimation();
                MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgPagesAreBlank, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                this.IsRemoteScanMFP = false;
                this.ScanFileresult = false;
                this.scanImpl.StopFtpServer();
            }
        }

        /// <summary>
        /// Runs when the paper-jam dialog closes. OK tries to resume the device job, and on failure
        /// forces the device context off, releases the UI session and stops the FTP server. Cancel
        /// cancels the job and records IsPaperJamCancel. Other results do nothing.
        /// </summary>
        private async void messageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            switch (messageWindow.mwResult)
            {
                case MessageWindowResult.OK:
                    bool resumestatus = await App.RemoteScanInstance.DoResumeJob();
                    if (!resumestatus)
                    {
                        this.EndAnimation();
                        App.RemoteScanInstance.SetDeviceContextFalseForce();
                        App.RemoteScanInstance.ReleaseUiSessionId();
                        this.IsRemoteScanMFP = false;
                        this.ScanFileresult = false;
                        this.scanImpl.StopFtpServer();
                    }
                    break;
                case MessageWindowResult.Cancel:
                    await App.RemoteScanInstance.DoCancelJob();
                    this.EndAnimation();
                    this.IsRemoteScanMFP = false;
                    this.IsPaperJamCancel = true;
                    this.ScanFileresult = false;
                    this.scanImpl.StopFtpServer();
                    break;
            }
        }

        #endregion
        #region Remote Scan

        /// <summary>
        /// Tries to bind a TCP socket to the configured remote-scan FTP port on the host IP, and
        /// releases it right away. It returns true when the bind succeeds or when no host IP is
        /// found, and false when anything throws, such as the port already being bound.
        /// </summary>
        public bool CheckScanPortInUse()
        {
            try
            {
                string hostIP = ProfileOperations.GenUtilsInternal.GetValidHostIP();
                int freeport = 0;
                NstConfigEntry app = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                if (app != null)
                {
                    // The port stays 0 when the configuration cannot be read, and binding port 0
                    // lets the system pick any free port, so that case succeeds.
                    freeport = app.nstConfig.RemoteScanFTPPort;
                }
                if (!string.IsNullOrEmpty(hostIP))
                {
                    IPEndPoint ipendpoint = new IPEndPoint(IPAddress.Parse(hostIP), freeport);
                    using (Socket ipsocket = new Socket(ipendpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                    {
                        ipsocket.Bind(ipendpoint);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CheckPortInUse()");
                LogUtility.Logger.WriteLog("returns " + "FALSE", "CheckScanPortInUse()");
                return false;
            }
        }

        /// <summary>
        /// Checks whether the selected original size, duplex mode and the sizes detected on the
        /// glass and in the feeder can be scanned together. It returns true only when they can;
        /// otherwise it shows an explanatory message and returns false. An exception is logged and
        /// also gives false.
        /// </summary>
        public bool DoSetDeviceContextMain()
        {
            try
            {
                LogUtility.Logger.WriteLog("Start of method", "DoSetDeviceContextMain()");
                var remoteScanSession = global::RemoteScan.ScanSettings.RemoteScanSession.GetInstance();
                bool issetDeviceContext = false;
                bool isPaperSize = false;
                int scanPaperWidth = 0;
                int scanPaperHeight = 0;
                int minWidth = remoteScanSession.DetectableMinWidth;
                int minHeight = remoteScanSession.DetectableMinHeight;

                switch (remoteScanSession.OriginalSize)
                {
                    case "CustomSize1":
                    case "CustomSize2":
                    case "CustomSize3":
                    case "CustomSize4":
                    case "CustomSize5":
                        // The custom size is looked up by the same id string stored as the
                        // original size, and its values are taken as millimetres or as inches.
                        var customSize = remoteScanSession.CustomSizeItemsList.First(i => i.Id == remoteScanSession.OriginalSize);
                        if (customSize == null)
                            break;
                        isPaperSize = true;
                        if ("mm.".Equals(customSize.Unit))
                        {
                            scanPaperWidth = Convert.ToInt32(customSize.LandscapeValue);
                            scanPaperHeight = Convert.ToInt32(customSize.PortraitValue);
                        }
                        else
                        {
                            // In inch mode the whole-number value and the fractional part from
                            // GetDoubleValueOfString are added and converted to millimetres. For
                            // example, 8 plus 0.5 gives 8.5 × 25.4 = 215.9, which rounds to 216.
                            CustomSize c = new CustomSize();
                            double width = System.Convert.ToDouble(customSize.LandscapeValue) + c.GetDoubleValueOfString(customSize.LandscapeInchVal);
                            double height = System.Convert.ToDouble(customSize.PortraitValue) + c.GetDoubleValueOfString(customSize.PortraitInchVal);
                            scanPaperWidth = Convert.ToInt32(Math.Round(width * 25.4));
                            scanPaperHeight = Convert.ToInt32(Math.Round(height * 25.4));
                        }
                        break;
                    case "businesscard":
                        isPaperSize = true;
                        scanPaperWidth = 91;
                        scanPaperHeight = 55;
                        break;
                    case "lsize":
                        isPaperSize = true;
                        scanPaperWidth = 89;
                        scanPaperHeight = 127;
                        break;
                    case "2lsize":
                        isPaperSize = true;
                        scanPaperWidth = 178;
                        scanPaperHeight = 127;
                        break;
                    case "card":
                        isPaperSize = true;
                        scanPaperWidth = 86;
                        scanPaperHeight = 54;
                        break;
                    case "japanese_postcard_a6":
                        isPaperSize = true;
                        scanPaperWidth = 100;
                        scanPaperHeight = 148;
                        break;
                    case "business_card":
                        isPaperSize = true;
                        scanPaperWidth = 91;
                        scanPaperHeight = 55;
                        break;
                    case "photo_l":
                        isPaperSize = true;
                        scanPaperWidth = 89;
                        scanPaperHeight = 127;
                        break;
                }

                // Only sizes with fixed dimensions are checked against the smallest size the
                // device can detect; any other original size skips this check and goes to the
                // later branches.
                if (isPaperSize && (scanPaperWidth < minWidth || scanPaperHeight < minHeight))
                {
                    if ("duplex".Equals(remoteScanSession.DuplexMode))
                    {
                        MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgCombinationError, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                    }
                    else if (!"unknown".Equals(remoteScanSession.PlatenDetectSize) && !"unknown".Equals(remoteScanSession.FeederDetectSize))
                    {
                        MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgRemovePaperFromFeeder, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                    }
                    else if ("unknown".Equals(remoteScanSession.PlatenDetectSize) && !"unknown".Equals(remoteScanSession.FeederDetectSize))
                    {
                        MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgCopyFromGlass, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                    }
                    else
                    {
                        issetDeviceContext = true;
                    }
                }
                else if ("long".Equals(remoteScanSession.OriginalSize))
                {
                    // For the "long" original, paper detected on the glass with none in the feeder
                    // is refused; every other combination is accepted.
                    if (!"unknown".Equals(remoteScanSession.PlatenDetectSize) && "unknown".Equals(remoteScanSession.FeederDetectSize))
                    {
                        MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgUseFeeder, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                    }
                    else
                    {
                        issetDeviceContext = true;
                    }
                }
                else
                {
                    // For other sizes, duplex needs the feeder to report a detected size, while
                    // simplex is always accepted.
                    if ("duplex".Equals(remoteScanSession.DuplexMode))
                    {
                        if ("unknown".Equals(remoteScanSession.FeederDetectSize))
                        {
                            MessageWindow.Show(NetworkScannerToolNew.Localization.Resources.MsgUseFeeder, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false);
                        }
                        else
                        {
                            issetDeviceContext = true;
                        }
                    }
                    else
                    {
                        issetDeviceContext = true;
                    }
                }

                LogUtility.Logger.WriteLog("End of method", "DoSetDeviceContextMain()");
                return issetDeviceContext;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoSetDeviceContextMain()");
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Handles the end of file reception. Scan settings are saved on the calling thread, and
        /// the UI state change and the closing of any open message window are queued onto the
        /// application dispatcher.
        /// </summary>
        private void scanImpl_ReceiveCompleted(object sender, EventArgs args)
        {
            this.SaveScanSettingsToXmlFile(false);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.IsRemoteScanMFP = false;
                try
                {
                    // Closing the paper-jam dialog here also raises its Closing handler when that
                    // handler was attached by status code 1.
                    if (this.messageWindow != null)
                        this.messageWindow.Close();
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "scanImpl_ReceiveCompleted");
                }
            }));
        }

        private void scanImpl_ReceiveStarted(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Renders a source image into a new bitmap of exactly width×height at 96 DPI with
        /// high-quality scaling. The image is stretched to fill the rectangle, so callers choose
        /// sizes that roughly match its orientation.
        /// </summary>
        private ImageSource CreateResizedImage(ImageSource source, int width, int height)
        {
            Rect rect = new Rect(0, 0, width, height);
            DrawingGroup drawingGroup = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(drawingGroup, BitmapScalingMode.HighQuality);
            drawingGroup.Children.Add(new ImageDrawing(source, rect));
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                drawingContext.DrawDrawing(drawingGroup);
            RenderTargetBitmap resizedImage = new RenderTargetBitmap((int)rect.Width, (int)rect.Height, 96, 96, PixelFormats.Default);
            resizedImage.Render(drawingVisual);
            return (ImageSource)resizedImage;
        }

        private void ImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, for example while the thumbnails are emptied,
                // SelectedValue is null; the resulting exception is logged and the preview is left
                // unchanged.
                string selectedImagePath = ((ImageDetails)ThumbnailList.SelectedValue).Path.ToString();
                // The full page is reloaded from its file instead of using the stored thumbnail,
                // so the preview keeps full resolution.
                this.ImagePreview.Source = LoadScannedImage(selectedImagePath);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ImageList_SelectionChanged");
            }
        }

        /// <summary>
        /// Enables or disables the seven scan-setting controls together, with full opacity when
        /// enabled and half opacity when disabled.
        /// </summary>
        public void EnableRemoteScanOptions(bool enable)
        {
            if (enable)
            {
                BtnOriginal.IsEnabled = true;
                BtnOriginal.Opacity = 1;

                BtnDuplex.IsEnabled = true;
                BtnDuplex.Opacity = 1;

                BtnFileType.IsEnabled = true;
                BtnFileType.Opacity = 1;

                BtnResolution.IsEnabled = true;
                BtnResolution.Opacity = 1;

                BtnColorMode.IsEnabled = true;
                BtnColorMode.Opacity = 1;

                BtnOtherSettings.IsEnabled = true;
                BtnOtherSettings.Opacity = 1;

                ResetSettings.IsEnabled = true;
                ResetSettings.Opacity = 1;
            }
            else
            {
                BtnOriginal.IsEnabled = false;
                BtnOriginal.Opacity = 0.5;

                BtnDuplex.IsEnabled = false;
                BtnDuplex.Opacity = 0.5;

                BtnFileType.IsEnabled = false;
                BtnFileType.Opacity = 0.5;

                BtnResolution.IsEnabled = false;
                BtnResolution.Opacity = 0.5;

                BtnColorMode.IsEnabled = false;
                BtnColorMode.Opacity = 0.5;

                BtnOtherSettings.IsEnabled = false;
                BtnOtherSettings.Opacity = 0.5;

                ResetSettings.IsEnabled = false;
                ResetSettings.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Returns the desktop application's executable path only when App.IsSharpDeskInstalled
        /// reports it installed with a non-empty location, and an empty string otherwise. The file
        /// name is appended directly, so the location must end with a path separator.
        /// </summary>
        private string ReadSharpDeskInstalledLocation()
        {
            var dtls = App.IsSharpDeskInstalled();
            string installLocation = string.Empty;
            if (!string.IsNullOrEmpty(dtls.Item2) && dtls.Item1)
            {
                installLocation = dtls.Item2 + "Sharpdesk.exe";
            }
            return installLocation;
        }

        /// <summary>
        /// Validate for OCR Product
        /// </summary>
        public bool IsOCRInstalled()
        {
            string SerialNumber = string.Empty;
            bool isInstalled = false;
            object data = null;
            RegistryWrapper mRegAccess = new RegistryWrapper();
            // Only the presence of the SerialNumber value matters: any non-null read counts as
            // installed, and its content is not used.
            data = mRegAccess.Read("SOFTWARE\\FenlaBex\\Sharpdesk\\Preferences\\SdOcr", "SerialNumber", RegistryHive.LocalMachine);
            if (data == null)
                isInstalled = false;
            else
                isInstalled = true;
            return isInstalled;
        }

        /// <summary>
        /// Builds a profile name as prefix, a hyphen and a suffix padded to three digits. The
        /// prefix and suffix come from the user entry matching the Windows identity in the config
        /// file, or from the data file's service entry when the config cannot be read. An empty
        /// suffix or any exception gives an empty name.
        /// </summary>
        private string GetProfileName()
        {
            string pname = string.Empty;
            string sfix = string.Empty;
            string pPrefix = string.Empty;
            //get profile name and front suffix
            NstConfigEntry app = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
            NSTData data = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            string identityName = App.WindowsIdentityName;
            try
            {
                if (app != null)
                {
                    var users = app.nstConfig.users;
                    if (users != null)
                    {
                        for (int i = 0; i < users.Count; i++)
                        {
                            // The loop does not stop at a match, so when several entries match the
                            // identity, the last one wins.
                            if (users[i].Prefix.Equals(identityName, StringComparison.OrdinalIgnoreCase))
                            {
                                pPrefix = users[i].ProfilePrefix;
                                if (string.IsNullOrEmpty(pPrefix))
                                {
                                    pPrefix = users[i].Prefix;
                                    // A domain-qualified prefix keeps only the part after the
                                    // first backslash, so "domain\name" becomes "name".
                                    if (pPrefix.Contains("\\"))
                                    {
                                        pPrefix = pPrefix.Substring(pPrefix.IndexOf("\\") + 1);
                                    }
                                }
                                sfix = users[i].Suffix.ToString();
                            }
                        }
                    }
                }
                else if (data != null)
                {
                    pPrefix = data.Service.Prefix;
                    if (pPrefix.Contains("\\"))
                    {
                        pPrefix = pPrefix.Substring(pPrefix.IndexOf("\\") + 1);
                    }
                    sfix = data.Service.Suffix.ToString();
                }
                // Suffixes are padded to three digits: "7" gives "-007", "12" gives "-012", and
                // "123" or longer is used as is.
                if (sfix.Length == 1)
                {
                    pname = string.Format(pPrefix + "-00" + sfix);
                }
                else if (sfix.Length == 2)
                {
                    pname = string.Format(pPrefix + "-0" + sfix);
                }
                else if (sfix.Length > 2)
                {
                    pname = string.Format(pPrefix + "-" + sfix);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetProfileName");
            }
            return pname;
        }

        /// <summary>
        /// Returns the Initial of the config-file user whose Prefix matches the Windows identity,
        /// the last match winning. It proceeds only when the data file exists, although the value
        /// is read from the config file. Errors are logged and give an empty string.
        /// </summary>
        private string GetProfileInitial()
        {
            string pInitial = string.Empty;
            try
            {
                if (File.Exists(App.NSTDataXML))
                {
                    string identityName = App.WindowsIdentityName;
                    NstConfigEntry app = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                    if (app != null)
                    {
                        var users = app.nstConfig.users;
                        for (int i = 0; i < users.Count; i++)
                        {
                            if (users[i].Prefix.Equals(identityName, StringComparison.OrdinalIgnoreCase))
                            {
                                pInitial = users[i].Initial;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetProfileInitial");
            }
            return pInitial;
        }

        /// <summary>
        /// Resolves the local host name through DNS and returns the host name from that entry,
        /// which can be a fully qualified name. A failed lookup throws, and nothing here catches
        /// it.
        /// </summary>
        private string GetHostNameOfPC()
        {
            string hostnamePC = System.Net.Dns.GetHostName();
            string DomainName = System.Net.Dns.GetHostEntry(hostnamePC).HostName;
            return DomainName;
        }

        /// <summary>
        /// Collects the current culture's short and long date patterns that contain no slash into
        /// dateFormats, then adds today's date formatted with each pattern to alldates. Both lists
        /// are only appended to here, so calling this again adds the same entries a second time.
        /// </summary>
        public void LoadAcquireProperties()
        {
            CultureInfo cu = System.Threading.Thread.CurrentThread.CurrentCulture;
            // 'd' and 'D' are the standard format specifiers whose patterns GetAllDateTimePatterns
            // lists, for short and long dates.
            char[] t = { 'd', 'D' };
            for (int i = 0; i < t.Length; i++)
            {
                foreach (string p in cu.DateTimeFormat.GetAllDateTimePatterns(t[i]))
                {
                    if (!p.ToString().Contains("/"))
                    {
                        dateFormats.Add(p.ToString());
                    }
                }
            }
            for (int j = 0; j < dateFormats.Count; j++)
            {
                alldates.Add(DateTime.Today.ToString(dateFormats[j]).ToString());
            }
        }

        #endregion
    }
}
