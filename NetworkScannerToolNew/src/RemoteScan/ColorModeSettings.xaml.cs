/*
 * Lets the user pick a scan color mode and writes it to the shared RemoteScanSession singleton.
 * The constructor reads the session's current mode to check the matching radio button. When the
 * session's OriginalSize is "long", it forces monochrome and disables the other three choices.
 * Each tap handler records its choice in a private string. Only the OK handler copies that string
 * into the session, then plays the unload animation and closes; Cancel closes without changing the
 * session.
 */
using RemoteScan.ScanSettings;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for ColorModeSettings.xaml
    /// </summary>
    public partial class ColorModeSettings : System.Windows.Window
    {
        /// <summary>
        /// Holds the mode tapped in this dialog; it stays empty until a tap handler runs.
        /// </summary>
        string ColorModeSelection = string.Empty;

        RemoteScanSession instance = null;
        public ColorModeSettings()
        {

            InitializeComponent();
            instance = RemoteScanSession.GetInstance();


            // A "long" original size allows only monochrome, so the mode is forced before the
            // switch below picks which button to check.
            if ("long".Equals(instance.OriginalSize))
            {
                instance.ColorMode = "monochrome";
                DisableColors();
            }

            switch (instance.ColorMode)
            {
                case "auto":
                    radAuto.IsChecked = true;
                    break;

                case "fullcolor":
                    radFullColor.IsChecked = true;
                    break;

                case "grayscale":
                    radGrayScale.IsChecked = true;
                    break;

                case "monochrome":
                    radBwTwoValue.IsChecked = true;
                    break;

                // Any unrecognised stored mode is shown as monochrome.
                default:
                    radBwTwoValue.IsChecked = true;
                    break;
            }


        }

        private void Auto_Tapped(object sender, object e)
        {
            // Options greyed out by DisableColors ignore taps, so a "long" original cannot be
            // switched away from monochrome.
            if (false == radAuto.IsEnabled)
            {
                return;
            }

            // The other buttons are cleared by hand so that exactly one shows as checked.
            radFullColor.IsChecked = false;
            radGrayScale.IsChecked = false;
            radBwTwoValue.IsChecked = false;
            radAuto.IsChecked = true;

            ColorModeSelection = "auto";
        }

        private void FullColor_Tapped(object sender, object e)
        {
            if (false == radFullColor.IsEnabled)
            {
                return;
            }

            radGrayScale.IsChecked = false;
            radBwTwoValue.IsChecked = false;
            radAuto.IsChecked = false;
            radFullColor.IsChecked = true;
            ColorModeSelection = "fullcolor";
        }

        private void Grayscale_Tapped(object sender, object e)
        {
            if (false == radGrayScale.IsEnabled)
            {
                return;
            }

            radFullColor.IsChecked = false;
            radBwTwoValue.IsChecked = false;
            radAuto.IsChecked = false;
            radGrayScale.IsChecked = true;
            ColorModeSelection = "grayscale";

        }

        /// <summary>
        /// There is no IsEnabled check here because DisableColors never disables this option.
        /// </summary>
        private void BwTwoValue_Tapped(object sender, object e)
        {

            radFullColor.IsChecked = false;
            radGrayScale.IsChecked = false;
            radAuto.IsChecked = false;
            radBwTwoValue.IsChecked = true;
            ColorModeSelection = "monochrome";

        }
        /// <summary>
        /// Dims the image and text of auto, full color and grayscale to half opacity and disables
        /// their radio buttons.
        /// </summary>
        private void DisableColors()
        {
            // Auto
            imgAuto.Opacity = 0.5;
            txtAuto.Opacity = 0.5;
            radAuto.IsEnabled = false;

            // FullColor
            imgFullClr.Opacity = 0.5;
            txtFullColor.Opacity = 0.5;
            radFullColor.IsEnabled = false;

            // Grayscale
            imgGryScl.Opacity = 0.5;
            txtGrayScale.Opacity = 0.5;
            radGrayScale.IsEnabled = false;

            // don't need to change BwTwoValue
        }



        private void BtnOK_Tapped(object sender, RoutedEventArgs e)
        {
            // If no option was tapped, ColorModeSelection is still empty and the default case
            // stores "auto", even when another mode was shown as checked.
            switch (ColorModeSelection)
            {
                case "auto":
                    instance.ColorMode = "auto";
                    break;

                case "fullcolor":
                    instance.ColorMode = "fullcolor";
                    break;

                case "grayscale":
                    instance.ColorMode = "grayscale";
                    break;

                case "monochrome":
                    instance.ColorMode = "monochrome";
                    break;

                default:
                    instance.ColorMode = "auto";
                    break;
            }
            // The window closes from the storyboard's Completed handler, so the unload animation
            // finishes before the window disappears.
            Storyboard sb = TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes immediately, without the animation and without writing a mode to the session.
            this.Close();
        }
    }
}
