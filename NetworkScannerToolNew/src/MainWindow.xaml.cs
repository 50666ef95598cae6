/*
 * Holds the main window's state and handles the folder-monitoring profile list. Fields hold the
 * scanner, profile and monitoring-profile collections, timers, edit flags and configuration
 * objects, and two dependency properties carry change callbacks. The list view's Loaded and
 * SizeChanged handlers stretch the last grid column to fill the free width, and Loaded also
 * refreshes the no-profiles panel and the right-hand panels. Pressing Return or double-clicking a
 * profile opens its properties. The checkbox handlers read the folder-monitor XML file, set the
 * matching profile's checked and selected flags, write the file back, and mirror the change in the
 * observable list and App.CheckedMonitoringProfiles, all matched by profile name.
 */
using FirewallUnblockUtility;
using FTPServer.ProgressBar;
using NetworkScannerToolNew.RemoteScan;
using NetworkScannerToolNew.ScannerCommunicationUI;
using ProfileOperations;
using RemoteScan.ScanSettings;
using Sharp.Logger;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Local Variables

        System.Windows.Media.BrushConverter bruchConverter;
        private int _osaPort = 0;
        private RemoteScanOptions _scanOptions;
        public ObservableCollection<Scanner> _observableScannersList;
        public ObservableCollection<Profile> _observableProfileList;
        /// <summary>
        /// Bound collection of monitoring profiles; the checkbox handlers look up entries in it by
        /// Name and update their flags so the list view reflects the change without reloading the
        /// file.
        /// </summary>
        public ObservableCollection<MonitoringProfile> _observableMonitorProfileList;
        private bool _isEditScanner = false;
        private bool _isEditProfile = false;
        private bool _isAdvancedDisplayed = false;
        private bool _isRemoteScanExecuted = false;
        private EnhanceImage _enhanceImage = null;
        private LaunchPgm _launchPgm = null;
        private Ocr _ocr = null;
        private MoveToFolder _moveToFolder = null;
        private OverrdScanfileName _overrdScanfileName = null;
        private MoveToCPOFolder _moveToCPOFolder = null;
        private ProfileOpCode _opCode;
        private bool _isSharpDeskInstalled = false;
        private const int PORT_NUMBER = 21;
        /// <summary>
        /// Port range bounds; 65535 is the largest value a 16-bit TCP or UDP port number can hold.
        /// </summary>
        private const int MIN_PORTVALUE = 1025;
        private const int MAX_PORTVALUE = 65535;
        private int NoOfDirtyProfiles = 0;
        /// <summary>
        /// Static, so a single counter is shared by every MainWindow instance rather than kept per
        /// window.
        /// </summary>
        private static int profileCount = 0;


        private float progressValue;
        private double progressValuetemp = 0.00;

        private int succededCount = 0;

        private Scanner _addScanner;
        private DispatcherTimer _scannerStatusTmr = null;
        private DispatcherTimer _systemOptionStatusTmr = null;
        private DispatcherTimer _remoteScannerStatusTmr = null;
        private SystemOptionsChanges _systemOptionsUpdated;
        private CopierPropertiesChanges _CopierPropertiesUpdated;
        public bool IsAutoDetectScanners = false;

        /// <summary>
        /// Readonly, so it can only be assigned in its declaration or in a constructor.
        /// </summary>
        private readonly FieldInfo MenuDropAlignmentField;
        private ProgressBarDialog progressBarDialog;
        private const int MAX_PROGRESS_COUNT = 100;
        CancellationTokenSource progressBarCancellationTokenSource;
        private bool isAutoDetectInProgress = false;
        ScannerCommunicationUI.ScannerCommunication CommunucationCtrl;
        private double subWinTop;

        private double subWinLeft;
        public bool IsMinimized = false;

        private NSTData _nstDataProfiels;
        private NSTData _nstDataBak;
        private ConfigUser _configUser;
        private NstConfigEntry _configEntry;
        #endregion

        #region DependencyProperties

        /// <summary>
        /// Registered with a new NonClientFrameEdges as its default value; WPF calls
        /// WinNonClientFrameEdges_PropertyChanged whenever the property's effective value changes.
        /// </summary>
        public static DependencyProperty WinNonClientFrameEdgesProperty =
            DependencyProperty.Register(
                "WinNonClientFrameEdges",
                typeof(WinNonClientAero.NonClientFrameEdges), typeof(MainWindow),
                new PropertyMetadata(new WinNonClientAero.NonClientFrameEdges(), WinNonClientFrameEdges_PropertyChanged));

        /// <summary>
        /// Defaults to false; WPF calls OnIsRemoteScanMFPChanged only when the value actually
        /// changes, so setting the same value twice triggers it only once.
        /// </summary>
        public static DependencyProperty IsRemoteScanMFPProperty =
            DependencyProperty.Register("IsRemoteScanMFP",
                typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsRemoteScanMFPChanged)));

        #endregion DependencyProperties

        public ScanImpl scanImpl;
        bool continueSpin;
        public MessageWindow messageWindow;
        public bool IsPaperJamCancel;
        public bool ScanFileresult;

        public bool bApplyButtonPrevState;

        private DispatcherTimer ExitAppTimer;

        private System.Windows.Point dragStartPoint;
        public OriginalSettings originalSettings;

        private DispatcherTimer timer;

        #region Constants

        private const double DPI_SCALE = 1.5;

        private const string ButtonMax = "Maximize";

        private System.Windows.Controls.Button _button;
        public ProfileOperation profilsave;
        #endregion Constants

        #region Importdll

        /// <summary>
        /// Win32 GDI call that frees a GDI object handle, such as a bitmap handle; it returns true
        /// on success.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        #endregion Importdll

        /// <summary>
        /// Win32 call that brings the window whose handle is given to the foreground; here the
        /// handle is declared as an int.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hWnd);

        #region Resize folders and files

        /// <summary>
        /// Runs when the monitoring list view loads. Maximized windows delegate to
        /// UpdateColumnsWidth; otherwise the last column is sized from the width left over by the
        /// others. After resizing, the no-profiles panel and right panels are refreshed. Exceptions
        /// are logged and not rethrown.
        /// </summary>
        private void FolderMonitorProfilesListItemListView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    if (this.WindowState == System.Windows.WindowState.Maximized)
                    {
                        UpdateColumnsWidth(sender as ListView);
                    }
                    else
                    {
                        ListView Listcontrol = sender as ListView;
                        int lastColumnIndex = (Listcontrol.View as GridView).Columns.Count - 1;
                        if (Listcontrol.ActualWidth == double.NaN)
                        {
                            Listcontrol.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                        }
                        // Start from the full list width and subtract every column except the
                        // last. Example: list 600 wide with columns of 150 and 200 leaves 250.
                        double remainingSpace = Listcontrol.ActualWidth;
                        for (int i = 0; i < (Listcontrol.View as GridView).Columns.Count; i++)
                        {
                            if (i != lastColumnIndex)
                            {
                                remainingSpace -= (Listcontrol.View as GridView).Columns[i].ActualWidth;
                            }
                        }
                        // Only an auto-sized (NaN) last column gets an explicit width: 250 − 5
                        // gives 245. Math.Abs keeps it positive when the columns overflow, e.g.
                        // remaining −30 gives 35.
                        if (double.IsNaN((Listcontrol.View as GridView).Columns[lastColumnIndex].Width))
                        {
                            (Listcontrol.View as GridView).Columns[lastColumnIndex].Width = Math.Abs(remainingSpace - 5);
                        }
                        (Listcontrol.View as GridView).Columns[lastColumnIndex].Width = double.NaN;
                    }

                    // These refreshes happen only on Loaded, not in the SizeChanged handler, which
                    // repeats the same width logic without them.
                    ShowHideNoProfilesPanel();
                    EnableMonitoringProfileViewRightPanels();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMonitorProfilesListItemListView_Loaded");
            }
        }

        #endregion Resize folders and files

        #region Folder Monitoring Double Click and Return 
        /// <summary>
        /// Retun key down event for profile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderMonitorProfileItem_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Marking the event handled stops the Return key from bubbling up to parent
                // elements, so only the properties dialog reacts to it.
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    FolderMonitorProfilePropertiesClicked();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMonitorProfileItem_KeyDown");
            }
        }

        /// <summary>
        /// Profile double click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderMoitorProfileItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ClickCount counts consecutive clicks, so a double click gives 2 and a triple
                // click gives 3; both open the properties.
                if (e.ClickCount >= 2)
                {
                    FolderMonitorProfilePropertiesClicked();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMoitorProfileItem_DoubleClicked");
            }
        }
        #endregion Folder Monitoring Double Click and Return

        #region Monitoring Profile Methods

        /// <summary>
        /// Monitoring Profile Row size changed in monitoring view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderMonitoringProfilesListItemListView_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Same last-column calculation as the Loaded handler, run on every size change, but
            // without refreshing the panels.
            try
            {
                if (sender != null)
                {
                    if (this.WindowState == System.Windows.WindowState.Maximized)
                    {
                        UpdateColumnsWidth(sender as ListView);
                    }
                    else
                    {
                        ListView Listcontrol = sender as ListView;
                        int lastColumnIndex = (Listcontrol.View as GridView).Columns.Count - 1;
                        if (Listcontrol.ActualWidth == double.NaN)
                        {
                            Listcontrol.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                        }
                        double remainingSpace = Listcontrol.ActualWidth;
                        for (int i = 0; i < (Listcontrol.View as GridView).Columns.Count; i++)
                        {
                            if (i != lastColumnIndex)
                            {
                                remainingSpace -= (Listcontrol.View as GridView).Columns[i].ActualWidth;
                            }
                        }
                        if (double.IsNaN((Listcontrol.View as GridView).Columns[lastColumnIndex].Width))
                        {
                            (Listcontrol.View as GridView).Columns[lastColumnIndex].Width = Math.Abs(remainingSpace - 5);
                        }
                        (Listcontrol.View as GridView).Columns[lastColumnIndex].Width = double.NaN;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FolderMonitoringProfilesListItemListView_SizeChanged");
            }
        }

        /// <summary>
        /// Add new monitor profile event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_MonitoringProfileClick(object sender, RoutedEventArgs e)
        {
            ShowFolderMonitorProfileCtrl();
        }

        /// <summary>
        /// Add new monitoet profile LostFocus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMonitoringProfile_LostFocus(object sender, RoutedEventArgs e)
        {
            // FindResource searches up the resource tree and throws if the key is missing; this
            // handler has no try block, so such an exception is not logged here.
            AddMonitoringProfileImg.Source = (System.Windows.Media.ImageSource)this.FindResource("AddProfilesDefault");
        }

        /// <summary>
        /// Delete new monitor profile LostFocus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDeleteMonitoringProfile_LostFocus(object sender, RoutedEventArgs e)
        {
            DeleteMonitoringProfileImg.Source = (System.Windows.Media.ImageSource)this.FindResource("DeleteProfilesDefault");
        }

        /// <summary>
        /// Monitoring profile checkbox checked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonitoringProfileCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Fired when a row's checkbox is ticked. The file is read, changed and written back in
            // that order, so the stored profile gets CheckedProfile and SelectedProfile true. The
            // in-memory list is then updated and the row selected.
            try
            {
                // Walks up the visual tree from the checkbox to its containing ListBoxItem, whose
                // Content is the bound MonitoringProfile.
                ListBoxItem SelProfile = GetVisualAncestor<ListBoxItem>((DependencyObject)sender);
                MonitoringProfile Profile = SelProfile.Content as MonitoringProfile;
                FolderMonitorData folderMonitorData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML, typeof(FolderMonitorData)) as FolderMonitorData;
                if (folderMonitorData != null)
                {
                    App.SelectedMonitoringProfile = Profile;
                    // Adds to the app-wide checked list only when no entry with the same Name
                    // exists, so ticking the same profile twice keeps a single entry.
                    if (!App.CheckedMonitoringProfiles.Exists(item => item.Name == Profile.Name))
                    {
                        App.CheckedMonitoringProfiles.Add(Profile);
                    }
                    MonitoringProfile selectedMonitorProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == Profile.Name);
                    selectedMonitorProfile.CheckedProfile = true;
                    selectedMonitorProfile.SelectedProfile = true;
                    XmlHelper.SerializeToFileWithIPSyncObj(folderMonitorData, App.FolderMonitorDataXML);
                }
                // This update runs even when the file could not be read, so the list view can show
                // the profile checked while the file is unchanged.
                var monitoringProfile = _observableMonitorProfileList.FirstOrDefault(item => item.Name == Profile.Name);
                if (monitoringProfile != null)
                {
                    monitoringProfile.CheckedProfile = true;
                    monitoringProfile.SelectedProfile = true;
                }
                // Selecting the row means ticking a checkbox also moves the selection to that
                // profile.
                SelProfile.IsSelected = true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "MonitoringProfileCheckBox_Checked");
            }
        }

        /// <summary>
        /// Monitoring profile checkbox unchecked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonitoringProfileCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // Fired when a row's checkbox is cleared. It loads the file, removes the profile from
            // the app-wide checked list, sets CheckedProfile false while keeping SelectedProfile
            // true, and saves. All of this, including the list-view update, happens only when the
            // file was read.
            try
            {
                ListBoxItem SelProfile = GetVisualAncestor<ListBoxItem>((DependencyObject)sender);
                MonitoringProfile Profile = SelProfile.Content as MonitoringProfile;
                FolderMonitorData folderMonitorData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.FolderMonitorDataXML, typeof(FolderMonitorData)) as FolderMonitorData;
                if (folderMonitorData != null)
                {
                    MonitoringProfile selectedMonitorProfile = folderMonitorData.Profiles.Items.FirstOrDefault(item => item.Name == Profile.Name);
                    MonitoringProfile observableMonitorProfile = _observableMonitorProfileList.FirstOrDefault(item => item.Name == Profile.Name);
                    if (App.CheckedMonitoringProfiles.Exists(item => item.Name == Profile.Name))
                    {
                        App.CheckedMonitoringProfiles.Remove(Profile);
                    }
                    App.SelectedMonitoringProfile = Profile;
                    selectedMonitorProfile.CheckedProfile = false;
                    // Unchecking keeps the profile selected, so the right-hand panel stays on the
                    // profile the user just changed.
                    selectedMonitorProfile.SelectedProfile = true;
                    XmlHelper.SerializeToFileWithIPSyncObj(folderMonitorData, App.FolderMonitorDataXML);
                    // The row is selected only when a profile with the same Name is found in the
                    // observable list.
                    var monitoringProfile = _observableMonitorProfileList.FirstOrDefault(item => item.Name == Profile.Name);
                    if (monitoringProfile != null)
                    {
                        monitoringProfile.CheckedProfile = false;
                        monitoringProfile.SelectedProfile = true;
                        SelProfile.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "MonitoringProfileCheckBox_UnChecked");
            }
        }
        #endregion Monitoring Profile Methods
    }
}
