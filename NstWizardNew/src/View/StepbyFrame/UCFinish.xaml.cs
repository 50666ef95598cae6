/*
 * Writes the prefix and initial typed into _Main.ULprofileSel back to two XML files when this page
 * loads. DoUpdateRunwizardStatus reads both files, sets the prefix on the config entry and the
 * service data, and updates each matching user record. It then serializes both files back. Any
 * exception is logged and swallowed, so the page still shows after a failed save.
 */
namespace NstWizardNew.View.StepbyFrame
{
    using SerializeManager;
    using System;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for UCFinish.xaml
    /// </summary>
    public partial class UCFinish : UserControl
    {
        /// <summary>
        /// Set only by the one-argument constructor; DoUpdateRunwizardStatus reads the text boxes
        /// through it.
        /// </summary>
        MainWindow _Main;

        public UCFinish()
        {
            InitializeComponent();
        }

        public UCFinish(MainWindow Main)
        {
            this.InitializeComponent();
            _Main = Main;
        }

        private void SubTitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons and releases are ignored.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                Application.Current.MainWindow.DragMove();
            }
        }

        private void Finish_Loaded(object sender, RoutedEventArgs e)
        {
            DoUpdateRunwizardStatus();
        }

        private void DoUpdateRunwizardStatus()
        {
            try
            {
                LogUtility.Logger.WriteLog("Start of DoUpdateRunwizardStatus", "DoUpdateRunwizardStatus()");

                NSTData oNSTData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                NstConfigEntry oNstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;

                // Nothing is written to either file unless the config file deserialized into an
                // NstConfigEntry.
                if (oNstConfigEntry != null)
                {
                    // A blank or whitespace-only prefix falls back to the current Windows account
                    // name, for example "CORP\jsmith".
                    string sPrefix = _Main.ULprofileSel.TxtPrefix.Text.Trim() != string.Empty ? _Main.ULprofileSel.TxtPrefix.Text.Trim() : WindowsIdentity.GetCurrent().Name;
                    oNstConfigEntry.nstConfig.Prefix = sPrefix;
                    oNstConfigEntry.nstConfig.Initial = _Main.ULprofileSel.TxtInitial.Text;
                    if (oNSTData != null)
                    {
                        oNSTData.Service.Prefix = sPrefix;
                        oNstConfigEntry.nstConfig.UserID = oNSTData.Service.ActiveFTPUsers;
                    }
                    string UIName = WindowsIdentity.GetCurrent().Name;
                    ConfigUsers Users = oNstConfigEntry.nstConfig.users;
                    // Every user whose Prefix equals the current account name, ignoring case, is
                    // updated, so duplicate entries all change.
                    for (int m = 0; m < Users.Count; m++)
                    {
                        if (Users[m].Prefix.Equals(UIName, StringComparison.OrdinalIgnoreCase))
                        {
                            Users[m].Initial = _Main.ULprofileSel.TxtInitial.Text;
                            // Only the text after the first backslash is kept, so "CORP\jsmith"
                            // becomes "jsmith"; a prefix without a backslash is used whole.
                            if (sPrefix.Contains('\\'))
                            {
                                Users[m].ProfilePrefix = sPrefix.Substring(sPrefix.IndexOf(@"\") + 1);
                            }
                            else
                            {
                                Users[m].ProfilePrefix = sPrefix;
                            }
                        }
                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(oNstConfigEntry, App.NstConfigXML);
                    XmlHelper.SerializeToFileWithIPSyncObj(oNSTData, App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller gets no sign that the save failed.
                LogUtility.Logger.WriteLog(ex.Message, "DoUpdateRunwizardStatus");
            }
        }
    }
}
