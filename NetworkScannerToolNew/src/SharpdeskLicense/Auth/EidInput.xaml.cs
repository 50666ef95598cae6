/*
 * A WPF dialog that collects one EID, or an ENT/EDU EID plus an addon EID, for revocation. The
 * one-argument constructor shows only the first box. The three-argument constructor chains to it,
 * then reveals the addon box and fills and locks any values it is given. Each text change re-runs
 * the pattern check to enable OK. OK rejects two equal entries, and both OK and Cancel close the
 * dialog through EndDialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;

namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    public partial class EidInput : Window
    {
        #region Private field

        /// <summary>
        /// APNO入力欄の幅.
        /// </summary>
        private const int APNO_INPUT_WIDTH = 180;

        #endregion

        #region Public field
        public bool allowDragging = true;

        #endregion

        #region Constructor
        public EidInput(Window owner)
        {

            InitializeComponent();
            Owner = owner;
            // The addon row starts hidden, so JudgeInputOkEnable checks only the first box unless
            // the three-argument constructor makes the row visible.
            EidAddonInputTxtBlk.Visibility = EidAddonInputTxtBox.Visibility = Visibility.Collapsed;
            // OK stays disabled until a TextChanged event finds valid input.
            InputOk.IsEnabled = false;
            EidInputTxtBox.MaxLength = 36;
            EidAddonInputTxtBox.MaxLength = 36;
        }

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // DragMove needs the left button held down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                
                this.DragMove();
            }

        }

        /// <summary>
        /// Constructor. Show EidInput dialog for doing EID revocation operation.
        /// </summary>
        /// <param name="owner">Owner window.</param>
        /// <param name="entid">ENT/EDU revoke EID that user inputs</param>
        /// <param name="addonEntId">Addon revoke EID that user inputs</param>
        public EidInput(Window owner, string entid, string addonEntId)
            : this(owner)
        {
            EidAddonInputTxtBlk.Visibility = EidAddonInputTxtBox.Visibility = Visibility.Visible;

            if (!String.IsNullOrEmpty(entid))
            {
                EidInputTxtBox.Text = entid;
                // A value supplied by the caller is locked so the user can only fill in the other
                // box.
                EidInputTxtBox.IsReadOnly = true;
            }
            if (!String.IsNullOrEmpty(addonEntId))
            {
                EidAddonInputTxtBox.Text = addonEntId;
                EidAddonInputTxtBox.IsReadOnly = true;
            }

            EidInputMsgTxtBlk.Text = AuthResources.IDInputAddonMessage;
        }
        #endregion

        #region Private Method

        private void EidInputDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // If the first EID is already present, such as when it was supplied and locked, focus
            // goes to the addon box that still needs input.
            if (EidAddonInputTxtBox.Visibility == Visibility.Visible && !String.IsNullOrEmpty(EidInputTxtBox.Text))
            {
                EidAddonInputTxtBox.Focus();
            }
            else
            {
                EidInputTxtBox.Focus();
            }
        }

        private void CommonTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputOk.IsEnabled = JudgeInputOkEnable();
        }

        private void InputOk_Click(object sender, RoutedEventArgs e)
        {
            // The comparison ignores case, so "AbC" and "abc" both become "abc", CompareTo returns
            // 0, and the dialog stays open with a warning.
            if (EidInputTxtBox.Text.ToLower().CompareTo(EidAddonInputTxtBox.Text.ToLower()) == 0)
            {
                // The warning text depends on whether the first entry passes the product key
                // pattern check.
                string msg = LicenseValidation.CheckProductKeyPatternValid(EidInputTxtBox.Text) ? AuthResources.RevokeEidDuplicateErrorMessageEU : AuthResources.RevokeEidDuplicateErrorMessage;
                MessageWindow.Show(msg, this.Title, MessageWindowButton.OK, MessageWindowImage.Exclamation);
                return;
            }

            EndDialog(true);
        }

        private void InputCancel_Click(object sender, RoutedEventArgs e)
        {
            EndDialog(false);
        }

        /// <summary>
        /// 入力ダイアログ終了
        /// </summary>
        /// <param name="result">
        /// Result of dialog.
        /// True  - OK
        /// False - Cancel
        /// </param>
        private void EndDialog(bool result)
        {
            // TryFindResource returns null when no such resource exists, and the else branch then
            // closes the dialog at once.
            Storyboard unloadAnimation = TryFindResource("UnloadAnimation") as Storyboard;

            if (unloadAnimation != null)
            {
                // Setting DialogResult closes the window, so it is set in Completed to let the
                // animation finish first.
                unloadAnimation.Completed += (sender, e) =>
                {
                    this.DialogResult = result;
                };
                unloadAnimation.Begin(this);
            }
            else
            {
                this.DialogResult = result;
            }
        }

        /// <summary>
        /// Judge whether InputOK button is enable or not.
        /// </summary>
        /// <returns>
        /// Return True if input EIDs are both valid, else return False.
        /// </returns>
        private bool JudgeInputOkEnable()
        {
            bool isOk = LicenseValidation.CheckProductKeyPatternValid(EidInputTxtBox.Text);
            // The addon entry is checked only while its box is visible; when hidden, the first
            // entry alone decides.
            if (isOk && this.EidAddonInputTxtBox.Visibility == Visibility.Visible)
            {
                isOk = LicenseValidation.CheckProductKeyPatternValid(EidAddonInputTxtBox.Text);
            }
            return isOk;
        }

        #endregion       
    }
}
