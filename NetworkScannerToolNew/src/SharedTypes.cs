/*
 * Holds declarations shared across the tool: the main pages, the property pages, two structs that
 * carry pending changes, and the delegate types used for dialog and option-control events. Most of
 * the delegates take only the sender. FolderMonitoringOptionsOKSelectedEvent instead passes a
 * result tuple.
 */
using System;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Members take the values 0 to 4 in the order declared, so inserting a member shifts the
    /// numbers of every member after it.
    /// </summary>
    public enum Page
    {
        Profiles,
        Scanners,
        SystemOptions,
        RemoteScan,
        FolderMonitoring
    }

    public enum PropertiesPage
    {
        Profile,
        Scanner,
        FolderMonitoring
    }

    /// <summary>
    /// As a struct, each assignment or argument passes an independent copy, so changing a copy
    /// leaves the original unchanged.
    /// </summary>
    public struct SystemOptionsChanges
    {
        public bool AutoGenerateCheckBoxNew;
        public string UserNameNew;
        public string PasswordNew;
    }

    /// <summary>
    /// default(CopierPropertiesChanges) holds false and 0.
    /// </summary>
    public struct CopierPropertiesChanges
    {
        public bool bIsHostAddressingModeUpdated;
        public int HostAddressingModeNew;
    }

    /// <summary>
    /// This has the same shape as the standard EventHandler.
    /// </summary>
    public delegate void ScanStatusEventHandler(object sender, EventArgs e);
    /// <summary>
    /// This is the only delegate here that carries a result rather than the sender: a bool and two
    /// strings.
    /// </summary>
    public delegate void FolderMonitoringOptionsOKSelectedEvent(Tuple<bool, string, string> result);
    public delegate void FolderMonitoringOptionsCancelSelectedEvent(object sender);
    public delegate void FolderMonitorOKSelectedEvent(object sender);
    public delegate void FolderMonitorCancelSelectedEvent(object sender);
    public delegate void FolderMonitorDetailsEvent(object sender);
    public delegate void SendToFolderOKSelectedEvent(object sender);
    public delegate void SendToFolderCancelSelectedEvent(object sender);
    public delegate void AcquirePropertiesOKSelectedEvent(object sender);
    public delegate void AcquirePropertiesCancelSelectedEvent(object sender);
    public delegate void LaunchApplicationsOptionsOKSelectedEvent(object sender);
    public delegate void LaunchApplicationsOptionsCancelSelectedEvent(object sender);
    public delegate void ImageProcessingSelectedEvent(object sender);
    public delegate void ImageProcessingCheckedEvent(object sender);
    public delegate void ImageProcessingUnCheckedEvent(object sender);
    public delegate void OCRPropertiesSelectedEvent(object sender);
    public delegate void OCRPropertiesCheckedEvent(object sender);
    public delegate void OCRPropertiesUnCheckedEvent(object sender);
    public delegate void LaunchProgramSelectedEvent(object sender);
    public delegate void LaunchProgramChecked(object sender);
    public delegate void LaunchProgramUnChecked(object sender);
    public delegate void OverrideScannerFileNameSelectedEvent(object sender);
    public delegate void OverrideScannerCheckedEvent(object sender);
    public delegate void OverrideScannerUnCheckedEvent(object sender);
    public delegate void SendToFolderCheckedEvent(object sender);
    public delegate void SendToFolderUnCheckedEvent(object sender);
    public delegate void SendToFolderSelectedEvent(object sender);
    public delegate void OKSelectedEvent(object sender);
    public delegate void CancelSelectedEvent(object sender);
}
