/*
 * Lets the user pick one-sided, two-sided book or two-sided tablet scanning, and on OK writes the
 * pick into the shared RemoteScanSession's DuplexMode and DuplexDir. The constructor maps the
 * session's current values onto the three radio buttons, and the selection handlers keep exactly
 * one of them checked. OK raises ButtonOKClicked, saves, plays UnloadAnimation and closes when it
 * ends; Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using RemoteScan.ScanSettings;
namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for DuplexSettings.xaml
    /// </summary>
    public partial class DuplexSettings : Window
    {
        public event EventHandler ButtonOKClicked;
        RemoteScanSession instance;
        public DuplexSettings()
        {
            InitializeComponent();
            instance = RemoteScanSession.GetInstance();
            // Any DuplexMode other than simplex counts as two-sided, and any DuplexDir other than
            // book selects tablet.
            if (instance.DuplexMode.Equals("simplex"))
            {
                rad1Sided.IsChecked = true;
            }
            else
            {
                if (instance.DuplexDir.Equals("book"))
                {
                    rad2SidedBook.IsChecked = true;
                }
                else
                {
                    rad2SidedTab.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Each handler serves both its row's MouseDown and its button's Checked. The buttons sit
        /// in separate StackPanels, so WPF does not group them, and each handler clears the other
        /// two by hand.
        /// </summary>
        private void OneSided_Selected(object sender, object e)
        {
            rad2SidedBook.IsChecked = false;
            rad2SidedTab.IsChecked = false;  
            rad1Sided.IsChecked = true;
        }
        private void TwoSidedBook_Selected(object sender, object e)
        {
            rad1Sided.IsChecked = false;
            rad2SidedTab.IsChecked = false;
            rad2SidedBook.IsChecked = true; 
        }
        private void TwoSidedTab_Selected(object sender, object e)
        {
            rad1Sided.IsChecked = false;
            rad2SidedBook.IsChecked = false;
            rad2SidedTab.IsChecked = true;
        }

        private void BtnOK_Tapped(object sender, RoutedEventArgs e)
        {
            // Subscribers run before the session is written, so they still see the old values.
            if (ButtonOKClicked != null)
            {
                ButtonOKClicked(sender, e);
            }
            if (rad1Sided.IsChecked.Value)
            {
                instance.DuplexMode = "simplex";
            }
            else if (rad2SidedBook.IsChecked.Value)
            {
                instance.DuplexMode = "duplex";
                instance.DuplexDir = "book";
            }
            else
            {
                instance.DuplexMode = "duplex";
                instance.DuplexDir = "tablet";
            }

            // Begin(this) lets the storyboard resolve Scale in the window's name scope; it shrinks
            // the grid to zero over 0.2 seconds before Close runs.
            Storyboard animation = TryFindResource("UnloadAnimation") as Storyboard;
            animation.Completed += animation_Completed;
            animation.Begin(this);

        }

        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
