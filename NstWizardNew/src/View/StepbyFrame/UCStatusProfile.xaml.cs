/*
 * Runs a profile synchronization as a wizard step, lists one row per reported profile and shows an
 * overall status message. On load, the control resets its view, subscribes to the operation's
 * ProfileStatusForWizard event and awaits DoProfileOperationWizard. Each event turns the response
 * code into display text, adds or updates a row keyed by profile name plus IP address, and moves
 * the progress bar. The main window's _FinishMode is shared state: set to Complete at start,
 * lowered to NotComplete by a non-"0" code or an empty table, and read by CheckProfilesavestatus
 * to pick the message. Stop cancels through the operation's token source, and Save reruns the load
 * handler.
 */
using SerializeManager;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace NstWizardNew.View.StepbyFrame
{
    /// <summary>
    /// Interaction logic for UCStatusProfile.xaml
    /// </summary>
    public partial class UCStatusProfile : UserControl
    {
        #region || Properties ||

        /// <summary>
        /// Wraps the field P; the Stop handler reaches the running operation's token source through
        /// this property.
        /// </summary>
        public ProfileOperations.ProfileOperation p
        {
            get { return P; }
            set { P = value; }
        }

        #endregion

        #region || Variables ||

        private ProfileOperations.ProfileOperation P;
        /// <summary>
        /// Backs the list through DefaultView. It is not cleared between runs, so rows from an
        /// earlier run stay and are updated in place when the same profile and IP report again.
        /// </summary>
        private DataTable table;
        private MainWindow _main;
        /// <summary>
        /// Counts callbacks whose raw code is "0" or "949". It is reset at the start of each run.
        /// </summary>
        private int succededcount = 0;
        #endregion

        #region || Constructors ||

        public UCStatusProfile(MainWindow Main)
        {
            this.InitializeComponent();
            _main = Main;
            table = new DataTable();

            table.Columns.Add("ProfileName", typeof(string));
            table.Columns.Add("IpAddress", typeof(string));
            table.Columns.Add("HttpsResponseCode", typeof(string));
            table.Columns.Add("HelpUrl", typeof(string));
            // Status and HttpsResponseCode end up holding the same translated text, not the raw
            // numeric code.
            table.Columns.Add("Opcode", typeof(string));
            table.Columns.Add("Status", typeof(string));
        }

        #endregion

        #region || Methods ||

        /// <summary>
        /// Runs the profile save operation when the control is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            succededcount = 0;
            // Starts as Complete and is only lowered afterwards, by an error code in
            // UpdateStatusInCommunication or by a run that reported nothing.
            _main._FinishMode = MainWindow.FinishMode.Complete;
            this.txtprofilestatussave.Visibility= this.txtprofilestatusCompletError.Visibility = this.txtprofilestatusUnableSaveany.Visibility = this.txtprofilestatusStopped.Visibility = this.BtnSave.Visibility= Visibility.Hidden;
            this.txtprofilestatusDuring.Visibility = this.BtnStop.Visibility = Visibility.Visible;
            // Next stays disabled until the run finishes, hits 100 percent or is stopped.
            this._main.BtnNext.IsEnabled = false;
            this.PgbarProfileSave.Value = 0;
            // A fresh operation is created for each run, so the handler is attached only to the
            // instance now being awaited.
            this.p = new ProfileOperations.ProfileOperation();
            this.p.ProfileStatusForWizard += p_ProfileStatusForWizard;
            await this.p.DoProfileOperationWizard();
            // No event arrived during the run, so there is nothing saved and the step counts as
            // not complete.
            if (table.Rows.Count == 0)
            {
               _main._FinishMode = MainWindow.FinishMode.NotComplete;
            }
            this.BtnSave.Visibility = Visibility.Visible;
            this.BtnStop.Visibility = Visibility.Hidden;
            this.PgbarProfileSave.Value = 0;
             lbProfile.ItemsSource = table.DefaultView;
            // After a Stop the status message is skipped, which leaves the Stopped text shown by
            // BtnStop_Click in place.
            if (this.p.cTokenSource == null || !this.p.cTokenSource.IsCancellationRequested)
            {
                CheckProfilesavestatus();
            }
            this._main.BtnNext.IsEnabled = true;
            UpdateProfileChangesInGlobalData();
        }

        private void UpdateProfileChangesInGlobalData()
        {
            // This first read only checks that the file deserializes; a second read is what gets
            // stored in _nstDataBak.
            var NstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            if (NstData != null)
            {
                _main._nstDataBak = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            }
        }

        /// <summary>
        /// For profile status update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void p_ProfileStatusForWizard(object sender, ProfileOperations.UpdateInformation e)
        {
            //for Synchronization-Add, Update, Delete-For display
            ProfileOperations.UpdateInformation updateInformation = (ProfileOperations.UpdateInformation)sender;
            ConfigUsers ConfigUsers = new ConfigUsers();

            // This check must come before UpdateStatusInCommunication, because that call replaces
            // the numeric code with display text.
            if (updateInformation.HttpsResponseCode == "0" || updateInformation.HttpsResponseCode == "949")
            {
                succededcount++;
            }
            // The code is translated before the row is written, so the grid shows text such as the
            // saved or error message.
            UpdateStatusInCommunication(ref updateInformation);
          
            // A report for a profile and IP that already has a row updates that row instead of
            // adding a duplicate.
            if (!CheckRowUpdate(updateInformation))
            {
                DataRow row = table.NewRow();
                row["ProfileName"] = updateInformation.ProfileName;
                row["IpAddress"] = updateInformation.IpAddress;
                row["HttpsResponseCode"] = updateInformation.HttpsResponseCode;
                row["HelpUrl"] = updateInformation.HelpUrl;
                row["Opcode"] = updateInformation.Opcode;
                row["Status"] = updateInformation.HttpsResponseCode;

                table.Rows.Add(row);
            }

            // Clearing ItemsSource first makes the list rebind, because assigning the same view
            // again would not refresh it.
            lbProfile.ItemsSource = null;
            lbProfile.ItemsSource = table.DefaultView;

            //For progress update.
            PgbarProfileSave.Value = Convert.ToDouble(updateInformation.ProgressValue);

            // With a ProgressValue of "100" the bar reads 100.0, which converts to 100, and the
            // end-of-run UI is applied here before the awaited call returns.
            if (Convert.ToInt32(PgbarProfileSave.Value) == 100)
            {
                this.BtnSave.Visibility = Visibility.Visible;
                this.BtnStop.Visibility = Visibility.Hidden;
                this.PgbarProfileSave.Value = 0;
                CheckProfilesavestatus();
                this._main.BtnNext.IsEnabled = true;
            }
        }       

        /// <summary>
        /// All status texts are hidden first, so exactly one of them is visible afterwards, or none
        /// when the mode is neither value.
        /// </summary>
        private void CheckProfilesavestatus()
        {
           this.txtprofilestatusDuring.Visibility = this.txtprofilestatussave.Visibility = this.txtprofilestatusCompletError.Visibility = this.txtprofilestatusUnableSaveany.Visibility= this.txtprofilestatusStopped.Visibility = Visibility.Hidden;

            if (_main._FinishMode == MainWindow.FinishMode.Complete)
            {
                // A fully successful run disables and dims Save, so there is nothing to retry.
                this.BtnSave.IsEnabled = false;
                this.BtnSave.Opacity = 0.5;

                this.txtprofilestatussave.Visibility = Visibility.Visible;
            }
            else if (_main._FinishMode == MainWindow.FinishMode.NotComplete)
            {
                // If every row failed, or there are no rows, the "unable to save any" text is
                // shown; otherwise the partial-error text is shown.
                if (CheckallProfileUnsave())
                {
                    this.txtprofilestatusUnableSaveany.Visibility = Visibility.Visible;
                }
                else
                {
                    this.txtprofilestatusCompletError.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Returns true for an empty table or when every Status contains "Error". The loop stops at
        /// the first row without it; for example, rows "Error…" then "Saved" return false.
        /// </summary>
        private bool CheckallProfileUnsave()
        {
            bool unsaveflg = false;
            if (table.Rows.Count == 0)
            {
                return true;
            }

            foreach (DataRow dr in table.Rows)
            {
                if (Convert.ToString(dr["Status"]).Contains("Error"))
                {
                    unsaveflg = true;
                }
                else
                {
                    unsaveflg = false;
                    break;
                }

            }

            return unsaveflg;
        }

        /// <summary>
        /// Rows match on both ProfileName and IpAddress. Every matching row gets the new translated
        /// code in both its Status and HttpsResponseCode columns.
        /// </summary>
        private bool CheckRowUpdate(ProfileOperations.UpdateInformation obj)
        {
            bool flg = false;

            foreach (DataRow dr in table.Rows)
            {
                if (Convert.ToString(dr["ProfileName"]) == obj.ProfileName && Convert.ToString(dr["IpAddress"]) == obj.IpAddress)
                {
                    flg = true;
                    dr["Status"] = dr["HttpsResponseCode"] = obj.HttpsResponseCode;
                }
            }

            return flg;
        }
        #endregion

        /// <summary>
        /// Event for stop button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            // The token source can be null if the operation has not set one, and the click then
            // does nothing.
            if (p.cTokenSource != null)
            {
                // The UI is switched to the stopped state right away, without waiting for the
                // awaited operation to end.
                p.cTokenSource.Cancel();
                this.BtnStop.Visibility = Visibility.Hidden;
                this.BtnSave.Visibility = Visibility.Visible;
                this.PgbarProfileSave.Value = 0;
                this._main.BtnNext.IsEnabled = true;
                this.txtprofilestatussave.Visibility = this.txtprofilestatusDuring.Visibility = this.txtprofilestatusCompletError.Visibility = this.txtprofilestatusUnableSaveany.Visibility = Visibility.Hidden;

                this.txtprofilestatusStopped.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Event for retry button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Reruns the whole load sequence with null arguments: the mode is reset, a new
            // operation starts, and the existing rows are kept.
            UserControl_Loaded(null, null);
        }

        /// <summary>
        /// Rewrites HttpsResponseCode in place into display text, and lowers the finish mode for
        /// any code other than "0".
        /// </summary>
        public void UpdateStatusInCommunication(ref ProfileOperations.UpdateInformation updateInfo)
        {
            if (updateInfo.HttpsResponseCode == "0")
            {
                // A "0" code with an opcode other than Add, Delete or Update keeps the text "0".
                switch (updateInfo.Opcode)
                {
                    case "Add":
                        updateInfo.HttpsResponseCode = Localization.Resources.SavedStatusText;
                        break;
                    case "Delete":
                        updateInfo.HttpsResponseCode = Localization.Resources.DeletedStatusText;
                        break;
                    case "Update":
                        updateInfo.HttpsResponseCode = Localization.Resources.UpdatedStatusText;
                        break;
                }
            }
            else
            {
                // For example, "404" becomes ErrorNoStatusText followed by "404". "949" also lands
                // here even though it was counted as a success.
                updateInfo.HttpsResponseCode = Localization.Resources.ErrorNoStatusText + updateInfo.HttpsResponseCode;
                _main._FinishMode = MainWindow.FinishMode.NotComplete;
            }
        }

        private void SubTitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button on the subtitle drags the owning main window.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                _main.DragMove();
            }
        }
        
        
    }
}
