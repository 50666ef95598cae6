/*
 * Shows the stored application number in a borderless dialog: on load the value is read from the
 * local-machine registry, decrypted and shown, while the title bar drags the window and OK closes
 * it.
 */
using Microsoft.Win32;
using SharpdeskLicenseAuth;
using ProfileOperations;
using System.Windows;
using System.Windows.Input;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for ApplicationNoDetails.xaml
    /// </summary>
    public partial class ApplicationNoDetails : Window
    {
        public ApplicationNoDetails()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The text block keeps its XAML default when the registry value is absent or empty,
        /// because GetProductDetails then returns an empty string.
        /// </summary>
        private void ApplicationNoDialog_Loaded(object sender, RoutedEventArgs e)
        {
            string sBase64 = GetProductDetails("ApplicationNo");
            string sVal = SharpdeskLicenseAuth.SharpdeskLicenseAuth.Decrypt(sBase64);

            if (sBase64 != "")
            {               
                ApplicationNo_System.Text = sVal;                
            }
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private string GetProductDetails(string RegName)
        {
            object val = null;
            string RET_VAL = "";
            RegistryWrapper objReg = new RegistryWrapper();
            val = objReg.Read(@"SOFTWARE\FenlaBex\Desktop Solutions\Common", RegName, RegistryHive.LocalMachine);
            // Null and empty registry values both become an empty string, so callers test only for
            // that.
            if (val != null && val.ToString() != "")
            {
                RET_VAL = val.ToString();
            }
            return RET_VAL;
        }
    }
}
