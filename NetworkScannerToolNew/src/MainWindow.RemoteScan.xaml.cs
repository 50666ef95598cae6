namespace NetworkScannerToolNew
{
    #region NameSpace
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using NetworkScannerToolNew.Model;
    using NetworkScannerToolNew.RemoteScan;
    using SerializeManager;
    using global::RemoteScan.ScanSettings;
    #endregion

    /// <summary>
    /// Remote scan members of MainWindow that the remote-scan dialogs and the other pieces call.
    /// </summary>
    public partial class MainWindow : Window
    {
        private ObservableCollection<ImageDetails> _imageThumbs = new ObservableCollection<ImageDetails>();
        private string ScanFilePassword = string.Empty;

        /// <summary>
        /// Keeps the scan settings in RemoteScanSettings.xml: all of them after a scan, only the
        /// registered custom sizes when customSizeOnly.
        /// </summary>
        public void SaveScanSettingsToXmlFile(bool customSizeOnly)
        {
            try
            {
                RemoteScanSession session = RemoteScanSession.GetInstance();
                if (customSizeOnly)
                {
                    RemoteScanSession saved = XmlHelper.DeserializeFromFile(App.RemoteScanSettingsXML, typeof(RemoteScanSession)) as RemoteScanSession ?? new RemoteScanSession();
                    saved.CustomSizeItemsList = session.CustomSizeItemsList;
                    session = saved;
                }
                XmlHelper.SerializeToFile(session, App.RemoteScanSettingsXML);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SaveScanSettingsToXmlFile");
            }
        }

        /// <summary>
        /// Whether the scanner's OSA service is reached by HTTPS, and its port, from the scanner's record.
        /// </summary>
        public async Task<Tuple<bool, int>> GetOSAportStatus(string ip)
        {
            return await Task.Run(() =>
            {
                Scanner scanner = App.RemoteScanSelected;
                try
                {
                    NSTData data = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                    scanner = data?.ScannerData.Items.FirstOrDefault(s => s.IPAddress == ip) ?? scanner;
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "GetOSAportStatus");
                }
                bool https = "true".Equals(scanner.HttpsStatus, StringComparison.OrdinalIgnoreCase);
                int port;
                if (!int.TryParse(https ? scanner.OsaHttpsPort : scanner.OsaHttpPort, out port))
                {
                    port = https ? 10443 : 10080;
                }
                return Tuple.Create(https, port);
            });
        }

        /// <summary>
        /// After the scan confirmation: on Scan the scanner sends the pages to scanImpl, whose
        /// ReceiveCompleted ends the scan; otherwise the receiver stops and the scan controls come back.
        /// </summary>
        public void ScanConfirmCtrl_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ScanConfirmCtrl.IsScanClicked && DoSetDeviceContextMain())
                {
                    _isRemoteScanExecuted = true;
                    IsRemoteScanMFP = true;
                    EnableRemoteScanOptions(false);
                    UCScanChoose.IsEnabled = ExecuteScanButton.IsEnabled = false;
                    UCScanChoose.Opacity = ExecuteScanButton.Opacity = 0.5;
                    BeginAnimation();
                    return;
                }
                if (App.RemoteScanInstance != null)
                {
                    App.RemoteScanInstance.SetDeviceContextFalseForce();
                    App.RemoteScanInstance.ReleaseUiSessionId();
                }
                if (scanImpl != null)
                {
                    scanImpl.StopFtpServer();
                }
                UCScanChoose.IsEnabled = ExecuteScanButton.IsEnabled = true;
                UCScanChoose.Opacity = ExecuteScanButton.Opacity = 1;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ScanConfirmCtrl_Closed");
            }
        }

        /// <summary>
        /// The first element of type T named name below parent in the visual tree, or null.
        /// </summary>
        public T FindElementByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T element = child as T;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                element = FindElementByName<T>(child, name);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Where Save puts the received files: the folder of the default profile's flow, else the default inbox.
        /// </summary>
        private string GetRemoteScanDestinationFromNSTDataXML()
        {
            try
            {
                NSTData data = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                Profile profile = data?.Profiles.Items.FirstOrDefault(p => p.DefaultProfile);
                Flow flow = profile == null ? null : data.Flows.Items.FirstOrDefault(f => f.ID == profile.Flow);
                if (flow != null && flow.MoveToFolder.Enabled && !string.IsNullOrEmpty(flow.MoveToFolder.TargetPath))
                {
                    return flow.MoveToFolder.TargetPath;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetRemoteScanDestinationFromNSTDataXML");
            }
            return App.GetDefaultPath();
        }

        /// <summary>
        /// When a remote scan ends (IsRemoteScanMFP turns false): lists the received files for preview
        /// and Save / Save As, or, with none, gives the scan controls back.
        /// </summary>
        private void ShowRemoteScanResult()
        {
            EndAnimation();
            ResetScanFileList();
            foreach (string file in App.ReceivedFiles)
            {
                UCScanFile item = new UCScanFile(file);
                item.MouseDoubleClick += UcScanCtrl_MouseDoubleClick;
                ScanFileCtrl.Children.Add(item);
            }
            bool received = App.ReceivedFiles.Count > 0;
            ScanFileCtrl.Visibility = Visibility.Visible;
            RemoteScanCtrl.Visibility = Visibility.Collapsed;
            RSSaveOptionsPanel.Visibility = received ? Visibility.Visible : Visibility.Collapsed;
            ExecuteScanButton.Visibility = received ? Visibility.Collapsed : Visibility.Visible;
            ExecuteScanButton.IsEnabled = true;
            ExecuteScanButton.Opacity = 1;
            UCScanChoose.IsEnabled = !received;
            UCScanChoose.Opacity = received ? 0.5 : 1;
            EnableRemoteScanOptions(!received);
        }

        /// <summary>
        /// Empties the received-file list, its title and the page thumbnails (App.ReceivedFiles stays).
        /// </summary>
        private void ResetScanFileList()
        {
            ScanFileCtrl.Children.Clear();
            ScanFileTitlePanel.Visibility = Visibility.Collapsed;
            _imageThumbs.Clear();
        }
    }
}
