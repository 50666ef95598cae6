/*
 * Shows a dialog that asks for a proxy user name and password, and takes its theme and fonts at
 * construction from the saved configuration file. The OK button is enabled or dimmed as the user
 * types in either box. OK or Cancel sets IsCancelClicked and starts the UnloadAnimation
 * storyboard, and the window closes only when that storyboard completes. OK copies both entries
 * into properties that the caller reads back through GetProxyUserNamePassword. Dragging the title
 * area with the left button moves the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Globalization;
using System.Security.Cryptography;
using SerializeManager;

namespace ProfileOperations
{
    public partial class ProxyAuthenticationDlg : Window
    {
        const string NSTVERSION = "2.0.10";

        #region Public Accesibility
        /// <summary>
        /// Set true by Cancel and false by OK; it keeps its default false until one of them is
        /// clicked.
        /// </summary>
        public bool IsCancelClicked { get; set; }
        #endregion


        #region Private Accesibility
        /// <summary>
        /// These hold the entries copied at OK; they are null until OK is clicked, and Cancel never
        /// changes them.
        /// </summary>
        public string _strtxtProxyUserName { get; set; }
        public string _strtxtProxyPassword { get; set; }

        public bool allowDragging
        {
            get { return AllowDragging; }
            set { AllowDragging = value; }
        }

        bool AllowDragging = true;
        #endregion

        public ProxyAuthenticationDlg()
        {
            InitializeComponent();
            // Theme and font dictionaries are merged in only after InitializeComponent has loaded
            // the markup.
            LoadResources();
        }

        #region Mouse Events
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so only a left press starts it.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        #endregion
        public void ProxyDlg_Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // TryFindResource returns null instead of throwing for a missing key, and it
                // searches this window's merged theme dictionary as well as application resources.
                var fadeOutStoryboard = this.TryFindResource("UnloadAnimation") as Storyboard;
                fadeOutStoryboard.Completed += new EventHandler(animation_Completed);
                // Begin only starts the fade; the window closes later in animation_Completed, so
                // the entries below are copied while it is still open.
                fadeOutStoryboard.Begin(this);

                _strtxtProxyUserName = txtProxyUserName.Text;
                _strtxtProxyPassword = tbxProxyPassword.Password.ToString();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProxyDlg_Ok_Button_Click");
            }
            // This is outside the try, so OK reports false even when the fade-out fails and is
            // logged.
            IsCancelClicked = false;
        }

        private void LoadResources()
        {
            try
            {
                // Reads the theme setting from NstConfig.xml in the versioned app data folder; a
                // load or parse failure is logged, and the window keeps its current dictionaries.
                NstConfigEntry objNstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true),
                   typeof(NstConfigEntry)) as NstConfigEntry;

                // A missing config or a blank ThemeIndex leaves the resources untouched and also
                // skips the font dictionary.
                if ((objNstConfigEntry != null) && (objNstConfigEntry.ThemeIndex != null) && (objNstConfigEntry.ThemeIndex.Trim() != string.Empty))
                {
                    // "3" selects the black theme, "2" the gray one, and any other non-blank
                    // value, such as "1", the blue one.
                    if (objNstConfigEntry.ThemeIndex == "3")
                    {
                        // Clearing first keeps a single theme dictionary. The font dictionary is
                        // added after it, so for a key defined in both, the font dictionary wins
                        // the lookup.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                        {
                            Source = new Uri(@"pack://application:,,,/ProfileOperations;component/Themes/BlackTheme.xaml", UriKind.Absolute)
                        });

                        SetFontFamily();
                    }
                    else if (objNstConfigEntry.ThemeIndex == "2")
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                        {
                            Source = new Uri(@"pack://application:,,,/ProfileOperations;component/Themes/GrayTheme.xaml", UriKind.Absolute)
                        });

                        SetFontFamily();
                    }
                    else
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                        {
                            Source = new Uri(@"pack://application:,,,/ProfileOperations;component/Themes/BlueTheme.xaml", UriKind.Absolute)
                        });

                        SetFontFamily();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        #region Cancel Button Click Event
        public void ProxyDlg_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before the storyboard lookup, so the flag is true even if the fade-out
                // fails.
                IsCancelClicked = true;
                var fadeOutStoryboard = this.TryFindResource("UnloadAnimation") as Storyboard;
                fadeOutStoryboard.Completed += new EventHandler(animation_Completed);
                fadeOutStoryboard.Begin(this);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProxyDlg_Cancel_Button_Click");
            }
        }
        #endregion

        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        public void ProxyDlg_Clear_Button_Click(object sender, RoutedEventArgs e)
        {
            // The change handlers act only on a focused box, so clearing from elsewhere leaves the
            // OK button state as it was.
            txtProxyUserName.Clear();
            tbxProxyPassword.Clear();
        }

        public Tuple<string, string> GetProxyUserNamePassword()
        {
            // Returns the user name first and the password second, as captured by the last OK;
            // both are null if OK was never clicked.
            return new Tuple<string, string>(_strtxtProxyUserName, _strtxtProxyPassword);
        }

        private void ProxyUserName_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox txt1 = (TextBox)sender;

                // Only edits made while the box has focus change the OK button, so text set in
                // code without focus doesn't toggle it.
                if ((txt1 != null) && (txt1.IsFocused))
                {
                    // Whitespace-only text counts as empty: "  " disables OK and dims it to half
                    // opacity, while " a" enables it. Each box decides alone, so the box last
                    // edited sets the state.
                    if (txt1.Text.Trim() != string.Empty)
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProxyUserName_Changed");
            }
        }

        private void ProxyPassword_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                PasswordBox pb1 = (PasswordBox)sender;

                // Applies the same rule as the user name handler, here to the password.
                if ((pb1 != null) && (pb1.IsFocused))
                {
                    if (pb1.Password.Trim() != string.Empty)
                    {
                        Ok_Button.IsEnabled = true;
                        Ok_Button.Opacity = 1;
                    }
                    else
                    {
                        Ok_Button.IsEnabled = false;
                        Ok_Button.Opacity = 0.5;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProxyPassword_Changed");
            }
        }
        private void SetFontFamily()
        {
            try
            {
                // LCID 2052 gets the CHS font dictionary, 1028 or 31748 the CHT one, and every
                // other LCID the default dictionary.
                int languageCode = CultureInfo.CurrentCulture.LCID;
                if (languageCode == 2052)
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    {
                        Source = new Uri(@"pack://application:,,,/ProfileOperations;component/FontFamily/CHSFontDictionary.xaml", UriKind.Absolute)
                    });

                }
                else if (languageCode == 1028 || languageCode == 31748)
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    {
                        Source = new Uri(@"pack://application:,,,/ProfileOperations;component/FontFamily/CHTFontDictionary.xaml", UriKind.Absolute)
                    });
                }
                else
                {
                    this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                    {
                        Source = new Uri(@"pack://application:,,,/ProfileOperations;component/FontFamily/DefaultFontDictionary.xaml", UriKind.Absolute)
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetFontFamily");
            }
        }
    }
}
