/*
 * Runs the license dialogs. Activation shows AuthWindow only after checking the two named mutexes
 * from AuthCommon. The information loop reopens LicenseInfo and falls back to activation until
 * that dialog returns true. The cleaning path asks the user to confirm, then runs an external
 * cleaning tool and waits for its exit code. The auth and info windows take
 * Application.Current.MainWindow as owner, so a running WPF application is expected.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Threading;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;


namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    public static class AuthUI
    {
        /// <summary>
        /// ライセンスActivationメソッド
        /// </summary>
        public static async Task<bool> LicenseActivation(int appNo)
        {
            // The public entry always runs the full activation flow, not the update-only one.
            bool bResult = await LicenseActivation(appNo, false);
            return bResult;
        }

        /// <summary>
        /// ライセンスライセンス認証メソッド
        /// </summary>
        /// <param name="appNo">アプリケーション番号</param>
        /// <param name="isUpdate">true:複製のみ false:認証</param>
        private static async Task<bool> LicenseActivation(int appNo, bool isUpdate)
        {
            bool bActivation = false;
            ActivateStatus ActStatus = ActivateStatus.NotActivation;
            if (ActStatus == ActivateStatus.NotActivation || isUpdate)
            {
                // 機器認証画面
                var AuthWnd = new AuthWindow(Application.Current.MainWindow, (AppID)appNo, isUpdate);
                AuthWnd.ShowActivated = true;
                // When JudgeShowWindow returns false, nothing is shown and the result is false.
                if (AuthWnd.JudgeShowWindow())
                {
                    // 1回のみのチェック
                    bool bResult = false;
                    // The revocation mutex is only probed: bResult is false when it already
                    // exists, and the handle is closed at once.
                    using (new System.Threading.Mutex(true, AuthCommon.REVOCATION_MUTEX_NAME, out bResult))
                    {
                        // DO NOTHING
                    }
                    if (!bResult)
                    {
                        MessageWindow.Show(AuthResources.RevokeAlreadyRunningMessage, AuthResources.ActivationMessageTitle,
                        MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                        return bActivation;
                    }

                    bResult = false;
                    // The authentication mutex stays open across the awaited check and the modal
                    // dialog, so a second activation attempt meanwhile sees bResult false, gets
                    // ShowMultipleStartupError, and returns false.
                    using (new System.Threading.Mutex(true, AuthCommon.AUTHENTICATION_MUTEX_NAME, out bResult))
                    {
                        if (!bResult)
                        {
                            AuthWnd.ShowMultipleStartupError();
                        }

                        // 認証UIを表示
                        else if (!(await AuthWnd.ResumeRevocation()))
                        {
                            // Reached only when ResumeRevocation returns false; when it returns
                            // true the dialog is skipped and false is returned.
                            bActivation = AuthWnd.ShowDialog().Value;
                            return bActivation;
                        }
                    }
                }
            }
            else
            {
                bActivation = true;
            }
            return bActivation;
        }

        /// <summary>
        ///　 ライセンスライセンス改ざん検出からのクリーニングツールを呼ぶメソッド
        /// </summary>
        private static async Task<bool> LicenseClockTampFoundClean()
        {
            var bClean = false;
            MessageWindowResult result = MessageWindow.Show(AuthResources.CleaningConfirmMessage, AuthResources.ActivationMessageTitle, MessageWindowButton.OKCancel, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
            if (result == MessageWindowResult.OK)
            {
                var InstallData = App.IsSharpDeskInstalled();
                // The path is joined to the file name by plain concatenation, so it must end with
                // a separator; BaseDirectory does.
                string installLocation = InstallData.Item1 ? InstallData.Item2 : AppDomain.CurrentDomain.BaseDirectory;
                // The wait for the tool runs on a pool thread, leaving the UI thread free; bClean
                // is read only after the await completes.
                await Task.Run(() =>
                {
                    try
                    {
                        var cleaningTool = installLocation + "SdAuthClean.exe";
                        var info = new System.Diagnostics.ProcessStartInfo(cleaningTool, "/s");
                        var process = System.Diagnostics.Process.Start(info);
                        process.WaitForExit();

                        // Exit code 0 is the only success; a missing tool or any other exception
                        // is swallowed and leaves bClean false.
                        if (process.ExitCode == 0)
                        {
                            bClean = true;
                        }
                    }
                    catch
                    {
                        // 例外が発生しても無視
                    }
                });
                // The error box follows any failure after OK; choosing Cancel returns false with
                // no second message.
                if (bClean == false)
                {
                    MessageWindow.Show(AuthResources.CleaningErrMessage, AuthResources.ActivationMessageTitle,
                        MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                }
            }
            return bClean;
        }
        /// <summary>
        /// ライセンス情報報メソッド
        /// </summary>
        public static async Task<bool> LicenseInformation(int appNo)
        {
            bool ret = false;
            // Loops until the info dialog returns true; each false result opens activation with
            // isUpdate true, then the info dialog is shown again.
            while (!ret)
            {
                var obj = new LicenseInfo(Application.Current.MainWindow, (AppID)appNo);
                obj.ShowActivated = true;
                ret = obj.ShowDialog().Value;
                if (!ret)
                {
                    // ライセンス認証UI表示
                    await LicenseActivation(appNo, true);
                }
            }
            // Always true, since the loop ends only on a true dialog result.
            return true;
        }
    }
}
