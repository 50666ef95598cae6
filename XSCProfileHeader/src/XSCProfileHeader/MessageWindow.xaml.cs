/*
 * A styled replacement for the system message box. The constructor maps the requested button set
 * and icon onto the window's three buttons and image. The static Show builds a dialog, places and
 * sizes it, runs it modally and returns the result that a click handler stored. Show and the
 * Closing handler share the dialog position through SubWinTop and SubWinLeft on the application's
 * MainWindow. Each dialog stores where it closed, and the next Show that passes IsSetPostionScreen
 * reopens there.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LogUtility;

namespace XSCProfileHeader
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    #region MessageBox Class
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Only the click handlers set this. A dialog closed any other way returns the enum's
        /// default value.
        /// </summary>
        public MessageWindowResult mwResult;
        private MessageWindowButton mwButton;

        public MessageWindow(string messageBoxText, string subMessageText, string caption, MessageWindowButton button, MessageWindowImage icon, Boolean isCustom = false, string ButtonText1 = "", string ButtonText2 = "", string ButtonText3 = "")
        {
            InitializeComponent();
            mwButton = button;
            MessageTxtBlk.Text = messageBoxText;
            MessageSubTxtBlk.Text = subMessageText;
            MessageTitle.Text = caption;
            // OKBtn gives OK or Yes, Btn2 gives No and CancelBtn gives Cancel, as the click
            // handlers show. Each case hides the buttons its set lacks. For example, YesNo
            // relabels OKBtn as Yes, keeps Btn2 and hides CancelBtn. An unmatched value leaves all
            // three buttons visible.
            switch (button)
            {
                case MessageWindowButton.OK:
                    Btn2.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageWindowButton.OKCancel:
                    Btn2.Visibility = Visibility.Collapsed;
                    break;
                case MessageWindowButton.YesNo:
                    OKBtn.Content = "Yes";
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageWindowButton.YesNoCancel:
                    OKBtn.Content = "Yes";
                    break;
                default:
                    break;
            }
            if (isCustom)
            {
                OKBtn.Content = ButtonText1;
                // Btn2's visibility shows whether the middle slot is in use. If it is (YesNo,
                // YesNoCancel), the three texts go in order to OKBtn, Btn2 and CancelBtn. If not
                // (OK, OKCancel), the second text goes to CancelBtn and the third is unused.
                if (Btn2.Visibility == Visibility.Visible)
                {
                    Btn2.Content = ButtonText2;
                    CancelBtn.Content = ButtonText3;
                }
                else
                {
                    CancelBtn.Content = ButtonText2;
                }
            }
            switch (icon)
            {
                case MessageWindowImage.Question:
                    img.Source = (ImageSource)this.FindResource("QuestionMessageIcon");
                    break;
                case MessageWindowImage.Error:
                    img.Source = (ImageSource)this.FindResource("StopMessageIcon");
                    break;
                case MessageWindowImage.Exclamation:
                    img.Source = (ImageSource)this.FindResource("WarningMessageIcon");
                    break;
                case MessageWindowImage.Information:
                    img.Source = (ImageSource)this.FindResource("InfoMessageIcon");
                    break;
                default:
                    // Any other value, such as no image, collapses the image so that it takes no
                    // space.
                    img.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        public static MessageWindowResult Show(string messageBoxText, string subMessageText, string caption, MessageWindowButton button, MessageWindowImage icon, Boolean isCustomButton, string customButtonText1, string customButtonText2, string customButtonText3, WindowStartupLocation pos, Boolean IsSetPostionScreen, int width, int height)
        {
            MessageWindow mb = new MessageWindow(messageBoxText, subMessageText, caption, button, icon, isCustomButton, customButtonText1, customButtonText2, customButtonText3);
            try
            {
                // MainWindow is never shown, so it cannot own the dialog: CenterOwner centres it on the screen.
                mb.WindowStartupLocation = (pos == WindowStartupLocation.CenterOwner) ? WindowStartupLocation.CenterScreen : pos;
                MainWindow _mw = Application.Current.MainWindow as MainWindow;
                // A saved position of 0 for both Top and Left counts as none, so the first dialog
                // uses the startup location. For example, a previous dialog closed at Top 120 and
                // Left 300 makes this one open at exactly 120, 300.
                if (IsSetPostionScreen && _mw != null && (_mw.SubWinTop != 0 || _mw.SubWinLeft != 0))
                {
                    mb.WindowStartupLocation = WindowStartupLocation.Manual;
                    mb.Top = _mw.SubWinTop;
                    mb.Left = _mw.SubWinLeft;
                }
                // A width or height of 0 keeps the size set in the XAML.
                if (width != 0)
                {
                    mb.Width = width;
                }
                if (height != 0)
                {
                    mb.Height = height;
                }
                mb.ShowActivated = true;
                // ShowDialog blocks until a handler calls Close, and only then is mwResult read
                // below.
                mb.ShowDialog();
            }
            catch (InvalidOperationException iEx)
            {
                // WPF's ShowDialog throws InvalidOperationException when the window cannot be
                // shown modally. The error is only logged, and the result still unset is returned.
                Logger.WriteLog(iEx.Message, "Show()");
            }
            return mb.mwResult;
        }

        #region Events
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The same button serves as OK and as Yes, so the result follows the button set that
            // was passed in.
            mwResult = (mwButton == MessageWindowButton.YesNo || mwButton == MessageWindowButton.YesNoCancel) ? MessageWindowResult.Yes : MessageWindowResult.OK;
            Close();
        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            mwResult = MessageWindowResult.No;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            mwResult = MessageWindowResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs however the window closes, so the position is saved even when no button was used.
        /// </summary>
        private void MessageDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MainWindow _mw = Application.Current.MainWindow as MainWindow;
            if (_mw != null)
            {
                _mw.SubWinTop = this.Top;
                _mw.SubWinLeft = this.Left;
            }
        }
        #endregion
    }
    #endregion
}
