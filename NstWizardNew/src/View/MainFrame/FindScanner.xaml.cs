/*
 * Runs a modal dialog that adds a scanner the user names by IP address or by host name: it checks
 * the entry, validates the device, then registers it in the owning scanner control and in the NST
 * data file. The OK handler first rejects entries already in the control's list. It then awaits
 * DoValidateOperation, which checks the IP format or resolves the host name through DNS and
 * DnsToIP, pings the device and runs the Validator, showing a message window and returning null on
 * any failure. On success the scanner is appended to the control's observable list and merged into
 * the deleted, my, available and scanner sections of the XML file. The device's response is then
 * saved beside that file. The radio buttons switch which input box is editable, and the
 * text-change handlers enable OK while the edited box has text.
 */
using Mfpngbh;
using NstWizardNew.Model.NetworkScan;
using NstWizardNew.View.StepbyFrame;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace NstWizardNew.View.MainFrame
{
    /// <summary>
    /// Interaction logic for FindScanner.xaml
    /// </summary>
    public partial class FindScanner : Window
    {
        /// <summary>
        /// Scanner control that opened this dialog. Its observable list is both the source of the
        /// duplicate check and the target of added scanners, and its status text blocks are toggled
        /// on load and after a successful add.
        /// </summary>
        UCScanner _Scan;
        /// <summary>
        /// Window_Loaded and the OK handler dereference _Scan without a null check, so callers must
        /// pass a live control.
        /// </summary>
        public FindScanner(ref UCScanner Scan)
        {
            InitializeComponent();
            _Scan = Scan;
        }

        /// <summary>
        /// DragMove needs the left button to be down, which is why only left-button presses on the
        /// title area start a window drag.
        /// </summary>
        private void TitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }

        // Method to return the IP/Host name assigned by user
        private string GetCopierIdentifier()
        {
            string strCopierIdentifier = string.Empty;

            // Determine whether to validate IP Address OR Host Name
            if (RbtIP.IsChecked == true)
            {
                // IsChecked is a nullable bool, so a null state falls to the host-name branch; the
                // text is returned untrimmed.
                strCopierIdentifier = TxtIpaddr.Text;
            }
            else
            {
                strCopierIdentifier = TxtHostAdd.Text;
            }

            return strCopierIdentifier;
        }

        /// <summary>
        /// Disables OK and shows the wait cursor for the whole add. Every early return restores
        /// both, exceptions are only logged, and the finally block re-enables OK in every case.
        /// </summary>
        private async void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            BtnOk.IsEnabled = false;
            this.Cursor = Cursors.Wait;
            MFPValidatorMsgWindow _validatorMessage = new MFPValidatorMsgWindow();
            string subIP = string.Empty;
            string messageText = string.Empty;
            // Convert.ToBoolean maps a null IsChecked to false, so an undetermined host button
            // means IP mode.
            bool bIsHostName = Convert.ToBoolean(RbtHost.IsChecked);

            try
            {
                // Gets the proper IP Address or Host Name as input by user
                string strCopierIdentifier = GetCopierIdentifier();

                // begin validation
                SerializeManager.Scanner mfp = new SerializeManager.Scanner();
                
                // This scanner object is passed into validation, which in host-name mode fills its
                // IPAddress from DNS; later code relies on that to name the response file.
                mfp.UseHostName = bIsHostName;
                mfp.SelectedScanner = true;
                mfp.CheckedScanner = true;
                if (bIsHostName == true)
                {
                    mfp.HostName = TxtHostAdd.Text.Trim();
                }
                else
                {
                    mfp.IPAddress = TxtIpaddr.Text;
                }

                // Compares the untrimmed user text against both the IP address and the host name
                // of every listed scanner, so text equal to any entry's IP or host name blocks the
                // add.
                var s = _Scan._observableScannersList.FirstOrDefault(item=>item.IPAddress == strCopierIdentifier||item.HostName == strCopierIdentifier);
                if (s != null)
                {
                    // Spaces pad the identifier inside the localized message text.
                    subIP = " " + strCopierIdentifier + " ";
                    messageText = String.Format(Localization.Resources.CopierUnableToAddText, subIP);
                    _validatorMessage.SetMessageForDialogue(messageText, Localization.Resources.ScannerPresentInListText);
                    _validatorMessage.ShowActivated = true;
                    _validatorMessage.Owner = this;
                    _validatorMessage.ShowDialog();
                    BtnOk.IsEnabled = true;
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                // A null result means DoValidateOperation has already shown its own message, so
                // only the cursor and button are restored here.
                var scannerInfo = await DoValidateOperation(strCopierIdentifier, bIsHostName,mfp);
                if (scannerInfo == null)
                {
                    BtnOk.IsEnabled = true;
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                // ok. Scanner is added. update the file & close the control.
                _Scan._observableScannersList.Add(scannerInfo.Item1);

                // Remove the scanner from Deleted Scanners and add it to My & Available Scanners
                NSTData nstParam = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML,
                          typeof(NSTData)) as NSTData;
                CopierItem copier = new CopierItem();
                // If the file does not deserialize to NSTData, no section is updated, but the
                // response file below is still written.
                if (nstParam != null)
                {
                    DeletedScanners deletedscanners = nstParam.DeletedScanners;
                    if (deletedscanners != null && deletedscanners.Count > 0)
                    {
                        // A re-added scanner is removed from the deleted list by ID, so it no
                        // longer counts as deleted.
                        var copier1 = deletedscanners.Items.FirstOrDefault(item => item.ID == scannerInfo.Item1.ID);
                        if (copier1 != null)
                        {
                            deletedscanners.Remove(copier1);
                        }
                    }
                    MyScanners MyScanners = nstParam.MyScanners;
                    if(MyScanners!=null)
                    {
                        // An entry is added only when no item with this ID exists, so adding the
                        // same device again creates no duplicate; the new entry carries only the
                        // ID.
                        var copier2 = MyScanners.Items.FirstOrDefault(item => item.ID == scannerInfo.Item1.ID);
                        if (copier2 == null)
                        {
                            copier2 = new CopierItem();
                            copier2.ID = scannerInfo.Item1.ID;
                            MyScanners.Add(copier2);
                        }
                    }
                    AvailableScanners AvailableScanners = nstParam.AvailableScanners;
                    if (AvailableScanners != null)
                    {
                        // Same ID-based rule as for My scanners: a bare ID entry is created only
                        // if missing.
                        var copier3 = AvailableScanners.Items.FirstOrDefault(item => item.ID == scannerInfo.Item1.ID);
                        if (copier3 == null)
                        {
                            copier3 = new CopierItem();
                            copier3.ID = scannerInfo.Item1.ID;
                            AvailableScanners.Add(copier3);
                        }
                    }
                    Scanners ScannerData = nstParam.ScannerData;
                    if (ScannerData != null)
                    {
                        // Unlike the other sections, scanner data is matched by IP address rather
                        // than ID, and the full scanner object is stored.
                        var scn2 = ScannerData.Items.FirstOrDefault(item => item.IPAddress == scannerInfo.Item1.IPAddress);
                        if (scn2 == null)
                        {
                            ScannerData.Add(scannerInfo.Item1);
                        }
                    }

                    // The whole document is written back once, after all four sections have been
                    // changed.
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(nstParam, App.NSTDataXML);
                }

                // Store the response into a file for future reference
                string directoryPath = System.IO.Path.GetDirectoryName(App.NSTDataXML);

                //Replace ipaddress. as . to handle ipv6 format , avoid App exception
                string rIP = mfp.IPAddress;
                // Colons are not allowed in Windows file names, so an IPv6 address such as
                // 2001:db8::5 becomes 2001.db8..5 in the file name.
                rIP = rIP.Replace(":", ".");

                string copierResponseFile = string.Format("{0}\\{1}_SoapResponse.xml", directoryPath, rIP);
                
                // Srdx devices have their XmlDocument (Item3) saved. Other models have the string
                // response (Item2) written as UTF-8, replacing any earlier file for that address.
                if (mfp.MfpModel == (int)MfpModel.Srdx)
                {
                    if (scannerInfo.Item2 != null)
                    {
                        scannerInfo.Item3.Save(copierResponseFile);
                    }
                }
                else
                {
                    System.IO.File.WriteAllText(@copierResponseFile, scannerInfo.Item2, Encoding.UTF8);
                }

                // Rebinds the list and swaps the scanning status texts for the added status before
                // the dialog closes.
                _Scan.lbScanner.ItemsSource = _Scan._observableScannersList;
                _Scan.txtscanstatus.Visibility = _Scan.txtscanstatusNoScan.Visibility = _Scan.txtscanstatusSearch.Visibility = Visibility.Collapsed;
                _Scan.txtAddscanstatus.Visibility = System.Windows.Visibility.Visible;
                // Enable Ok button as soon as device is added
                BtnOk.IsEnabled = true;
                this.Cursor = Cursors.Arrow;
                this.Close();
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                LogUtility.Logger.WriteLog(ex.Message, "Add MFP");
            }
            finally
            {
                BtnOk.IsEnabled = true;  // Enable Ok button in case of exception
            }
        }

        /// <summary>
        /// Runs the checks in order: IP format (IP mode only), DNS resolution (host mode only),
        /// ICMP reachability, then Validator.ValidateScanner. Each failure shows a modal message
        /// owned by this window and returns null. Success returns the validated scanner, its string
        /// response and its XML document.
        /// </summary>
        public async Task<Tuple<SerializeManager.Scanner, string, XmlDocument>> DoValidateOperation(string IPAddressOrName, bool _isHostName,SerializeManager.Scanner scanner)
        {
            Validator validatorObj = new Validator();
            ProfileOperations.PingIcmp pingIcmp = new ProfileOperations.PingIcmp();
            MFPValidatorMsgWindow _validatorMessage = new MFPValidatorMsgWindow();
            string strNotConnectedMsg = string.Empty;
            string IPAddress = IPAddressOrName;
            bool bCopierAddressing_HostName = false;

            // Check if IP address provided by the user is valid
            if (_isHostName == false && !validatorObj.ValidateIPAddress(IPAddressOrName))
            {
                string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                _validatorMessage.SetMessageForDialogue(messageText, Localization.Resources.IllegalIPOrHostName);
                _validatorMessage.ShowActivated = true;
                _validatorMessage.Owner = this;
                _validatorMessage.ShowDialog();
                return null;
            }

            if (_isHostName)
            {
                System.Net.IPAddress[] ipEntry = null;
                try
                {
                    // A lookup exception is logged and leaves ipEntry null, which leads to the
                    // illegal IP or host name message below.
                    ipEntry = System.Net.Dns.GetHostAddresses(IPAddressOrName);
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "Validate Host Name");
                }


                if (ipEntry != null)
                {

                    // The resolved address replaces the host name for the ping and validation, and
                    // it is stored on the caller's scanner object.
                    IPAddress = DnsToIP(ipEntry);
                    scanner.IPAddress = IPAddress;
                    scanner.UseHostName = true;
                    bCopierAddressing_HostName = true;
                }
                else
                {
                    string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                    _validatorMessage.ShowActivated = true;
                    _validatorMessage.Owner = this;
                    _validatorMessage.SetMessageForDialogue(messageText ,Localization.Resources.IllegalIPOrHostName);
                    _validatorMessage.ShowDialog();
                    return null;
                }
            }

            // An unreachable address skips validation and shows the cannot-be-reached message.
            if (pingIcmp.IsReachable(IPAddress))
            {
                Tuple<SerializeManager.Scanner, string, string, XmlDocument> scannerInfo =
                          await validatorObj.ValidateScanner(IPAddress, scanner, false);
                // Proxy information is saved after every validation attempt, whether or not it
                // succeeded.
                validatorObj.SaveProxyInfoToNstDataFile();
                // A null Item1 marks failure, with Item2 as a reason code: "AlredyExist",
                // "ServerNotFound", the NetScanDisabledMfp name (compared case-insensitively), or
                // anything else, which gets the generic error. Every failing branch ends in null.
                if (scannerInfo.Item1 == null)
                {
                    if (scannerInfo.Item2 == "AlredyExist")
                    {
                        string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        _validatorMessage.ShowActivated = true;
                        _validatorMessage.Owner = this;
                        _validatorMessage.SetMessageForDialogue(messageText, Localization.Resources.ScannerPresentInListText);
                        _validatorMessage.ShowDialog();
                        return null;
                    }
                    else if (scannerInfo.Item2 == "ServerNotFound")
                    {
                        string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        _validatorMessage.ShowActivated = true;
                        _validatorMessage.Owner = this;
                        strNotConnectedMsg = string.Format(Localization.Resources.DeviceIsNotValidText, IPAddress);
                        _validatorMessage.SetMessageForDialogue(messageText,strNotConnectedMsg);
                        _validatorMessage.ShowDialog();
                    }
                    else if (string.Compare(scannerInfo.Item2, MFPFeatures.NetScanDisabledMfp.ToString(), true) == 0)
                    {
                        string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        _validatorMessage.ShowActivated = true;
                        _validatorMessage.Owner = this;
                        strNotConnectedMsg = string.Format(Localization.Resources.NSTErrorNetScanNotInstalled, IPAddress);
                        _validatorMessage.SetMessageForDialogue(messageText, strNotConnectedMsg);
                        _validatorMessage.ShowDialog();
                    }
                    else
                    {
                        string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                        _validatorMessage.ShowActivated = true;
                        _validatorMessage.Owner = this;
                        _validatorMessage.SetMessageForDialogue(messageText, Localization.Resources.E_UNEXPECTEDVALIDATIONERR);
                        _validatorMessage.ShowDialog();
                    }
                    return null;
                }
                else if (String.IsNullOrEmpty(scannerInfo.Item3) && scannerInfo.Item1.MfpModel == (int)MfpModel.Mfp)
                {
                    string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                    _validatorMessage.ShowActivated = true;
                    _validatorMessage.Owner = this;
                    _validatorMessage.SetMessageForDialogue(messageText, string.Format(Localization.Resources.DeviceIsNotValidText, IPAddress));
                    _validatorMessage.ShowDialog();
                    return null;
                }
                else
                {
                  
                    // UseHostName is set from whether DNS resolution took place, overriding what
                    // ValidateScanner returned. The result keeps Item1, Item3 and Item4 and drops
                    // Item2.
                    scannerInfo.Item1.UseHostName = bCopierAddressing_HostName;
                    return new Tuple<SerializeManager.Scanner, string, XmlDocument>(scannerInfo.Item1, scannerInfo.Item3, scannerInfo.Item4);
                }

            }
            else
            {
                string messageText = String.Format(Localization.Resources.CopierUnableToAddText, IPAddressOrName);
                string msgPrinter = string.Format(Localization.Resources.MFPCannotBeReach,IPAddressOrName);
                _validatorMessage.ShowActivated = true;
                _validatorMessage.Owner = this;
                _validatorMessage.SetMessageForDialogue(messageText, msgPrinter);
                _validatorMessage.ShowDialog();
                return null;
            }

        }

        public string DnsToIP(IPAddress[] ipEntry)
        {
            string ip= string.Empty;
            try
            {
                for (int i = 0; i < ipEntry.Length; i++)
                {

                    //Fetching Ip Address of corresponding  HostName

                    IPAddress curAdd = ipEntry[i];

                    // Check if the ip address is loopback or not and proceed further
                    if ((IPAddress.IsLoopback(curAdd) == false) && (curAdd.IsIPv6LinkLocal == false))
                    {
                        IPAddress validIp;
                        // validate each ip address whether it is valid or not
                        if (IPAddress.TryParse(curAdd.ToString(), out validIp) == true)
                        {
                            // IPv4 and IPv6 both return immediately, so whichever usable address
                            // comes first wins, with no preference for IPv4.
                            if (validIp.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                ip = validIp.ToString();
                                return ip;
                            }

                            if (validIp.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                            {
                                ip = validIp.ToString();
                                return ip;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception is logged, and the empty or last-set string is returned.
                LogUtility.Logger.WriteLog(ex.Message, "DnsToIP");
            }

            return ip;
        }

        private void Btncancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _Scan.txtAddscanstatus.Visibility = _Scan.txtscanstatus.Visibility = Visibility.Collapsed;
            // Checking IP here raises RbtIP_Checked, so the host box starts disabled and dimmed.
            RbtIP.IsChecked = true;
        }

        private void TxtIpaddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any non-empty text, even whitespace, enables OK; the real checks happen on
                // click.
                if (TxtIpaddr.Text.Length > 0)
                {
                    BtnOk.IsEnabled = true;
                }
                else
                {
                    BtnOk.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "TxtIpaddr_TextChanged");
            }
        }

        private void TxtHostAdd_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Mirrors the IP box rule for the host-name box.
                if (TxtHostAdd.Text.Length > 0)
                {
                    BtnOk.IsEnabled = true;
                }
                else
                {
                    BtnOk.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "TxtHostAdd_TextChanged");
            }
        }

        private void RbtHost_Checked(object sender, RoutedEventArgs e)
        {
            // Only the selected mode's box is editable; the other is disabled and dimmed to half
            // opacity but keeps its text.
            TxtHostAdd.IsEnabled = true;
            TxtHostAdd.Opacity = 1;
            TxtIpaddr.IsEnabled = false;
            TxtIpaddr.Opacity = 0.5;
        }

        private void RbtIP_Checked(object sender, RoutedEventArgs e)
        {
            // Reverse of RbtHost_Checked: the IP box becomes editable and the host-name box is
            // dimmed.
            TxtIpaddr.IsEnabled = true;
            TxtIpaddr.Opacity = 1;
            TxtHostAdd.IsEnabled = false;
            TxtHostAdd.Opacity = 0.5;
        }
    }
}
