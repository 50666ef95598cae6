using System.Windows;
using System.Windows.Interop;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Start window: runs the licence check, then opens MainWindow or ends the program
    /// (in uninstall mode it only closes itself).
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        private async void SplashWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ApplicationMode == "cmd")
            {
                // Uninstall: the profile deletes run on, and end the program when their window closes
                Close();
                return;
            }
            bool licensed = LicenseValidation.GetLicenseStatus(App.APP_NETWORKSCANNERTOOL) == 1;
            if (!licensed && App.launchLicenseDlg)
            {
                licensed = await LicenseValidation.LicenseActivation(new WindowInteropHelper(this).Handle, App.APP_NETWORKSCANNERTOOL, App.CurlangId)
                    && LicenseValidation.GetLicenseStatus(App.APP_NETWORKSCANNERTOOL) == 1;
            }
            if (!licensed)
            {
                Application.Current.Shutdown();
                return;
            }
            MainWindow mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            Close();
        }
    }
}
