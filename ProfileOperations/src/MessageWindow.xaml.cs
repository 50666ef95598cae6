/*
 * Shows a borderless yes/no dialog whose theme, icon and font come from the saved configuration,
 * and whose position carries over from one instance to the next. The constructor first restores
 * the last position, then loads the theme dictionary and, after it, the locale font dictionary. A
 * caller sets the text with SetMessageForDialog, shows the window, and afterwards reads Result or
 * GetButtonIndex. A button click records the choice, plays the shrinking UnloadAnimation, and
 * closes the window only when that animation finishes. Closing writes the final position back to
 * ProfileOperation.
 */
using LogUtility;
using SerializeManager;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ProfileOperations
{
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Version segment passed, together with the file name, to FileHelper.GetNstAppDataPath to
        /// locate NstConfig.xml.
        /// </summary>
        private const string NSTVERSION = "2.0.10";

        /// <summary>
        /// 1 after Yes and 2 after No. It stays 0 if the window is closed some other way, for
        /// example with Alt+F4, since the window has no title bar close button.
        /// </summary>
        public int BtnSelectedIndex { get; set; }

        /// <summary>
        /// True only after Yes; the default false covers both No and a close without a button.
        /// </summary>
        public bool Result { get; set; }

        public MessageWindow()
        {
            InitializeComponent();
            // Runs before the window is shown, because WindowStartupLocation only takes effect at
            // that point.
            LoadPostionIniti();
            LoadResources();
        }

        /// <summary>
        /// Load resources to UI as specified in the configuration
        /// </summary>
        private void LoadResources()
        {
            try
            {
                NstConfigEntry nstconfigentry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;
                // If the config is missing or ThemeIndex is blank, no dictionary, icon or font is
                // loaded, and the window keeps the styles declared in its XAML.
                if (nstconfigentry != null && nstconfigentry.ThemeIndex != null && nstconfigentry.ThemeIndex.Trim() != string.Empty)
                {
                    // ThemeIndex is matched as text: "3" gives black, "2" gives gray, and any
                    // other non-blank value gives blue.
                    if (nstconfigentry.ThemeIndex == "3")
                    {                       
                        // Clearing first keeps only one theme merged. SetFontFamily then appends
                        // its font dictionary after the theme, so it must run after this clear.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary
                        {
                            Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/BlackTheme.xaml", UriKind.Absolute)
                        });
                        ImgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"ScannerCommunication\About_NST_Theme_Black.png", UriKind.Relative));
                        SetFontFamily();
                    }
                    else if (nstconfigentry.ThemeIndex == "2")
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary
                        {
                            Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/GrayTheme.xaml", UriKind.Absolute)
                        });
                        ImgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"ScannerCommunication\About_NST_Theme_Gray.png", UriKind.Relative));
                        SetFontFamily();
                    }
                    else
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary
                        {
                            Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/BlueTheme.xaml", UriKind.Absolute)
                        });
                        ImgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"ScannerCommunication\About_NST_Theme_Blue.png", UriKind.Relative));
                        SetFontFamily();
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure keeps whatever was applied before the exception and is only logged, so
                // the dialog can still be shown.
                Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        public void SetMessageForDialog(string message)
        {
            MessageTxtBlk.Text = message;
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            BtnSelectedIndex = 1;
            // The storyboard shrinks the border to nothing over 0.2 seconds. The window is closed
            // from the Completed handler rather than here, so the animation is seen.
            Storyboard unLoadStory = this.TryFindResource("UnloadAnimation") as Storyboard;
            unLoadStory.Completed += new EventHandler(animation_Completed);
            unLoadStory.Begin(this);
            // Set right after Begin; because the animation runs asynchronously, Result is already
            // true before Close is reached.
            this.Result = true;
        }

        void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            BtnSelectedIndex = 2;
            Storyboard unLoadStory = this.TryFindResource("UnloadAnimation") as Storyboard;
            unLoadStory.Completed += new EventHandler(animation_Completed);
            unLoadStory.Begin(this);
            this.Result = false;
        }

        /// <summary>
        /// Return which button(via button index) 
        /// has been clicked when showing messagebox.
        /// </summary>
        public int GetButtonIndex
        {
            // Same value as BtnSelectedIndex, exposed read-only.
            get { return BtnSelectedIndex; }
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is pressed, so other mouse buttons are
            // ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Update window location with storing value.
        /// </summary>
        private void LoadPostionIniti()
        {
            this.Top = ProfileOperation.SubWinTop;
            this.Left = ProfileOperation.SubWinLeft;

            // The pair 0,0 is treated as never placed, so the dialog centres on its owner instead
            // of sitting in the screen corner. Any other stored pair opens it exactly there.
            if (ProfileOperation.SubWinTop == 0 && ProfileOperation.SubWinLeft == 0)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
            }
        }

        private void MessageDialog_Closing(object sender, CancelEventArgs e)
        {
            // Stored on ProfileOperation so that the next MessageWindow, in LoadPostionIniti,
            // reopens where this one was left.
            ProfileOperation.SubWinTop = this.Top;
            ProfileOperation.SubWinLeft = this.Left;
        }

        /// <summary>
        /// Set the font families for different languages
        /// </summary>
        private void SetFontFamily()
        {
            try
            {
                // The LCID of the current culture selects which font dictionary is merged.
                int numcurlcid = CultureInfo.CurrentCulture.LCID;
                switch (numcurlcid)
                {
                    // For CHS locale set SimSun font family
                    case 2052:
                        {
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {
                              Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/CHSFontDictionary.xaml", UriKind.Absolute)
                            });
                            break;
                        }
                    // For CHT locale set MingLiU font family
                    case 1028:
                    case 31748:
                        {
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {
                                Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/CHTFontDictionary.xaml", UriKind.Absolute)
                            }); 
                            break;
                        }
                    // Every other locale uses the default font dictionary, so a font dictionary is
                    // always added whenever this method runs.
                    default:
                        {
                            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                            {
                              Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/DefaultFontDictionary.xaml", UriKind.Absolute)
                            }); 
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // On failure the window keeps the fonts of the theme dictionary alone.
                Logger.WriteLog(ex.Message, "SetFontFamily");
            }
        }
    }
}
