/*
 * Lets the user edit SNMP auto-detect settings: the SNMPv1 and SNMPv3 protocols, SNMPv3
 * credentials, and an optional advanced mode that chooses between all subnets and one IP address
 * range. The constructor fills the controls from the AutoDetectConfig node of App.NSTDataXML. Each
 * toggle, radio, text and password handler then re-evaluates whether the OK button may be enabled,
 * and losing focus checks username and key lengths, clearing a field that is out of range. OK
 * validates the range and copies every value into both AutoDetectConfig and the static members of
 * ScannersList, storing the two keys AES-encrypted in the config object and as plain text in
 * ScannersList. Both OK and Cancel close the window through the UnloadAnimation storyboard, and
 * IsCancelClicked records which button was used.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NetworkScannerToolNew;
using Mfpngbh;
using SerializeManager;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using NetworkScannerToolNew.Localization;
using NstWizardNew.Model.NetworkScan;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for AutoDetectSettingsCtrl.xaml
    /// </summary>
    public partial class AutoDetectSettingsCtrl : Window
    {
        #region Variables
        /// <summary>
        /// Passphrase that passwordEncrypt and passwordDecrypt feed into PBKDF2 to derive the AES
        /// key and IV; keys saved under a different passphrase will not decrypt to their original
        /// text.
        /// </summary>
        public static string EncryptionKey = "<ENCRYPTION_KEY>";
        /// <summary>
        /// Set to true only by Cancel and to false at the start of every OK click, including clicks
        /// that stop on a validation error.
        /// </summary>
        public bool IsCancelClicked = false;
        private ScannersList scannerList = new ScannersList();
        /// <summary>
        /// Holds the settings object that OK fills; it stays null until it is assigned from outside
        /// or OK creates one, and loading from XML fills the controls rather than this property.
        /// </summary>
        public AutoDetectSettings AutoDetectConfig
        {
            get
            {
                return _autoDetectConfig;
            }
            set
            {
                _autoDetectConfig = value;
            }
        }

        private AutoDetectSettings _autoDetectConfig;
        /// <summary>
        /// Tracks the All Subnets radio button; only its Checked and Unchecked handlers change it.
        /// </summary>
        public bool AllSubnetsSelected = false;
        /// <summary>
        /// Tracks the IP range radio button; only its Checked and Unchecked handlers change it.
        /// </summary>
        public bool RangeBasedDiscoverySelected = false;
        public string RangeFromAddress = string.Empty;
        public string RangeToAddress = string.Empty;
        public bool allowDragging = true;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public AutoDetectSettingsCtrl()
        {
            // Must run first, because the loading step below writes into the controls it creates.
            InitializeComponent();
            // When the XML file is present this may set the toggles, combo boxes, keys and range
            // fields before the check below.
            UpdateAutoDetectConfigNode();
            // With neither protocol switched on, whether from saved data or the XAML defaults, OK
            // starts disabled because no scan protocol would be selected.
            if ((tglSNMPV1.IsChecked == false) && (tglSNMPV3.IsChecked == false))
            {
                Ok_Button.IsEnabled = false;
                Ok_Button.Opacity = 0.5;
            }            
        }

        /// <summary>
        /// On Title Bar Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// This functions checks for the existance of the NSTData.Xml file
        /// and read the AutoDetect Config node
        /// </summary>
        private void UpdateAutoDetectConfigNode()
        {
            // If the file is missing, the controls keep their XAML defaults and nothing is logged.
            if (File.Exists(App.NSTDataXML))
                ReadAutoDetectConfigValueFromXML();
        }

        /// <summary>
        /// Read the AutoDetect confg node
        /// </summary>
        private void ReadAutoDetectConfigValueFromXML()
        {
            // current values from the xml file
            SerializeManager.AutoDetectSettings oAutoDetectSettings = new SerializeManager.AutoDetectSettings();
            // This call sits outside the try block, so anything it throws is not caught by the
            // handler below; if the result is not an NSTData, the as-cast yields null and the
            // whole load is skipped.
            SerializeManager.NSTData oNSTData = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(SerializeManager.NSTData)) as SerializeManager.NSTData;
            try
            {
                if (oNSTData != null && oNSTData.AutoDetectConfig != null)
                {
                    oAutoDetectSettings = oNSTData.AutoDetectConfig;
                    if (oAutoDetectSettings != null)
                    {
                        // When SNMPv3 was saved as on, OK starts disabled until the credential
                        // checks in the handlers enable it. When it was saved as off, OK starts
                        // enabled.
                        if (oAutoDetectSettings.SNMPV3Status)
                        {
                            Ok_Button.IsEnabled = false;
                            Ok_Button.Opacity = 0.5;
                            tglSNMPV3.IsChecked = true;
                        }
                        else
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                            tglSNMPV3.IsChecked = false;
                        }

                        // The SNMPv1 toggle is restored on its own; whether OK stays enabled with
                        // both toggles off is settled later by the constructor's check.
                        if (oAutoDetectSettings.SNMPV1Status)
                            tglSNMPV1.IsChecked = true;
                        else
                            tglSNMPV1.IsChecked = false;
                        
                        // If AuthProtocol or PrivateProtocol is null, the Equals calls below
                        // throw, and the catch logs the error; every control after that point
                        // keeps its default.
                        txtUserName.Text = oAutoDetectSettings.UserName;
                        string strAuthProtocol = oAutoDetectSettings.AuthProtocol;
                        // Exactly "MD5" selects item 0. Any other text, including an empty string,
                        // selects item 1, so the combo box item order must match these indexes. OK
                        // saves SelectionBoxItem text, which is compared here on the next load.
                        if (strAuthProtocol.Equals("MD5"))
                            cbAlgorithms.SelectedIndex = 0;
                        else
                            cbAlgorithms.SelectedIndex = 1;

                        string strPrivProtocol = oAutoDetectSettings.PrivateProtocol;
                        // Exactly "DES" selects item 0 and anything else selects item 1, using the
                        // same index convention as the authentication combo box.
                        if (strPrivProtocol.Equals("DES"))
                            cbPrivacyAlgorithms.SelectedIndex = 0;
                        else
                            cbPrivacyAlgorithms.SelectedIndex = 1;

                        // Both keys are decrypted only when the stored AuthKey is not empty. If
                        // decryption fails, passwordDecrypt returns its input, so the stored
                        // Base64 text would appear in the password box.
                        if (oAutoDetectSettings.AuthKey != string.Empty)
                        {
                            tbxAuthKey.Password = passwordDecrypt(oAutoDetectSettings.AuthKey, EncryptionKey);
                            tbxPrivacyKey.Password = passwordDecrypt(oAutoDetectSettings.PrivateKey, EncryptionKey);
                        }

                        // In advanced mode the range panels are usable only when range-based
                        // discovery was saved. Otherwise they are dimmed, at 0.5 for the outer
                        // panel and 0.8 for the From and To panels, the same values the toggle
                        // handlers use.
                        if (oAutoDetectSettings.IsAdvancedSettingsEnabled)
                        {
                            tglAdvanced.Opacity = 1;
                            tglAdvanced.IsEnabled = true;
                            tglAdvanced.IsChecked = true;
                            tblAdncdText.Text = Localization.Resources.EnabledText;
                            if (oAutoDetectSettings.IsRangeBasedDiscoveryEnabled)
                            {
                                AddressRagePannel.IsEnabled = true;
                                AddressRagePannel.Opacity = 1;
                                FromPannel.IsEnabled = true;
                                FromPannel.Opacity = 1;
                                ToPannel.IsEnabled = true;
                                ToPannel.Opacity = 1;

                            }
                            else
                            {
                                AddressRagePannel.IsEnabled = false;
                                AddressRagePannel.Opacity = 0.5;
                                FromPannel.IsEnabled = false;
                                FromPannel.Opacity = 0.8;
                                ToPannel.IsEnabled = false;
                                ToPannel.Opacity = 0.8;
                            }

                            // The two radio states are restored separately from the two saved
                            // flags.
                            if (oAutoDetectSettings.IsAllSubsetsEnabled)
                                AllSubNetsRadBtn.IsChecked = true;
                            else
                                AllSubNetsRadBtn.IsChecked = false;

                            // Range addresses are loaded only when range-based discovery was
                            // saved; otherwise the text boxes keep their defaults.
                            if (oAutoDetectSettings.IsRangeBasedDiscoveryEnabled)
                            {
                                IpAddrRangeRadBtn.IsChecked = true;
                                txtFromRange.Text = oAutoDetectSettings.FromRangeAddress;
                                txtToRange.Text = oAutoDetectSettings.ToRangeAddress;
                            }
                            else
                                IpAddrRangeRadBtn.IsChecked = false;
                        }
                        else
                        {
                            // With advanced mode off, every range panel is disabled and dimmed
                            // whatever the saved range flag says.
                            tblAdncdText.Text = Localization.Resources.DisabledText;                            
                            AddressRagePannel.IsEnabled = false;
                            AddressRagePannel.Opacity = 0.5;
                            FromPannel.IsEnabled = false;
                            FromPannel.Opacity = 0.8;
                            ToPannel.IsEnabled = false;
                            ToPannel.Opacity = 0.8;
                            if (oAutoDetectSettings.IsAllSubsetsEnabled)
                                AllSubNetsRadBtn.IsChecked = true;
                            else
                                AllSubNetsRadBtn.IsChecked = false;

                            if (oAutoDetectSettings.IsRangeBasedDiscoveryEnabled)
                            {
                                IpAddrRangeRadBtn.IsChecked = true;
                                txtFromRange.Text = oAutoDetectSettings.FromRangeAddress;
                                txtToRange.Text = oAutoDetectSettings.ToRangeAddress;
                            }
                            else
                                IpAddrRangeRadBtn.IsChecked = false;

                            // Checks All Subnets after the saved radio states were applied, so
                            // with advanced mode off this radio always ends checked.
                            AllSubNetsRadBtn.IsChecked = true;
                            AllSubNetsTxtBlk.Opacity = 1;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; controls filled before the failure keep
                // their new values.
                LogUtility.Logger.WriteLog(ex.Message, "ReadAutoDetectConfigValueFromXML");
            }
        }

        /// <summary>
        /// This even will fire on selecting SNMPv3 Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toogleSNMPV3Settings_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turning SNMPv3 on enables its panel. OK is then enabled only when the username has 1
            // to 32 characters and both keys have 8 to 32. For example, username "admin" with a
            // 7-character auth key leaves OK disabled. SNMPv1, advanced mode and the range fields
            // are not checked here.
            SettingsPanel.IsEnabled = true;
            cbPrivacyAlgorithms.Opacity = 1;
            cbAlgorithms.Opacity = 1;
            txtUserName.Opacity = 1;
            tbxAuthKey.Opacity = 1;
            tbxPrivacyKey.Opacity = 1;

            if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
            {
                Ok_Button.IsEnabled = false;
                Ok_Button.Opacity = 0.5;
            }

            else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
            {
                Ok_Button.IsEnabled = false;
                Ok_Button.Opacity = 0.5;
            }

            else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
            {
                Ok_Button.IsEnabled = false;
                Ok_Button.Opacity = 0.5;
            }
            else
            {
                Ok_Button.IsEnabled = true;
                Ok_Button.Opacity = 1;
            }
        }

        /// <summary>
        /// This event will fire on unselecting SNMPv3 Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toogleSNMPV3Settings_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turning SNMPv3 off enables OK first. The check below disables it again when SNMPv1
            // is also off, so at least one protocol is needed.
            SettingsPanel.IsEnabled = false;
            Ok_Button.IsEnabled = true;
            Ok_Button.Opacity = 1;
            cbPrivacyAlgorithms.Opacity = 0.5;
            cbAlgorithms.Opacity = 0.5;
            txtUserName.Opacity = 0.5;
            tbxAuthKey.Opacity = 0.5;
            tbxPrivacyKey.Opacity = 0.5;
            if ((tglSNMPV1.IsChecked == false) && (tglSNMPV3.IsChecked == false))
            {
                Ok_Button.IsEnabled = false;
                Ok_Button.Opacity = 0.5;
            }
        }

        /// <summary>
        /// This Event will fire if user press OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AutoDetectSettings_Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before any validation, so the flag reads false even if this click stops on
            // an invalid range.
            IsCancelClicked = false;
            bool blnFromAddr = false;
            bool blnToAddr = false;
            string strFromAddr = string.Empty;
            string strToAddr = string.Empty;
            string[] strFrmAddrValue = new string[128];
            string[] strTOAddrValue = new string[128];
            string strFrmAddrVersion = string.Empty;
            string strToAddrVersion = string.Empty;
            
            try
            {
                // Created lazily, so values already held by an object assigned from outside are
                // overwritten field by field rather than replaced.
                if (_autoDetectConfig == null)
                {
                    _autoDetectConfig = new AutoDetectSettings();
                }

                // Each chained assignment writes the same value to the static ScannersList member
                // and to the config object. Convert.ToBoolean turns a null IsChecked into false.
                ScannersList.SNMPV1Status = _autoDetectConfig.SNMPV1Status = Convert.ToBoolean(tglSNMPV1.IsChecked);
                ScannersList.SNMPV3Status = _autoDetectConfig.SNMPV3Status = Convert.ToBoolean(tglSNMPV3.IsChecked);
                ScannersList.UserName = _autoDetectConfig.UserName = txtUserName.Text;
                // SelectionBoxItem.ToString gives the displayed item's text, which the loader
                // later compares against "MD5", so the item text must match exactly for the choice
                // to survive a reload.
                ScannersList.AuthAlgorithm = _autoDetectConfig.AuthProtocol = cbAlgorithms.SelectionBoxItem.ToString();
                // The config object receives the Base64 AES ciphertext, while ScannersList gets
                // the plain password on the next line. If encryption fails, passwordEncrypt
                // returns the plain text, which then lands in the config as well.
                _autoDetectConfig.AuthKey = passwordEncrypt(tbxAuthKey.Password, EncryptionKey);
                ScannersList.AuthKey = tbxAuthKey.Password;
                ScannersList.PrivacyAlgorithm = _autoDetectConfig.PrivateProtocol = cbPrivacyAlgorithms.SelectionBoxItem.ToString();
                _autoDetectConfig.PrivateKey = passwordEncrypt(tbxPrivacyKey.Password, EncryptionKey);
                ScannersList.PrivacyKey = tbxPrivacyKey.Password;
                // All Subnets can be true only in advanced mode; with advanced mode off it is
                // forced to false in both destinations.
                ScannersList.IsAdvancedSEttingsSelected = _autoDetectConfig.IsAdvancedSettingsEnabled = Convert.ToBoolean(tglAdvanced.IsChecked);
                if (Convert.ToBoolean(tglAdvanced.IsChecked))
                {
                    ScannersList.IsAllSubNetsSelected = _autoDetectConfig.IsAllSubsetsEnabled = Convert.ToBoolean(AllSubNetsRadBtn.IsChecked);
                }
                else
                {
                    ScannersList.IsAllSubNetsSelected = _autoDetectConfig.IsAllSubsetsEnabled = false;
                }
                // The range flag is copied as the radio shows it, whatever the advanced state.
                // Later, when advanced mode is off, only the ScannersList copy is reset to false.
                ScannersList.IsRangeBasedDescoverySelected = _autoDetectConfig.IsRangeBasedDiscoveryEnabled = Convert.ToBoolean(IpAddrRangeRadBtn.IsChecked);
                // Range addresses are validated and saved only in advanced mode with the range
                // radio checked; in every other case they are not checked here.
                if (Convert.ToBoolean(tglAdvanced.IsChecked))
                {
                    if (IpAddrRangeRadBtn.IsChecked == true)
                    {
                        if (txtFromRange != null)
                        {
                            // The From address is stored in both destinations as soon as
                            // Validator.CheckValidIP accepts it, before the range rules below run.
                            if (Validator.CheckValidIP(txtFromRange.Text))
                            {
                                strFromAddr = txtFromRange.Text;
                                ScannersList.RangeFromAddress = _autoDetectConfig.FromRangeAddress =  txtFromRange.Text;
                                blnFromAddr = true;
                            }
                            else
                            {
                                blnFromAddr = false;
                            }
                        }
                        if (txtToRange != null)
                        {
                            // The To address is handled in the same way as the From address and is
                            // likewise stored before the range rules are applied.
                            if (Validator.CheckValidIP(txtToRange.Text))
                            {
                                strToAddr = txtToRange.Text;
                                ScannersList.RangeToAddress = _autoDetectConfig.ToRangeAddress = txtToRange.Text;
                                blnToAddr = true;
                            }
                            else
                            {
                                blnToAddr = false;
                            }
                        }
                        // If either end failed validation, an error is shown and the method
                        // returns, so the window stays open and nothing after this point runs.
                        if (!blnToAddr || !blnFromAddr)
                        {
                            MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidIPRange, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                            return;
                        }
                        else
                        {
                            // Both ends must be reported as "Ipv4" by CheckIpAddressVersionOfMFP.
                            // Any other result, such as an IPv6 address, goes to the error at the
                            // final else.
                            strFrmAddrVersion = Mfpngbh.CopierStatus.CheckIpAddressVersionOfMFP(strFromAddr);
                            strToAddrVersion = Mfpngbh.CopierStatus.CheckIpAddressVersionOfMFP(strToAddr);
                            if ((strFrmAddrVersion == "Ipv4" && strToAddrVersion == "Ipv4"))
                            {
                                strFrmAddrValue = strFromAddr.Split('.');
                                strTOAddrValue = strToAddr.Split('.');
                                // Each address must split into exactly four dot-separated parts
                                // before octets are compared.
                                if (strFrmAddrValue.Length == 4 && strTOAddrValue.Length == 4)
                                {
                                    // The first two octets are compared as strings, so "010" and
                                    // "10" count as different. The third octet of To may not be
                                    // lower than that of From. If Convert.ToInt16 cannot parse a
                                    // part, it throws, and the outer catch only logs it, with no
                                    // message shown and the window left open.
                                    if (strFrmAddrValue[0] != strTOAddrValue[0] || strFrmAddrValue[1] != strTOAddrValue[1] || Convert.ToInt16(strTOAddrValue[2]) < Convert.ToInt16(strFrmAddrValue[2]))
                                    {
                                        MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidIPRange, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                                        return;
                                    }
                                    else
                                    {
                                        if (Convert.ToInt16(strTOAddrValue[2]) != Convert.ToInt16(strFrmAddrValue[2]))
                                        {
                                            MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidSubnet, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                                            return;
                                        }
                                        else
                                        {
                                            // At this point the third octets are equal, so only
                                            // the last octet decides.
                                            if (Convert.ToInt16(strTOAddrValue[2]) == Convert.ToInt16(strFrmAddrValue[2]))
                                            {
                                                if (Convert.ToInt16(strTOAddrValue[3]) <= Convert.ToInt16(strFrmAddrValue[3]))
                                                {
                                                    MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidIPRange, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                                                    return;
                                                }
                                            }
                                        }
                                    }                                   
                                }
                                else
                                {
                                    // Reached when either address does not have four dot-separated
                                    // parts.
                                    MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidIPRange, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                                    return;
                                }
                            }
                            else
                            {
                                // Reached when either address is not reported as IPv4.
                                MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidIPRange, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                                return;
                            }
                        }
                        
                    }
                }
                else
                {
                    // With advanced mode off, the static range state is cleared. The config
                    // object's range flag keeps the radio value, and its range addresses keep
                    // whatever they held before.
                    ScannersList.IsAllSubNetsSelected = false;
                    ScannersList.IsRangeBasedDescoverySelected = false;
                    ScannersList.RangeFromAddress = string.Empty;
                    ScannersList.RangeToAddress = string.Empty;
                }
                
                // If the UnloadAnimation resource cannot be found, sb is null and the next line
                // throws into the catch below, which leaves the window open.
                Storyboard sb = TryFindResource("UnloadAnimation") as Storyboard;
                // The window closes only when the animation completes, through
                // animation_Completed.
                sb.Completed += new EventHandler(animation_Completed);
                sb.Begin(this);
            }
            catch (Exception ex)
            {
                // Only the message is logged; values already copied to ScannersList and the config
                // object before the exception stay changed.
                LogUtility.Logger.WriteLog(ex.Message, "AutoDetectSettings_Ok_Button_Click");
            }
        }

        /// <summary>
        /// A page transition animation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void animation_Completed(object sender, EventArgs e)
        {
            // Once animation is in the final frame and nothing in it will change, close window.
            this.Close();
        }

        /// <summary>
        /// Function to encrypt the password
        /// </summary>
        /// <param name="inText"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string passwordEncrypt(string inText, string key)
        {
            // Encodes the text as UTF-16, encrypts it with AES using the framework's default
            // cipher mode and padding, and returns the result as Base64. The key and IV come from
            // PBKDF2 over the given key and a fixed salt, so the same input and key always give
            // the same output. Any failure is logged and the original plain text is returned.
            try
            {
                // passwordDecrypt decodes with the same UTF-16 encoding, so both methods must
                // change together.
                byte[] bytes = Encoding.Unicode.GetBytes(inText);
                using (Aes aes = Aes.Create())
                {
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(key, Encoding.ASCII.GetBytes("<PASSWORD_SALT>"));
                    // The first 32 derived bytes become the AES-256 key and the next 16 bytes the
                    // IV. passwordDecrypt requests them in the same order to get matching values.
                    aes.Key = rfc.GetBytes(32);
                    aes.IV = rfc.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(bytes, 0, bytes.Length);
                            // Closing the CryptoStream writes the final padded block. ToArray
                            // below still works after the underlying MemoryStream has been closed.
                            cs.Close();
                        }
                        // For example, an 8-character password is 16 UTF-16 bytes, which padding
                        // grows to 32 bytes of ciphertext, giving a 44-character Base64 string.
                        inText = Convert.ToBase64String(ms.ToArray());
                    }
                }
                return inText;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "passwordEncrypt");
            }
            // Reached only after an exception. inText is reassigned only on success, so the caller
            // gets back the unencrypted text.
            return inText;
        }

        /// <summary>
        /// Function to decrypt the password
        /// </summary>
        /// <param name="cryptTxt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string passwordDecrypt(string cryptTxt, string key)
        {
            // Reverses passwordEncrypt: it decodes Base64, decrypts with the same PBKDF2-derived
            // key and IV, and decodes the bytes as UTF-16. On any failure, such as malformed
            // Base64 or a wrong passphrase, it logs the error and returns its input.
            try
            {
                // Base64 uses '+' but never spaces, so every space is turned back into '+' before
                // decoding.
                cryptTxt = cryptTxt.Replace(" ", "+");
                // Throws FormatException for text that is not valid Base64, which sends control to
                // the catch.
                byte[] cryptBytes = Convert.FromBase64String(cryptTxt);
                using (Aes aes = Aes.Create())
                {
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(key, Encoding.ASCII.GetBytes("<PASSWORD_SALT>"));
                    aes.Key = rfc.GetBytes(32);
                    // Must request the same byte counts in the same order as passwordEncrypt, or
                    // the key and IV will not match.
                    aes.IV = rfc.GetBytes(16);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cryptBytes, 0, cryptBytes.Length);
                            // Closing the CryptoStream flushes the last block and checks its
                            // padding, which is where a wrong key usually fails.
                            cs.Close();
                        }
                        cryptTxt = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
                return cryptTxt;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "passwordDecrypt");
            }
            // After a failure the returned text is the input with spaces already replaced by '+'.
            return cryptTxt;
        }

        /// <summary>
        /// This Event will fire if user press Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoDetectSettings_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves AutoDetectConfig and the ScannersList statics unchanged and closes
            // through the same unload animation as OK.
            IsCancelClicked = true;
            Storyboard sb = TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);
        }

        /// <summary>
        /// Toogle SNMPv1 Settings Check Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tglSNMPV1_Checked(object sender, RoutedEventArgs e)
        {
            // Re-evaluates OK after SNMPv1 is turned on, branching on the four combinations of the
            // SNMPv3 and advanced toggles.
            try
            {
                // With SNMPv3 and advanced mode both on, these branches only ever enable OK when
                // the credential lengths pass; they never disable it, and range text is not
                // checked.
                if ((tglSNMPV3.IsChecked == true) && (tglAdvanced.IsChecked == true))
                {
                    if (IpAddrRangeRadBtn.IsChecked == true)
                    {
                        if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32 && !Ok_Button.IsEnabled)
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32)
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                    }
                }
                else if ((tglSNMPV3.IsChecked == false) && (tglAdvanced.IsChecked == true))
                {
                    if (IpAddrRangeRadBtn.IsChecked == true)
                    {
                        if ((!string.IsNullOrEmpty(txtFromRange.Text)) && (!string.IsNullOrEmpty(txtToRange.Text)))
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                        else
                        {
                            Ok_Button.IsEnabled = false;
                            Ok_Button.Opacity = 0.5;
                        }
                    }
                    else if (AllSubNetsRadBtn.IsChecked == true)
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglAdvanced.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
                else if ((tglSNMPV3.IsChecked == false) && (tglAdvanced.IsChecked == false))
                {
                    Ok_Button.IsEnabled = true;
                    Ok_Button.Opacity = 1;                    
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "tglSNMPV1_Checked");
            }
        }

        /// <summary>
        /// Toogle SNMPv1 Settings UnCheck Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tglSNMPV1_Unchecked(object sender, RoutedEventArgs e)
        {
            // Re-evaluates OK after SNMPv1 is turned off. With SNMPv3 also off, no protocol
            // remains, so OK is disabled whatever advanced mode holds.
            try
            {
                // SNMPv3 and advanced mode both off means nothing is selected.
                if ((tglSNMPV3.IsChecked == false) && (tglAdvanced.IsChecked == false))
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglAdvanced.IsChecked == true))
                {
                    if (IpAddrRangeRadBtn.IsChecked == true)
                    {
                        if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32 && !Ok_Button.IsEnabled)
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32)
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                    }
                }
                else if ((tglSNMPV3.IsChecked == false) && (tglAdvanced.IsChecked == true))
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglAdvanced.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "tglSNMPV1_Unchecked");
            }
        }

        /// <summary>
        /// Toogle All Sub Nets Button Check Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllSubNetsRadBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Records the radio state. OK is recomputed only while SNMPv3 is on, using the
            // credential lengths; otherwise it is left unchanged.
            AllSubnetsSelected = true;
            if (tglSNMPV3.IsChecked == true)
            {
                if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else
                {
                    Ok_Button.IsEnabled = true;
                    Ok_Button.Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Toogle All Sub Nets Button UnCheck Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllSubNetsRadBtn_UnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mirrors the Checked handler. Range text is not considered, so the range radio's own
            // handler settles that case.
            AllSubnetsSelected = false;
            if (tglSNMPV3.IsChecked == true)
            {
                if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else
                {
                    Ok_Button.IsEnabled = true;
                    Ok_Button.Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Toogle Advanced Settings Check Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tglAdvancedSettings_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turning advanced mode on shows the range panels only when the range radio is already
            // checked. It then recomputes OK from the protocol toggles. If only SNMPv1 is on, no
            // branch matches and OK keeps its current state.
            try
            {
                tglAdvanced.Opacity = 1;
                tblAdncdText.Text = Localization.Resources.EnabledText;
                if (IpAddrRangeRadBtn.IsChecked == true)
                {
                    AddressRagePannel.IsEnabled = true;
                    AddressRagePannel.Opacity = 1;
                    FromPannel.IsEnabled = true;
                    FromPannel.Opacity = 1;
                    ToPannel.IsEnabled = true;
                    ToPannel.Opacity = 1;
                }
                else
                {
                    AddressRagePannel.IsEnabled = false;
                    AddressRagePannel.Opacity = 0.5;
                    FromPannel.IsEnabled = false;
                    FromPannel.Opacity = 0.8;
                    ToPannel.IsEnabled = false;
                    ToPannel.Opacity = 0.8;
                }

                // With both protocols on, only the credential lengths are checked here; the range
                // fields are not.
                if ((tglSNMPV1.IsChecked == true) && (tglSNMPV3.IsChecked == true))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
                else if ((tglSNMPV1.IsChecked == false) && (tglSNMPV3.IsChecked == false))
                {
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        if (IpAddrRangeRadBtn.IsChecked == true)
                        {
                            if ((string.IsNullOrEmpty(txtFromRange.Text)) || (string.IsNullOrEmpty(txtToRange.Text)))
                            {
                                Ok_Button.IsEnabled = false;
                                Ok_Button.Opacity = 0.5;
                            }
                            else
                            {
                                Ok_Button.IsEnabled = true;
                                Ok_Button.Opacity = 1;
                            }
                        }
                        else
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "tglAdvancedSettings_Checked");
            }
        }

        /// <summary>
        /// Toogle Advanced Settings Uncheck Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tglAdvancedSettings_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turning advanced mode off dims and disables every range panel, because ranges are
            // ignored outside advanced mode. OK is then recomputed from the protocols. With both
            // off, no branch matches and OK is left unchanged.
            try
            {
                tblAdncdText.Text = Localization.Resources.DisabledText;                                 
                tglAdvanced.Opacity = 0.5;
                AddressRagePannel.IsEnabled = false;
                AddressRagePannel.Opacity = 0.5;
                FromPannel.IsEnabled = false;
                FromPannel.Opacity = 0.8;
                ToPannel.IsEnabled = false;
                ToPannel.Opacity = 0.8;

                // Both protocols on: the SNMPv3 credential lengths decide.
                if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == true))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
                else if ((tglSNMPV1.IsChecked == true) && (tglSNMPV3.IsChecked == false))
                {
                    Ok_Button.IsEnabled = true;
                    Ok_Button.Opacity = 1;
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "tglAdvancedSettings_Unchecked");
            }
        }

        /// <summary>
        /// IP Address Range Button Check Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPAddrRangeRadBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the range radio enables the range panels. OK then also requires both range
            // fields to be non-empty, after the credential checks whenever SNMPv3 is on. For
            // example, SNMPv1 alone with an empty To field disables OK. With both protocols off,
            // no branch matches.
            try
            {
                RangeBasedDiscoverySelected = true;
                AddressRagePannel.IsEnabled = true;
                AddressRagePannel.Opacity = 1;
                FromPannel.IsEnabled = true;
                FromPannel.Opacity = 1;
                ToPannel.IsEnabled = true;
                ToPannel.Opacity = 1;
                if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == true))
                {
                    // Credentials are checked first; the range fields are consulted only when all
                    // three lengths pass.
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(txtFromRange.Text)) && (!string.IsNullOrEmpty(txtToRange.Text)))
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                        else
                        {
                            Ok_Button.IsEnabled = false;
                            Ok_Button.Opacity = 0.5;
                        }
                    }
                }
                else if ((tglSNMPV1.IsChecked == true) && (tglSNMPV3.IsChecked == false))
                {
                    if ((!string.IsNullOrEmpty(txtFromRange.Text)) && (!string.IsNullOrEmpty(txtToRange.Text)))
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(txtFromRange.Text)) && (!string.IsNullOrEmpty(txtToRange.Text)))
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                        else
                        {
                            Ok_Button.IsEnabled = false;
                            Ok_Button.Opacity = 0.5;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IPAddrRangeRadBtn_Checked");
            }
        }

        /// <summary>
        /// IP Address Range Button UnCheck Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPAddrRangeRadBtn_UnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the range radio disables and dims the range panels again. OK no longer
            // depends on range text, so SNMPv1 alone enables it and SNMPv3 needs only valid
            // credentials.
            try
            {
                RangeBasedDiscoverySelected = false;
                AddressRagePannel.IsEnabled = false;
                AddressRagePannel.Opacity = 0.5;
                FromPannel.IsEnabled = false;
                FromPannel.Opacity = 0.8;
                ToPannel.IsEnabled = false;
                ToPannel.Opacity = 0.8;
                // Both protocols on: the credential lengths decide.
                if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == true))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
                else if ((tglSNMPV1.IsChecked == true) && (tglSNMPV3.IsChecked == false))
                {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;  
                }
                else if ((tglSNMPV3.IsChecked == true) && (tglSNMPV1.IsChecked == false))
                {
                    if (string.IsNullOrEmpty(txtUserName.Text) || txtUserName.Text.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxAuthKey.Password.Length < 8 || tbxAuthKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }

                    else if (tbxPrivacyKey.Password.Length < 8 || tbxPrivacyKey.Password.Length > 32)
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IPAddrRangeRadBtn_UnChecked");
            }
        }

        /// <summary>
        /// To Drag the Auto Detect Settings Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoDetectDialog_MouseDown(object sender, MouseButtonEventArgs e)
        { 
            // Same left-button drag as the title bar, but here any exception from DragMove is
            // logged instead of escaping the handler.
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AutoDetectDialog_MouseDown");
            }
        }
        #region Textbox Validations
        /// <summary>
        /// AutoDetect Settings Text Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoDetectSettings_TextChanged(object sender, RoutedEventArgs e)
        {
            // Shared handler for TextBox and PasswordBox changes. On every change it ensures one
            // focus-loss length validator is attached, and then it recomputes OK from all inputs.
            try
            {
                //This block is useful to validate the length of the Status SNMPv3 UserName
                string strObjType = sender.ToString();
                // TextBox.ToString starts with the control's type name, so this separates
                // TextBoxes from PasswordBoxes.
                if (strObjType.Contains("TextBox"))
                {
                    TextBox tbxObj = (TextBox)sender;
                    
                    // Only txtUserName gets the username validator; other text boxes that route
                    // here, such as the range fields, only trigger the OK recomputation below.
                    if(tbxObj.Name == "txtUserName")
                    {
                        // Removing before adding keeps exactly one subscription, even though this
                        // runs on every keystroke.
                        tbxObj.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(ValidateLength_SNMPV3UsrName);
                        tbxObj.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(ValidateLength_SNMPV3UsrName);
                    }
                }
                else
                {
                    //This block is used to validate the Length of the AuthKey and PrivacyKey
                    PasswordBox tbxPassword = (PasswordBox)sender;
                    {
                        // Every non-TextBox sender is cast to PasswordBox. Any other type throws,
                        // and the catch logs it, which also skips the OK recomputation.
                        tbxPassword.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(ValidateLength_AuthPrivKey);
                        tbxPassword.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(ValidateLength_AuthPrivKey);
                    }                   
                }

                // With SNMPv3 on, OK needs a 1-to-32-character username and 8-to-32-character
                // keys, plus non-empty range fields when advanced mode and the range radio are
                // both on. For example, username "u" with keys of 8 and 10 characters enables OK,
                // and a 7-character privacy key disables it.
                if (tglSNMPV3.IsChecked == true)
                {
                    if (tglAdvanced.IsChecked == true)
                    {
                        if (IpAddrRangeRadBtn.IsChecked == true)
                        {
                            if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32 && !string.IsNullOrEmpty(txtFromRange.Text) && !string.IsNullOrEmpty(txtToRange.Text))
                            {
                                Ok_Button.IsEnabled = true;
                                Ok_Button.Opacity = 1;
                            }
                            else
                            {
                                Ok_Button.IsEnabled = false;
                                Ok_Button.Opacity = 0.5;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32)
                            {
                                Ok_Button.IsEnabled = true;
                                Ok_Button.Opacity = 1;
                            }
                            else
                            {
                                Ok_Button.IsEnabled = false;
                                Ok_Button.Opacity = 0.5;
                            }
                        }                        
                    }
                    else if (tglAdvanced.IsChecked == false)
                    {
                        if (!string.IsNullOrEmpty(txtUserName.Text) && txtUserName.Text.Length <= 32 && tbxAuthKey.Password.Length >= 8 && tbxAuthKey.Password.Length <= 32 && tbxPrivacyKey.Password.Length >= 8 && tbxPrivacyKey.Password.Length <= 32)
                        {
                            Ok_Button.IsEnabled = true;
                            Ok_Button.Opacity = 1;
                        }
                        else
                        {
                            Ok_Button.IsEnabled = false;
                            Ok_Button.Opacity = 0.5;
                        }
                    }
                }
                else if ((tglSNMPV3.IsChecked == false) && (tglAdvanced.IsChecked == true))
                {
                    if ((tglSNMPV1.IsChecked == true) && !string.IsNullOrEmpty(txtFromRange.Text) && !string.IsNullOrEmpty(txtToRange.Text))
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AutoDetectSettings_TextChanged");
            }
        }

        /// <summary>
        /// IP Address Input Preview event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPAddress_InputPreview(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of characters other than digits and '.', and setting
            // Handled blocks that input. For example, "a" is blocked and "7" passes. The dotted
            // format itself is checked only on OK.
            Regex regex = new Regex("[^0-9.]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// IP Address Pasting event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextCopyPasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste goes through only when it carries string data made solely of digits and
            // dots; an empty string also passes. Any other data format is cancelled.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                Regex regex = new Regex("[^0-9.]+"); //regex that matches disallowed text

                if (regex.IsMatch(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Function to check the length of the UserName
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateLength_SNMPV3UsrName(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs when the username box loses focus, having been attached by the text-changed
            // handler.
            try
            {
                //Length verification
                TextBox tbxSndr = (TextBox)sender;
                // An empty name or one longer than 32 characters is rejected; for example, 33
                // characters clears the box.
                int nLen = tbxSndr.Text.Length;
                //Validates the length of SNMPv3 Username only when this event is triggered
                if (nLen < 1 || nLen > 32)
                {
                    // Detaches itself first, so moving focus and showing the message box do not
                    // raise this validator again; the next text change attaches it anew.
                    tbxSndr.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(ValidateLength_SNMPV3UsrName);
                    tbxSndr.Focus();
                    MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidLengthUsrName, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                    // The text-changed handler is detached while the box is cleared, so clearing
                    // does not re-attach this validator or recompute OK. OK is then disabled
                    // directly.
                    tbxSndr.TextChanged -= new TextChangedEventHandler(AutoDetectSettings_TextChanged);
                    tbxSndr.Text = string.Empty;
                    tbxSndr.TextChanged += new TextChangedEventHandler(AutoDetectSettings_TextChanged);
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
            }
            
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateLength_SNMPV3UsrName");
            }
        }

        /// <summary>
        /// Function to check the length of the AuthKey and PrivacyKey
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateLength_AuthPrivKey(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs when the auth key or privacy key box loses focus. A key outside 8 to 32
            // characters is cleared and OK is disabled, following the same detach, focus, message
            // and clear sequence as the username check.
            try
            {
                //Length verification
                PasswordBox tbxObj = (PasswordBox)sender;
                // For example, a 7-character key or a 33-character key fails, while 8 or 32
                // characters pass.
                int nLen = tbxObj.Password.Length;

                //Validates the length of the AuthKey or PrivacyKey only when this event is triggered
                if (nLen < 8 || nLen > 32)
                {
                    tbxObj.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(ValidateLength_AuthPrivKey);
                    tbxObj.Focus();
                    // Only a box named exactly "tbxAuthKey" gets the auth-key message; every other
                    // PasswordBox gets the privacy-key message.
                    if (tbxObj.Name == "tbxAuthKey")
                    {
                        MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidLengthAuthKey, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                    }
                    else
                    {
                        MessageWindowResult msgButtonResult = MessageWindow.Show(Localization.Resources.InvalidLengthPrivacyKey, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error, false);
                    }
                    // PasswordChanged is detached while the box is cleared, so
                    // AutoDetectSettings_TextChanged does not re-attach this validator during the
                    // reset.
                    tbxObj.PasswordChanged -= new RoutedEventHandler(AutoDetectSettings_TextChanged);
                    tbxObj.Password = string.Empty;
                    tbxObj.PasswordChanged += new RoutedEventHandler(AutoDetectSettings_TextChanged);
                    Ok_Button.IsEnabled = false;
                    Ok_Button.Opacity = 0.5;
                }
            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateLength_AuthPrivKey");
            }
        }
        #endregion
    }
}
