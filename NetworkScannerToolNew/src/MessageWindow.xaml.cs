/*
 * Shows a modal message dialog. The constructor fills in the text, shows the icon from the
 * window's resources, and picks which of four buttons (OpenFolderBtn, OKBtn, Btn2, CancelBtn) are
 * visible and what they say. Show builds the dialog, adjusts its size, widens Btn2 to fit its
 * label, runs it modally and returns mwResult. Each click handler sets mwResult and then plays the
 * "UnloadAnimation" storyboard, whose completion closes the window. The position is shared with
 * the main window: LoadPostionIniti reads SubWinTop/SubWinLeft and the Closing handler writes them
 * back, so the next dialog opens where the last one closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Globalization;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    #region MessageBox Class
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// The value Show returns once the dialog closes. If the window closes without a handler
        /// assigning it, it keeps its default value.
        /// </summary>
        public MessageWindowResult mwResult;
        /// <summary>
        /// Registered with a null default. When set, the constructor prefers it over the
        /// application's main window as the dialog's owner.
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty =
            DependencyProperty.Register("OwnerWindow", typeof(Window),
            typeof(MessageWindow), new PropertyMetadata(null));

        public Window OwnerWindow
        {
            get { return (Window)GetValue(OwnerWindowProperty); }
            set { SetValue(OwnerWindowProperty, value); }
        }
        /// <summary>
        /// When true, the position comes from the main window's saved coordinates. When false, the
        /// dialog is centred on its owner and the Loaded handler clears Topmost.
        /// </summary>
        public Boolean SetPostionScreen = true;
        /// <summary>
        /// Kept so the click handlers can still report Yes/No when custom labels replace the
        /// localized Yes/No/Update texts.
        /// </summary>
        private MessageWindowButton _buttonType;

        public MessageWindow(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon, Boolean isCustom = false, string ButtonText1 = "", string ButtonText2 = "", string ButtonText3 = "", Boolean IsSetPostionScreen = true)
        {
            SetPostionScreen = IsSetPostionScreen;
            _buttonType = button;
            
            // Creates the named controls from the XAML, so it has to run before anything below
            // touches the buttons, text blocks or image.
            InitializeComponent();
            if (IsSetPostionScreen)
            {
                LoadPostionIniti();
            }
            else
            {
                // Chooses the owner the same way as LoadPostionIniti, but always centres on it and
                // ignores any saved position.
                MainWindow _mw = Application.Current.MainWindow as MainWindow;
                if (_mw != null)
                {
                    if (this.Owner == null && OwnerWindow == null)
                        this.Owner = _mw;
                    else if (OwnerWindow != null)
                        this.Owner = OwnerWindow;
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }


            MessageTxtBlk.Text = messageBoxText;
            MessageTitle.Text = caption;
            // Mapping: OK shows OKBtn; OKCancel adds CancelBtn; YesNo uses OKBtn as Yes and Btn2
            // as No; YesNoCancel shows all three; OpenFolderOK shows OpenFolderBtn and OKBtn. With
            // isCustom, ButtonText1..3 fill the visible buttons from left to right in place of the
            // localized texts.
            switch (button)
            {
                case MessageWindowButton.OK:
                    if (isCustom)
                    {
                        OKBtn.Content = ButtonText1;
                    }
                    else
                        OKBtn.Content = Localization.Resources.DisplayOK;
                    OpenFolderBtn.Visibility = System.Windows.Visibility.Hidden;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Hidden;
                    CancelBtn.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case MessageWindowButton.OKCancel:
                    if (isCustom)
                    {
                        OKBtn.Content = ButtonText1;
                        CancelBtn.Content = ButtonText2;
                    }
                    else
                    {
                        OKBtn.Content = Localization.Resources.DisplayOK;
                        CancelBtn.Content = Localization.Resources.DisplayCancel;
                    }
                    OpenFolderBtn.Visibility = System.Windows.Visibility.Hidden;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Hidden;
                    CancelBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageWindowButton.YesNo:
                    if (isCustom)
                    {
                        OKBtn.Content = ButtonText1;
                        Btn2.Content = ButtonText2;
                    }
                    else
                    {
                        OKBtn.Content = Localization.Resources.YesText;
                        Btn2.Content = Localization.Resources.NoText;
                    }
                    OpenFolderBtn.Visibility = System.Windows.Visibility.Hidden;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Visible;
                    CancelBtn.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case MessageWindowButton.YesNoCancel:
                    if (isCustom)
                    {
                        OKBtn.Content = ButtonText1;
                        Btn2.Content = ButtonText2;
                        CancelBtn.Content = ButtonText3;
                    }
                    else
                    {
                        OKBtn.Content = Localization.Resources.YesText;
                        Btn2.Content = Localization.Resources.NoText;
                        CancelBtn.Content = Localization.Resources.DisplayCancel;
                    }
                    OpenFolderBtn.Visibility = System.Windows.Visibility.Hidden;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Visible;
                    CancelBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageWindowButton.OpenFolderOK:
                    if (isCustom)
                    {
                        OpenFolderBtn.Content = ButtonText1;
                        OKBtn.Content = ButtonText2;
                    }
                    else
                    {
                        OpenFolderBtn.Content = Localization.Resources.OpenFolderText;
                        OKBtn.Content = Localization.Resources.DisplayOK;
                    }
                    OpenFolderBtn.Visibility = System.Windows.Visibility.Visible;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Hidden;
                    CancelBtn.Visibility = System.Windows.Visibility.Hidden;
                    break;
                // Ignores isCustom and the custom texts, and leaves OpenFolderBtn's visibility as
                // the XAML defines it.
                case MessageWindowButton.UpdateDontUpdate:
                    OKBtn.Content = Localization.Resources.UpdateText;
                    Btn2.Content = Localization.Resources.DontUpdateText;
                    OKBtn.Visibility = System.Windows.Visibility.Visible;
                    Btn2.Visibility = System.Windows.Visibility.Visible;
                    CancelBtn.Visibility = System.Windows.Visibility.Hidden;
                    break;
                // Any other value leaves the buttons as the XAML defines them.
                default:
                    break;
            }
            // FindResource throws if a key is missing from the window's resources. None hides the
            // image, and an unlisted value keeps the XAML image.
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
                case MessageWindowImage.ResetFactory:
                    img.Source = (ImageSource)this.FindResource("FactoryResetIcon");
                    break;
                case MessageWindowImage.None:
                    img.Visibility = System.Windows.Visibility.Hidden;
                    break;
                default:
                    break;
            }           
        }

        /// <summary>
        /// The optional arguments are forwarded to the constructor. A zero width or height means
        /// keep the XAML size. The result is read only after ShowDialog returns.
        /// </summary>
        public static MessageWindowResult Show(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon, Boolean isCustomButton = false, string customButtonText1 = "", string customButtonText2 = "", string customButtonText3 = "", WindowStartupLocation pos = WindowStartupLocation.CenterOwner, Boolean IsSetPostionScreen = true, int width = 0, int height = 0)
        {
            MessageWindow mb = new MessageWindow(messageBoxText, caption, button, icon, isCustomButton, customButtonText1, customButtonText2, customButtonText3, IsSetPostionScreen);
            try
            {
                // The constructor switches to Manual when a saved position exists, and overriding
                // that here would discard the restored coordinates.
                if (mb.WindowStartupLocation != WindowStartupLocation.Manual)
                    mb.WindowStartupLocation = pos;
                if (width != 0)
                {
                    // The text block grows or shrinks by the same amount as the window. For
                    // example, a 400-wide window with a 300-wide text block and width 500 gives a
                    // 400-wide text block and a 500-wide window.
                    mb.MessageTxtBlk.Width = mb.MessageTxtBlk.Width + (width - mb.Width);
                    mb.Width = width;

                }


                // Measures Btn2's current label with the button's own font settings. This runs
                // even when Btn2 is hidden.
                Typeface typeface = new Typeface(mb.Btn2.FontFamily, mb.Btn2.FontStyle, mb.Btn2.FontWeight, mb.Btn2.FontStretch);
                FormattedText formattedText = new FormattedText(mb.Btn2.Content.ToString(), CultureInfo.CurrentCulture, mb.Btn2.FlowDirection, typeface, mb.Btn2.FontSize, mb.Btn2.Foreground);


                Size textSize = new Size(formattedText.Width, formattedText.Height);
                // Keeps 10 units of padding around the label. For example, a label measuring 85 in
                // a 90-wide button gives 85 >= 80, so the button becomes 95 wide.
                if (textSize.Width >= mb.Btn2.Width - 10)
                {
                    mb.Btn2.Width = textSize.Width + 10;

                }

                if (height != 0)
                {
                    mb.Height = height;
                }

                mb.ShowActivated = true;
                // Blocks until the window closes, which happens through animation_Completed after
                // a button click.
                mb.ShowDialog();
                return mb.mwResult;
            }
            catch (InvalidOperationException iEx)
            {
                // The error is only logged, and whatever mwResult holds at that point is returned.
                LogUtility.Logger.WriteLog(iEx.Message, "Show()");
            }

            return mb.mwResult;
        }
        #region Events
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reports Yes for a Yes or Update label or any yes/no-style layout, and OK otherwise,
            // including in the OpenFolderOK and OKCancel layouts.
            if (OKBtn.Content.Equals(Localization.Resources.YesText) || OKBtn.Content.Equals(Localization.Resources.UpdateText) || _buttonType == MessageWindowButton.YesNo || _buttonType == MessageWindowButton.YesNoCancel || _buttonType == MessageWindowButton.UpdateDontUpdate)
            {
                mwResult = MessageWindowResult.Yes;
            }
            else
            {
                mwResult = MessageWindowResult.OK;
            }
            // Closing is deferred until the unload animation finishes. Each click attaches another
            // Completed handler to the storyboard returned by the lookup.
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The localized No or DontUpdate texts can only appear here through custom labels.
            // Every other label reports Cancel.
            if (CancelBtn.Content.Equals(Localization.Resources.NoText) || CancelBtn.Content.Equals(Localization.Resources.DontUpdateText))
            {
                mwResult = MessageWindowResult.No;
            }

            else
            {
                mwResult = MessageWindowResult.Cancel;
            }
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);
        }
        private void animation_Completed(object sender, EventArgs e)
        {
            // Triggers MessageDialog_Closing, which saves the position for the next dialog.
            Close();
        }
        #endregion

        #region Events
        private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The other path clears Topmost in LoadPostionIniti when a main window is found.
            if (SetPostionScreen == false)
                this.Topmost = false;
        }

        #endregion

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            // Btn2 reports No for yes/no-style layouts or a No label. Otherwise mwResult is left
            // unchanged before the window closes.
            if (Btn2.Content.Equals(Localization.Resources.NoText) || _buttonType == MessageWindowButton.YesNo || _buttonType == MessageWindowButton.YesNoCancel || _buttonType == MessageWindowButton.UpdateDontUpdate)
            {
                mwResult = MessageWindowResult.No;
            }

            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);
        }

        /// <summary>
        /// Restores the last dialog position stored on the main window and does nothing if the main
        /// window is not a MainWindow.
        /// </summary>
        private void LoadPostionIniti()
        {
            MainWindow _mw = Application.Current.MainWindow as MainWindow;
            if (_mw != null)
            {
                if (this.Owner == null && OwnerWindow == null)
                    this.Owner = _mw;
                else if (OwnerWindow != null)
                    this.Owner = OwnerWindow;
                this.Topmost = false;

                this.Top = _mw.SubWinTop;
                this.Left = _mw.SubWinLeft;
                // A saved position of (0,0) is treated as "nothing saved", so the dialog is
                // centred on its owner. For example, SubWinTop 120 and SubWinLeft 300 give a
                // manually placed dialog at (300,120).
                if (_mw.SubWinTop == 0 && _mw.SubWinLeft == 0)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;
                }
            }
        }

        /// <summary>
        /// Runs on every close, not just after button clicks, and writes the final position back
        /// for LoadPostionIniti to reuse.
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
        private void OpenFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reports No, which lets a caller of the OpenFolderOK layout tell this button apart
            // from OKBtn, which reports OK.
            mwResult = MessageWindowResult.No;
            Storyboard sb = this.TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += new EventHandler(animation_Completed);
            sb.Begin(this);

        }
}
    #endregion
}
