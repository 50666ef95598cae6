/*
 * Shows a borderless, topmost pop-up in the bottom-right corner of a maximized transparent window,
 * with a message and an optional button that opens a folder. The constructor applies the stored
 * culture and theme, sets the close timer from a settings file, and lifts the border above the
 * taskbar. On load the close timer starts, and sometimes a 100 ms timer that moves the border
 * again when the taskbar size changes. Callers set the message and destination path before showing
 * the window. Clicking Open raises ButtonOKClicked, plays the collapse animation and then closes.
 */
using SerializeManager;
using System;

using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DrataVo.Notification
{
    /// <summary>
    /// Interaction logic for scanJobNotificationWindow.xaml
    /// </summary>
    public partial class ScanJobNotificationWindow : Window
    {
        /// <summary>
        /// Raised from OpenBtn_Click before the collapse animation starts, with the button's sender
        /// and event arguments.
        /// </summary>
        public event EventHandler ButtonOKClicked;

        private string DestinationPath = string.Empty;
        public string destinationPath { get { return DestinationPath; } set { DestinationPath = value; } }
        /// <summary>
        /// Static, so every instance shares the last measured taskbar gap; OnTaskbar_Changed
        /// compares against it to skip margin updates that would change nothing.
        /// </summary>
        public static double taskbar_Height { get; set; }

        #region Member fields
        /// <summary>
        /// Close timer whose interval comes from ScanNotifyTimeOut; timer_Tick stops it, so it
        /// fires at most once.
        /// </summary>
        private DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        #endregion

        #region Constructor
        private const string NSTVERSION = "2.0.10";
        private object osVersion;

        /// <summary>
        /// Starts only from MessageDialog_Loaded, and only when the OS version check passes.
        /// </summary>
        DispatcherTimer taskbar_timer = new DispatcherTimer();
        public ScanJobNotificationWindow(bool OpenBtnEnable)
        {
            RegistryWrapper registry = new RegistryWrapper();
            CultureInfo culturePref = registry.GetCurrentCulture();
            System.Threading.Thread.CurrentThread.CurrentCulture = culturePref;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culturePref;
            InitializeComponent();
            // Runs after InitializeComponent because it replaces the merged dictionaries that the
            // XAML declared.
            LoadResources();

            if (OpenBtnEnable == false)
            {
                BtnOpen.Visibility = Visibility.Hidden;
            }
            double interval = ScanNotifyTimeOut();
            // The setting is read as milliseconds, so 5000 closes the pop-up after five seconds.
            timer.Interval = TimeSpan.FromMilliseconds(interval);
            timer.Tick += timer_Tick;

            taskbar_timer.Interval = TimeSpan.FromMilliseconds(100);
            taskbar_timer.Tick += OnTaskbar_Changed;


            PInvoke_Native.ScreenProperties.GetDisplayResolution();
            int workarea = PInvoke_Native.ScreenProperties.workarea;
            // The monitor's bottom edge minus workarea gives the gap to keep clear; for example,
            // 1080 - 1040 = 40.
            double tbHeight = PInvoke_Native.ScreenProperties.mi.Monitor.Bottom - workarea;
            // The bottom margin lifts the right-and-bottom-aligned border by that gap inside the
            // maximized window.
            notificationWindow.Margin = new System.Windows.Thickness(8, 8, 5, tbHeight);
            taskbar_Height = tbHeight;

            RegistryWrapper osReg = new RegistryWrapper();
            // Only read here; MessageDialog_Loaded parses it to decide whether taskbar polling
            // runs.
            osVersion = osReg.Read(@"Software\Microsoft\Windows NT\CurrentVersion", "CurrentVersion", Microsoft.Win32.RegistryHive.LocalMachine);

        }

        /// <summary>
        /// Loads NSTTimeOutSettingsXML.xml from the running executable's folder and returns its
        /// ScanJobNotify value.
        /// </summary>
        public double ScanNotifyTimeOut()
        {
            string sExeFolderPath = string.Empty;
            Process procObj = Process.GetCurrentProcess();
            if (procObj != null)
            {
                sExeFolderPath = Path.GetDirectoryName(procObj.MainModule.FileName);
            }

            NSTTimeOutSettings serObj = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(Path.Combine(sExeFolderPath, "NSTTimeOutSettingsXML.xml"), typeof(NSTTimeOutSettings)) as NSTTimeOutSettings;
            return serObj.Protocols.ScanJobNotify;
        }
        #endregion
        private void LoadResources()
        {
            try
            {
                NstConfigEntry nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;

                // Only a non-blank ThemeIndex changes anything: "3" picks black, "2" gray, and any
                // other value blue; otherwise the XAML's BlueTheme stays.
                if ((nstConfigEntry != null) && nstConfigEntry.ThemeIndex != null && nstConfigEntry.ThemeIndex.Trim() != string.Empty)
                {
                    if (nstConfigEntry.ThemeIndex == "3")
                    {
                        // Clearing first leaves exactly one theme dictionary merged, so keys from
                        // the default theme don't linger.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlackTheme.xaml", UriKind.Absolute) });
                    }
                    else if (nstConfigEntry.ThemeIndex == "2")
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/GrayTheme.xaml", UriKind.Absolute) });
                    }
                    else
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlueTheme.xaml", UriKind.Absolute) });
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the default theme from the XAML remains.
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        public void SetMessageForDialog(string errorMessage)
        {
            MessageTxtBlk.Text = errorMessage;
        }

        public void SetDestinationPath(string destinationFolderPath)
        {
            destinationPath = destinationFolderPath;
        }

        /// <summary>
        /// Hooked to the unload storyboard in OpenBtn_Click, so the window closes only after the
        /// 0.3 s collapse finishes.
        /// </summary>
        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
            try
            {
                if (osVersion != null)
                {
                    // Uses invariant culture because the constructor changed the thread culture,
                    // which could use a comma as the decimal separator.
                    double os_version = Convert.ToDouble(osVersion, System.Globalization.CultureInfo.InvariantCulture);
                    // Below 6.2 no polling runs, and the margin set in the constructor stays.
                    if (os_version >= 6.2)

                    {
                        taskbar_timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // A value that can't be parsed is only logged; the close timer is already running.
                LogUtility.Logger.WriteLog(ex.Message, "In MessageDialog_Loaded() - scanJobNotificationWindow.xaml.cs");
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            taskbar_timer.Stop();
            this.Close();
        }

        #region Event handler

        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonOKClicked != null)
            {
                ButtonOKClicked(sender, e);
            }
            // Begin(this) resolves the storyboard's Scale target name in this window's name scope.
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;

            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);

            // Quoting keeps a path with spaces as one argument; C:\Scans\a.pdf becomes /e,
            // /select, "C:\Scans\a.pdf".
            string para = string.Format("/e, /select, \"{0}\"", destinationPath);
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = "explorer",
                Arguments = para
            };
            using (Process.Start(info)) { }
        }

        private void MessageDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // DragMove only works while the left button is held, hence the check; any
                    // exception it throws is logged.
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "MessageDialog_MouseDown");
            }
        }

        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        #endregion Event handler

        #region eventHandling

        private void OnTaskbar_Changed(object sender, EventArgs e)
        {
            PInvoke_Native.ScreenProperties.GetDisplayResolution();
            int workarea = PInvoke_Native.ScreenProperties.workarea;
            double tbHeight = PInvoke_Native.ScreenProperties.mi.Monitor.Bottom - workarea;
            // The margin changes only when the gap differs, and the stored value is updated for
            // the next tick.
            if (taskbar_Height != tbHeight)
            {
                notificationWindow.Margin = new System.Windows.Thickness(8, 8, 5, tbHeight);
                taskbar_Height = tbHeight;
            }
        }

        #endregion eventHandling
    }
}
