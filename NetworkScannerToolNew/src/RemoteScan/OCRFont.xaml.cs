/*
 * Presents the OCR output font choices for a remote scan and writes the chosen font key into the
 * session object returned by RemoteScanSession.GetInstance. On construction the font labels get
 * localized text, the rows for the session's OCRLanguage are made visible, and the row for the
 * current OCROutputFont is highlighted with its radio button checked. The highlight is applied
 * again when the control loads. Tapping a font row or checking a radio button maps that element's
 * Uid or Name to a lowercase font key and stores it in OCROutputFont. For recognised rows and for
 * every radio button, the hosting Popup is then closed if the control sits directly inside one.
 */
using LogUtility;
using NetworkScannerToolNew.Common;
using RemoteScan.ScanSettings;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for OCRFont.xaml
    /// </summary>
    public sealed partial class OCRFont : UserControl
    {
        #region Init
        /// <summary>
        /// Session whose OCRLanguage decides which font rows are shown. Its OCROutputFont is read
        /// to restore the selection and written when the user picks a font.
        /// </summary>
        RemoteScanSession instance;
        GeneralFunctions generalFunctionObj = new GeneralFunctions();
        /// <summary>
        /// The order matters. InitializeComponent must run first so the named elements exist. The
        /// session must be fetched before CheckForAvailableFonts and InitializeUI read from it.
        /// Rows are made visible before the current selection is highlighted.
        /// </summary>
        public OCRFont()
        {
            this.InitializeComponent();
            instance = RemoteScanSession.GetInstance();

            // Each row's label text comes from the localization resources rather than the markup.
            // The keys stored in the session are separate fixed strings, so changing label text
            // does not change what is saved.
            TxtBlkMSGothic.Text = NetworkScannerToolNew.Localization.Resources.MSGothicText;
            TxtBlkMSMicho.Text = NetworkScannerToolNew.Localization.Resources.MSMinchoText;
            TxtBlkMSPGothic.Text = NetworkScannerToolNew.Localization.Resources.MSPgothicText;
            TxtBlkMSPMicho.Text = NetworkScannerToolNew.Localization.Resources.MSPminchoText;
            TxtBlkSimsun.Text = NetworkScannerToolNew.Localization.Resources.SimSunText;
            TxtBlkSimHei.Text = NetworkScannerToolNew.Localization.Resources.SimHeiText;
            TxtBlkMingliu.Text = NetworkScannerToolNew.Localization.Resources.MingLiUText;
            TxtBlkPMingliu.Text = NetworkScannerToolNew.Localization.Resources.PMingLiUText;
            TxtBlkDotum.Text = NetworkScannerToolNew.Localization.Resources.DotumText;
            TxtBlkBatang.Text = NetworkScannerToolNew.Localization.Resources.BatangText;
            TxtBlkMalgunGothic.Text = NetworkScannerToolNew.Localization.Resources.MalgunGothicText;
            TxtBlkArial.Text = NetworkScannerToolNew.Localization.Resources.ArialText;
            TxtBlkNewRoman.Text = NetworkScannerToolNew.Localization.Resources.TimesNewRomanText;

            CheckForAvailableFonts();
            InitializeUI();
        }

        /// <summary>
        /// Marks the row matching the session's current OCROutputFont: its canvas gets a white
        /// background, its radio button is checked and its label text turns black. Only the
        /// matching row is touched, so the other rows keep the look they already have. Runs from
        /// the constructor and again from UserControl_Loaded. Any exception is logged under the
        /// method name.
        /// </summary>
        void InitializeUI()
        {
            try
            {
                // New brushes are built on every call, and each is assigned to at most one element
                // per call.
                SolidColorBrush whiteColorBrush = new SolidColorBrush(Colors.White);
                SolidColorBrush blackColorBrush = new SolidColorBrush(Colors.Black);
                // Example: with OCROutputFont "pmingliu", only canPMingliu, radPMingliu and
                // TxtBlkPMingliu change. The keys compared here are the same strings the two event
                // handlers write, so a font picked earlier is shown as selected when the control
                // is built again.
                switch (instance.OCROutputFont)
                {
                    case "ms_gothic":
                        canMSGothic.Background = whiteColorBrush;
                        radMSGothic.IsChecked = true;
                        TxtBlkMSGothic.Foreground = blackColorBrush;
                        break;
                    case "ms_mincho":
                        canMSMicho.Background = whiteColorBrush;
                        radMSMicho.IsChecked = true;
                        TxtBlkMSMicho.Foreground = blackColorBrush;
                        break;
                    case "ms_pgothic":
                        canMSPGothic.Background = whiteColorBrush;
                        radMSPGothic.IsChecked = true;
                        TxtBlkMSPGothic.Foreground = blackColorBrush;
                        break;
                    case "ms_pmincho":
                        canMSPMicho.Background = whiteColorBrush;
                        radMSPMicho.IsChecked = true;
                        TxtBlkMSPMicho.Foreground = blackColorBrush;
                        break;
                    case "simsun":
                        canSimsun.Background = whiteColorBrush;
                        radSimsun.IsChecked = true;
                        TxtBlkSimsun.Foreground = blackColorBrush;
                        break;
                    case "simhei":
                        canSimHei.Background = whiteColorBrush;
                        radSimHei.IsChecked = true;
                        TxtBlkSimHei.Foreground = blackColorBrush;
                        break;
                    case "mingliu":
                        canMingliu.Background = whiteColorBrush;
                        radMingliu.IsChecked = true;
                        TxtBlkMingliu.Foreground = blackColorBrush;
                        break;
                    case "pmingliu":
                        canPMingliu.Background = whiteColorBrush;
                        radPMingliu.IsChecked = true;
                        TxtBlkPMingliu.Foreground = blackColorBrush;
                        break;
                    case "dotum":
                        canDotum.Background = whiteColorBrush;
                        radDotum.IsChecked = true;
                        TxtBlkDotum.Foreground = blackColorBrush;
                        break;
                    case "batang":
                        canBatang.Background = whiteColorBrush;
                        radBatang.IsChecked = true;
                        TxtBlkBatang.Foreground = blackColorBrush;
                        break;
                    case "malgun_gothic":
                        canMalgunGothic.Background = whiteColorBrush;
                        radMalgunGothic.IsChecked = true;
                        TxtBlkMalgunGothic.Foreground = blackColorBrush;
                        break;
                    case "arial":
                        canArial.Background = whiteColorBrush;
                        radArial.IsChecked = true;
                        TxtBlkArial.Foreground = blackColorBrush;
                        break;
                    case "times_new_roman":
                        canNewRoman.Background = whiteColorBrush;
                        radNewRoman.IsChecked = true;
                        TxtBlkNewRoman.Foreground = blackColorBrush;
                        break;
                    // A null, empty or unrecognised key highlights nothing and is replaced by
                    // "default" in the session. Later reads, including the second pass from
                    // UserControl_Loaded, see "default" rather than the unknown value.
                    default:
                        instance.OCROutputFont = "default";
                        break;
                }
            }
            catch (Exception e) { LogUtility.Logger.WriteLog(e.Message, "InitializeUI"); }
        }

        /// <summary>
        /// Displays OCR Fonts available for only selected language by user
        /// </summary>
        void CheckForAvailableFonts()
        {
            try
            {
                // Panels are only ever made visible here, never collapsed, so a row not named in
                // the matching case keeps the visibility it was created with. Example: "zh_tw"
                // turns on only the Mingliu and PMingliu rows.
                switch (instance.OCRLanguage)
                {
                    case "ja":
                        PanelMSGothic.Visibility = Visibility.Visible;
                        PanelMSMicho.Visibility = Visibility.Visible;
                        PanelMSPGothic.Visibility = Visibility.Visible;
                        PanelMSPMicho.Visibility = Visibility.Visible;
                        break;
                    case "zh_cn":
                        PanelSimsun.Visibility = Visibility.Visible;
                        PanelSimHei.Visibility = Visibility.Visible;
                        break;
                    case "zh_tw":
                        PanelMingliu.Visibility = Visibility.Visible;
                        PanelPMingliu.Visibility = Visibility.Visible;
                        break;
                    case "ko":
                        PanelDotum.Visibility = Visibility.Visible;
                        PanelBatang.Visibility = Visibility.Visible;
                        PanelMalgunGothic.Visibility = Visibility.Visible;
                        break;
                    // Latin-script language codes share one case. For any of them only the Arial
                    // and Times New Roman rows are shown.
                    case "en":
                    case "es":
                    case "el":
                    case "de":
                    case "da":
                    case "fr":
                    case "fi":
                    case "it":
                    case "nl":
                    case "no":
                    case "sv":
                    case "sk":
                    case "cs":
                    case "pl":
                    case "pt":
                    case "hu":
                    case "ru":
                    case "tr":
                    case "ca_es":
                        PanelArial.Visibility = Visibility.Visible;
                        PanelNewRoman.Visibility = Visibility.Visible;
                        break;
                    // Any other code, including a null or empty OCRLanguage, shows all thirteen
                    // font rows. A C# string switch sends null to default.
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
                // polyLanguage is made visible for every language unless it is already showing. A
                // value other than Collapsed, such as Hidden, is left unchanged.
                if (polyLanguage.Visibility == Visibility.Collapsed)
                {
                    polyLanguage.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e) { LogUtility.Logger.WriteLog(e.Message, "CheckForAvailableFonts"); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Handles a click on a font row. The row's first child carries a Uid naming its canvas,
        /// which is mapped to the same key the radio handler uses, so row clicks and radio clicks
        /// store identical values.
        /// </summary>
        private void PanelOCRFont_Tapped(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The cast yields null when the sender is not a StackPanel, and reading Children
                // then throws. That exception, like one from a row with no children, is caught and
                // logged, and OCROutputFont is left unchanged.
                StackPanel scanSetting = sender as StackPanel;
                // Example: a row whose first child has Uid "canDotum" stores "dotum" and then
                // closes the popup.
                switch (scanSetting.Children[0].Uid)
                {
                    case "canMSGothic":
                        instance.OCROutputFont = "ms_gothic";
                        DisposeParentControl();
                        break;
                    case "canMSMicho":
                        instance.OCROutputFont = "ms_mincho";
                        DisposeParentControl();
                        break;
                    case "canMSPGothic":
                        instance.OCROutputFont = "ms_pgothic";
                        DisposeParentControl();
                        break;
                    case "canMSPMicho":
                        instance.OCROutputFont = "ms_pmincho";
                        DisposeParentControl();
                        break;
                    case "canSimsun":
                        instance.OCROutputFont = "simsun";
                        DisposeParentControl();
                        break;
                    case "canSimHei":
                        instance.OCROutputFont = "simhei";
                        DisposeParentControl();
                        break;
                    case "canMingliu":
                        instance.OCROutputFont = "mingliu";
                        DisposeParentControl();
                        break;
                    case "canPMingliu":
                        instance.OCROutputFont = "pmingliu";
                        DisposeParentControl();
                        break;
                    case "canDotum":
                        instance.OCROutputFont = "dotum";
                        DisposeParentControl();
                        break;
                    case "canBatang":
                        instance.OCROutputFont = "batang";
                        DisposeParentControl();
                        break;
                    case "canMalgunGothic":
                        instance.OCROutputFont = "malgun_gothic";
                        DisposeParentControl();
                        break;
                    case "canArial":
                        instance.OCROutputFont = "arial";
                        DisposeParentControl();
                        break;
                    case "canNewRoman":
                        instance.OCROutputFont = "times_new_roman";
                        DisposeParentControl();
                        break;
                    // An unrecognised Uid falls back to "arial" but, unlike the matched cases,
                    // leaves the popup open.
                    default:
                        instance.OCROutputFont = "arial";
                        break;
                }
            }
            catch (Exception ex) { LogUtility.Logger.WriteLog(ex.Message, "PanelOCRFont_Tapped"); }
        }

        /// <summary>
        /// Repeats the highlight once the control has loaded, after the constructor's pass.
        /// Whatever the first pass wrote to the session, such as "default", is what this pass
        /// reads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeUI();
        }

        /// <summary>
        /// Closes the hosting popup so that making a selection dismisses the font list. Nothing
        /// happens when the control has no parent or when its direct parent is another element,
        /// even if that element itself sits inside a popup.
        /// </summary>
        void DisposeParentControl()
        {
            // The exact type comparison means that a parent whose class derives from Popup is not
            // closed.
            if (Parent != null && Parent.GetType() == typeof(System.Windows.Controls.Primitives.Popup))
            {
                (Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
            }
        }

        /// <summary>
        /// To check all the RadioButtons - OCR Font Settings
        /// </summary>
        private void RadioBtnOCRFont_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is identified by its Name, not by a Uid as in the row handler. Each
                // match stores the key and sets that same button's IsChecked to true.
                RadioButton scanSetting = sender as RadioButton;
                // Example: the button named "radMalgunGothic" stores "malgun_gothic".
                switch (scanSetting.Name)
                {
                    case "radMSGothic":
                        instance.OCROutputFont = "ms_gothic";
                        radMSGothic.IsChecked = true;
                        break;
                    case "radMSMicho":
                        instance.OCROutputFont = "ms_mincho";
                        radMSMicho.IsChecked = true;
                        break;
                    case "radMSPGothic":
                        instance.OCROutputFont = "ms_pgothic";
                        radMSPGothic.IsChecked = true;
                        break;
                    case "radMSPMicho":
                        instance.OCROutputFont = "ms_pmincho";
                        radMSPMicho.IsChecked = true;
                        break;
                    case "radSimsun":
                        instance.OCROutputFont = "simsun";
                        radSimsun.IsChecked = true;
                        break;
                    case "radSimHei":
                        instance.OCROutputFont = "simhei";
                        radSimHei.IsChecked = true;
                        break;
                    case "radMingliu":
                        instance.OCROutputFont = "mingliu";
                        radMingliu.IsChecked = true;
                        break;
                    case "radPMingliu":
                        instance.OCROutputFont = "pmingliu";
                        radPMingliu.IsChecked = true;
                        break;
                    case "radDotum":
                        instance.OCROutputFont = "dotum";
                        radDotum.IsChecked = true;
                        break;
                    case "radBatang":
                        instance.OCROutputFont = "batang";
                        radBatang.IsChecked = true;
                        break;
                    case "radMalgunGothic":
                        instance.OCROutputFont = "malgun_gothic";
                        radMalgunGothic.IsChecked = true;
                        break;
                    case "radArial":
                        instance.OCROutputFont = "arial";
                        radArial.IsChecked = true;
                        break;
                    case "radNewRoman":
                        instance.OCROutputFont = "times_new_roman";
                        radNewRoman.IsChecked = true;
                        break;
                    // An unknown Name stores "arial" without touching any radio button.
                    default:
                        instance.OCROutputFont = "arial";
                        break;
                }
                // Unlike the row handler, this closes the popup after every branch, including the
                // fallback, as long as nothing threw earlier.
                DisposeParentControl();
            }
            catch (Exception ex) { LogUtility.Logger.WriteLog(ex.Message, "RadioBtnOCRFont_Checked"); }
        }
        #endregion
    }
}
