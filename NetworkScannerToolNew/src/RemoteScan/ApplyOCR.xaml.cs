/*
 * Provides the OCR settings content for a FileFormat host. A main panel holds an OCR on/off
 * toggle, rotation-correction and file-name toggles, and buttons that open a language list or a
 * font list beside it. Choices go into temp fields, and BtnOK_Click copies those into the shared
 * RemoteScanSession object. Several handlers trigger that commit themselves: they set
 * RemoteInsUpdateRequied, keep the host's OCRpop open and raise BtnOK's Click event. When a list
 * was open, BtnOK_Click rebuilds the view through LoadBase, which applies the file-format locks,
 * forces the font into the language's set, shows only those font rows and closes the lists.
 * Opening a list shifts the host 260 units left and closing shifts it back, while LoadIniti and
 * BubbleCall stop code-driven checks and nested events from committing twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using RemoteScan.ScanSettings;
using LogUtility;
using Sharp.Logger;
using Sharp.SerializeManager;


namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for ApplyOCR.xaml
    /// </summary>
    public partial class ApplyOCR : UserControl
    {
        #region Variable
        /// <summary>
        /// Session object from RemoteScanSession.GetInstance(). The toggle handlers and
        /// OCRLanguageChanged write into it at once, and BtnOK_Click copies every pending temp
        /// field into it together.
        /// </summary>
        RemoteScanSession instance;
        /// <summary>
        /// The FileFormat host passed to the constructor. This control reads and drives its
        /// OCRpop.StaysOpen, Left, GdChild and PolyShape, and raises its OK, Cancel and
        /// OCR-settings buttons.
        /// </summary>
        FileFormat FileFor;
        /// <summary>
        /// Pending values for the next BtnOK_Click. The three booleans are set only by the toggle
        /// handlers, so they change only when a toggle's checked state actually changes.
        /// </summary>
        private bool CorrectImageRotationTemp;
        private bool IsExtractFileNameEnable;
        private bool IsUseOCREnable;
        /// <summary>
        /// Language code such as "en" or "zh_cn". CheckForAvailableFonts overwrites it from the
        /// session, and SetOCRLanguage overwrites it from the clicked row.
        /// </summary>
        private string OCRLanguageTemp = string.Empty;
        /// <summary>
        /// Font key such as "ms_gothic" or "arial", or "default" when InitializeFontUI finds no
        /// known key. It starts empty rather than null, so the Equals calls in OCRLanguageChanged
        /// always have an object to call on.
        /// </summary>
        private string OCROutputFontTemp = string.Empty;
        /// <summary>
        /// True while the constructor and LoadBase set radio buttons from code. The font and
        /// language handlers check it so that those code-driven changes do not commit through
        /// BtnOK.
        /// </summary>
        bool LoadIniti;
        /// <summary>
        /// Set by RadioBtnOCRFont_Checked after it has committed a font. The next
        /// PanelOCRFont_Tapped then skips its own commit and clears the flag, so a click reaching
        /// both handlers commits once.
        /// </summary>
        bool BubbleCall;

        /// <summary>
        /// Whether screen positions has been changed
        /// </summary>
        bool PositionChanged;

        /// <summary>
        /// Whether remote insatnce update required
        /// </summary>
        bool RemoteInsUpdateRequied;

        #endregion

        #region OCR Class

        public event EventHandler dialogLoaded;

        /// <summary>
        /// Contructor - Initializing the popup Items in OCR Settings
        /// </summary>
        public ApplyOCR(FileFormat File)
        {
            FileFor = File;
            // Named controls exist only after InitializeComponent, so the handler subscriptions
            // and the font and language setup must come after it.
            InitializeComponent();
            // LoadIniti stays true until after InitializeFontUI. If Checked events fire while the
            // saved font's radio button is checked, they then do not commit through BtnOK.
            LoadIniti = true;
            this.instance = RemoteScanSession.GetInstance();
            // Checked and Unchecked run the same logic. Both handlers read IsChecked themselves,
            // so either event leaves the session's UseOCR matching the toggle.
            UseOCRToggle.Checked += UseOCRToggle_Checked;
            UseOCRToggle.Unchecked += UseOCRToggle_Unchecked;
            DetectOriginalToggle.Checked += ToggleImgRotation_Toggled;
            DetectOriginalToggle.Unchecked += ToggleImgRotation_Toggled;
            FileNameDetectToggle.Checked += ToggleExtractName_Toggled;
            FileNameDetectToggle.Unchecked += ToggleExtractName_Toggled;
            // Order matters here. The text blocks must hold their localized names before
            // InitializeFontUI copies one into BtnFont, and CheckForAvailableFonts sets
            // OCRLanguageTemp and the visible font rows before the font is highlighted.
            LoadInitiFontText();
            CheckForAvailableFonts();
            InitializeFontUI();
            LoadIniti = false;
            // Null if the application's main window is not a MainWindow. SetDefaultFont uses it to
            // look up a radio button by name.
            _main = (Application.Current.MainWindow as MainWindow);

        }
        private void LoadInitiFontText()
        {
            // Fills the display names of the 13 font rows from localized resources.
            // InitializeFontUI later returns one of these texts as the BtnFont caption.
            TxtBlkMSGothic.Text = Localization.Resources.MSGothicText;
            TxtBlkMSMicho.Text = Localization.Resources.MSMinchoText;
            TxtBlkMSPGothic.Text = Localization.Resources.MSPgothicText;
            TxtBlkMSPMicho.Text = Localization.Resources.MSPminchoText;
            TxtBlkSimsun.Text = Localization.Resources.SimSunText;
            TxtBlkSimHei.Text = Localization.Resources.SimHeiText;
            TxtBlkMingliu.Text = Localization.Resources.MingLiUText;
            TxtBlkPMingliu.Text = Localization.Resources.PMingLiUText;
            TxtBlkDotum.Text = Localization.Resources.DotumText;
            TxtBlkBatang.Text = Localization.Resources.BatangText;
            TxtBlkMalgunGothic.Text = Localization.Resources.MalgunGothicText;
            TxtBlkArial.Text = Localization.Resources.ArialText;
            TxtBlkNewRoman.Text = Localization.Resources.TimesNewRomanText;
        }

        /// <summary>
        /// To change font when selected from the fonts list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void PanelOCRFont_Tapped(object sender, RoutedEventArgs e)
        {
            try
            {
                // Handles a tap on a font row Grid. The Uid of its first child picks the font key
                // and checks the matching radio button.
                var tappedSender = sender as Grid;
                // Returning here still runs the finally block, so a sender that is not a Grid can
                // still raise BtnOK with the font unchanged.
                if (tappedSender == null)
                    return;
                // A Grid with no children throws here. The catch logs it, and the finally block
                // still commits the current OCROutputFontTemp.
                switch (tappedSender.Children[0].Uid)
                {
                    case "canMSGothic":
                        OCROutputFontTemp = @"ms_gothic";
                        radMSGothic.IsChecked = true;
                        break;
                    case "canMSMicho":
                        OCROutputFontTemp = @"ms_mincho";
                        radMSMicho.IsChecked = true;
                        break;
                    case "canMSPGothic":
                        OCROutputFontTemp = @"ms_pgothic";
                        radMSPGothic.IsChecked = true;
                        break;
                    case "canMSPMicho":
                        OCROutputFontTemp = @"ms_pmincho";
                        radMSPMicho.IsChecked = true;
                        break;
                    case "canSimsun":
                        OCROutputFontTemp = @"simsun";
                        radSimsun.IsChecked = true;
                        break;
                    case "canSimHei":
                        OCROutputFontTemp = @"simhei";
                        radSimHei.IsChecked = true;
                        break;
                    case "canMingliu":
                        OCROutputFontTemp = @"mingliu";
                        radMingliu.IsChecked = true;
                        break;
                    case "canPMingliu":
                        OCROutputFontTemp = @"pmingliu";
                        radPMingliu.IsChecked = true;
                        break;
                    case "canDotum":
                        OCROutputFontTemp = @"dotum";
                        radDotum.IsChecked = true;
                        break;
                    case "canBatang":
                        OCROutputFontTemp = @"batang";
                        radBatang.IsChecked = true;
                        break;
                    case "canMalgunGothic":
                        OCROutputFontTemp = @"malgun_gothic";
                        radMalgunGothic.IsChecked = true;
                        break;
                    case "canArial":
                        OCROutputFontTemp = @"arial";
                        radArial.IsChecked = true;
                        break;
                    case "canNewRoman":
                        OCROutputFontTemp = @"times_new_roman";
                        radNewRoman.IsChecked = true;
                        break;
                    // An unknown Uid falls back to "arial" without checking any radio button.
                    default:
                        OCROutputFontTemp = @"arial";
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "PanelOCRFont_Tapped");
            }
            finally
            {
                // Commits at once through BtnOK, unless setup code made the change or
                // RadioBtnOCRFont_Checked already committed it. RemoteInsUpdateRequied keeps
                // BtnOK_Click out of its closing branch. StaysOpen holds the host's OCRpop open
                // until BtnOK_Click's finally block clears it.
                if (!LoadIniti && !BubbleCall)
                {
                    RemoteInsUpdateRequied = true;
                    FileFor.OCRpop.StaysOpen = true;
                    BtnOK.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
                // The flag is consumed by a single tap, so the next tap without a preceding radio
                // commit commits normally.
                if (BubbleCall)
                {
                    BubbleCall = false;
                }
            }
        }
        private void RadioBtnOCRFont_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same name-to-key table as PanelOCRFont_Tapped, keyed on the radio
                // button's Name. When the sender is already checked, as during its own Checked
                // event, setting IsChecked again raises no new event.
                var tappedSender = sender as RadioButton;
                if (tappedSender == null)
                    return;
                switch (tappedSender.Name)
                {
                    case "radMSGothic":
                        OCROutputFontTemp = @"ms_gothic";
                        radMSGothic.IsChecked = true;
                        break;
                    case "radMSMicho":
                        OCROutputFontTemp = @"ms_mincho";
                        radMSMicho.IsChecked = true;
                        break;
                    case "radMSPGothic":
                        OCROutputFontTemp = @"ms_pgothic";
                        radMSPGothic.IsChecked = true;
                        break;
                    case "radMSPMicho":
                        OCROutputFontTemp = @"ms_pmincho";
                        radMSPMicho.IsChecked = true;
                        break;
                    case "radSimsun":
                        OCROutputFontTemp = @"simsun";
                        radSimsun.IsChecked = true;
                        break;
                    case "radSimHei":
                        OCROutputFontTemp = @"simhei";
                        radSimHei.IsChecked = true;
                        break;
                    case "radMingliu":
                        OCROutputFontTemp = @"mingliu";
                        radMingliu.IsChecked = true;
                        break;
                    case "radPMingliu":
                        OCROutputFontTemp = @"pmingliu";
                        radPMingliu.IsChecked = true;
                        break;
                    case "radDotum":
                        OCROutputFontTemp = @"dotum";
                        radDotum.IsChecked = true;
                        break;
                    case "radBatang":
                        OCROutputFontTemp = @"batang";
                        radBatang.IsChecked = true;
                        break;
                    case "radMalgunGothic":
                        OCROutputFontTemp = @"malgun_gothic";
                        radMalgunGothic.IsChecked = true;
                        break;
                    case "radArial":
                        OCROutputFontTemp = @"arial";
                        radArial.IsChecked = true;
                        break;
                    case "radNewRoman":
                        OCROutputFontTemp = @"times_new_roman";
                        radNewRoman.IsChecked = true;
                        break;
                    default:
                        // An unknown name falls back to "arial" without checking a radio button.
                        OCROutputFontTemp = @"arial";
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "RadioBtnOCRFont_Checked");
            }
            finally
            {
                // A null e marks a call from code, such as RadioBtnOCRFont_MouseDown or
                // SetDefaultFont. Such a call updates the key but commits nothing and leaves
                // BubbleCall alone. A real Checked event commits through BtnOK, then sets
                // BubbleCall so that the row's tap handler does not commit a second time.
                if (!LoadIniti && e != null)
                {
                    RemoteInsUpdateRequied = true;
                    FileFor.OCRpop.StaysOpen = true;
                    BtnOK.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    BubbleCall = true;
                }
            }
        }
        private string InitializeFontUI()
        {
            // Returns the caption for BtnFont and also sets BtnFont.Content itself. The caption
            // stays empty if an exception is thrown before the switch assigns it.
            string FontDispName = "";
            try
            {
                // colorbackup is white and colorwhite is black, so the selected row gets a white
                // background with black text.
                var colorbackup = new SolidColorBrush(Colors.White);
                var colorwhite = new SolidColorBrush(Colors.Black);

                // A saved session font replaces any unsaved OCROutputFontTemp. When the session
                // has a font, the highlight therefore shows the value last written by BtnOK_Click
                // or OCRLanguageChanged.
                if (!string.IsNullOrEmpty(instance.OCROutputFont))
                    OCROutputFontTemp = instance.OCROutputFont;
                switch (OCROutputFontTemp)
                {
                    case "ms_gothic":
                        canMSGothic.Background = colorbackup;
                        radMSGothic.IsChecked = true;
                        FontDispName = TxtBlkMSGothic.Text;
                        TxtBlkMSGothic.Foreground = colorwhite;
                        break;
                    case "ms_mincho":
                        canMSMicho.Background = colorbackup;
                        radMSMicho.IsChecked = true;
                        FontDispName = TxtBlkMSMicho.Text;
                        TxtBlkMSMicho.Foreground = colorwhite;
                        break;
                    case "ms_pgothic":
                        canMSPGothic.Background = colorbackup;
                        radMSPGothic.IsChecked = true;
                        FontDispName = TxtBlkMSPGothic.Text;
                        TxtBlkMSPGothic.Foreground = colorwhite;
                        break;
                    case "ms_pmincho":
                        canMSPMicho.Background = colorbackup;
                        radMSPMicho.IsChecked = true;
                        FontDispName = TxtBlkMSPMicho.Text;
                        TxtBlkMSPMicho.Foreground = colorwhite;
                        break;
                    case "simsun":
                        canSimsun.Background = colorbackup;
                        radSimsun.IsChecked = true;
                        FontDispName = TxtBlkSimsun.Text;
                        TxtBlkSimsun.Foreground = colorwhite;
                        break;
                    case "simhei":
                        canSimHei.Background = colorbackup;
                        radSimHei.IsChecked = true;
                        FontDispName = TxtBlkSimHei.Text;
                        TxtBlkSimHei.Foreground = colorwhite;
                        break;
                    case "mingliu":
                        canMingliu.Background = colorbackup;
                        radMingliu.IsChecked = true;
                        FontDispName = TxtBlkMingliu.Text;
                        TxtBlkMingliu.Foreground = colorwhite;
                        break;
                    case "pmingliu":
                        canPMingliu.Background = colorbackup;
                        radPMingliu.IsChecked = true;
                        FontDispName = TxtBlkPMingliu.Text;
                        TxtBlkPMingliu.Foreground = colorwhite;
                        break;
                    case "dotum":
                        canDotum.Background = colorbackup;
                        radDotum.IsChecked = true;
                        FontDispName = TxtBlkDotum.Text;
                        TxtBlkDotum.Foreground = colorwhite;
                        break;
                    case "batang":
                        canBatang.Background = colorbackup;
                        radBatang.IsChecked = true;
                        FontDispName = TxtBlkBatang.Text;
                        TxtBlkBatang.Foreground = colorwhite;
                        break;
                    case "malgun_gothic":
                        canMalgunGothic.Background = colorbackup;
                        radMalgunGothic.IsChecked = true;
                        FontDispName = TxtBlkMalgunGothic.Text;
                        TxtBlkMalgunGothic.Foreground = colorwhite;
                        break;
                    case "arial":
                        canArial.Background = colorbackup;
                        radArial.IsChecked = true;
                        FontDispName = TxtBlkArial.Text;
                        TxtBlkArial.Foreground = colorwhite;
                        break;
                    case "times_new_roman":
                        canNewRoman.Background = colorbackup;
                        radNewRoman.IsChecked = true;
                        FontDispName = TxtBlkNewRoman.Text;
                        TxtBlkNewRoman.Foreground = colorwhite;
                        break;
                    // An empty or unknown key, for example when neither the session nor the temp
                    // field holds a font, becomes "default" with the caption "Auto". No radio
                    // button is checked in that case.
                    default:
                        OCROutputFontTemp = @"default";
                        FontDispName = "Auto";
                        break;
                }
                BtnFont.Content = FontDispName;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "InitializeUI");
            }
            return FontDispName;
        }

        private void CheckForAvailableFonts()
        {
            // All 13 font rows are hidden first, so afterwards only the set for the current
            // language is visible.
            PanelMSGothic.Visibility = Visibility.Collapsed;
            PanelMSMicho.Visibility = Visibility.Collapsed;
            PanelMSPGothic.Visibility = Visibility.Collapsed;
            PanelMSPMicho.Visibility = Visibility.Collapsed;

            PanelSimsun.Visibility = Visibility.Collapsed;
            PanelSimHei.Visibility = Visibility.Collapsed;

            PanelMingliu.Visibility = Visibility.Collapsed;
            PanelPMingliu.Visibility = Visibility.Collapsed;

            PanelDotum.Visibility = Visibility.Collapsed;
            PanelBatang.Visibility = Visibility.Collapsed;
            PanelMalgunGothic.Visibility = Visibility.Collapsed;


            PanelArial.Visibility = Visibility.Collapsed;
            PanelNewRoman.Visibility = Visibility.Collapsed;

            // An empty session language is written back as "en", so this call can change the
            // session. OCRLanguageTemp is then reset from the session, which drops any unsaved
            // language choice.
            instance.OCRLanguage = String.IsNullOrEmpty(instance.OCRLanguage) ? "en" : instance.OCRLanguage;



            OCRLanguageTemp = instance.OCRLanguage;
            try
            {
                switch (OCRLanguageTemp)
                {
                    case @"ja":
                        PanelMSGothic.Visibility = Visibility.Visible;
                        PanelMSMicho.Visibility = Visibility.Visible;
                        PanelMSPGothic.Visibility = Visibility.Visible;
                        PanelMSPMicho.Visibility = Visibility.Visible;
                        break;
                    case @"zh_cn":
                        PanelSimsun.Visibility = Visibility.Visible;
                        PanelSimHei.Visibility = Visibility.Visible;
                        break;
                    case @"zh_tw":
                        PanelMingliu.Visibility = Visibility.Visible;
                        PanelPMingliu.Visibility = Visibility.Visible;
                        break;
                    case @"ko":
                        PanelDotum.Visibility = Visibility.Visible;
                        PanelBatang.Visibility = Visibility.Visible;
                        PanelMalgunGothic.Visibility = Visibility.Visible;
                        break;
                    // These 19 codes match the Western group in OCRLanguageChanged, which keeps
                    // their font to Arial or Times New Roman.
                    case @"en":
                    case @"es"://Spa
                    case @"el":// Gre
                    case @"de":// Ger
                    case @"da":// Dan
                    case @"fr":// Fre
                    case @"fi":// Fin
                    case @"it"://Ita
                    case @"nl"://Dut
                    case @"no"://Nor
                    case @"sv"://Swe
                    case @"sk"://Slk
                    case @"cs"://Czh
                    case @"pl"://Pol
                    case @"pt"://Por
                    case @"hu"://Hun
                    case @"ru"://Rus
                    case @"tr"://Tur
                    case @"ca_es"://Cat
                        PanelArial.Visibility = Visibility.Visible;
                        PanelNewRoman.Visibility = Visibility.Visible;
                        break;
                    // Any code that SetOCRLanguage never produces, such as an unexpected session
                    // value, shows all 13 rows.
                    default:
                        PanelMSGothic.Visibility = Visibility.Visible;
                        PanelMSMicho.Visibility = Visibility.Visible;
                        PanelMSPGothic.Visibility = Visibility.Visible;
                        PanelMSPMicho.Visibility = Visibility.Visible;

                        PanelSimsun.Visibility = Visibility.Visible;
                        PanelSimHei.Visibility = Visibility.Visible;

                        PanelMingliu.Visibility = Visibility.Visible;
                        PanelPMingliu.Visibility = Visibility.Visible;

                        PanelDotum.Visibility = Visibility.Visible;
                        PanelBatang.Visibility = Visibility.Visible;
                        PanelMalgunGothic.Visibility = Visibility.Visible;

                        PanelArial.Visibility = Visibility.Visible;
                        PanelNewRoman.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CheckForAvailableFonts");
            }
        }

        private void FontOCRDialog_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Rect screenSizeRect = SystemParameters.WorkArea;
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // LoadBase rebuilds the whole view from the session each time the control loads.
            // StaysOpen may still be true from a commit raised just before, and clearing it lets
            // clicks outside close the host's OCRpop again.
            LoadBase();

            //ENSURE CLOSING IS HANDLE BY ITS SIBLING
            if (FileFor.OCRpop.StaysOpen)
            {
                FileFor.OCRpop.StaysOpen = false;
            }
        }

        private void LoadBase()
        {
            try
            {
                // Setting a toggle's IsChecked raises its Checked or Unchecked handler only if the
                // value changes. Those handlers update the session and the temp fields. Turning
                // UseOCR off also clears the other two toggles.
                if (instance.UseOCR)
                {
                    UseOCRToggle.IsChecked = true;
                    EnableOCRFeatures(true, 1);
                }
                else
                {
                    UseOCRToggle.IsChecked = false;
                    EnableOCRFeatures(false, 0.5);
                }
                if (instance.CorrectImageRotation)
                    DetectOriginalToggle.IsChecked = true;
                else
                    DetectOriginalToggle.IsChecked = false;

                if (instance.ExtractFileName)
                    FileNameDetectToggle.IsChecked = true;
                else
                    FileNameDetectToggle.IsChecked = false;

                // Format locks come after the saved flags, so the locks win. Example: with "jpeg"
                // and a saved UseOCR of true, the toggle is first checked, then unchecked here.
                // Its handler writes UseOCR=false to the session and clears the rotation and
                // file-name toggles, whose handlers then write false for those flags too.
                string FileFormat = FileTypeCtrl.FileFormatUITemp;
                switch (FileFormat)
                {
                    // pdfa_1a, docx, xlsx and pptx lock OCR on, and checking the toggle runs its
                    // handler, which enables the OCR options and writes UseOCR=true. jpeg and tiff
                    // lock OCR off and dim the options. pdf, pdfa and any other format leave the
                    // toggle free.
                    case @"pdfa_1a":
                        UseOCRToggle.IsChecked = true;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        break;
                    case @"pdfa":
                        UseOCRToggle.IsEnabled = true;
                        UseOCRToggle.Opacity = 1;
                        OCRTxtBlk.Opacity = 1;
                        break;
                    case @"pdf":
                        UseOCRToggle.IsEnabled = true;
                        UseOCRToggle.Opacity = 1;
                        OCRTxtBlk.Opacity = 1;
                        break;
                    case @"jpeg":
                        UseOCRToggle.IsChecked = false;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        EnableOCRFeatures(false, 0.5);
                        break;
                    case @"tiff":
                        UseOCRToggle.IsChecked = false;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        EnableOCRFeatures(false, 0.5);
                        break;
                    case @"docx":
                        UseOCRToggle.IsChecked = true;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        break;
                    case @"xlsx":
                        UseOCRToggle.IsChecked = true;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        break;
                    case @"pptx":
                        UseOCRToggle.IsChecked = true;
                        UseOCRToggle.IsEnabled = false;
                        UseOCRToggle.Opacity = 0.5;
                        OCRTxtBlk.Opacity = 0.5;
                        break;
                    default:
                        UseOCRToggle.IsEnabled = true;
                        UseOCRToggle.Opacity = 1;
                        OCRTxtBlk.Opacity = 1;
                        break;
                }
                // OCRLanguageTemp still holds the last value from CheckForAvailableFonts or
                // SetOCRLanguage. When LoadBase runs from BtnOK_Click, that value has just been
                // written to the session, so the caption and radio button match the saved
                // language.
                BtnLanguageSetting.Content = GetLanguage(OCRLanguageTemp);
                SetCheckedLanguage(OCRLanguageTemp);
                // OCRLanguageChanged runs before CheckForAvailableFonts and InitializeFontUI, so
                // the font it may force into the session is the one that gets highlighted.
                // Example: language "ko" with font "arial" becomes "dotum", and the Korean rows
                // are shown with Dotum selected.
                OCRLanguageChanged();
                CheckForAvailableFonts();
                // LoadIniti guards the radio button that InitializeFontUI checks, so it cannot
                // commit through BtnOK while this method may be running inside BtnOK_Click.
                LoadIniti = true;
                BtnFont.Content = InitializeFontUI();
                LoadIniti = false;

                // Every rebuild ends on the main panel with both lists closed. UpdatePosition
                // moves the host back if a list had shifted it.
                MainPanel.Visibility = System.Windows.Visibility.Visible;
                OCRFontPanel.Visibility = OCRLanguagesPanel.Visibility = System.Windows.Visibility.Collapsed;
                UpdatePosition();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "LoadBase");
            }
        }

        /// <summary>
        /// The flag goes straight into the session as well as into IsUseOCREnable. Turning OCR off
        /// also unchecks rotation correction and file-name extraction, and their own handlers then
        /// clear those session flags.
        /// </summary>
        private void UseOCRToggle_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked.Value throws if the toggle holds null. The catch logs it and leaves
                // the session unchanged.
                if (UseOCRToggle.IsChecked.Value)
                {
                    EnableOCRFeatures(true, 1);
                    IsUseOCREnable = true;
                    instance.UseOCR = true;
                }
                else
                {
                    EnableOCRFeatures(false, 0.5);
                    IsUseOCREnable = false;
                    instance.UseOCR = false;
                    FileNameDetectToggle.IsChecked = false;
                    DetectOriginalToggle.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "UseOCRToggle_Checked");
            }
            finally
            {
                // A null event argument marks this as a call from code. MainPanel_MouseDown then
                // clears MouseDownEventFocus and, if a list is open, commits and closes it.
                MainPanel_MouseDown(sender, null);
            }
        }

        private void UseOCRToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The branch depends only on the toggle's current value, not on which of the two
                // events fired.
                if (UseOCRToggle.IsChecked.Value)
                {
                    EnableOCRFeatures(true, 1);
                    IsUseOCREnable = true;
                    instance.UseOCR = true;
                }
                else
                {
                    EnableOCRFeatures(false, 0.5);
                    IsUseOCREnable = false;
                    instance.UseOCR = false;
                    FileNameDetectToggle.IsChecked = false;
                    DetectOriginalToggle.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "UseOCRToggle_Unchecked");
            }
            finally
            {
                MainPanel_MouseDown(sender, null);
            }
        }
        /// <summary>
        /// Enables or disables the language, font, rotation and file-name panels together. Callers
        /// pass opacity 1 when enabling and 0.5 when disabling.
        /// </summary>
        private void EnableOCRFeatures(bool IsEnabledProp, double opacityProp)
        {
            LanguagePanel.IsEnabled = IsEnabledProp;
            LanguagePanel.Opacity = opacityProp;
            FontPanel.IsEnabled = IsEnabledProp;
            FontPanel.Opacity = opacityProp;
            DetectOriginalPanel.IsEnabled = IsEnabledProp;
            DetectOriginalPanel.Opacity = opacityProp;
            FileNameDetectPanel.IsEnabled = IsEnabledProp;
            FileNameDetectPanel.Opacity = opacityProp;
        }
        private void Panel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Language row clicks route here. SetOCRLanguage works out which row was clicked.
            SetOCRLanguage(sender);
        }

        private void SetOCRLanguage(object sender)
        {
            try
            {
                string panelName = "";
                // Only exact types match, because the test uses GetType rather than is. A subclass
                // of StackPanel or RadioButton therefore falls through with an empty name and
                // selects "en". A Border returns at once, and the finally block skips the commit
                // for it.
                if (sender.GetType() == typeof(StackPanel))
                {
                    StackPanel senders = sender as StackPanel;
                    panelName = senders.Name;
                }
                else if (sender.GetType() == typeof(RadioButton))
                {
                    // The nearest StackPanel ancestor names the row. If there is none, FindParent
                    // returns null, the Name access throws, and the catch logs it with the
                    // language unchanged.
                    StackPanel senders = FindParent<StackPanel>((RadioButton)sender);
                    panelName = senders.Name;
                }
                else if (sender.GetType() == typeof(Border))
                {
                    return;
                }
                // Maps the row name to a language code; for example "ZHTWPanel" gives "zh_tw", and
                // an unmatched name gives "en". The font is not adjusted here. When the language
                // list is open beside the main panel, the commit below reaches LoadBase, whose
                // OCRLanguageChanged call adjusts it.
                switch (panelName)
                {
                    case "JPNPanel":
                        OCRLanguageTemp = "ja";
                        break;
                    case "ENUPanel":
                        OCRLanguageTemp = "en";
                        break;
                    case "DEUPanel":
                        OCRLanguageTemp = "de";
                        break;
                    case "FRAPanel":
                        OCRLanguageTemp = "fr";
                        break;
                    case "ESPPanel":
                        OCRLanguageTemp = "es";
                        break;
                    case "ITAPanel":
                        OCRLanguageTemp = "it";
                        break;
                    case "NEDPanel":
                        OCRLanguageTemp = "nl";
                        break;
                    case "CATPanel":
                        OCRLanguageTemp = "ca_es";
                        break;
                    case "SWEPanel":
                        OCRLanguageTemp = "sv";
                        break;
                    case "NORPanel":
                        OCRLanguageTemp = "no";
                        break;
                    case "FINPanel":
                        OCRLanguageTemp = "fi";
                        break;
                    case "DANPanel":
                        OCRLanguageTemp = "da";
                        break;
                    case "CZEPanel":
                        OCRLanguageTemp = "cs";
                        break;
                    case "POLPanel":
                        OCRLanguageTemp = "pl";
                        break;
                    case "HUNPanel":
                        OCRLanguageTemp = "hu";
                        break;
                    case "GREPanel":
                        OCRLanguageTemp = "el";
                        break;
                    case "RUSPanel":
                        OCRLanguageTemp = "ru";
                        break;
                    case "PORPanel":
                        OCRLanguageTemp = "pt";
                        break;
                    case "TURPanel":
                        OCRLanguageTemp = "tr";
                        break;
                    case "SLKPanel":
                        OCRLanguageTemp = "sk";
                        break;
                    case "ZHCNPanel":
                        OCRLanguageTemp = "zh_cn";
                        break;
                    case "ZHTWPanel":
                        OCRLanguageTemp = "zh_tw";
                        break;
                    case "KORPanel":
                        OCRLanguageTemp = "ko";
                        break;
                    default:
                        OCRLanguageTemp = "en";
                        break;
                }

                SetCheckedLanguage(OCRLanguageTemp);


            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "panelOCRLanguage_Tapped");
            }
            finally
            {
                // Commits every click except a Border click, unless setup is running.
                if (!LoadIniti && sender.GetType() != typeof(Border))
                {
                    RemoteInsUpdateRequied = true;
                    FileFor.OCRpop.StaysOpen = true;
                    BtnOK.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
            }
        }

        private MainWindow _main;
        /// <summary>
        /// Walks up the visual tree recursively, one parent at a time. Returns the first ancestor
        /// of type T, or null on reaching the root; the child itself is never returned.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindParent<T>(parentObject);
        }
        private string GetLanguage(string lang)
        {
            // Every case, including the default, overwrites this literal. An unknown code gets the
            // localized English name.
            string retval = "English";

            switch (lang)
            {

                case @"ja":
                    retval = Localization.Resources.LANG_JPN;
                    break;
                case @"en":
                    retval = Localization.Resources.LANG_ENG;
                    break;
                case @"de":
                    retval = Localization.Resources.LANG_GER;
                    break;
                case @"fr":
                    retval = Localization.Resources.LANG_FRE;
                    break;
                case @"es":
                    retval = Localization.Resources.LANG_SPA;
                    break;
                case @"it":
                    retval = Localization.Resources.LANG_ITA;
                    break;
                case @"nl":
                    retval = Localization.Resources.LANG_DUT;
                    break;
                case @"ca_es":
                    retval = Localization.Resources.LANG_CAT;
                    break;
                case @"sv":
                    retval = Localization.Resources.LANG_SWE;
                    break;
                case @"no":
                    retval = Localization.Resources.LANG_NOR;
                    break;
                case @"fi":
                    retval = Localization.Resources.LANG_FIN;
                    break;
                case @"da":
                    retval = Localization.Resources.LANG_DAN;
                    break;
                case @"cs":
                    retval = Localization.Resources.LANG_CZH;
                    break;
                case @"pl":
                    retval = Localization.Resources.LANG_POL;
                    break;
                case @"hu":
                    retval = Localization.Resources.LANG_HUN;
                    break;
                case @"el":
                    retval = Localization.Resources.LANG_GRE;
                    break;
                case @"ru":
                    retval = Localization.Resources.LANG_RUS;
                    break;
                case @"pt":
                    retval = Localization.Resources.LANG_POR;
                    break;
                case @"tr":
                    retval = Localization.Resources.LANG_TUR;
                    break;
                case @"sk":
                    retval = Localization.Resources.LANG_SLK;
                    break;
                case @"zh_cn":
                    retval = Localization.Resources.SimplifiedChineseText;
                    break;
                case @"zh_tw":
                    retval = Localization.Resources.TraditionalChineseText;
                    break;
                case @"ko":
                    retval = Localization.Resources.LANG_KOH;
                    break;
                default:
                    retval = Localization.Resources.LANG_ENG;
                    break;
            }
            return retval;
        }
        private void SetCheckedLanguage(string lang)
        {
            string retval = "English";

            // Checks the language's radio button and scrolls scrlOCRLanguage to a fixed vertical
            // offset. The offsets rise in list order up to sk, and zh_cn, zh_tw and ko reuse sk's
            // 849. An unknown code checks English.
            switch (lang)
            {

                case @"ja":
                    JPNRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(0);
                    break;
                case @"en":
                    ENURadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(48);
                    break;
                case @"de":
                    DEURadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(89);
                    break;
                case @"fr":
                    FRARadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(137);
                    break;
                case @"es":
                    ESPRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(178);
                    break;
                case @"it":
                    ITARadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(226);
                    break;
                case @"nl":
                    NEDRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(267);
                    break;
                case @"ca_es":
                    CATRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(315);
                    break;
                case @"sv":
                    SWERadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(356);
                    break;
                case @"no":
                    NORRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(404);
                    break;
                case @"fi":
                    FINRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(445);
                    break;
                case @"da":
                    DANRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(493);
                    break;
                case @"cs":
                    CZERadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(534);
                    break;
                case @"pl":
                    POLRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(582);
                    break;
                case @"hu":
                    HUNRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(623);
                    break;
                case @"el":
                    GRERadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(671);
                    break;
                case @"ru":
                    RUSRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(712);
                    break;
                case @"pt":
                    PORRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(760);
                    break;
                case @"tr":
                    TURRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(801);
                    break;
                case @"sk":
                    SLKRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(849);
                    break;
                case @"zh_cn":
                    ZHCNRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(849);
                    break;
                case @"zh_tw":
                    ZHTWRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(849);
                    break;
                case @"ko":
                    KORRadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(849);
                    break;
                default:
                    ENURadBtn.IsChecked = true;
                    scrlOCRLanguage.ScrollToVerticalOffset(48);
                    break;
            }
        }
        #endregion

        #region List Events
        private void BtnFont_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads the saved font before showing the font list beside the main panel.
            // MovePosition then shifts the host left by 260, only if it is not already shifted.
            InitializeFontUI();
            OCRLanguagesPanel.Visibility = Visibility.Collapsed;
            MainPanel.Visibility = OCRFontPanel.Visibility = System.Windows.Visibility.Visible;
            MovePosition();
        }

        private void BtnLanguageSetting_Click(object sender, RoutedEventArgs e)
        {
            // Checks the session's language, not OCRLanguageTemp, before showing the language list
            // beside the main panel.
            SetCheckedLanguage(instance.OCRLanguage);
            OCRFontPanel.Visibility = Visibility.Collapsed;
            OCRLanguagesPanel.Visibility = MainPanel.Visibility = System.Windows.Visibility.Visible;
            MovePosition();
        }

        private void SetDefaultFont()
        {
            // Refreshes which font rows are visible. A concrete font key only needs its caption
            // refreshed, so the method returns early in that case.
            CheckForAvailableFonts();
            if ((!"default".Equals(OCROutputFontTemp)) && (!(string.IsNullOrEmpty(OCROutputFontTemp))))
            {
                BtnFont.Content = InitializeFontUI();
                return;
            }

            // With no concrete font, the first visible Grid in OCRFontPanelItem is chosen. Its Tag
            // names its radio button, which is found through _main. RadioBtnOCRFont_Checked
            // receives a null event, so it sets OCROutputFontTemp without committing.
            foreach (var cnt in OCRFontPanelItem.Children)
            {
                if (cnt is Grid)
                {
                    var panel = ((Grid)cnt);
                    if (panel.Visibility == System.Windows.Visibility.Visible)
                    {
                        var item = Convert.ToString(panel.Tag);
                        var radio = _main.FindElementByName<RadioButton>(panel, item);
                        RadioBtnOCRFont_Checked(radio, null);
                        BtnFont.Content = InitializeFontUI();
                        return;
                    }
                }
            }
        }

        //List Button Events##########
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies every pending value into the session. The visible panels then decide
                // whether to rebuild or to close.
                instance.CorrectImageRotation = CorrectImageRotationTemp;
                instance.ExtractFileName = IsExtractFileNameEnable;

                instance.UseOCR = IsUseOCREnable;
                instance.OCRLanguage = OCRLanguageTemp;
                instance.OCROutputFont = OCROutputFontTemp;

                // A list open beside the main panel means this click is a commit from a list, so
                // LoadBase rebuilds the view and closes the list. If only the main panel is
                // visible and no commit is pending, this is the user's own OK: the host's GdChild
                // is cleared and hidden, and the position is restored.
                if (OCRFontPanel.Visibility == System.Windows.Visibility.Collapsed && MainPanel.Visibility == System.Windows.Visibility.Visible && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Visible)
                {
                    LoadBase();
                }
                else if (OCRFontPanel.Visibility == System.Windows.Visibility.Visible && MainPanel.Visibility == System.Windows.Visibility.Visible && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    LoadBase();
                }
                else if (MainPanel.Visibility == System.Windows.Visibility.Visible && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Collapsed && OCRFontPanel.Visibility == System.Windows.Visibility.Collapsed && !RemoteInsUpdateRequied)
                {
                    FileFor.GdChild.Children.Clear();
                    FileFor.GdChild.Visibility = Visibility.Collapsed;
                    UpdatePosition();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "OCRLanguage_Closed");
            }
            finally
            {
                // Both branches end with StaysOpen false. RemoteInsUpdateRequied is reset so that
                // the next plain OK can take the closing branch.
                if (RemoteInsUpdateRequied)
                {
                    RemoteInsUpdateRequied = false;
                    FileFor.OCRpop.StaysOpen = false;
                }
                else
                {
                    if (FileFor.OCRpop.StaysOpen)
                    {
                        FileFor.OCRpop.StaysOpen = false;
                    }
                }
            }
        }

        private void OCRLanguageChanged()
        {
            try
            {
                // Forces the font into the set shown for the language and writes it to both
                // OCROutputFontTemp and the session, also setting BtnFont's caption. Example:
                // "zh_cn" with "ms_gothic" becomes "simsun", while "zh_cn" with "simhei" is kept.
                // "default" belongs to no set, so it is always replaced.
                switch (OCRLanguageTemp)
                {
                    case @"ja":
                        if (!(OCROutputFontTemp.Equals(@"ms_gothic") || OCROutputFontTemp.Equals(@"ms_mincho") || OCROutputFontTemp.Equals(@"ms_pgothic") || OCROutputFontTemp.Equals(@"ms_pmincho")))
                        {
                            BtnFont.Content = Localization.Resources.MSGothicText;
                            instance.OCROutputFont = OCROutputFontTemp = @"ms_gothic";
                        }
                        break;
                    case @"zh_cn":
                        if (!(OCROutputFontTemp.Equals(@"simsun") || OCROutputFontTemp.Equals(@"simhei")))
                        {
                            BtnFont.Content = Localization.Resources.SimSunText;
                            instance.OCROutputFont = OCROutputFontTemp = @"simsun";
                        }
                        break;
                    case @"zh_tw":
                        if (!(OCROutputFontTemp.Equals(@"mingliu") || OCROutputFontTemp.Equals(@"pmingliu")))
                        {
                            BtnFont.Content = Localization.Resources.MingLiUText;
                            instance.OCROutputFont = OCROutputFontTemp = @"mingliu";
                        }
                        break;
                    case @"ko":
                        if (!(OCROutputFontTemp.Equals(@"dotum") || OCROutputFontTemp.Equals(@"batang") || OCROutputFontTemp.Equals(@"malgun_gothic")))
                        {
                            BtnFont.Content = Localization.Resources.DotumText;
                            instance.OCROutputFont = OCROutputFontTemp = @"dotum";
                        }
                        break;
                    case @"en":
                    case @"es":
                    case @"el":
                    case @"de":
                    case @"da":
                    case @"fr":
                    case @"fi":
                    case @"it":
                    case @"nl":
                    case @"no":
                    case @"sv":
                    case @"sk":
                    case @"cs":
                    case @"pl":
                    case @"pt":
                    case @"hu":
                    case @"ru":
                    case @"tr":
                    case @"ca_es":
                        if (!(OCROutputFontTemp.Equals(@"arial") || OCROutputFontTemp.Equals(@"times_new_roman")))
                        {
                            BtnFont.Content = Localization.Resources.ArialText;
                            instance.OCROutputFont = OCROutputFontTemp = @"arial";
                        }
                        break;
                    // An unknown code always gets arial, even if times_new_roman was chosen.
                    default:
                        BtnFont.Content = Localization.Resources.ArialText;
                        instance.OCROutputFont = OCROutputFontTemp = @"arial";
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "OCRLanguageChanged");
            }
        }

        private void ToggleImgRotation_Toggled(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors the rotation toggle into both the temp field and the session. The
                // finally call commits and closes any open list, as for the OCR toggle.
                if (DetectOriginalToggle.IsChecked.Value)
                {
                    CorrectImageRotationTemp = true;
                    instance.CorrectImageRotation = true;
                }
                else
                {
                    CorrectImageRotationTemp = false;
                    instance.CorrectImageRotation = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ToggleImgRotation_Toggled");
            }
            finally
            {
                MainPanel_MouseDown(sender, null);
            }
        }

        private void ToggleExtractName_Toggled(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors the file-name toggle into the temp field and the session, with the same
                // finally behaviour as the rotation toggle.
                if (FileNameDetectToggle.IsChecked.Value)
                {
                    IsExtractFileNameEnable = true;
                    instance.ExtractFileName = true;
                }
                else
                {
                    IsExtractFileNameEnable = false;
                    instance.ExtractFileName = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ToggleExtractName_Toggled");
            }
            finally
            {
                MainPanel_MouseDown(sender, null);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel steps back one level. A list shown without the main panel returns to the main
            // panel. The main panel alone clears and hides the host's GdChild and restores the
            // position. Nothing is copied to the session here, but the toggle handlers have
            // already written their values.
            if (OCRFontPanel.Visibility == System.Windows.Visibility.Collapsed && MainPanel.Visibility == System.Windows.Visibility.Collapsed && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Visible)
            {
                MainPanel.Visibility = System.Windows.Visibility.Visible;
                OCRFontPanel.Visibility = OCRLanguagesPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (OCRFontPanel.Visibility == System.Windows.Visibility.Visible && MainPanel.Visibility == System.Windows.Visibility.Collapsed && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Collapsed)
            {
                MainPanel.Visibility = System.Windows.Visibility.Visible;
                OCRFontPanel.Visibility = OCRLanguagesPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (MainPanel.Visibility == System.Windows.Visibility.Visible && OCRLanguagesPanel.Visibility == System.Windows.Visibility.Collapsed && OCRFontPanel.Visibility == System.Windows.Visibility.Collapsed)
            {
                FileFor.GdChild.Children.Clear();
                FileFor.GdChild.Visibility = Visibility.Collapsed;
                UpdatePosition();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// To change position of the UI
        /// </summary>
        private void UpdatePosition()
        {
            // Undoes MovePosition's 260-unit shift at most once. Example: Left 500 becomes 240 on
            // the first MovePosition, stays 240 on a second one, and returns to 500 here. Undoing
            // the shift also clears RemoteInsUpdateRequied.
            if (PositionChanged)
            {
                FileFor.Left = FileFor.Left + 260;
                PositionChanged = false;

                if (RemoteInsUpdateRequied)
                    RemoteInsUpdateRequied = false;
            }
        }

        /// <summary>
        /// To change position of the UI
        /// </summary>
        private void MovePosition()
        {
            // Shifts only when not already shifted, so repeated opens never move the host further.
            if (!PositionChanged)
            {
                FileFor.Left = FileFor.Left - 260;
                PositionChanged = true;
            }
        }
        private void RadioBtnOCRFont_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes a null event, so the font key is updated without a commit and BubbleCall is
            // left untouched.
            RadioBtnOCRFont_Checked(sender: sender, e: null);
        }
        #endregion

        #region Overriden
        private void FontOCRDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            // Raises the host's Cancel click or OK click when the matching MouseOuter flag is
            // false, then tidies the host. If a list was open or the last main-panel click came
            // from the mouse, it reopens the OCR settings. It then holds OCRpop open for one
            // second.
            if (!FileFor.CancelMouseOuter)
            {
                FileFor.BtnCancel.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            if (!FileFor.BtnOKMouseOuter)
            {
                FileFor.BtnOK.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            // ReCallOcrMainmenu is true only while the reopening call below runs. An Unloaded
            // event raised during that call returns here instead of reopening again.
            if (ReCallOcrMainmenu)
            {
                return;
            }
            if (OCRFontPanel.Visibility == System.Windows.Visibility.Visible || OCRLanguagesPanel.Visibility == System.Windows.Visibility.Visible || MouseDownEventFocus)
            {
                ReCallOcrMainmenu = true;
                if (MouseDownEventFocus)
                {
                    MouseDownEventFocus = false;
                }
            }
            // Clears and hides the host's child grid and hides its PolyShape, then moves the host
            // back if a list had shifted it.
            FileFor.GdChild.Visibility = Visibility.Collapsed;
            FileFor.GdChild.Children.Clear();
            FileFor.PolyShape.Visibility = Visibility.Collapsed;
            UpdatePosition();
            if (ReCallOcrMainmenu)
            {
                // Reopens through the host's own OCR-settings handler with a null event. StaysOpen
                // is set true, and CancelStayOpen clears it after one second.
                FileFor.BtnOCRSettings_Click(FileFor.BtnOCRSettings, null);
                ReCallOcrMainmenu = false;
                FileFor.OCRpop.StaysOpen = true;
                CancelStayOpen();
            }
        }
        /// <summary>
        /// Set only for the duration of the reopen at the end of FontOCRDialog_Unloaded.
        /// </summary>
        bool ReCallOcrMainmenu;
        /// <summary>
        /// True after a real mouse click on the main panel and false after a call from code.
        /// FontOCRDialog_Unloaded reads it and clears it.
        /// </summary>
        bool MouseDownEventFocus;
        private void MainPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A non-null e means a real click, while code callers pass null. With a list open,
            // this commits through BtnOK, closes both lists, restores the position and holds
            // OCRpop open for one second.
            if (e != null)
            {
                MouseDownEventFocus = true;
            }
            else
            {
                MouseDownEventFocus = false;
            }
            if (OCRFontPanel.Visibility == System.Windows.Visibility.Visible || OCRLanguagesPanel.Visibility == System.Windows.Visibility.Visible)
            {
                RemoteInsUpdateRequied = true;
                FileFor.OCRpop.StaysOpen = true;
                BtnOK.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                OCRFontPanel.Visibility = OCRLanguagesPanel.Visibility = System.Windows.Visibility.Collapsed;
                UpdatePosition();
                // BtnOK_Click's finally block has just set StaysOpen false, so it is set true
                // again before the delayed release is scheduled.
                FileFor.OCRpop.StaysOpen = true;
                CancelStayOpen();
            }
        }
        /// <summary>
        /// async void, so the caller continues at once. One second later, resuming on the UI
        /// context when called from the UI thread, StaysOpen is set false. Pending calls are not
        /// cancelled, so an earlier call can clear a StaysOpen that a later action set.
        /// </summary>
        private async void CancelStayOpen()
        {
            await Task.Delay(1000);
            FileFor.OCRpop.StaysOpen = false;
        }
        public bool CheckLangFontOpened()
        {
            // Reports whether the language list or the font list is open, for callers outside this
            // control.
            if (OCRFontPanel.Visibility == System.Windows.Visibility.Visible || OCRLanguagesPanel.Visibility == System.Windows.Visibility.Visible)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

    }
}
