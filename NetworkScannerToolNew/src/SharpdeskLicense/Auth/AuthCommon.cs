/*
 * Shared helpers for the license activation and revocation windows: named mutex constants the UI
 * uses to detect a running instance, a lookup from an authentication result to localized text,
 * message display built on that lookup, and window dragging. GetErrMsg picks one of two tables by
 * the revoke flag, and every ShowError overload ends in the four-argument form, which resolves the
 * title and shows the text through MessageWindow.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;


namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    /// <summary>
    /// 共通クラス
    /// </summary>
    static class AuthCommon
    {
        /// <summary>
        /// システムの規定に対応する言語 ID を定します。
        /// </summary>
        public const int DEFAULT_LANG_ID = 1033;

        /// <summary>
        /// 認証UI起動Mutex名
        /// </summary>
        public const string AUTHENTICATION_MUTEX_NAME = @"__SDAuthUI_Auth_Mutex__";

        /// <summary>
        /// ライセンス解除UI起動Mutex名
        /// </summary>
        public const string REVOCATION_MUTEX_NAME = @"__SDAuthUI_Revoke_Mutex__";

        /// <summary>
        /// ID部分の英文字数
        /// </summary>
        public const int EID_LENGTH = 36;

        /// <summary>
        /// AP番号 部分の英文字数
        /// </summary>
        public const int APNO_LENGTH = 10;

        /// <summary>
        /// メッセージ定義を取得する
        /// </summary>
        /// <param name="result">機器認証結果</param>
        /// <param name="isRevoke">true：ライセンス解除 false:ライセンス認証</param>
        /// <returns>メッセージ文言</returns>
        public static string GetErrMsg(AuthResult result, bool isRevoke)
        {
            // Both tables are built anew on each call from AuthResources, so the text follows
            // whatever culture the resources resolve to at that moment.
            Dictionary<AuthResult, string> ActErrMsgs = new Dictionary<AuthResult, string>
            {
                { AuthResult.OK, AuthResources.ActivateSuccessMessage },
                { AuthResult.NG, AuthResources.ActivateErrorMessage },
                { AuthResult.InternetConnectionError, AuthResources.ActivateNetWorkErrorMessage },
                { AuthResult.FileNone, AuthResources.ActivateFileExistErrorMessage},
                { AuthResult.IDIncorect, AuthResources.ActivateEidErrorMessageEU},
                { AuthResult.AvailableQuentityZero, AuthResources.ActivateNoAvailableErrorMessage},
                { AuthResult.OtherError, AuthResources.ActivateOtherErrorMessage}
            };

            // Revocation maps FileNone, AvailableQuentityZero and OtherError to the same generic
            // text, so the user cannot tell those three results apart.
            Dictionary<AuthResult, string> RevErrMsgs = new Dictionary<AuthResult, string>
            {
                { AuthResult.OK, AuthResources.RevokeSuccessMessage },
                { AuthResult.NG, AuthResources.RevokeErrorMessage },
                { AuthResult.InternetConnectionError, AuthResources.RevokeNetWorkErrorMessage },
                { AuthResult.FileNone, AuthResources.RevokeOtherErrorMessage},
                { AuthResult.IDIncorect, AuthResources.RevokeEidErrorMessageEU},
                { AuthResult.AvailableQuentityZero, AuthResources.RevokeOtherErrorMessage},
                { AuthResult.OtherError, AuthResources.RevokeOtherErrorMessage}
            };

            var errMsgs = isRevoke ? RevErrMsgs : ActErrMsgs;
            // OtherError is the default, so a result absent from the chosen table yields the
            // generic message instead of a KeyNotFoundException; e.g. isRevoke true with
            // IDIncorect gives RevokeEidErrorMessageEU, while an unlisted value falls back here.
            string result_msg = errMsgs[AuthResult.OtherError];
            if (errMsgs.ContainsKey(result))
            {
                result_msg = errMsgs[result];
            }
            return result_msg;
        }

        /// <summary>
        ///　エラーメッセージを表示します
        /// </summary>
        /// <param name="owner">認証UI</param>
        /// <param name="result">機器認証結果</param>
        public static void ShowError(Window owner, AuthResult result)
        {
            // Uses activation wording and the owner's title; owner must be non-null, as its Title
            // is read when no title is passed.
            ShowError(owner, result, false, null);
        }

        /// <summary>
        /// エラーメッセージを表示します
        /// </summary>
        /// <param name="owner">認証UI</param>
        /// <param name="result">機器認証結果</param>
        /// <param name="isRevoke">true 認証解除 false機器認証</param>
        public static void ShowError(Window owner, AuthResult result, bool isRevoke)
        {
            // Same as above with the revoke flag chosen by the caller; the title still falls back
            // to owner.Title.
            ShowError(owner, result, isRevoke, null);
        }

        /// <summary>
        /// エラーメッセージを表示します
        /// </summary>
        /// <param name="owner">認証UI</param>
        /// <param name="result">機器認証結果</param>
        /// <param name="isRevoke">true 認証解除 false機器認証</param>
        /// <param name="title">メッセージタイトル</param>
        public static void ShowError(Window owner, AuthResult result, bool isRevoke, string title)
        {
            // タイトル文字列作成
            string auth_title = string.IsNullOrEmpty(title) ? owner.Title : title;

            // メッセージ文字列作成
            string message = "{0}";
            // Only the format string is parsed, so braces inside the message are kept and the text
            // passes through unchanged.
            string message_last = string.Format(message, GetErrMsg(result, isRevoke));

            // エラーメッセージを表示
            MessageWindow.Show(message_last, auth_title, MessageWindowButton.OK, MessageWindowImage.Exclamation, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
        }
        /// <summary>
        /// マウス ドラッグを設定する
        /// </summary>
        /// <param name="setwin">対象ウインドウ</param>
        public static void SetMouseMove(Window setwin)
        {
            // Each call adds another handler; the lambda captures setwin, so the window drags
            // itself wherever the press lands on it.
            setwin.MouseLeftButtonDown += ((sender, e) =>
            {
                // DragMove throws unless the left button is down, so the state check guards the
                // call.
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    setwin.DragMove();
                }
            });
        }
    }
}
