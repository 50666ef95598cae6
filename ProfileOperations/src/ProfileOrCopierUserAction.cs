// What the user did to a profile or a scanner, and the pending-change records NetworkScannerToolNew and NstWizardNew keep
// of it. Global namespace, so that both programs and this library see them without a using.

public enum ProfileOrCopierUserAction
{
    New,
    Update,
    Delete,
    Check,
    UnCheck
}

/// <summary>
/// Pairs a profile name with the ProfileOrCopierUserAction recorded for it.
/// </summary>
public struct DirtyProfile
{
    public string ProfileName { get; set; }
    public ProfileOrCopierUserAction UserAction { get; set; }
}
/// <summary>
/// Same shape as DirtyProfile but keyed by a scanner ID string instead of a profile name.
/// </summary>
public struct DirtySacnner
{
    public string ID { get; set; }
    public ProfileOrCopierUserAction UserAction { get; set; }
}
