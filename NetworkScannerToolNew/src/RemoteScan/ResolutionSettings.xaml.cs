/*
 * Lets the user pick a scan resolution in a dialog and writes the choice back to the shared
 * RemoteScanSession. The constructor reads the session's current Resolution to pre-check one radio
 * button. It greys out 150 dpi when the device's capable options lack it, and greys out every
 * resolution except 300 dpi when a PDF-family format is combined with a high-compression PDF type.
 * Each tap handler checks exactly one button and records the choice in Resolutiondpi. The OK
 * handler copies that value into the session and closes the window after the UnloadAnimation
 * storyboard finishes, while Cancel closes at once without touching the session.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NetworkScannerToolNew.Localization;
using System.Windows.Media.Animation;
using RemoteScan.ScanSettings;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for ResolutionSettings.xaml
    /// </summary>
    public partial class ResolutionSettings : Window
    {
        /// <summary>
        /// Shared session obtained in the constructor; every tap handler reads its format settings
        /// and OK writes its Resolution.
        /// </summary>
        private RemoteScanSession instance = null;
        /// <summary>
        /// Resolution recorded by the last accepted tap, as a dpi string that the OK handler maps
        /// onto the session.
        /// </summary>
        private string Resolutiondpi = string.Empty;
        public ResolutionSettings()
        {
            InitializeComponent();
            
            // Runs after InitializeComponent so the named radio buttons exist when the switch
            // below checks one of them.
            instance = RemoteScanSession.GetInstance();

            // Any Resolution other than the five listed values, for example "250", pre-selects 600
            // dpi.
            switch(instance.Resolution)
            {
                case "100":
                    rad100dpi.IsChecked = true;
                    break;
                case "200":
                    rad200dpi.IsChecked = true;
                    break;
                case "300":
                    rad300dpi.IsChecked = true;
                    break;
                case "400":
                    rad400dpi.IsChecked = true;
                    break;
                case "150":
                    rad150dpi.IsChecked = true;
                    break;
                default:
                    rad600dpi.IsChecked = true;
                    break;
            }

            // The dictionary keys are compared with dpi strings, so "150" must be present as a key
            // for the 150 dpi button to stay enabled.
            Dictionary<string, string> options = instance.Options.ResolutionOption.GetCapableOptions();
            //disable the radio button and textblock of 150 dpi if not among the capable options
            if (!options.ContainsKey("150"))
            {
                Panel150dpi.Opacity = 0.5;
                rad150dpi.IsEnabled = false;
            }

            //Disable resolution option if pdf and pdfa 
            if(("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                // A null, empty or "none" compression type leaves every button enabled. Any other
                // value, for example with FileFormatUI "pdfa", disables all buttons except 300
                // dpi, which is never disabled here.
                if(!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    Panel100dpi.Opacity = 0.5;
                    Panel150dpi.Opacity = 0.5;
                    Panel200dpi.Opacity = 0.5;
                    Panel400dpi.Opacity = 0.5;
                    Panel600dpi.Opacity = 0.5;

                    rad100dpi.IsEnabled = false;
                    rad150dpi.IsEnabled = false;
                    rad200dpi.IsEnabled = false;
                    rad400dpi.IsEnabled = false;
                    rad600dpi.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Repeats the constructor's PDF plus high-compression test so the tap is ignored when the
        /// button is greyed out. Otherwise it clears the other five buttons by hand so exactly one
        /// stays checked.
        /// </summary>
        private void dpi100_Tapped(object sender, object e)
        {
            if (("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                if (!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    return;
                }
            }

            rad100dpi.IsChecked = true;
            rad150dpi.IsChecked = false;
            rad200dpi.IsChecked = false;
            rad300dpi.IsChecked = false;
            rad400dpi.IsChecked = false;
            rad600dpi.IsChecked = false;
            Resolutiondpi = "100";
        }

        /// <summary>
        /// Same guard and exclusive check as the 100 dpi handler, recording "200".
        /// </summary>
        private void dpi200_Tapped(object sender, object e)
        {
            if (("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                if (!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    return;
                }
            }

            rad100dpi.IsChecked = false;
            rad150dpi.IsChecked = false;
            rad200dpi.IsChecked = true;
            rad300dpi.IsChecked = false;
            rad400dpi.IsChecked = false;
            rad600dpi.IsChecked = false;
            Resolutiondpi = "200";
        }

        /// <summary>
        /// Has no PDF guard, so 300 dpi is still accepted when high-compression PDF disables the
        /// others.
        /// </summary>
        private void dpi300_Tapped(object sender, object e)
        {
            rad100dpi.IsChecked = false;
            rad150dpi.IsChecked = false;
            rad200dpi.IsChecked = false;
            rad300dpi.IsChecked = true;
            rad400dpi.IsChecked = false;
            rad600dpi.IsChecked = false;
            Resolutiondpi = "300";            
        }

        /// <summary>
        /// Same guard and exclusive check as the 100 dpi handler, recording "400".
        /// </summary>
        private void dpi400_Tapped(object sender, object e)
        {
            if (("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                if (!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    return;
                }
            }
            rad100dpi.IsChecked = false;
            rad150dpi.IsChecked = false;
            rad200dpi.IsChecked = false;
            rad300dpi.IsChecked = false;
            rad400dpi.IsChecked = true;
            rad600dpi.IsChecked = false;
            Resolutiondpi = "400";
        }

        /// <summary>
        /// Same guard and exclusive check as the 100 dpi handler, recording "150".
        /// </summary>
        private void dpi150_Tapped(object sender, object e)
        {
            if (("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                if (!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    return;
                }
            }
            rad100dpi.IsChecked = false;
            rad150dpi.IsChecked = true;
            rad200dpi.IsChecked = false;
            rad300dpi.IsChecked = false;
            rad400dpi.IsChecked = false;
            rad600dpi.IsChecked = false;
            Resolutiondpi = "150";            
        }

        /// <summary>
        /// Same guard and exclusive check as the 100 dpi handler, recording "600".
        /// </summary>
        private void dpi600_Tapped(object sender, object e)
        {
            if (("pdf".Equals(instance.FileFormatUI) || "pdfa".Equals(instance.FileFormatUI) || "pdfa_1a".Equals(instance.FileFormatUI)))
            {
                if (!string.IsNullOrEmpty(instance.HighCompressionPdfTypeUI) && !"none".Equals(instance.HighCompressionPdfTypeUI))
                {
                    return;
                }
            }
            rad100dpi.IsChecked = false;
            rad150dpi.IsChecked = false;
            rad200dpi.IsChecked = false;
            rad300dpi.IsChecked = false;
            rad400dpi.IsChecked = false;
            rad600dpi.IsChecked = true;
            Resolutiondpi = "600";
        }

        private void BtnOK_Tapped(object sender, RoutedEventArgs e)
        {
            // Maps the recorded string onto the session; any value outside the five explicit cases
            // is written as "600", matching the constructor's default.
            switch(Resolutiondpi)
            {
                case "100":
                    instance.Resolution = "100";
                    break;
                case "200":
                    instance.Resolution= "200";
                    break;
                case "300":
                    instance.Resolution = "300";
                    break;
                case "400":
                    instance.Resolution = "400";
                    break;
                case "150":
                    instance.Resolution = "150";
                    break;
                default:
                    instance.Resolution = "600";
                    break;
            }

            // Close is deferred to animation_Completed so the unload animation plays before the
            // window disappears.
            Storyboard storyboard = TryFindResource("UnloadAnimation") as Storyboard;
            storyboard.Completed += new EventHandler(animation_Completed);
            storyboard.Begin((FrameworkElement)this);
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            Close();            
        }

        /// <summary>
        /// Closes without writing to the session, so its Resolution keeps the value it had when the
        /// dialog opened.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
