/*
 * Shows a themed modal replacement for the standard message box. The constructor merges a colour
 * theme chosen by NstConfig.xml, fills in the text, picks visible buttons and captions from
 * MessageWindowButton, and selects an icon resource. Show builds the window, displays it modally
 * and returns mwResult. Each button handler sets the result by comparing its caption with the
 * localized Yes or No text, then plays the UnloadAnimation storyboard and closes only when it
 * completes. Closing by other means leaves mwResult at whatever it held, which is the enum's
 * default unless a button set it.
 */
using NstWizardNew.Model;
using NstWizardNew.View.Localization;
using SerializeManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NstWizardNew.View.MainFrame
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        private MessageWindowResult MwResult;

        /// <summary>
        /// Read by Show after ShowDialog returns; written only by the button handlers.
        /// </summary>
        public MessageWindowResult mwResult
        {
            get { return MwResult; }
            set { MwResult = value; }
        }
        /// <summary>
        /// Version string passed to GetNstAppDataPath along with NstConfig.xml; GenUtilsInternal
        /// passes its own constant with the same file name, so the two calls match only while both
        /// constants agree.
        /// </summary>
        private const string NSTVERSION = "2.0.10";
        public MessageWindow(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon)
        {
            this.InitializeComponent();


            // Runs before the icons are looked up with FindResource, so those lookups already see
            // the theme dictionary merged here.
            this.LoadResources();

            // Sets Texts
            MessageTxtBlk.Text = messageBoxText;
            MessageTitle.Text = caption;

            // Set Buttons
            switch (button)
            {
                case MessageWindowButton.OK:
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;
                case MessageWindowButton.OKCancel:
                    // OK keeps its existing caption; only the Cancel caption is set from the
                    // localized text here.
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Hidden;
                    CancelBtn.Content = NstWizardNew.View.Localization.Resources.BtnCancelText;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
                case MessageWindowButton.YesNo:
                    // Yes/No reuse the OK and second buttons. Their captions are what the click
                    // handlers compare against to tell Yes from OK and No from Cancel.
                    OKBtn.Content = Localization.Resources.TXTYES;
                    Btn2.Content = Localization.Resources.TXTNO;
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Hidden;
                    break;
                case MessageWindowButton.YesNoCancel:
                    OKBtn.Content = Localization.Resources.TXTYES;
                    Btn2.Content = Localization.Resources.TXTNO;
                    CancelBtn.Content = NstWizardNew.View.Localization.Resources.BtnCancelText;
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
            }
            // Set icon
            ColmIcon.Width = GridLength.Auto;
            switch (icon)
            {
                case MessageWindowImage.Question:
                    img.Source = (ImageSource)FindResource("QuestionMessageIcon");
                    break;
                case MessageWindowImage.Error:
                    img.Source = (ImageSource)FindResource("StopMessageIcon");
                    break;
                case MessageWindowImage.Exclamation:
                    img.Source = (ImageSource)FindResource("WarningMessageIcon");
                    break;
                case MessageWindowImage.Information:
                    img.Source = (ImageSource)FindResource("InfoMessageIcon");
                    break;
                case MessageWindowImage.None:
                    // With no icon, the icon column collapses to zero width and the image is
                    // hidden.
                    ColmIcon.Width = new GridLength(0);
                    img.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Theme "3" loads BlackTheme, "2" GrayTheme and any other non-blank value BlueTheme; each
        /// case clears the merged dictionaries first so only one theme is present. A missing
        /// config, a blank ThemeIndex or an exception keeps the dictionaries the window was created
        /// with, and exceptions are only logged.
        /// </summary>
        private void LoadResources()
        {
            try
            {
                // Theme of the wizard
                NstConfigEntry nstConfig = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;
                if (nstConfig != null)
                {
                    //load it from nstconfig.xml here not from resource dicts
                    if (nstConfig.ThemeIndex != null && nstConfig.ThemeIndex.Trim() != string.Empty)
                    {
                        if (nstConfig.ThemeIndex == "3")
                        {
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/NSTSetup;component/View/ColorSchemes/BlackTheme.xaml", UriKind.Absolute) });
                        }
                        else if (nstConfig.ThemeIndex == "2")
                        {
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/NSTSetup;component/View/ColorSchemes/GrayTheme.xaml", UriKind.Absolute) });

                        }
                        else
                        {
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/NSTSetup;component/View/ColorSchemes/BlueTheme.xaml", UriKind.Absolute) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        /// <summary>
        /// Builds the window, shows it modally and returns the result once it closes. The owner is
        /// set only when the main window is active and is of type MainWindow; otherwise the dialog
        /// has no owner. An InvalidOperationException thrown inside the try is logged, and the
        /// current mwResult is still returned.
        /// </summary>
        public static MessageWindowResult Show(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon)
        {
            MessageWindow mw = new MessageWindow(messageBoxText, caption, button, icon);
            try
            {
                mw.ShowActivated = true;
                if (Application.Current.MainWindow.IsActive == true)
                    mw.Owner = Application.Current.MainWindow as MainWindow;

                mw.ShowDialog();

                return mw.mwResult;
            }
            catch (InvalidOperationException ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Show()");
            }
            return mw.mwResult;
        }

        private void TitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The caption decides the result: Yes when the constructor set TXTYES (YesNo,
            // YesNoCancel), otherwise OK.
            if (OKBtn.Content.Equals(Localization.Resources.TXTYES))
            {
                mwResult = MessageWindowResult.Yes;
            }
            else
            {
                mwResult = MessageWindowResult.OK;
            }
            Storyboard animation = this.TryFindResource("UnloadAnimation") as Storyboard;
            // The window closes only after the storyboard finishes, through animation_Completed;
            // the result is already set by then.
            animation.Completed += new EventHandler(animation_Completed);
            animation.Begin(this);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns Cancel unless the caption equals the localized No text; the constructor
            // itself only ever gives this button the Cancel caption.
            if (CancelBtn.Content.Equals(Localization.Resources.TXTNO))
            {
                mwResult = MessageWindowResult.No;
            }
            else
            {
                mwResult = MessageWindowResult.Cancel;
            }

            Storyboard animation = this.TryFindResource("UnloadAnimation") as Storyboard;
            animation.Completed += new EventHandler(animation_Completed);
            animation.Begin(this);
        }

        void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            // The second button is visible only with YesNo and YesNoCancel, where its caption is
            // TXTNO; any other caption leaves mwResult unchanged.
            if (Btn2.Content.Equals(Localization.Resources.TXTNO))
            {
                mwResult = MessageWindowResult.No;
            }

            Storyboard animation = this.TryFindResource("UnloadAnimation") as Storyboard;
            animation.Completed += new EventHandler(animation_Completed);
            animation.Begin(this);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes at once, without the animation and without setting mwResult.
            this.Close();
        }
    }
}
