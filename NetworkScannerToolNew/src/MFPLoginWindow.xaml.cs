/*
 * Login dialog that collects a user name and password, with its text and password boxes made
 * public through the XAML field modifiers. The constructor wires dragging, places the window from
 * the main window's stored sub-window position, and focuses the user name box. OK and Cancel both
 * go through EndDialog. EndDialog sets DialogResult, after an exit animation when one is defined.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace NetworkScannerToolNew
{
    // MFP Login Window class.
    public partial class MFPLoginWindow : Window
    {
        public bool allowDragging=true;

        #region ContructorAndInit
        public MFPLoginWindow()
        {
            InitializeComponent();

            // Lets the user drag the borderless window by pressing the left button anywhere in it,
            // not only on the title panel.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.DragMove();
                }
            };

            LoadPostionIniti();
            UserNameBox.Focus();
        }
        #endregion

       
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Places the dialog using the main window's SubWinTop and SubWinLeft. When the
        /// application's main window is not a MainWindow, it changes nothing and the default
        /// placement stays.
        /// </summary>
        private void LoadPostionIniti()
        {
            MainWindow main = Application.Current.MainWindow as MainWindow;
            if(main!=null)
            {
                if (Owner == null)
                {
                    Owner = main;
                }
                
                Topmost = false;
                Top = main.SubWinTop;
                Left = main.SubWinLeft;

                // A stored position of (0,0) counts as unset, so the dialog centres on its owner
                // instead. For example, SubWinTop 0 and SubWinLeft 0 give CenterOwner, while 0 and
                // 120 keep the manual position.
                if (main.SubWinTop == 0 && main.SubWinLeft == 0)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;
                }
            }
        }

        #region ButtonEvents

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            EndDialog(true);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            EndDialog(false);
        }

        /// <summary>
        /// Method to close dialog and play and exit animation..
        /// </summary>
        private void EndDialog(bool result)
        {
            //Play the Exit animation
            Storyboard Unloadstoryboard = TryFindResource("UnloadAnimation") as Storyboard;
            if (Unloadstoryboard != null)
            {
                // DialogResult is set only once the animation completes, so the window stays open
                // while it plays. Setting it closes the dialog with the given result.
                Unloadstoryboard.Completed += delegate
                {
                    this.DialogResult = result;
                };
                Unloadstoryboard.Begin(this);
            }
            else
            {
                this.DialogResult = result;
            }
        }
        #endregion
    }
}
