/*
 * Themed WPF dialog that shows a message with an optional icon and closes through an unload
 * animation. Each constructor runs InitializeComponent, then restores the last dialog position
 * from ProfileOperation. It then replaces the merged resource dictionaries with the theme named in
 * NstConfig.xml, followed by a culture-specific font dictionary. Text and icon are set only after
 * that, so icon lookups run against the dictionaries merged at that point. On closing, the window
 * position is stored back into ProfileOperation so the next dialog reopens there.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SerializeManager;

namespace ProfileOperations
{
    public partial class ErrorMessage : Window
    {
        /// <summary>
        /// Selects the versioned app-data folder that holds NstConfig.xml.
        /// </summary>
        private const string NSTVERSION = "2.0.10";

        /// <summary>
        /// Window-typed dependency property registered with no metadata, so its default is null.
        /// OwnerWindow reads and writes it through GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty = DependencyProperty.Register("OwnerWindow", typeof(Window), typeof(ErrorMessage), null);


        public Window OwnerWindow
        {
            get { return (Window)GetValue(OwnerWindowProperty); }
            set { SetValue(OwnerWindowProperty, value); }
        }

        public ErrorMessage()
        {
            InitializeComponent();
            LoadPostionIniti();

            LoadResources();
        }

        /// <summary>
        /// FindResource throws if an icon key is not found in the window's resources or above. None
        /// collapses the image so it takes no space. Any value not listed leaves the image as the
        /// XAML defines it.
        /// </summary>
        public ErrorMessage(string messageBoxText, string caption, ErrorMessageWindowButton button, ErrorMessageWindowImage icon)
        {
            InitializeComponent();
            LoadPostionIniti();

            LoadResources();


            MessageTxtBlk.Text = messageBoxText;

            switch (icon)
            {
                case ErrorMessageWindowImage.Question:
                    img.Source = (System.Windows.Media.ImageSource)FindResource("QuestionMessageIcon");
                    break;

                case ErrorMessageWindowImage.Error:
                     img.Source= (System.Windows.Media.ImageSource)FindResource("StopMessageIcon");

                    break;

                case ErrorMessageWindowImage.Exclamation:
                    img.Source= (System.Windows.Media.ImageSource)FindResource("WarningIcon");

                    break;

                case ErrorMessageWindowImage.Information:
                    img.Source= (System.Windows.Media.ImageSource)FindResource("InfoMessageIcon");
                    break;

                case ErrorMessageWindowImage.None:
                    img.Visibility = Visibility.Collapsed;
                    break;

            }
        }



        /// <summary>
        /// Theme index "3" loads the black theme, "2" the gray one, and any other non-blank value
        /// the blue one. Each branch clears the merged dictionaries first so only one theme is
        /// active, then adds fonts after it. A missing config or blank ThemeIndex leaves the XAML
        /// dictionaries untouched and adds no font dictionary. Example: " 3" is not blank but does
        /// not equal "3", so it gets the blue theme.
        /// </summary>
        void LoadResources()
        {

            try
            {
                NstConfigEntry nstConfigData = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;

                if (nstConfigData != null)
                {

                    if (nstConfigData != null && nstConfigData.ThemeIndex != null && nstConfigData.ThemeIndex.Trim() != string.Empty)
                    {
                        if (nstConfigData.ThemeIndex == "3")
                        {

                            Resources.MergedDictionaries.Clear();
                            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/BlackTheme.xaml", UriKind.Absolute) });
                            SetFontFamily();
                        }
                        else if (nstConfigData.ThemeIndex == "2")
                        {
                            Resources.MergedDictionaries.Clear();
                            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/GrayTheme.xaml", UriKind.Absolute) });
                            SetFontFamily();
                        }
                        else
                        {
                            Resources.MergedDictionaries.Clear();
                            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/Themes/BlueTheme.xaml", UriKind.Absolute) });
                            SetFontFamily();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }

        }

        public void SetErrorMessage(string errorMessage)
        {
            MessageTxtBlk.Text = errorMessage;
        }

        /// <summary>
        /// Plays the UnloadAnimation storyboard on this window and closes only when it completes,
        /// so the animation finishes before Closing fires.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            Storyboard sb = TryFindResource("UnloadAnimation") as Storyboard;
            sb.Completed += animation_Completed;
            sb.Begin(this);
        }

        private void animation_Completed(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button held down, so other buttons are filtered out. Any
                // exception from DragMove is logged rather than propagated.
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ErrorMessageDialog_MouseDown");
            }
        }

        #region Window Position Reset/change

        void LoadPostionIniti()
        {
            //Get the values of the ProfileOperation class and assign to the 
            //the current window.
            Top = ProfileOperation.SubWinTop;
            Left = ProfileOperation.SubWinLeft;

            //If the values are 0, then this window has been shown for the 
            //first time and its startup location will be CenterOwner.
            //We store the values into static fields in close event.
            if (ProfileOperation.SubWinTop == 0 &&
                ProfileOperation.SubWinLeft == 0)
            {
                //Ensure the window comes in the center of owner
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                // Manual placement lets the Top and Left assigned above take effect instead of
                // being replaced by a startup location.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            }
        }

        /// <summary>
        /// LoadPostionIniti reuses the saved position on the next open. A position saved as exactly
        /// (0, 0) is read as never shown and centers on the owner.
        /// </summary>
        void MessageDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Get the values of the window before closing and store it into the 
            //class ProfileOperation. When it opens again, it will display it in the
            //current position.
            ProfileOperation.SubWinTop = this.Top;
            ProfileOperation.SubWinLeft = this.Left;
        }

        #endregion

        #region SetFont
        /// <summary>
        /// Picks a font dictionary by the current culture's LCID: 2052 gets the CHS fonts, 1028 or
        /// 31748 the CHT fonts, and anything else the default, e.g. 1033 for en-US. It is merged
        /// after the theme, and later merged dictionaries win, so its keys override matching theme
        /// keys.
        /// </summary>
        void SetFontFamily()
        {
            try
            {
                int LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;

                if (LCID == 2052) //zh-cn
                {
                    this.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/CHSFontDictionary.xaml", UriKind.Absolute) });
                }
                else if (LCID == 1028 || LCID == 31748) //zh-tw
                {
                    this.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/CHTFontDictionary.xaml", UriKind.Absolute) });
                }
                else
                {
                    this.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/ProfileOperations;component/FontFamily/DefaultFontDictionary.xaml", UriKind.Absolute) });
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetFontFamily");
            }
        }
        #endregion
    }
}
