/*
 * Holds the document metadata strings for a scan job and removes a job file once it is no longer
 * needed. Each metadata field starts empty, so readers never see null unless a caller assigns it.
 * The file-type enum uses separate bits, so types can be combined and tested with bitwise
 * operators.
 */
using System;
using System.IO;
using Sharp.Logger;
using System.Diagnostics;

namespace DrataVo
{
    public class UpdateMetaData
    {
        public const string NSTVERSION = "2.0.10";
        /// <summary>
        /// Values are 1, 2 and 4, so NST_TIFF | NST_PDF is 3.
        /// </summary>
        public enum NSTImageFileType
        {
            NST_TIFF = 1 << 0,
            NST_PDF = 1 << 1,
            NST_JPEG = 1 << 2
        }

        /// <summary>
        /// An auto-property that starts null, unlike the backed metadata fields below.
        /// </summary>
        public string _strFileType { get; set; }
        public string _strTitle
        {
            get { return _StrTitle; }
            set { _StrTitle = value; }
        }
        public string _strAuthor
        {
            get { return _StrAuthor; }
            set { _StrAuthor = value; }
        }
        public string _strKeywords
        {
            get { return _StrKeywords; }
            set { _StrKeywords = value; }
        }
        public string _strSubject
        {
            get { return _StrSubject; }
            set { _StrSubject = value; }
        }
        public string _strComments
        {
            get { return _StrComments; }
            set { _StrComments = value; }
        }
        public string _strdateTime
        {
            get { return _StrdateTime; }
            set { _StrdateTime = value; }
        }

        public string _strdevideId
        {
            get { return _StrdevideId; }
            set { _StrdevideId = value; }
        }

        private string _StrTitle = string.Empty;
        private string _StrAuthor = string.Empty;
        private string _StrKeywords = string.Empty;
        private string _StrSubject = string.Empty;
        private string _StrComments = string.Empty;
        private string _StrdateTime = string.Empty;
        private string _StrdevideId = string.Empty;

        public UpdateMetaData()
        {

        }

        /// <summary>
        /// An empty name is reported to both the event log and the logger, and the method returns
        /// without deleting. Any exception from the delete, including one from a null name, is
        /// logged and not passed on.
        /// </summary>
        public void DeleteMetadata(string strJobFile)
        {
            try
            {
                if (strJobFile.Length == 0)
                {
                    EventLogger.WriteToEventLog("NSTLite.FlowExecution", Localization.Resources.NST_E_FILENOTFOUND, EventLogEntryType.Error);
                    LogUtility.Logger.WriteLog(Localization.Resources.NST_E_FILENOTFOUND, "DeleteMetadata()");
                    return;
                }
                File.Delete(strJobFile);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DeleteMetadata()");
            }
        }

    }
}
