/*
 * Code-behind for a confirmation window with OK and Cancel buttons. Each button records its choice
 * in Result and in a button index, plays the UnloadAnimation storyboard, and closes the window
 * when the storyboard completes. Callers read Result or GetButtonIndex once the window has closed.
 * Dragging the title panel with the left button moves the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for ScannerDelete.xaml
    /// </summary>
    public partial class ScannerDelete : System.Windows.Window
    {
        #region Fields

        /// <summary>
        /// Stays 0 until a button is clicked: 1 for OK, 2 for Cancel. Closing the window any other
        /// way leaves 0.
        /// </summary>
        private int BtnSelectedIndex;

        #endregion Fields

        #region Constructors

        public ScannerDelete()
        {
            Result = false;
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Stays false unless OK was clicked.
        /// </summary>
        public bool Result;

        #endregion Properties

        #region Methods

        public void SetMessageForDialog(string message)
        {
            MessageTxtBlk.Text = message;
        }

        private void TitlePanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }

        #endregion Methods

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            BtnSelectedIndex = 1;
            // Relies on a Storyboard resource keyed UnloadAnimation. Result is set right after
            // Begin, before the animation finishes, so it is ready when Close runs.
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += animation_Completed;
            sb.Begin(this);
            Result = true;
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            BtnSelectedIndex = 2;
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += animation_Completed;
            sb.Begin(this);
            Result = false;
        }
        public int GetButtonIndex
        {
            get
            {
                return BtnSelectedIndex;
            }
        }
    }
}
