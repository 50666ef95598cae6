/*
 * Runs a WPF dialog for choosing the original paper size, the send size and the rotation for a
 * remote scan, reading and writing the settings held in the RemoteScanSession instance. The
 * constructor snapshots the current session values so Cancel can restore them, then fills the
 * labels from the session's capability tables and localized resource strings. Choices are made in
 * PaperSize and CustomSize popups hosted in the GdChild grid, and PaperSize's static buffers hold
 * the pending choice until OK copies them into the session. While the dialog is loaded, a
 * background loop polls device status every two seconds and refreshes the detected-size label on
 * the UI thread. A static semaphore guards the reads of the session's detected sizes.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Net.Sockets;
using System.Xml.Linq;
using SerializeManager;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Resources;
using System.Globalization;
using System.Windows.Threading;
using NetworkScannerToolNew.Localization;
using System.Security.Cryptography;
using RemoteScan.ScanSettings;


namespace NetworkScannerToolNew.RemoteScan
{
    /// Interaction logic for OriginalSettings.xaml
    public partial class OriginalSettings : Window
    {
        #region Local Variables

        /// <summary>
        /// The constructor always overwrites both of these, so the 10080 initializer only matters
        /// before construction finishes.
        /// </summary>
        private string MfpIpAddress = string.Empty;
        private int OsaPortNo = 10080;
        private Popup popup;
        private RemoteScanSession ins;
        /// <summary>
        /// Loop condition for DoGetDeviceStatus. It is set on Loaded and cleared on Unloaded, or
        /// when Closing is raised with non-null args, so polling stops after its current pass.
        /// </summary>
        private bool IsControlLoaded = false;
        /// <summary>
        /// Changed only by the two rotation radio-button tap handlers and read only by
        /// BtnOK_Tapped. OK writes rot_90 when this is true and rot_off otherwise.
        /// </summary>
        private bool IsRotationOn = false;
        /// <summary>
        /// Holds the custom-size popup in a field, unlike the size-list popups, which are locals of
        /// their tap handlers.
        /// </summary>
        public Popup popcustomSize;
        private CustomSize customSize;
        /// <summary>
        /// True while the pointer is outside the hosted popup content. The popup's MouseEnter and
        /// MouseLeave toggle it, and the mouse-down and closing handlers dismiss the open popup
        /// only when it is true.
        /// </summary>
        public bool MouseOuter = true;
        /// <summary>
        /// Static, so it is shared by every instance of this dialog. With a count of 1 it acts as a
        /// mutex: UpdateDetectedPaperSize holds it while reading the feeder and platen sizes, and
        /// DoGetDeviceStatus waits on it after each successful status fetch.
        /// </summary>
        private static SemaphoreSlim m_lockSession = new SemaphoreSlim(1);
        /// <summary>
        /// Session values as they were when the dialog opened, restored by CancelBtn_Click.
        /// </summary>
        private string SavedOriginalSize, SavedOriginalSizeDisplay, SavedSendSize, SavedRotation;
        #endregion   

        #region Initialize

        public OriginalSettings(string MfpIp, int OsaPort)
        {
            InitializeComponent();
            MfpIpAddress = MfpIp;
            OsaPortNo = OsaPort;
            ins = RemoteScanSession.GetInstance();
            // The snapshot must come before InitializeUI, because InitializeUI can rewrite
            // OriginalSize (blank becomes auto) and SendSize (forced to auto for special
            // originals).
            SavedOriginalSize = ins.OriginalSize;
            SavedOriginalSizeDisplay = ins.OriginalSizeDisplay;
            SavedSendSize = ins.SendSize;
            SavedRotation = ins.Rotation;
            InitializeUI();
            
           
        }

     

       /// <summary>
       /// Fills the labels, the radio buttons and the PaperSize buffers from the session. An
       /// exception is only logged, and any steps after it are skipped.
       /// </summary>
       private void InitializeUI()
        {
            try
            {
                string buf;

                Dictionary<string, string> uiTable = ins.Options.OriginalSizeOption.GetCapableOptions();
                UpdateOriginalSizeText();

                uiTable = ins.Options.OriginalSizeOption.GetCapableOptions();
                // TryGetValue leaves buf null when SendSize has no entry in the table, so the
                // label falls back to the literal Auto. paperSize_selectionClosed later tests for
                // that exact literal.
                uiTable.TryGetValue(ins.SendSize, out buf);
                txtSaveSize.Content = buf == null ? "Auto" : buf;

                Dictionary<string, string> itemRotationValue = ins.Options.RotationOption.GetCapableOptions();
                // Any rotation value other than rot_off, including null, checks the 90-degree
                // button.
                if ("rot_off".Equals(ins.Rotation))
                {
                    rbRotOff.IsChecked = true;
                }
                else
                {
                    rbRot90.IsChecked = true;
                }

                // A blank or whitespace-only original size is stored back into the session as
                // auto.
                ins.OriginalSize = string.IsNullOrEmpty(ins.OriginalSize.Trim()) ? "auto" : ins.OriginalSize;

                // Seeds PaperSize's static buffers with the current session values, so OK leaves
                // the session as it is if nothing is picked. The send-size display buffer gets the
                // localized name from SetStoreSizeContent.
                PaperSize.OriginalSizeDisplayBuf = ins.OriginalSizeDisplay;
                PaperSize.OriginalSizeBuf = ins.OriginalSize;
                PaperSize.SendSizeDisplayBuf = SetStoreSizeContent(ins.SendSize);
                PaperSize.SendSizeBuf = ins.SendSize;
                // Async void and not awaited: it runs synchronously up to its first await, and the
                // rest of InitializeUI continues from there.
                UpdateDetectedPaperSize();
                

                // May force ins.SendSize to auto after it was copied into SendSizeBuf above.
                EnableSaveSizeCtrl();
                BtnCustomSizeReg.FontSize = 12.0;
                BtnCustomSizeReg.Padding = new Thickness(12.0, 4.0, 12.0, 4.0);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "InitializeUI");
            }
        }
        #endregion

        #region Download data from MFP

        /// <summary>
        /// Shows the size the device detected, but only when the original size is auto. Otherwise
        /// the label is dimmed to half opacity and keeps its default resource text. Feeder
        /// detection wins over platen detection: a feeder value of unknown or JAM falls through to
        /// the platen, and if both are unknown the default text stays. Example: feeder unknown and
        /// platen a4 shows the resource string keyed a4 if one exists, and the text a4 otherwise.
        /// </summary>
        private async void UpdateDetectedPaperSize()
        {
            bool lockHeld = false;
            try
            {
                var DetectedSize = Localization.Resources.tbCurrentDetectedSize;

                if ("auto".Equals(ins.OriginalSize))
                {
                    // Awaiting here means the read can wait for another holder, such as the
                    // polling loop. The method is async void, so callers do not wait for it.
                    await m_lockSession.WaitAsync();
                    lockHeld = true;
                    if (!"unknown".Equals(ins.FeederDetectSize) && !"JAM".Equals(ins.FeederDetectSize))
                    {
                        DetectedSize = ins.FeederDetectSize;
                    }
                    else if (!"unknown".Equals(ins.PlatenDetectSize))
                    {
                        DetectedSize = ins.PlatenDetectSize;
                    }
                    // lockHeld is cleared before Release so that the catch block does not release
                    // a second time.
                    lockHeld = false;
                    m_lockSession.Release();
                    tbCurrentDetectedSize.Opacity = 1;
                }
                else
                {
                    tbCurrentDetectedSize.Opacity = 0.5;
                }

                if (DetectedSize == null || string.IsNullOrEmpty(DetectedSize))
                {
                    tbCurrentDetectedSize.Text = Localization.Resources.tbCurrentDetectedSize;
                }
                else
                {
                    // With tryParents false, only the current culture's own resource set is
                    // searched, with no fallback to parent cultures. The detected value is used as
                    // a resource key, and the raw value is shown when GetString finds no string
                    // for it.
                    ResourceSet resourceSet = NetworkScannerToolNew.Localization.Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, false);
                    string resourceString = resourceSet.GetString(Convert.ToString(DetectedSize));
                    tbCurrentDetectedSize.Text = !string.IsNullOrEmpty(resourceString) ? resourceString : DetectedSize;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateDetectedPaperSize");
                // Releases only if the exception came while the semaphore was held, which keeps
                // its count at 1.
                if (lockHeld)
                {
                    m_lockSession.Release();
                }
            }
        }

        /// <summary>
        /// Sets the original-size label from the committed ins.OriginalSize. A value containing
        /// CustomSize shows the registered item's name, a value in the capability table shows that
        /// table's text, and any other value goes through SetOriginalSizeContent. Any exception
        /// resets the session to auto and refreshes the detected-size label.
        /// </summary>
        public void UpdateOriginalSizeText()
        {

            try
            {
                Dictionary<string, string> uiTable = ins.Options.OriginalSizeOption.GetCapableOptions();
                string buf;
                if (ins.OriginalSize.Contains("CustomSize"))
                {
                    // First throws when no registered item has this Id, and the catch then falls
                    // back to auto.
                    CustomSizeItem item = ins.CustomSizeItemsList.First(i => i.Id.Equals(ins.OriginalSize));
                    if (item != null)
                    {
                        // The session's display value is set to the Id, for example CustomSize2,
                        // while the label shows the item's name.
                        ins.OriginalSizeDisplay = ins.OriginalSize;
                        txtOriginalSize.Content = item.SizeName;
                    }
                    else
                    {
                        ins.OriginalSize = "auto";
                        ins.OriginalSizeDisplay = ins.OriginalSize;
                        txtOriginalSize.Content = Localization.Resources.auto;
                        UpdateDetectedPaperSize();
                    }
                }
                else
                {
                    uiTable.TryGetValue(ins.OriginalSize, out buf);
                    // A value missing from the capability table is mapped by
                    // SetOriginalSizeContent, which names a few special sizes and turns everything
                    // else into the localized auto text.
                    if (string.IsNullOrEmpty(buf))
                    {
                        string v_SizeContent = SetOriginalSizeContent(ins.OriginalSize);
                        txtOriginalSize.Content = v_SizeContent;
                    }
                    else
                    {
                        txtOriginalSize.Content = buf;
                    }
                }
                // Final guard: if the chosen text is empty, the raw key is shown instead. A null
                // Content makes ToString throw into the catch.
                if (string.IsNullOrEmpty(txtOriginalSize.Content.ToString()))
                {
                    txtOriginalSize.Content = ins.OriginalSize;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateOriginalSizeText");
                ins.OriginalSize = "auto";
                ins.OriginalSizeDisplay = ins.OriginalSize;
                txtOriginalSize.Content = Localization.Resources.auto;
                UpdateDetectedPaperSize();
            }
        }

        /// <summary>
        /// Maps special original sizes to localized names. Any other key, for example a4 or
        /// CustomSize1, yields the localized auto text, unlike SetStoreSizeContent, which returns
        /// unknown keys unchanged.
        /// </summary>
        private string SetOriginalSizeContent(string mapValue)
        {
            string sizeValue2 = string.Empty;
            switch (mapValue)
            {
                case ("long"):
                    sizeValue2 = Localization.Resources.Size_longText;
                    break;
                case ("japanese_postcard_a6"):
                    sizeValue2 = Localization.Resources.japanese_postcard_a6;
                    break;
                case ("card"):
                    sizeValue2 = Localization.Resources.card;
                    break;
                case ("businesscard"):
                    sizeValue2 = Localization.Resources.businesscard;
                    break;
                case ("lsize"):
                    sizeValue2 = Localization.Resources.lsize;
                    break;
                case ("2lsize"):
                    sizeValue2 = Localization.Resources.Size2lText;
                    break;
                default:
                    sizeValue2 = Localization.Resources.auto;
                    break;
            }
            return sizeValue2;
        }
        /// <summary>
        /// Maps a send-size key to its localized name. Unmapped keys are returned as they are, so a
        /// key such as x is shown literally.
        /// </summary>
        private string SetStoreSizeContent(string mapValue)
        {
            string sizeValue = string.Empty;
            switch (mapValue)
            {
                case ("auto"):
                    sizeValue = Localization.Resources.auto;
                    break;
                case ("a3"):
                    sizeValue = Localization.Resources.a3;
                    break;
                case ("a4"):
                    sizeValue = Localization.Resources.a4;
                    break;
                case ("a4_r"):
                    sizeValue = Localization.Resources.a4_r;
                    break;
                case ("a5"):
                    sizeValue = Localization.Resources.a5;
                    break;
                case ("a5_r"):
                    sizeValue = Localization.Resources.a5_r;
                    break;
                case ("a6"):
                    sizeValue = Localization.Resources.a6;
                    break;
                case ("a6_r"):
                    sizeValue = Localization.Resources.a6_r;
                    break;
                case ("b4"):
                    sizeValue = Localization.Resources.b4;
                    break;
                case ("b5"):
                    sizeValue = Localization.Resources.b5;
                    break;
                case ("b5_r"):
                    sizeValue = Localization.Resources.b5_r;
                    break;
                case ("ledger"):
                    sizeValue = Localization.Resources.ledger;
                    break;
                case ("letter"):
                    sizeValue = Localization.Resources.letter;
                    break;
                case ("letter_r"):
                    sizeValue = Localization.Resources.letter_r;
                    break;
                case ("8_1/2x13_2/5"):
                    sizeValue = Localization.Resources.Size_8_1_2x13_2_5;
                    break;
                case ("legal"):
                    sizeValue = Localization.Resources.legal;
                    break;
                case ("invoice"):
                    sizeValue = Localization.Resources.invoice;
                    break;
                case ("invoice_r"):
                    sizeValue = Localization.Resources.invoice_r;
                    break;
                case ("foolscap"):
                    sizeValue = Localization.Resources.foolscap;
                    break;
                case ("8k"):
                    sizeValue = Localization.Resources.Size8k;
                    break;
                case ("16k"):
                    sizeValue = Localization.Resources.Size16k;
                    break;
                case ("16k_r"):
                    sizeValue = Localization.Resources.Size16k_r;
                    break;
                case ("long"):
                    sizeValue = Localization.Resources.Size_longText;
                    break;
                case ("8_1/2x13_1/2"):
                    sizeValue = Localization.Resources.Size_8_1_2x13_1_2;
                    break;
                default:
                    sizeValue = mapValue;
                    break;

            }
            return sizeValue;
        }
        /// <summary>
        /// The listed originals are special media and the five custom slots, and none of them can
        /// take a chosen send size. For these, SendSize is forced to auto in the session and the
        /// send-size label is disabled and dimmed. Any other original re-enables the label without
        /// changing SendSize. On an exception the label is left enabled.
        /// </summary>
        private void EnableSaveSizeCtrl()
        {
            try
            {
                switch (ins.OriginalSize)
                {
                    case "long":
                    case "card":
                    case "japanese_postcard_a6":
                    case "businesscard":
                    case "lsize":
                    case "2lsize":
                    case "CustomSize1":
                    case "CustomSize2":
                    case "CustomSize3":
                    case "CustomSize4":
                    case "CustomSize5":
                    case "business_card":
                    case "photo_l":
                        ins.SendSize = "auto";
                        txtSaveSize.Content = Localization.Resources.auto;
                        txtSaveSize.IsEnabled = false;
                        txtSaveSize.Opacity = 0.5;
                        break;
                    default:
                        txtSaveSize.IsEnabled = true;
                        txtSaveSize.Opacity = 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EnableSaveSizeCtrl");
                txtSaveSize.IsEnabled = true;
                txtSaveSize.Opacity = 1;
            }
        }

        /// <summary>
        /// Applies the same rule as EnableSaveSizeCtrl, but keyed on the pending
        /// PaperSize.OriginalSizeBuf, so the send-size label follows a popup choice before OK
        /// commits it. It writes ins.SendSize directly but does not change PaperSize.SendSizeBuf.
        /// </summary>
        private void EnableSaveSizeTempCtrl()
        {
            try
            {
                switch (PaperSize.OriginalSizeBuf)
                {
                    case "long":
                    case "card":
                    case "japanese_postcard_a6":
                    case "businesscard":
                    case "lsize":
                    case "2lsize":
                    case "CustomSize1":
                    case "CustomSize2":
                    case "CustomSize3":
                    case "CustomSize4":
                    case "CustomSize5":
                    case "business_card":
                    case "photo_l":
                        ins.SendSize = "auto";
                        txtSaveSize.Content = Localization.Resources.auto;
                        txtSaveSize.IsEnabled = false;
                        txtSaveSize.Opacity = 0.5;
                        break;
                    default:
                        txtSaveSize.IsEnabled = true;
                        txtSaveSize.Opacity = 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EnableSaveSizeCtrl");
                txtSaveSize.IsEnabled = true;
                txtSaveSize.Opacity = 1;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Opens the original-size list (PaperSize mode 0) as a popup in GdChild, after ClearDialog
        /// dismisses any popup already open. The top margin differs for each opener (48 here, 165
        /// for send size, 242 for custom sizes) and sets where the popup and its pointer shape sit.
        /// </summary>
        private async void txtOriginalSize_Tapped(object sender, RoutedEventArgs e)
        {
            try
            {
                await ClearDialog();
                PaperSize paperSize = new PaperSize(0, this);
                // Keeps MouseOuter current, so clicks inside the popup are not treated as outside
                // clicks by the window's mouse-down handler.
                paperSize.MouseEnter += Grid_MouseEnter;
                paperSize.MouseLeave += Grid_MouseLeave;
                paperSize.selectionClosed += new System.EventHandler(paperSize_selectionClosed);
                GdChild.Visibility = Visibility.Visible;
                paperSize.VerticalAlignment = PolyShape.VerticalAlignment = VerticalAlignment.Top;
                paperSize.Margin = new Thickness(2.0);
                PolyShape.Margin = paperSize.polyFileType.Margin = new Thickness(0.0, 48.0, 0.0, 0.0);
                // Clearing before adding keeps at most one popup in GdChild. The mouse-down and
                // closing handlers rely on this because they inspect only Children[0].
                GdChild.Children.Clear();
                Popup popup = new Popup();
                popup.Child = paperSize;
                // With StaysOpen false, WPF closes the popup on a mouse click outside it.
                popup.StaysOpen = false;
                popup.AllowsTransparency = true;
                popup.PlacementTarget = GdChild;
                popup.Placement = PlacementMode.RelativePoint;
                GdChild.Children.Add(popup);
                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "txtOriginalSize_Tapped");
            }
        }

        /// <summary>
        /// Runs when the original-size list closes. It first refreshes the labels from the
        /// committed session values, then re-evaluates the send-size label against the pending
        /// choice and overrides the original-size label with the pending display buffer.
        /// </summary>
        private void paperSize_selectionClosed(Object sender, EventArgs e)
        {
            try
            {
                IsEnabled = true;
                UpdateOriginalSizeText();
                UpdateDetectedPaperSize();
                EnableSaveSizeTempCtrl();
                txtOriginalSize.Content = PaperSize.OriginalSizeDisplayBuf;
                // The buffer can hold the raw key auto, which is replaced here with the localized
                // text.
                if ("auto".Equals(txtOriginalSize.Content))
                {
                    txtOriginalSize.Content = Localization.Resources.auto;
                }
                // Only the literal Auto set by InitializeUI triggers this; the localized auto text
                // may differ. The send-size label is then refreshed from the pending send-size
                // buffer.
                if (txtSaveSize.Content.ToString() == "Auto")
                {
                    saveSize_selectionClosed(null, null);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "paperSize_selectionClosed");
            }
        }

        /// <summary>
        /// Rereads the committed session values, then sets the session's colour mode to monochrome
        /// when the original size is long. Choosing another size later does not change the colour
        /// mode back.
        /// </summary>
        private void OriginalSize_PopupClosed<EventArgs>(Object sender, EventArgs test)
        {
            try
            {
                IsEnabled = true;
                UpdateOriginalSizeText();
                UpdateDetectedPaperSize();
                EnableSaveSizeCtrl();
                if ("long".Equals(ins.OriginalSize))
                {
                    ins.ColorMode = "monochrome";
                }
                
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "OriginalSize_PopupClosed");
            }
        }

        /// <summary>
        /// Uses the same popup setup as the original-size list, with PaperSize mode 1 for send
        /// sizes and saveSize_selectionClosed as the close handler.
        /// </summary>
        private async void txtSaveSize_Tapped(object sender, RoutedEventArgs e)
        {
            try
            {
                await ClearDialog();
                PaperSize paperSize = new PaperSize(1, this);
                paperSize.MouseEnter += Grid_MouseEnter;
                paperSize.MouseLeave += Grid_MouseLeave;
                paperSize.selectionClosed += new System.EventHandler(saveSize_selectionClosed);
                GdChild.Visibility = Visibility.Visible;
                paperSize.VerticalAlignment = PolyShape.VerticalAlignment = VerticalAlignment.Top;
                paperSize.Margin = new Thickness(2.0);
                PolyShape.Margin = paperSize.polyFileType.Margin = new Thickness(0.0, 165.0, 0.0, 0.0);
                GdChild.Children.Clear();
                Popup popup = new Popup();
                popup.Child = paperSize;
                popup.StaysOpen = false;
                popup.AllowsTransparency = true;
                popup.PlacementTarget = GdChild;
                popup.Placement = PlacementMode.RelativePoint;
                GdChild.Children.Add(popup);
                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "txtSaveSize_Tapped");
            }
        }

        private void saveSize_selectionClosed(System.Object sender, EventArgs e)
        {
            try
            {
                IsEnabled = true;
                string buf;
                Dictionary<string, string> uiTable = ins.Options.OriginalSizeOption.GetCapableOptions();
                // The pending send-size display value is looked up in the original-size capability
                // table. When it is missing, the buffer is shown as it is.
                uiTable.TryGetValue(PaperSize.SendSizeDisplayBuf, out buf);
                txtSaveSize.Content = buf == null ? PaperSize.SendSizeDisplayBuf : buf;

                // A raw auto or an empty string becomes the localized auto text.
                if ("auto".Equals(txtSaveSize.Content) || string.Empty.Equals(txtSaveSize.Content))
                {
                    txtSaveSize.Content = Localization.Resources.auto;
                }
            }
            
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "saveSize_selectionClosed");
            }
        }
        private void txtSaveSize_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the committed SendSize key without localizing it and resets the border to white.
        /// </summary>
        private void SaveSize_PopupClosed<EventArgs>(Object sender, EventArgs test)
        {
            try
            {
                IsEnabled = true;
                txtSaveSize.Content = ins.SendSize;
                txtSaveSize.BorderBrush = new SolidColorBrush(Colors.White);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SaveSize_PopupClosed");
            }
        }

        private void rbRotOff_Tapped(object sender, RoutedEventArgs e)
        {
            IsRotationOn = false;
        }

        private void rbRot90_Tapped(object sender, RoutedEventArgs e)
        {
            IsRotationOn = true;
        }

        /// <summary>
        /// Keeps both the control and its popup in fields, so DeleteCustomSize can work on the open
        /// registration list.
        /// </summary>
        private async void BtnCustomSizeReg_Tapped(object sender, RoutedEventArgs e)
        {
            await ClearDialog();
            customSize = new CustomSize(this);
            customSize.MouseEnter += Grid_MouseEnter;
            customSize.MouseLeave += Grid_MouseLeave;
            customSize.selectionClosed += new System.EventHandler(customSize_selectionClosed);
            GdChild.Visibility = Visibility.Visible;
            customSize.VerticalAlignment = PolyShape.VerticalAlignment = VerticalAlignment.Top;
            customSize.Margin = new Thickness(2.0);
            PolyShape.Margin = customSize.polyFileType.Margin = new Thickness(0.0, 242.0, 0.0, 0.0);
            GdChild.Children.Clear();
            popcustomSize = new Popup();
            popcustomSize.Child = customSize;
            popcustomSize.StaysOpen = false;
            popcustomSize.AllowsTransparency = true;
            popcustomSize.PlacementTarget = GdChild;
            popcustomSize.Placement = PlacementMode.RelativePoint;
            GdChild.Children.Add(popcustomSize);
            popcustomSize.IsOpen = true;
        }

        /// <summary>
        /// Works on the customSize control created by BtnCustomSizeReg_Tapped. After OK is
        /// confirmed, it reloads the registered list from the XML file and removes each checked row
        /// from both the view list and the file list. If the active original size was removed, it
        /// resets the session to auto. It then renumbers the remaining Ids, updates the New, Delete
        /// and Edit buttons, and writes the file back. If deserialization returns null, nothing is
        /// changed.
        /// </summary>
        public void DeleteCustomSize()
        {
            try
            {
                MessageWindowResult result = MessageWindow.Show(Localization.Resources.ConfirmDelCustomSizeText, Localization.Resources.DisplayNST, MessageWindowButton.OKCancel, MessageWindowImage.None, false, string.Empty, string.Empty, string.Empty, WindowStartupLocation.CenterOwner, false, 0, 0);
                if (result == MessageWindowResult.OK)
                {
                    var serializedData = XmlHelper.DeserializeFromFile(App.CustomSizeRegistrationXML, typeof(CustomSizeItemsList));
                    if (serializedData != null)
                    {
                        customSize._customSizeItemsList = serializedData as CustomSizeItemsList;
                        for (int i = (customSize.lvCustomSizeList.Items.Count - 1); i >= 0; i--)
                        {
                            CustomSizeItem szItem = customSize.lvCustomSizeList.Items[i] as CustomSizeItem;
                            if (szItem != null && szItem.IsChecked)
                            {
                                customSize._listItems.Remove(szItem);

                                if (customSize._customSizeItemsList != null)
                                {
                                    // Matches by Id because the file list holds freshly
                                    // deserialized objects, not the instances shown in the view.
                                    CustomSizeItem itemToRemove = customSize._customSizeItemsList.Items.FirstOrDefault(item => item.Id == szItem.Id);
                                    if (itemToRemove != null)
                                    {
                                        customSize._customSizeItemsList.Remove(itemToRemove);
                                    }
                                }

                                // Only OriginalSize and its display value are reset. SendSize and
                                // the PaperSize buffers keep their current values.
                                if (ins.OriginalSize == szItem.Id)
                                {
                                    string OriginalSize = ins.OriginalSize = "auto";
                                    ins.OriginalSizeDisplay = OriginalSize;
                                }
                            }
                        }

                        // Renumbering example: with CustomSize1, CustomSize2 and CustomSize3
                        // registered and CustomSize2 deleted, the survivors become CustomSize1 and
                        // CustomSize2. A session original of CustomSize3 is moved to CustomSize2,
                        // so it still refers to the same item.
                        int arrCntr = 1;

                        if (customSize._customSizeItemsList != null)
                        {
                            foreach (CustomSizeItem item in customSize._customSizeItemsList.Items)
                            {
                                string newId = string.Format("CustomSize{0}", arrCntr++);
                                if (ins.OriginalSize == item.Id)
                                {
                                    ins.OriginalSize = newId;
                                }
                                item.Id = newId;
                            }

                            // Five matches the CustomSize1 to CustomSize5 slots listed in
                            // EnableSaveSizeCtrl. New is disabled when the list, counted after
                            // removal, has five or more rows.
                            if (customSize.lvCustomSizeList.Items.Count >= 5)
                            {
                                customSize.NewBtn.IsEnabled = false;
                                customSize.NewBtn.Opacity = 0.5;
                            }
                            else
                            {
                                customSize.NewBtn.IsEnabled = true;
                                customSize.NewBtn.Opacity = 1.0;
                            }

                            if (customSize.lvCustomSizeList.SelectedItems.Count == 0)
                            {
                                customSize.DeleteBtn.IsEnabled = false;
                                customSize.DeleteBtn.Opacity = 0.5;

                                customSize.EditBtn.IsEnabled = false;
                                customSize.EditBtn.Opacity = 0.5;
                            }
                            XmlHelper.SerializeToFile(customSize._customSizeItemsList, App.CustomSizeRegistrationXML);

                        }

                    }

                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CustomSize-DeleteBtn_Click");
            }
        }

        /// <summary>
        /// Shows the pending PaperSize.OriginalSizeBuf after the custom-size popup closes. A custom
        /// Id that has no entry in the capability table therefore goes through
        /// SetOriginalSizeContent and shows the localized auto text.
        /// </summary>
        private void customSize_selectionClosed(Object sender, EventArgs e)
        {
            try
            {
                IsEnabled = true;
                string buf;
                Dictionary<string, string> uiTable = ins.Options.OriginalSizeOption.GetCapableOptions();
                uiTable.TryGetValue(PaperSize.OriginalSizeBuf, out buf);
                if (string.IsNullOrEmpty(buf))
                {
                    string v_SizeContent = SetOriginalSizeContent(PaperSize.OriginalSizeBuf);
                    txtOriginalSize.Content = v_SizeContent;
                }
                else
                {
                    txtOriginalSize.Content = buf;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CustomSize_PopupClosed");
            }
        }

        /// <summary>
        /// Rebuilds the label from the committed session value rather than the pending buffer.
        /// </summary>
        private void CustomSize_PopupClosed(System.Object sender, Object e)
        {
            try
            {
                IsEnabled = true;
                UpdateOriginalSizeText();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CustomSize_PopupClosed");
            }
        }

        /// <summary>
        /// Starts polling on a thread-pool thread. DoGetDeviceStatus is async void, so the lambda
        /// returns at its first await, and its exceptions are handled inside its own catch.
        /// </summary>
        private void OriginalSettingsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            IsControlLoaded = true;
            Task.Run(() =>
            {
                DoGetDeviceStatus();
            });
        }

        /// <summary>
        /// Stops the polling loop and refreshes the labels from the session and the pending
        /// original-size buffer.
        /// </summary>
        private void OriginalSettingsDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            IsControlLoaded = false;
            UpdateOriginalSizeText();
            UpdateDetectedPaperSize();
            EnableSaveSizeTempCtrl();
        }

        /// <summary>
        /// Commits the pending buffers and the rotation flag to the session, then applies the
        /// send-size rule, which may force SendSize back to auto. The combination is checked only
        /// while the send-size label is enabled. On failure an error is shown and the dialog stays
        /// open, with the session already holding the new values. Otherwise the UnloadAnimation
        /// storyboard plays and the window closes when it completes.
        /// </summary>
        private void BtnOK_Tapped(object sender, RoutedEventArgs e)
        {
            ins.OriginalSizeDisplay = PaperSize.OriginalSizeDisplayBuf;
            ins.OriginalSize = PaperSize.OriginalSizeBuf;
            ins.SendSize = PaperSize.SendSizeBuf;
            if (IsRotationOn)
            {
                ins.Rotation = "rot_90";
            }
            else
            {
                ins.Rotation = "rot_off";
            }

            EnableSaveSizeCtrl();

            if (txtSaveSize.IsEnabled == true && App.RemoteScanInstance.IsPaperCombinationValid(ins.OriginalSize, ins.SendSize, ins.Rotation) == false)
            {
                //Show error, button combination error
                MessageWindow.Show(Localization.Resources.MsgCombinationError, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
            }
            else
            {
                Storyboard st = TryFindResource("UnloadAnimation") as Storyboard;
                st.Completed += new EventHandler(animation_Completed);
                st.Begin(this);
            }
        }

        void animation_Completed(object sender, EventArgs e)
        {
            Close();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Restores the four snapshotted session values. OriginalSizeBuf is the only PaperSize
            // buffer reset here; the other buffers keep any pending choice.
            ins.OriginalSize = SavedOriginalSize;
            ins.OriginalSizeDisplay = SavedOriginalSizeDisplay;
            ins.SendSize = SavedSendSize;
            ins.Rotation = SavedRotation;
            PaperSize.OriginalSizeBuf = SavedOriginalSize;
            Close();
        }

        private void Grid_MouseEnter(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseOuter = false;
        }

        private void Grid_MouseLeave(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseOuter = true;
        }

        /// <summary>
        /// A single click outside the hosted content makes an open PaperSize apply its default
        /// selection, or an open CustomSize close. The child is unwrapped first when GdChild holds
        /// a Popup.
        /// </summary>
        private void OriginalSettingsDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseOuter && e.ClickCount == 1 && GdChild.Children.Count > 0)
            {
                object child = GdChild.Children[0] is Popup openPopup ? openPopup.Child : GdChild.Children[0];
                if (child is PaperSize)
                {
                    ((PaperSize)child).DefaultSelect();
                }
                else if (child is CustomSize)
                {
                    ((CustomSize)child).DefaultClose();
                }
            }
        }

        /// <summary>
        /// Dismisses any open popup through the closing handler. The null args mean IsControlLoaded
        /// stays set and polling continues. The 10 ms delay runs before the caller clears GdChild
        /// and opens the next popup.
        /// </summary>
        private async Task ClearDialog()
        {
            if(GdChild.Children.Count > 0)
            {
                OriginalSettingsDialog_Closing(null, null);
                await Task.Delay(10);
            }
        }
        /// <summary>
        /// Also handles the window's Closing event. Only in that case are the args non-null, and
        /// only then does polling stop.
        /// </summary>
        private void OriginalSettingsDialog_Closing(object sender, CancelEventArgs e)
        {
            if (MouseOuter && GdChild.Children.Count > 0)
            {
                object child = GdChild.Children[0] is Popup openPopup ? openPopup.Child : GdChild.Children[0];
                if (child is PaperSize)
                {
                    ((PaperSize)child).DefaultSelect();
                }
                else if (child is CustomSize)
                {
                    ((CustomSize)child).DefaultClose();
                }
            }
            if(e != null)
            {
                IsControlLoaded = false;
            }            
        }

        /// <summary>
        /// Polls device status every 2 seconds while the dialog is loaded. After a successful fetch
        /// it takes and immediately releases the semaphore, which makes it wait for any
        /// UpdateDetectedPaperSize that currently holds it. The label refresh is marshalled to the
        /// dispatcher because this loop runs off the UI thread. An exception is logged and ends the
        /// loop for good.
        /// </summary>
        private async void DoGetDeviceStatus()
        {
            try
            {
                while (IsControlLoaded)
                {
                    bool dresult = await App.RemoteScanInstance.GetDeviceStatus();
                    if(dresult)
                    {
                        await m_lockSession.WaitAsync();
                        m_lockSession.Release();
                    }
                    await this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        UpdateDetectedPaperSize();
                    }));
                    await Task.Delay(2000);
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoGetDeviceStatus");
            }
        }
        #endregion
    }
}
