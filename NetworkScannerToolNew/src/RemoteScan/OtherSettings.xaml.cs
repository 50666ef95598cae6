/*
 * Lets the user view and change a scan session's exposure mode, exposure level and blank-page
 * handling, then writes the choices back to the shared RemoteScanSession only when OK is pressed.
 * The window reads the session in its constructor and InitializeUI, seeds the selection values
 * that the ExposureModeCtrl and SkipBlkPageCtrl pickers use, and shows each picker inside a Popup
 * hosted in GdChild. When a picker reports selectionClosed, the matching handler refreshes the
 * labels and shows or hides the exposure-level panel. MouseOuter, kept current by the picker's
 * mouse enter and leave events, decides whether clicks or closing on the window should dismiss the
 * open picker.
 */
namespace NetworkScannerToolNew.RemoteScan
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Common;
    using LogUtility;
    using NetworkScannerToolNew.Localization;
    using global::RemoteScan.ScanSettings;
    using System.Collections.Generic;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls.Primitives;


    /// <summary>
    /// Interaction logic for OtherSettings.xaml
    /// </summary>
    public partial class OtherSettings : Window
    {
        Popup popup = null;
        private GeneralFunctions generalFunctionObj = new GeneralFunctions();
        /// <summary>
        /// Session obtained once from RemoteScanSession.GetInstance(); it is read on open and
        /// written only in BtnOK_Tapped.
        /// </summary>
        private RemoteScanSession ins;
        /// <summary>
        /// True while the pointer is outside the open picker; starts true so a click on the window
        /// can dismiss a picker before any mouse event arrives.
        /// </summary>
        public bool MouseOuter = true;
        private double dSkipBlkPageCtrlWidth = 0;
        /// <summary>
        /// Static, so the last rounded slider value is shared by every instance of this window.
        /// </summary>
        static int ExposureLevelValue = 0;
    
        /// <summary>
        /// The slider is set before ValueChanged is attached, so the session's stored level is
        /// shown without passing through the rounding handler.
        /// </summary>
        public OtherSettings()
        {
            this.InitializeComponent();
            ins = RemoteScanSession.GetInstance();
            this.InitializeUI();
            sldrExposureLevel.Value = (double)ins.ExposureLevel;
            sldrExposureLevel.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sldrExposureLevel_ValueChanged);
        }

        /// <summary>
        /// Fills the exposure and blank-page labels from the session and seeds the pickers'
        /// selection values; any exception is logged and the remaining controls keep their XAML
        /// defaults.
        /// </summary>
        private void InitializeUI()
        {
            try
            {
                if ("auto".Equals(ins.ExposureMode))
                {
                    this.txtExposureMode.Content = NetworkScannerToolNew.Localization.Resources.auto;
                }
                else
                {
                    string exposureModeValue;
                    Dictionary<string, string> exposureModes;
                    // The capable-options dictionary maps a session exposure-mode key to the value
                    // that GetExposureValue turns into a localized label.
                    exposureModes = ins.Options.ExposureModeOption.GetCapableOptions();

                    // If the key is missing, exposureModeValue stays null and GetExposureValue
                    // falls back to the "text" label.
                    exposureModes.TryGetValue(ins.ExposureMode, out exposureModeValue);

                    string strExposureMode = GetExposureValue(exposureModeValue);
                    this.txtExposureMode.Content = strExposureMode;
                }

                sldrExposureLevel.Value = (double)ins.ExposureLevel;

                // Seeding these values lets a picker opened later start on the session's current
                // choice.
                SkipBlkPageCtrl.BlankPageOption = ins.SpecialMode;
                ExposureModeCtrl.ExposureSelection = ins.ExposureMode;

                if (ins.SpecialMode.Equals("none"))
                {
                    this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.ScanIncludeBlankPageText;
                    this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.OffText;
                }
                else if (ins.SpecialMode.Equals("blank_page_skip"))
                {
                    this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.ScanRemoveBlankPageText;
                    this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.SkipBlankPageText;
                }
                else
                {
                    // Any special mode other than "none" and "blank_page_skip" is shown as
                    // blank-page skip with background-shadow removal.
                    this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.RemBlankPagesBGColorsText;
                    this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.SkipBlankPageBackShadowText;
                }
            }
            catch (Exception ex)
            {
               LogUtility.Logger.WriteLog(ex.Message, "InitializeUI");
            }
        }

        /// <summary>
        /// Keeps the slider on whole steps: for example 2.5 becomes 3 and -2.5 becomes -3, because
        /// of AwayFromZero.
        /// </summary>
        private void sldrExposureLevel_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {         
                if (this.sldrExposureLevel != null)
                {
                    double exposurelevelvalue = this.sldrExposureLevel.Value;
                    // Assigning Value here raises ValueChanged again when rounding changes it, but
                    // the second pass rounds an integer to itself and so stops.
                    this.sldrExposureLevel.Value = Math.Round(exposurelevelvalue, 0, MidpointRounding.AwayFromZero);
                    exposurelevelvalue=this.sldrExposureLevel.Value;
                    ExposureLevelValue = Convert.ToInt32(exposurelevelvalue);


                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "sldrExposureLevel_ValueChanged");
            }
        }

        /// <summary>
        /// Changes the layout only when the panel is not already in the requested state: shown
        /// means a 150 px row and a 320 px window, hidden means an 80 px row and a 250 px window.
        /// </summary>
        private void ShowHideExposureLevelPanel(bool IsMakeVisible)
        {
            try
            {
                double otherSettingsHeight = 0;
                
                if (IsMakeVisible && this.ExposureLevelPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    this.ExposureLevelPanel.Visibility = System.Windows.Visibility.Visible;
                    this.ExposureRow.Height = new GridLength(150, GridUnitType.Pixel);
                    this.Height = 320;
                }
                else if (!IsMakeVisible && this.ExposureLevelPanel.Visibility == System.Windows.Visibility.Visible)
                {
                    this.ExposureLevelPanel.Visibility = System.Windows.Visibility.Collapsed;
                    this.ExposureRow.Height = new GridLength(80, GridUnitType.Pixel);
                    this.Height = 250;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ShowHideExposureLevelPanel");
            }
        }

        /// <summary>
        /// In auto mode the level panel is collapsed because auto uses no manual level; otherwise
        /// the slider is re-synced to the session's level.
        /// </summary>
        private void OtherSettingsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if(ins.ExposureMode.Equals("auto"))
            {
                ShowHideExposureLevelPanel(false);
            }
            else
            {
                sldrExposureLevel.Value = (double)ins.ExposureLevel;
            }
        }

        private void BtnOK_Tapped(object sender, RoutedEventArgs e)
        {
            // A null or empty picker selection leaves the session's previous exposure mode
            // untouched; the same holds for the special mode below.
            if (!String.IsNullOrEmpty(ExposureModeCtrl.ExposureSelection))
            {
                ins.ExposureMode = ExposureModeCtrl.ExposureSelection;
            }

            // The cast truncates, but the value is already whole because the ValueChanged handler
            // rounds it.
            ins.ExposureLevel = (int)this.sldrExposureLevel.Value;

            if (!String.IsNullOrEmpty(SkipBlkPageCtrl.BlankPageOption))
            {
                ins.SpecialMode = SkipBlkPageCtrl.BlankPageOption;
            }

            // Closes the window directly; the null arguments are unused by animation_Completed.
            animation_Completed(null,null);
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the exposure-mode picker as a popup anchored to the top of GdChild, replacing any
        /// picker that is already shown.
        /// </summary>
        private async void txtExposureMode_Click(object sender, RoutedEventArgs e)
        {           
            try
            {
                // Lets an already open picker finish and close before its GdChild slot is cleared
                // and reused.
                await ClearDialog();
                ExposureModeCtrl exposureModeCtrl = new ExposureModeCtrl(2, this);

                exposureModeCtrl.selectionClosed += new System.EventHandler(ExposureMode_popup_Closed);
                exposureModeCtrl.MouseEnter += Grid_MouseEnter;
                exposureModeCtrl.MouseLeave += Grid_MouseLeave;
                GdChild.Visibility = Visibility.Visible;
                exposureModeCtrl.VerticalAlignment = PolyShape.VerticalAlignment = VerticalAlignment.Top;
                exposureModeCtrl.Margin = new Thickness(2);
                // The 48 px top margin lines the pointer shape up with the exposure-mode button
                // row.
                PolyShape.Margin = exposureModeCtrl.polyFileType.Margin = new Thickness(0, 48, 0, 0);
                GdChild.Children.Clear();
                Popup p1 = new Popup();
                p1.Child = exposureModeCtrl;
                // StaysOpen false makes WPF close the popup when the user clicks outside it.
                p1.StaysOpen = false;
                p1.AllowsTransparency = true;
                p1.PlacementTarget = GdChild;
                p1.Placement = PlacementMode.RelativePoint;
                // GdChild holds at most this one popup because it was cleared just above; the
                // mouse-down and closing handlers rely on finding it at index 0.
                GdChild.Children.Add(p1);
                p1.IsOpen = true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "txtExposureMode_Tapped");
            }
        }

        /// <summary>
        /// Runs when the exposure picker reports its choice; it updates the label and panel but
        /// does not touch the session.
        /// </summary>
        private void ExposureMode_popup_Closed(object sender, EventArgs test)
        {
            string exposureModeValue = null;
            
            try
            {
                Dictionary<string, string> exposureModes;
                exposureModes = ins.Options.ExposureModeOption.GetCapableOptions();

                // Auto hides the level panel; any other mode shows it and looks up its label
                // through the capable-options dictionary.
                if (ExposureModeCtrl.ExposureSelection.Equals("auto"))
                {
                    ShowHideExposureLevelPanel(false);
                    this.txtExposureMode.Content = NetworkScannerToolNew.Localization.Resources.auto;
                    txtExposureMode.BorderBrush = new SolidColorBrush(Colors.White);
                }
                else
                {                   
                   ShowHideExposureLevelPanel(true);
                   exposureModes.TryGetValue(ExposureModeCtrl.ExposureSelection, out exposureModeValue);
                   // Resets the slider to the saved session level, so slider moves not yet
                   // confirmed with OK are dropped when the mode changes.
                   sldrExposureLevel.Value = (double)ins.ExposureLevel;
                   string strExposureMode = GetExposureValue(exposureModeValue);
                   this.txtExposureMode.Content = strExposureMode;
                   txtExposureMode.BorderBrush = new SolidColorBrush(Colors.White);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ExposureMode_popup_Closed");
            }
        }

        /// <summary>
        /// Maps an exposure option value to its localized label; null or any unlisted value gets
        /// the same label as "text".
        /// </summary>
        private string GetExposureValue(string value)
        {
            string strExposureMode ="";
            switch (value)
            {
                case "text":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.cmdTextText;
                    break;
                case "text_print_photo":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.TextPrintedOrPhoto;
                    break;
                case "print_photo":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.TextPrintedPhoto;
                    break;
                case "text_photo":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.TextPhotoOrtext;
                    break;
                case "photo":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.TextPhoto;
                    break;
                case "map":
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.TextMap;
                    break;
                default:
                    strExposureMode = NetworkScannerToolNew.Localization.Resources.cmdTextText;
                    break;
            }

            return strExposureMode;
        }

        /// <summary>
        /// Opens the blank-page picker as a popup anchored to the bottom of GdChild, replacing any
        /// picker already shown.
        /// </summary>
        private async void txtSpecialMode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ClearDialog();
                SkipBlkPageCtrl skipBlkPageCtrl = new SkipBlkPageCtrl(this);

                skipBlkPageCtrl.selectionClosed += new System.EventHandler(SpecialMode_popup_Closed);
                skipBlkPageCtrl.MouseEnter += Grid_MouseEnter;
                skipBlkPageCtrl.MouseLeave += Grid_MouseLeave;
                GdChild.Visibility = Visibility.Visible;
                skipBlkPageCtrl.VerticalAlignment = PolyShape.VerticalAlignment = VerticalAlignment.Bottom;
                skipBlkPageCtrl.Margin = new Thickness(2);
                PolyShape.Margin = skipBlkPageCtrl.polyFileType.Margin = new Thickness(0, 0, 0, 80);
                GdChild.Children.Clear();
                Popup popup = new Popup();
                // Pushes the popup down so its bottom meets the window's root: for example a 250
                // px root and a 180 px picker give an offset of 70.
                popup.VerticalOffset = (this.Root.ActualHeight - skipBlkPageCtrl.Height);
                popup.Child = skipBlkPageCtrl;
                popup.StaysOpen = false;
                popup.AllowsTransparency = true;
                popup.PlacementTarget = GdChild;
                popup.Placement = PlacementMode.RelativePoint;
                GdChild.Children.Add(popup);
                popup.IsOpen = true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "txtSpecialMode_Tapped");
            }
        }

        /// <summary>
        /// Runs when the blank-page picker reports its choice; labels use the same three-way
        /// mapping as InitializeUI, and the session is written only on OK.
        /// </summary>
        private void SpecialMode_popup_Closed(object sender, EventArgs test)
        {
            // Re-enables input on this window once the picker closes.
            this.IsEnabled = true;
            this.txtSpecialMode.BorderBrush = new SolidColorBrush(Colors.White);
            if (SkipBlkPageCtrl.BlankPageOption.Equals("none"))
            {
                this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.ScanIncludeBlankPageText;
                this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.OffText;
            }
            else if (SkipBlkPageCtrl.BlankPageOption.Equals("blank_page_skip"))
            {
                this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.ScanRemoveBlankPageText;
                this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.SkipBlankPageText;
            }
            else
            {
                this.tbSkipBlkPageDescription.Text = NetworkScannerToolNew.Localization.Resources.RemBlankPagesBGColorsText;
                this.txtSpecialMode.Content = NetworkScannerToolNew.Localization.Resources.SkipBlankPageBackShadowText;
            }
        }
        /// <summary>
        /// Closes without writing anything back, so the session keeps its earlier settings.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A single click on the window while the pointer is outside the open picker makes that
        /// picker settle its choice and close.
        /// </summary>
        private void OtherSettingsDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseOuter && e.ClickCount == 1 && GdChild.Children.Count > 0)
            {
                // The child may be the Popup wrapper or the picker itself, so the picker is taken
                // from Popup.Child when present.
                var element = GdChild.Children[0] is Popup openPopup ? openPopup.Child : GdChild.Children[0];
                if (element is ExposureModeCtrl)
                {
                    ((ExposureModeCtrl)element).DefaultSelect();
                }
                else if (element is SkipBlkPageCtrl)
                {
                    ((SkipBlkPageCtrl)element).CloseWin();
                }
            }
        }

        /// <summary>
        /// Attached to the picker, so while the pointer is over it, clicks and ClearDialog leave it
        /// open.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            MouseOuter = false;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseOuter = true;
        }

        /// <summary>
        /// Dismisses the open picker through the closing handler, then yields 10 ms so the picker's
        /// close handling can run before GdChild is cleared.
        /// </summary>
        private async Task ClearDialog()
        {
            if (this.GdChild.Children.Count > 0)
            {
                // Does nothing if the pointer is over the picker, because the closing handler
                // checks MouseOuter.
                OtherSettingsDialog_Closing(null, null);
                //Wait for 10ms to clear the grid child
                await Task.Delay(10);
            }
        }

        /// <summary>
        /// Called both when the window closes and from ClearDialog with null arguments; it never
        /// sets Cancel, so closing always goes ahead.
        /// </summary>
        private void OtherSettingsDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {         
            // Only the first child of GdChild is checked, which matches the single popup the click
            // handlers add.
            if (MouseOuter && GdChild.Children.Count > 0)
            {
                var element = this.GdChild.Children[0] is Popup openPopup ? openPopup.Child : this.GdChild.Children[0];
                if (element is ExposureModeCtrl)
                {
                    ((ExposureModeCtrl)element).DefaultSelect();
                }
                else if (element is SkipBlkPageCtrl)
                {
                    ((SkipBlkPageCtrl)element).CloseWin();
                }              
            }           
        }
    }
}
