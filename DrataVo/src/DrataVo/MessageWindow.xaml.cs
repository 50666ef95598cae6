/*
 * Shows a themed modal message box whose text, caption, button set and icon come from the
 * constructor arguments. The constructor loads a colour theme and a font dictionary chosen from
 * saved settings and the current culture, then lays out the buttons and icon. Show opens the
 * window with ShowDialog and returns mwResult once it closes. Each button handler records a result
 * first and then plays the UnloadAnimation storyboard, and the window closes when that storyboard
 * completes, so a button's result is stored before the window goes away.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DrataVo.Localization;
using System.Windows.Resources;
using SerializeManager;
namespace DrataVo
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Holds the answer that Show returns; it keeps its default value if the window closes
        /// without a button click.
        /// </summary>
        private MessageWindowResult MwResult;
        /// <summary>
        /// Version text used to locate the application data folder that holds NstConfig.xml.
        /// </summary>
        private const string NSTVERSION = "2.0.10";
        public MessageWindowResult mwResult
        {
            get
            {
                return MwResult;
            }
            set
            {
                 MwResult= value;
            }
        }
        public MessageWindow(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon)
        {
            InitializeComponent();

            // Runs after InitializeComponent and before the icon lookups below, so FindResource
            // sees the theme dictionaries merged in by LoadResources.
            LoadResources();

            MessageTxtBlk.Text = messageBoxText;
            MessageTitle.Text = caption;

            // The OK button doubles as Yes and Btn2 as No; the labels set here are what the click
            // handlers later compare to decide the result.
            switch (button)
            {
                case MessageWindowButton.OK:
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Collapsed;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageWindowButton.OKCancel:
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Collapsed;
                    CancelBtn.Content = Localization.Resources.CancelBtnText;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
                case MessageWindowButton.YesNo:
                    OKBtn.Content = Localization.Resources.YesText;
                    Btn2.Content = Localization.Resources.NoText;
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Collapsed;
                    break;
                case MessageWindowButton.YesNoCancel:
                    OKBtn.Content = Localization.Resources.YesText;
                    Btn2.Content = Localization.Resources.NoText;
                    CancelBtn.Content = Localization.Resources.CancelBtnText;
                    OKBtn.Visibility = Visibility.Visible;
                    Btn2.Visibility = Visibility.Visible;
                    CancelBtn.Visibility = Visibility.Visible;
                    break;
            }

            // FindResource throws if a key is missing; with None the image is collapsed and no
            // lookup is made.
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
                    img.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void LoadResources()
        {
            try
            {
                // Reads the saved settings each time a window is built. ThemeIndex "3" selects the
                // black theme, "2" the gray one and any other non-blank value the blue one; a null
                // entry or a blank index leaves the XAML's own resources and adds no font
                // dictionary.
                NstConfigEntry entry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION,
                    "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;

                if (entry != null)
                {
                    if (entry.ThemeIndex != null && entry.ThemeIndex.Trim() != string.Empty)
                    {
                        if (entry.ThemeIndex == "3")
                        {
                            // Clearing first drops any dictionaries merged by the XAML, so only
                            // the theme and then the font dictionary remain; being added last, the
                            // font dictionary wins on any key both define.
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlackTheme.xaml", UriKind.Absolute)});
                            SetFontFamily();
                        }
                        else if (entry.ThemeIndex == "2")
                        {
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {Source = new Uri("pack://application:,,,/DrataVo;component/Themes/GrayTheme.xaml", UriKind.Absolute)});
                            SetFontFamily();
                        }
                        else
                        {
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlueTheme.xaml", UriKind.Absolute)});
                            SetFontFamily();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, such as an unreadable settings file, are logged and the window is
                // shown with whatever resources are in place at that point.
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        public static MessageWindowResult Show(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon)
        {
            MessageWindow MessageDialog = new MessageWindow(messageBoxText, caption, button, icon);
            try
            {
                // ShowDialog blocks until Close runs in animation_Completed; an
                // InvalidOperationException from it is logged and the current result is still
                // returned.
                MessageDialog.ShowActivated = true;
                MessageDialog.ShowDialog();
                return MessageDialog.mwResult;
            }
            catch (InvalidOperationException ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Show()");
            }
            return MessageDialog.mwResult;
        }
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so other buttons are ignored; this lets the
            // title panel move the window.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Compares the label against the localized Yes text, so the Yes layouts report Yes and
            // the OK layouts report OK.
            if (OKBtn.Content.Equals(Localization.Resources.YesText))
            {
                this.mwResult = MessageWindowResult.Yes;

            }
            else
            {
                this.mwResult = MessageWindowResult.OK;
            }

            // Close is deferred to animation_Completed so the unload animation can play out first.
            Storyboard s = this.TryFindResource("UnloadAnimation") as Storyboard;
            s.Completed += new EventHandler(animation_Completed);
            s.Begin(this);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The constructor only labels this button with the Cancel text, so in the layouts it
            // builds this reports Cancel; No comes only if the label is the localized No text.
            if (CancelBtn.Content.Equals(Localization.Resources.NoText))
            {
                this.mwResult = MessageWindowResult.No;
            }
            else
            {
                this.mwResult = MessageWindowResult.Cancel;
            }

            //closing animation
            Storyboard s = this.TryFindResource("UnloadAnimation") as Storyboard;
            s.Completed += new EventHandler(animation_Completed);
            s.Begin(this);
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            // Btn2 is only made visible in the Yes/No layouts, where it carries the No label; any
            // other label leaves mwResult as it was.
            if (Btn2.Content.Equals(Localization.Resources.NoText))
            {
                mwResult = MessageWindowResult.No;
            }
            Storyboard s = this.TryFindResource("UnloadAnimation") as Storyboard;
            s.Completed += new EventHandler(animation_Completed);
            s.Begin(this);
        }

        void SetFontFamily()
        {
            try
            {
                // Picks the font dictionary from the current culture's LCID at the time the window
                // is built; every other culture falls back to the default dictionary.
                int lcId = CultureInfo.CurrentCulture.LCID;
                if (lcId == 2052) //CHS   2052
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    { Source = new Uri("pack://application:,,,/DrataVo;component/FontFamily/CHSFontDictionary.xaml", UriKind.Absolute) });
                }
                else if (lcId == 1028 || lcId == 31748)//CHT   1028 31748
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    { Source = new Uri("pack://application:,,,/DrataVo;component/FontFamily/CHTFontDictionary.xaml", UriKind.Absolute) });
                }
                else  //Default
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    { Source = new Uri("pack://application:,,,/DrataVo;component/FontFamily/DefaultFontDictionary.xaml", UriKind.Absolute) });
                }
            }
            catch (Exception ex)
            {
                // A font dictionary that fails to load is logged, and the theme stays in effect
                // without it.
                LogUtility.Logger.WriteLog(ex.Message, "SetFontFamily");
            }
        }
    }
}
