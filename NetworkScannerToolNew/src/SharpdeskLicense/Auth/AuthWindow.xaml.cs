/*
 * Runs a WPF window that activates the product with a product key or lets the user pick a trial,
 * then closes with a dialog result. The window's load handler reads the offline-activation flag
 * from the registry, resets to online mode, selects the paid option and builds the trial button
 * text from the remaining trial days. The PaidLicense and AuthMode fields, shared by most
 * handlers, decide which inputs are enabled, where focus goes and when OK is enabled. On OK, paid
 * activation runs DoActivationAsync inside a ProgressWindow, which checks the key, stores it
 * encrypted in the registry and returns an AuthResult. Trial selection only sets a trial flag and
 * logs an analytics event, and every close goes through EndDialog.
 */
using SharpdeskLicenseAuth;
using ProfileOperations;
using Microsoft.Win32;
using static global::SharpdeskLicenseAuth.SharpdeskLicenseAuth;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;
using NetworkScannerToolNew.SharpdeskLicense.Auth;
using NetworkScannerToolNew;
using GAEventsLog;
namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    /// <summary>
    /// AuthWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AuthWindow : Window
    {
        #region Private Properties
        // アプリケーション ID
        private AppID AppId { get; set; }
        // 有償ライセンス
        private bool PaidLicense { get; set; }
        // オフライン認証有効
        private bool OfflineEnabled { get; set; }
        // レジストリパス
        private static string globalPath = "SOFTWARE\\FenlaBex\\Desktop Solutions\\Common";
        #endregion

        #region Public Properties
        // アクティベーションウィンドウモード
        public bool AuthMode { get; set; }
        // 更新モード
        public bool IsUpdate { get; set; }
        #endregion
        #region Public Methods
        // コンストラクタ
        public AuthWindow()
        {
            InitializeComponent();
        }

        // コンストラクタ
        public AuthWindow(Window OwnerWnd, AppID appId)
        {
            // The owner lets the window open relative to the calling window, and AppId is later
            // passed as the first activation argument.
            InitializeComponent();
            this.IsUpdate = false;
            this.Owner = OwnerWnd;
            this.AppId = appId;
            // ProductKey Limit
            this.EidTxtBox.MaxLength = 36;
        }

        // タイトルパネルが押下された際の処理
        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is held down, so other buttons are
            // ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        // コンストラクタ
        public AuthWindow(Window OwnerWnd, AppID appId, bool isUpdate) : this(OwnerWnd, appId)
        {
            // The chained constructor first sets IsUpdate to false, and this assignment then
            // replaces it.
            IsUpdate = isUpdate;
        }

        // リソースのレジストレーション情報の存在を調査する
        public bool IsActivation()
        {
            return false;
        }

        public bool JudgeShowWindow()
        {
            // For the OCR application an information message is shown and false is returned, so
            // the caller can skip showing this window.
            if (this.AppId == AppID.OCR)
            {
                MessageWindow.Show(AuthResources.OcrErrorMessage, AuthResources.ErrorMessageTitle,
                MessageWindowButton.OK, MessageWindowImage.Information);
                return false;
            }
            return true;
        }

        public void ShowMultipleStartupError()
        {
            MessageWindow.Show(AuthResources.ActivateAlreadyRunningMessage, AuthResources.ActivationMessageTitle,
                MessageWindowButton.OK, MessageWindowImage.Information);
        }

        public async Task<bool> ResumeRevocation()
        {
            bool rtn = false;           // 処理結果
            return rtn;
        }
        #endregion

        #region Private Methods
        
        // ウィンドウのロード
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // OfflineEnabled is read before SetOnlineMode is called, because SetOnlineMode picks
            // its message from this flag. The mode switch button is shown only when the flag is
            // set.
            OfflineEnabled = IsOfflineEnabled();
            if (OfflineEnabled)
            {
                AuthModeChangeBtn.Visibility = Visibility.Visible;
            }

            //For Reset the Mode Switch Button to ProductKey Activation Mode
            SetOnlineMode();

            // オンライン認証チェック
            PaidRadioBtn.IsChecked = PaidLicense = true;

            // トライアルエディション認証
            string TrialRadioBtnMessages = AuthResources.TrialLicenseText;

            // オーナーがライセンス情報ウィンドウでない場合
            if (!IsOwnerLicenseInfoWindow())
            {
                // This runs only when IsUpdate is false. The trial-day string is kept in
                // App.TotalTrialDays for the trial analytics event. For example "14" appends the
                // formatted 14-day message and enables the trial button, "0" or a negative number
                // appends the expired text, and non-numeric text leaves only the base label.
                string TrialDays = validateform();
                App.TotalTrialDays = TrialDays;
                int iTrialDays;
                if (int.TryParse(TrialDays, out iTrialDays))
                {
                    // 有効
                    if (iTrialDays > 0)
                    {
                        string TrialMessage = string.Format(AuthResources.TrialRadioButtonMessage, iTrialDays);
                        TrialRadioBtnMessages = TrialRadioBtnMessages + TrialMessage;
                        TrialRadioBtn.IsEnabled = true;
                    }
                    // 無効
                    else
                    {
                        TrialRadioBtnMessages = TrialRadioBtnMessages + AuthResources.TrialRadioButtonExpiredMessage;
                    }
                }
            }
            this.TrialRadioBtn.Content = TrialRadioBtnMessages;

            string lockCode = string.Empty;
           
            LockCodeTxtBox.Text = lockCode;
        }

        // アクティベーションウィンドウモードの変更
        private void AuthModeChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            // SetOfflineMode returns true and SetOnlineMode returns false, so the returned value
            // becomes the new AuthMode. OK enablement and focus are then recomputed for the panel
            // now shown.
            if (AuthMode == false)
            {
                AuthMode = SetOfflineMode();
            }
            else
            {
                AuthMode = SetOnlineMode();
            }
            AuthOk.IsEnabled = JudgeAuthOkEnable();
            SetFocusOnUserInputArea();
        }

        // ライセンスタイプの変更
        private void TypesOfLicense_Checked(object sender, RoutedEventArgs e)
        {
            // Only the radio button named "PaidRadioBtn" counts as paid, and any other sender
            // means trial. In trial mode the key, file and mode-switch controls are disabled.
            RadioButton rb = sender as RadioButton;
            PaidLicense = rb.Name.Equals("PaidRadioBtn");
            ActivateSettings(PaidLicense);
            AuthOk.IsEnabled = JudgeAuthOkEnable();
            SetFocusOnUserInputArea();
        }

        // OKボタンが押下された際の処理
        private void AuthOk_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel are disabled while the request runs. The branch tests IsChecked
            // against false and then true because it is a nullable bool, so a null state skips
            // both activation and the trial flags.
            LockControl(true);
            // 無償トライアル
            if (TrialRadioBtn.IsChecked == false)
            {
                // 進捗状況ウィンドウを準備
                ProgressWindow pw = new ProgressWindow(this, AuthResources.ActivationMessageTitle, DoActivationAsync,
                    new object[] { this.AppId, this.EidTxtBox.Text ,this.LicenseFilePathTxtBox.Text});
                // 進捗状況ウィンドウ起動
                pw.ShowDialog();
                // 認証処理結果
                AuthResult ret = (AuthResult)pw.Result;
                // The ProgressWindow result is DoActivationAsync's int, cast back to AuthResult.
                // OK and ClkTampFound both count as success. Any other value shows the error,
                // returns focus to the input, unlocks the controls and keeps the window open.
                if (ret != AuthResult.OK && ret != AuthResult.ClkTampFound)
                {
                    AuthCommon.ShowError(this, ret, false, TitleTxtBlk.Text);
                    SetFocusOnUserInputArea();
                    LockControl(false);
                    return;
                }

                if (PaidLicense)
                {
                    MessageWindow.Show(AuthResources.ActivateSuccessMessage, TitleTxtBlk.Text
                        , MessageWindowButton.OK, MessageWindowImage.Information);
                }
                EndDialog(true);
            }
            else
            {
                
                if (TrialRadioBtn.IsChecked == true)
                {
                    // The trial flag is set, and the trial analytics event is logged, before the
                    // dialog closes with true.
                    LicenseValidation.bAppUseTrial = true;
                    GAUpdateLicenseInfo(true);
                }
            }
            EndDialog(true);
        }

        /// <summary>
        /// Sends an analytics event named after the enum value. For a trial, the expiration is the
        /// App.TotalTrialDays string set on load; for a paid license it is the fixed text "No
        /// Expiration".
        /// </summary>
        private void GAUpdateLicenseInfo(bool bTrial = false)
        {
            // GA event
            Dictionary<string, string> LicenseInfoDetails = new Dictionary<string, string>();
            string GAEventName = string.Empty;
            if (bTrial)
            {
                GAEventName = AnalyticsLogger.NSTGAEvent.LICENSE_USER_TYPE_TRIAL_SELECTED.ToString();

                LicenseInfoDetails.Add("Type", "Trial License");
                LicenseInfoDetails.Add("Expiration", App.TotalTrialDays);
            }
            else
            {
                GAEventName = AnalyticsLogger.NSTGAEvent.LICENSE_USER_TYPE_PAID_SELECTED.ToString();
                LicenseInfoDetails.Add("Type", "Paid License");
                LicenseInfoDetails.Add("Expiration", "No Expiration");
            }
            GAEventsLog.GALogger.GAWriteLog(GAEventName, LicenseInfoDetails);
        }

        // キャンセルボタンが押下された際の処理
        private void AuthCancel_Click(object sender, RoutedEventArgs e)
        {
            // Controls are locked first so no further clicks arrive while the closing animation
            // plays.
            LockControl(true);
            EndDialog(false);
        }

        // ブラウズボタンが押下された際の処理
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = AuthResources.OpenLicenseTitle;
            // ShowDialog returns a nullable bool, and only true (a file was chosen) updates the
            // path box.
            if (dlg.ShowDialog() == true)	// ファイルが選択された場合
            {
                // ファイルパスを設定
                LicenseFilePathTxtBox.Text = dlg.FileName;
            }
        }

        // テキストボックスの値が変更された際の処理
        private void CommonTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, so OK tracks the key pattern or the path length as the
            // user types.
            AuthOk.IsEnabled = JudgeAuthOkEnable();
        }

        // アクティベーションウィンドウを閉じる
        private void EndDialog(bool result)
        {
            // When the "UnloadAnimation" storyboard exists, DialogResult is set only after it
            // completes, so the animation plays before the modal window closes. Otherwise the
            // result is set at once. Each call adds another Completed handler.
            Storyboard sb = TryFindResource("UnloadAnimation") as Storyboard;
            if (sb != null)
            {
                sb.Completed += (sender, e) =>
                {
                    DialogResult = result;
                };
                sb.Begin(this);
            }
            else
            {
                DialogResult = result;
            }
        }

        // オンラインアクティベーションモードへ設定
        private bool SetOnlineMode()
        {
            // Message priority is the offline-enabled message, then the update message, then the
            // default. The false return value is used as AuthMode by callers.
            TitleTxtBlk.Text = AuthResources.ActivationMessageTitle;
            if (OfflineEnabled)
            {
                MessagetxtBlk.Text = AuthResources.OnlineAuthMessage;
            }
            else if (IsUpdate)
            {
                MessagetxtBlk.Text = AuthResources.AuthUpdateMessage;
            }
            else
            {
                MessagetxtBlk.Text = AuthResources.AuthMessage;
            }
            AuthBtnTxtBlk.Text = AuthResources.OnlineAuthButtonText;
            OnlineAuthPanel.Visibility = Visibility.Visible;
            OfflineAuthPanel.Visibility = Visibility.Hidden;
            return false;
        }

        // オフラインアクティベーションモードへ設定
        private bool SetOfflineMode()
        {
            // Without OfflineEnabled the message text is left unchanged. Returns true so callers
            // can set AuthMode to offline.
            TitleTxtBlk.Text = AuthResources.OfflineAuthTitle;
            if (OfflineEnabled)
            {
                MessagetxtBlk.Text = AuthResources.OfflineAuthMessage;
            }
            AuthBtnTxtBlk.Text = AuthResources.OfflineAuthButtonText;
            OnlineAuthPanel.Visibility = Visibility.Hidden;
            OfflineAuthPanel.Visibility = Visibility.Visible;
            return true;
        }

        // オンライン／オフライン認証設定を有効／無効にする
        private void ActivateSettings(bool bEnable)
        {
            // The same flag drives the mode switch, browse button and both inputs, so choosing
            // trial disables all of them together.
            AuthModeChangeBtn.IsEnabled = bEnable;
            BrowseBtn.IsEnabled = bEnable;
            EidTxtBox.IsEnabled = bEnable;
            LicenseFilePathTxtBox.IsEnabled = bEnable;
        }

        // オーナーがライセンス情報ウィンドウかどうかを調査する（revocationの場合に追加でチェック）
        private bool IsOwnerLicenseInfoWindow()
        {
            // Returns IsUpdate, so windows opened in update mode skip the trial-day lookup on
            // load.
            return this.IsUpdate;
        }

        // 認証処理スレッド生成用メソッド
        private async Task<int> DoActivationAsync(object[] args)
        {
            // 引数検証
            if (args.Length != 3)
            {
                // -99 is returned when the argument array does not have exactly three entries, and
                // the caller casts it to AuthResult.
                return -99;
            }

            // アクティベーションスレッドに渡された引数を抽出
            AppID appId = (AppID)args[0];
            // According to AuthOk_Click, index 1 holds the key text from EidTxtBox at click time
            // and index 2 holds the license file path.
            string licenseServerUrl = args[1] as string;
            string licenseFilePath = args[2] as string;

            // Substring(0, 2) needs at least two characters. In paid online mode, OK is enabled
            // only when CheckProductKeyPatternValid accepts this text.
            string textDays = this.EidTxtBox.Text.Trim();
            string first2Character = textDays.Substring(0, 2);
            // アクティベーションの認証処理
            AuthResult authResult = AuthResult.NG;
            if (PaidLicense)
            {
                // オンラインアクティベーションモード
                if (AuthMode == false)
                {
                    // In paid online mode, a passing prefix check stores the key and gives OK,
                    // while a failing one gives IDIncorect. In paid offline mode no branch changes
                    // the result, so it stays NG.
                    bool isNumeric = Applicationnovalidation.checkPrefix(first2Character, textDays);
                    if (isNumeric)
                    {
                        // CreateSubKey opens or creates the key under HKLM with write access. This
                        // needs rights to that hive, otherwise the call throws.
                        RegistryKey rk = Registry.LocalMachine;
                        rk = rk.CreateSubKey(globalPath);

                        string plainText = EidTxtBox.Text.Trim();
                        string res = Encrypt(plainText);
                        
                       rk.SetValue("ApplicationNo", res);

                        authResult = AuthResult.OK;
                        // 体験期間に対する定期的なステータス監視を終了
                        if (LicenseValidation.TrialPeriodPeriodicallyCheck != null &&
                            LicenseValidation.TrialPeriodPeriodicallyCheck.IsEnabled)
                        {
                            // The periodic trial-status timer is stopped only if it exists and is
                            // running.
                            LicenseValidation.TrialPeriodPeriodicallyCheck.Stop();
                        }
                        GAUpdateLicenseInfo();
                    }
                    else
                    {
                        authResult = AuthResult.IDIncorect;
                    }
                }
            }
            else
            {
                // ライセンスタイプが指定されていない場合は認証時にエラーとする
                authResult = AuthResult.IDIncorect;
            }
            // Returned as an int because ProgressWindow passes it back as an object that the
            // caller casts to AuthResult.
            return (int)authResult;
        }


        // Acceptボタンの Enable/Disable を実行するかどうかを判定
        private bool JudgeAuthOkEnable()
        {
            // Trial always enables OK. Paid online mode needs a valid key pattern, and paid
            // offline mode needs a non-empty file path.
            bool tmpAuthOkEnable = false;

            // PAIDの場合
            if (PaidLicense)
            {
                // オンラインアクティベーションモードの場合
                if (AuthMode == false)
                {
                    // プロダクトキーが入力されている場合
                    tmpAuthOkEnable = LicenseValidation.CheckProductKeyPatternValid(this.EidTxtBox.Text);
                }
                else
                {
                    // ライセンスパスが入力されている場合
                    if (LicenseFilePathTxtBox.Text.Length != 0)
                    {
                        tmpAuthOkEnable = true;
                    }
                }
            }
            else
            {
                // TRIALの場合
                tmpAuthOkEnable = true;
            }

            return tmpAuthOkEnable;
        }

        // ユーザーが情報を入力するエリア（アクティベーターモードのやり方によって変化） にキャレットをセットする
        private void SetFocusOnUserInputArea()
        {
            // Focus goes to the key box in online mode and to the license path box in offline
            // mode.
            if (AuthMode == false)
            {
                // ユーザ情報入力エリア（オンラインアクティベーターモード）にキャレットをセット
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(EidTxtBox), EidTxtBox);
            }
            else
            {
                // ユーザ情報入力エリア（オフラインアクティベーターモード）にキャレットをセット
                FocusManager.SetFocusedElement(
                    FocusManager.GetFocusScope(LicenseFilePathTxtBox), LicenseFilePathTxtBox);
            }
        }

        // オフライン認証機能が有効かどうかを取得する
        private bool IsOfflineEnabled()
        {
            // Reads "OfflineActivation" from the HKLM path. Only a value whose string form is "1"
            // enables offline mode, so a DWORD 1 counts, while a missing value or any other value
            // gives false.
            bool res = false;
            RegistryWrapper rw = new RegistryWrapper();
            object offlineActiveFlag = rw.Read(globalPath, "OfflineActivation", RegistryHive.LocalMachine);
            if (offlineActiveFlag != null && offlineActiveFlag.ToString() == "1")
            {
                res = true;
            }
            return res;
        }



        // GUI操作のロック
        private void LockControl(bool isLocked = true)
        {
            // OK is enabled only when the window is unlocked and JudgeAuthOkEnable passes, while
            // Cancel simply follows the lock state.
            firstTime();
            AuthOk.IsEnabled = !isLocked && JudgeAuthOkEnable();
            AuthCancel.IsEnabled = !isLocked;
            
        }

        #endregion
    }
}
