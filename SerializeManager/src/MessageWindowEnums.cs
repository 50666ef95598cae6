// The buttons, results and images of the parts' message windows (XSCProfileHeader, NetworkScannerToolNew, DrataVo, NstWizardNew): one definition
// in the global namespace, so that every part's MessageWindow and its callers share it.

/// <summary>
/// Buttons shown by a message window.
/// </summary>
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

/// <summary>
/// The button a message window was closed with.
/// </summary>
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

/// <summary>
/// The icon a message window shows.
/// </summary>
public enum MessageWindowImage
{
    None = 0x00,
    Error = 0x10,
    Question = 0x20,
    Exclamation = 0x30,
    Information = 0x40,
    ResetFactory = 0x50,
}
