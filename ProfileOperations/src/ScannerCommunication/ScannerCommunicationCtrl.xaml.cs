/*
 * Shows a borderless progress window that collects one status row per profile and scanner while
 * profile operations run elsewhere. The constructor restores the last saved position, binds the
 * window to itself and applies a theme read from the configuration file. Callers report each
 * result through UpdateStatusInCommunicationDlg, which turns the raw status code into display text
 * and queues DoUpdateStatus on the dispatcher, so the progress bar and the list change only on the
 * UI thread. The expander grows the window to show that list, and the title panel lets the user
 * drag the window. Closing saves the position to ProfileOperation statics and raises
 * ApplicationCloseEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using SerializeManager;
using System.Windows.Input;

namespace ProfileOperations.ScannerCommunication
{
    /// <summary>
    /// Interaction logic for ScannerCommunicationCtrl.xaml
    /// </summary>
    public partial class ScannerCommunicationCtrl : Window
    {
        /// <summary>
        /// Version segment passed to FileHelper.GetNstAppDataPath when locating NstConfig.xml.
        /// </summary>
        private const string NSTVERSION = "2.0.10";

        public static readonly DependencyProperty OwnerWindowProperty =
            DependencyProperty.Register("OwnerWindow", typeof(Window), typeof(MessageWindow), new PropertyMetadata(null));

        public Window OwnerWindow
        {
            get { return (Window)GetValue(OwnerWindowProperty); }
            set { SetValue(OwnerWindowProperty, value); }
        }

        public event System.EventHandler ApplicationCloseEvent;

        /// <summary>
        /// Backing list for the status rows; StatusList returns this same instance, and
        /// DoUpdateStatus appends to it.
        /// </summary>
        public ObservableCollection<Status> _statusList = new ObservableCollection<Status>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ScannerCommunicationCtrl"/> class.
        /// </summary>
        public ScannerCommunicationCtrl()
        {
            // Runs first so the named elements and resources exist before the later steps touch
            // them.
            InitializeComponent();
            LoadPostionIniti();
            // Binding the window to itself lets the XAML ItemsSource binding on StatusList resolve
            // against this instance.
            this.DataContext = this;
            LoadResources();
            Title = "Scanner Communication";

        }

        /// <summary>
        /// Load required resources.
        /// </summary>
        private void LoadResources()
        {
            try
            {
                // Any exception while reading or converting the file is logged in the catch below,
                // and the window keeps the resources it already has.
                NstConfigEntry ProfileManagerOptionsObj = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;
                if (ProfileManagerOptionsObj != null)
                {
                    // A null or blank ThemeIndex leaves the resources untouched; "3" picks the
                    // black theme, "2" the gray one, and any other value, such as "1" or "x", the
                    // blue one.
                    if (ProfileManagerOptionsObj.ThemeIndex != null && ProfileManagerOptionsObj.ThemeIndex.Trim() != string.Empty)
                    {
                        if (ProfileManagerOptionsObj.ThemeIndex == "3")
                        {
                            System.Uri resourceLocater = new System.Uri("pack://application:,,,/ProfileOperations;component/Themes/BlackTheme.xaml", System.UriKind.Absolute);
                            // Clearing before adding keeps exactly one theme dictionary merged, so
                            // lookups cannot resolve against an earlier theme.
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceLocater });
                        }
                        else if (ProfileManagerOptionsObj.ThemeIndex == "2")
                        {
                            System.Uri resourceLocater = new System.Uri("pack://application:,,,/ProfileOperations;component/Themes/GrayTheme.xaml", System.UriKind.Absolute);
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceLocater });
                        }
                        else
                        {
                            System.Uri resourceLocater = new System.Uri("pack://application:,,,/ProfileOperations;component/Themes/BlueTheme.xaml", System.UriKind.Absolute);
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceLocater });
                        }

                    }
                }
                
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }

        }

        /// <summary>
        /// Gets or sets StatusList
        /// </summary>
        public ObservableCollection<Status> StatusList
        { get => _statusList; set => _statusList = value; }

        private void ProfilesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Called when [expand].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Window and base grid grow together from 150 to 400 pixels, and the 280-pixel details
            // row gives the list room. The Border is made visible because it starts Collapsed in
            // XAML.
            BaseGrid.Height = 400;
            this.Height = 400;
            DetailsRow.Height = new GridLength(280, GridUnitType.Pixel);
            ProfileScannerListGrid.Visibility = Visibility.Visible;
            ShowDetailsExpander.Header = Localization.Resources.HideDetailsText;
        }

        /// <summary>
        /// Called when [collapse].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Returns the window and base grid to 150 pixels and hides the list, and the header
            // switches back to the show label.
            BaseGrid.Height = 150;
            this.Height = 150;
            DetailsRow.Height = GridLength.Auto;
            ProfileScannerListGrid.Visibility = Visibility.Collapsed;
            ShowDetailsExpander.Header = Localization.Resources.ShowDetailsText;
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Update the status in communication dialog.
        /// </summary>
        /// <param name="sProfileName">Name of the Profile</param>
        /// <param name="sIpAddress">The ipaddress of the selected scanner.</param>
        /// <param name="HttpResponseStatusCode">The 1S1P Status.</param>
        public void UpdateStatusInCommunicationDlg(string sProfileName, string sIpAddress, string HttpResponseStatusCode, double progressValue, string helpUrl, bool hyperLinkEnabled, string opcode)
        {
            // Any code other than "0" that lacks "Fail" gets the localized failure prefix: "404"
            // becomes FailedText followed by "404", while "Failed: timeout" is kept as it is. A
            // null code throws here, before anything is queued.
            if (!HttpResponseStatusCode.Contains("Fail") && HttpResponseStatusCode!="0")
            {
                HttpResponseStatusCode = Localization.Resources.FailedText + HttpResponseStatusCode;
            }

            // "0" means success and is replaced by the text for the opcode; an opcode other than
            // Add, Delete or Update leaves "0" as the shown text.
            if(HttpResponseStatusCode=="0")
            {
                switch(opcode)
                {
                    case "Add":
                        HttpResponseStatusCode= Localization.Resources.SavedText;
                        break;
                    case "Delete":
                        HttpResponseStatusCode = Localization.Resources.DeletedText; ;
                        break;
                    case "Update":
                        HttpResponseStatusCode = Localization.Resources.UpdatedText;
                        break;
                }
            }
            try
            {
                // Controls may only be touched on the UI thread, so the row is queued with
                // BeginInvoke and this method returns without waiting. Queued rows run in the
                // order the calls were made.
                this.Dispatcher.BeginInvoke(new Action(() =>
                 {
                     HttpResponseStatusCode=DoUpdateStatus(sProfileName, sIpAddress, HttpResponseStatusCode, progressValue, helpUrl, hyperLinkEnabled, opcode);
                 })
                         );
            }
            catch (System.Exception ex)
            {
                // If queuing throws, the row is added directly on the calling thread and the error
                // is logged.
                HttpResponseStatusCode=DoUpdateStatus(sProfileName, sIpAddress, HttpResponseStatusCode, progressValue, helpUrl, hyperLinkEnabled, opcode);
                LogUtility.Logger.WriteLog(ex.Message, "UpdateStatusInCommunicationDlg");
            }

        }

        /// <summary>
        /// Must run on the dispatcher thread because it writes to the progress bar and the
        /// ListView.
        /// </summary>
        private string DoUpdateStatus(string sProfileName, string sIpAddress, string HttpResponseStatusCode, double progressValue, string helpUrl, bool hyperLinkEnabled, string opcode)
        {
            // Applies the same success mapping, so a call that reaches here with "0" also shows
            // the operation text.
            if (HttpResponseStatusCode == "0")
            {
                switch (opcode)
                {
                    case "Add":
                        HttpResponseStatusCode = Localization.Resources.SavedText;
                        break;
                    case "Delete":
                        HttpResponseStatusCode = Localization.Resources.DeletedText; ;
                        break;
                    case "Update":
                        HttpResponseStatusCode = Localization.Resources.UpdatedText;
                        break;
                }
            }
            // progressValue sets the bar directly against its XAML range of 0 to 100; it is not
            // added to earlier values.
            ScannerCommunicationProgress.Value=progressValue;
            _statusList.Add(new Status() { ProfileName = sProfileName, MfpIpAddress = sIpAddress, StatusCode = HttpResponseStatusCode, ProgressValue = progressValue, HelpUrl=helpUrl,HyperLinkEnabled=hyperLinkEnabled });
            // Setting ItemsSource to null and back makes the ListView rebuild its rows from
            // _statusList.
            this.ProfilesListView.ItemsSource = null;
            ProfilesListView.ItemsSource = _statusList;

            return HttpResponseStatusCode;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // for .NET Core you need to add UseShellExecute = true
            // see https://docs.microsoft.com/dotnet/api/system.diagnostics.processstartinfo.useshellexecute#property-value
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marks the event as handled so the Hyperlink starts no navigation of its own after
            // the URI is handed to the shell.
            e.Handled = true;
        }

        private void ScannerCommunicationDialog_Closed(object sender, EventArgs e)
        {
            try
            {
                // Raised with a null sender and null arguments. An exception from a handler, or
                // from having no handler attached, is logged instead of leaving the Closed event.
                ApplicationCloseEvent(null, null);
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateStatusInCommunicationDlg");
            }
        }
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // WindowStyle None removes the system title bar, so dragging the title panel with
                // the left button is how the window moves. DragMove throws if the button is no
                // longer pressed, and the catch logs that.
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ScannerCommunicationProgressDialog_MouseDown");
            }

        }
        private void LoadPostionIniti()
        {
            this.Top = ProfileOperation.SubWinTop;
            this.Left = ProfileOperation.SubWinLeft;

            // Both coordinates at 0 are read as no saved position, so the window centers on its
            // owner. Otherwise it opens where the last dialog closed, for example at Top 200 and
            // Left 300.
            if (ProfileOperation.SubWinTop == 0 && ProfileOperation.SubWinLeft == 0)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
            }


        }
        private void MessageDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saving the position while the window is closing lets the next
            // ScannerCommunicationCtrl open at this spot through LoadPostionIniti.
            ProfileOperation.SubWinTop = this.Top;
            ProfileOperation.SubWinLeft = this.Left;
        }
    }
    /// <summary>
    /// One row of the details list; the GridView binds every property here except ProgressValue. It
    /// raises no change notifications, so values must be set before the row is added.
    /// </summary>
    public class Status
    {
        public string ProfileName { get; set; }
        public string MfpIpAddress { get; set; }
        public string StatusCode { get; set; }
        public double ProgressValue { get; set; }
        /// <summary>
        /// HelpUrl becomes the hyperlink target, and HyperLinkEnabled decides whether the status
        /// text can be clicked.
        /// </summary>
        public string HelpUrl { get; set; }
        public bool HyperLinkEnabled { get; set; }
    }
}
