/*
 * Code-behind for a small borderless, always-on-top progress window. On construction it reads the
 * theme number from the user's config and merges the matching black, gray or blue resource
 * dictionary. When the window loads, it moves itself to the bottom-right corner of the work area.
 * The title strip lets the user drag it, and the cancel button forwards its click to whoever
 * subscribed to CancelButtonClicked.
 */
namespace FTPServer.ProgressBar
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Resources;

    using SerializeManager;

    using DrataVo;

    using Microsoft.Win32;
    
    /// <summary>
    /// ProgressBarDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressBarDialog : Window
    {
        /// <summary>
        /// Passed along with the file name to build the path of NstConfig.xml, so changing it
        /// points the dialog at a different config file.
        /// </summary>
        public const string NSTVERSION = "2.0.10";

        /// <summary>
        /// キャンセルボタンを押したときに発生するイベント
        /// </summary>
        public event EventHandler CancelButtonClicked;
       
        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressBarDialog()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so any dictionaries merged by the markup
            // already exist when the theme code clears them.
            this.LoadResources();
        }

        /// <summary>
        /// リソースの設定
        /// </summary>
        private void LoadResources()
        {
            try
            {
                string nstConfigFile = FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                NstConfigEntry config = XmlHelper.DeserializeFromFileWithIPSyncObj(nstConfigFile, typeof(NstConfigEntry)) as NstConfigEntry;

                // A missing config or a blank ThemeIndex keeps the current resources. "3" picks
                // black, "2" picks gray, and any other value, such as "1", picks blue.
                if (config != null && config.ThemeIndex != null && config.ThemeIndex.Trim() != string.Empty)
                {
                    // 黒テーマ
                    if (config.ThemeIndex == "3")
                    {
                        // Clearing first leaves exactly one theme dictionary merged, so theme
                        // styles never stack.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlackTheme.xaml", UriKind.Absolute) });
                    }
                    // グレーテーマ
                    else if (config.ThemeIndex == "2")
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/GrayTheme.xaml", UriKind.Absolute) });
                    }
                    // ブルーテーマ
                    else
                    {
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlueTheme.xaml", UriKind.Absolute) });
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure while reading the config is logged, and the dialog opens with its
                // default look.
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }
        }

        /// <summary>
        /// キャンセルボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers a click does nothing; the button, not the window, is passed on
            // as sender.
            if (this.CancelButtonClicked != null)
            {
                this.CancelButtonClicked(sender, e);
            }
        }

        /// <summary>
        /// ウインドウの表示位置を調整する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The work area excludes the taskbar. For example, with a work area of 1920x1040 and
            // this 400x160 window, Left is 1520 and Top is 880.
            Rect workArea = SystemParameters.WorkArea;
            this.Left = workArea.Right - this.Width;
            this.Top = workArea.Bottom - this.Height;
        }

         /// <summary>
        /// ダイアログの移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // The window has no system title bar (WindowStyle None), so this strip handles
                    // dragging. DragMove throws if the left button is no longer pressed, which the
                    // catch below logs.
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProgressDialog_MouseDown");
            }
        }

    }
}
