/*
 * Message dialog with a checkbox whose state is tracked in NeedSecureLogin by the Checked and
 * Unchecked handlers. On OK it reloads the configuration file, writes the choice into the
 * blocked-message settings, saves the file back and closes.
 */
using SerializeManager;
using System.Windows;
using System.Windows.Controls;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// CustomMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMsgWindow : Window
    {
        private MainWindow Main;

        /// <summary>
        /// Starts false to match an unchecked box, so pressing OK without touching the checkbox
        /// saves false.
        /// </summary>
        public bool NeedSecureLogin = false;
        public CustomMsgWindow(MainWindow _main)
        {
            InitializeComponent();

            Main = _main;
            // A null main window is allowed; the dialog then has no owner.
            if(_main != null)
            {
                var owner = GetWindow(_main);
                this.Owner = owner;
            }
        }
        

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reads the file on disk at the moment OK is pressed and changes only needSecureLogin
            // before writing it back. If reading returns null, nothing is saved, but the window
            // still closes.
            var _nstTmpConfig = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
            if (_nstTmpConfig != null)
            {
                var _nstConfig = _nstTmpConfig.nstConfig;
                _nstConfig.blockedMsg.needSecureLogin = NeedSecureLogin;
                _nstTmpConfig.nstConfig = _nstConfig;
                SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(_nstTmpConfig, App.NstConfigXML);
            }
            this.Close();
        }

        #region 桌面推送
        private void ChkBox_Checked(object sender, RoutedEventArgs e)
        {
            NeedSecureLogin = true;
        }

        private void ChkBox_UnChecked(object sender, RoutedEventArgs e)
        {
            NeedSecureLogin = false;
        }
        #endregion

        private void TitlePanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                DragMove();
            }
        }
    }
}
