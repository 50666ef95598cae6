using Microsoft.Shell;
using System;
using System.Windows;
using LogUtility;
using SerializeManager;
using System.IO;

namespace XSCProfileHeader
{
    public enum MessageWindowButton
    {
        /// <summary>
        /// OK button only
        /// </summary>
        OK,
        /// <summary>
        /// OK and Cancel buttons
        /// </summary>
        OKCancel,
        /// <summary>
        /// Yes, No and Cancel buttons
        /// </summary>
        YesNoCancel = 3,
        /// <summary>
        /// Yes and No buttons
        /// </summary>
        YesNo,
        /// <summary>
        /// Open folder and OK buttons
        /// </summary>
        OpenFolderOK,
        /// <summary>
        /// Update and Don't Update buttons
        /// </summary>
        UpdateDontUpdate,
    }

    public enum MessageWindowResult
    {
        /// <summary>
        /// No result yet
        /// </summary>
        None = 0,
        /// <summary>
        /// OK button was clinked
        /// </summary>
        OK,
        /// <summary>
        /// Cancel button was clicked
        /// </summary>
        Cancel,
        /// <summary>
        /// Yes button was clicked
        /// </summary>
        Yes = 6,
        /// <summary>
        /// No button was clicked
        /// </summary>
        No,
        /// <summary>
        /// Open folder button was clicked
        /// </summary>
        OpenFolder = 7,
    }

    public partial class MainWindow : Window
    {
        #region Public fields

        public double SubWinTop;
        public double SubWinLeft;

        #endregion

        #region Private fields

        private MessageWindowResult result = MessageWindowResult.Cancel;

        #endregion

        #region Constructor

        public MainWindow()
        {
            InitializeComponent();
            DisplayMessageBoxandUpdateNSTConfig();
            this.Close();
        }

        #endregion

        #region MethodDefination

        /// <summary>
        /// Display message box and update nst config accordingly
        /// </summary>
        private void DisplayMessageBoxandUpdateNSTConfig()
        {
            string NSTConfigPath = FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true);
            try
            {
                if (System.IO.File.Exists(NSTConfigPath))
                {
                    NstConfigEntry nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(NSTConfigPath, typeof(NstConfigEntry)) as NstConfigEntry;
                    if (nstConfigEntry != null && nstConfigEntry.nstConfig != null)
                    {
                        NstConfig nstConfig = nstConfigEntry.nstConfig;
                        if (nstConfig.XSCProfileHeader)
                        {
                            result = MessageWindow.Show(Localization.Resources.MessageText, Localization.Resources.DoNotShowText, Localization.Resources.DisplayNST, MessageWindowButton.OKCancel, MessageWindowImage.Information, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                            if (result == MessageWindowResult.OK)
                            {
                                nstConfig.XSCProfileHeader = false;
                                XmlHelper.SerializeToFileWithIPSyncObj(nstConfigEntry, NSTConfigPath);
                            }
                        }
                        else
                        {
                            result = MessageWindow.Show(Localization.Resources.MessageText, Localization.Resources.ShowText, Localization.Resources.DisplayNST, MessageWindowButton.OKCancel, MessageWindowImage.Information, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
                            if (result == MessageWindowResult.OK)
                            {
                                nstConfig.XSCProfileHeader = true;
                                XmlHelper.SerializeToFileWithIPSyncObj(nstConfigEntry, NSTConfigPath);
                            }
                        }
                    }
                }
                else
                {
                    Logger.WriteLog("NSTConfigFile " + "Doesn't exists", "In DisplayMessageBoxandUpdateNSTConfig()");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "In DisplayMessageBoxandUpdateNSTConfig()");
            }
        }
        #endregion
    }
}
