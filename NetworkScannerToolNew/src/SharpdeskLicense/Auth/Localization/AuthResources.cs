/*
 * Gives read-only access to the localised strings of the licence authentication dialogs. Each
 * property looks up its own key in the embedded resource set named in resourceMan, for the culture
 * in Culture. While Culture is null, the ResourceManager uses the current UI culture. The lookup
 * runs on every read, so a change to Culture affects all text read after it.
 */
using System.Globalization;
using System.Resources;

namespace NetworkScannerToolNew.SharpdeskLicense.Auth.Localization
{
    public static class AuthResources
    {
        /// <summary>
        /// The base name must match the embedded resources in this assembly; if no resource set can
        /// be found, every getter throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceMan = new ResourceManager("NetworkScannerToolNew.SharpdeskLicense.Auth.Localization.AuthResources", typeof(AuthResources).Assembly);

        /// <summary>
        /// Culture is null until set. After that, lookups fall back through parent cultures to the
        /// neutral resources when a string is missing for the chosen culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each key equals its property name; a key missing from the resources returns null instead
        /// of throwing.
        /// </summary>
        public static string ActivateAlreadyRunningMessage => resourceMan.GetString("ActivateAlreadyRunningMessage", Culture);
        public static string ActivateEidErrorMessageEU => resourceMan.GetString("ActivateEidErrorMessageEU", Culture);
        public static string ActivateErrorMessage => resourceMan.GetString("ActivateErrorMessage", Culture);
        public static string ActivateFileExistErrorMessage => resourceMan.GetString("ActivateFileExistErrorMessage", Culture);
        public static string ActivateNetWorkErrorMessage => resourceMan.GetString("ActivateNetWorkErrorMessage", Culture);
        public static string ActivateNoAvailableErrorMessage => resourceMan.GetString("ActivateNoAvailableErrorMessage", Culture);
        public static string ActivateOtherErrorMessage => resourceMan.GetString("ActivateOtherErrorMessage", Culture);
        public static string ActivateSuccessMessage => resourceMan.GetString("ActivateSuccessMessage", Culture);
        public static string ActivationMessageTitle => resourceMan.GetString("ActivationMessageTitle", Culture);
        public static string AuthMessage => resourceMan.GetString("AuthMessage", Culture);
        public static string AuthUpdateMessage => resourceMan.GetString("AuthUpdateMessage", Culture);
        public static string CleaningConfirmMessage => resourceMan.GetString("CleaningConfirmMessage", Culture);
        public static string CleaningErrMessage => resourceMan.GetString("CleaningErrMessage", Culture);
        public static string ErrorMessageTitle => resourceMan.GetString("ErrorMessageTitle", Culture);
        public static string IDInputAddonMessage => resourceMan.GetString("IDInputAddonMessage", Culture);
        public static string OcrErrorMessage => resourceMan.GetString("OcrErrorMessage", Culture);
        public static string OfflineAuthButtonText => resourceMan.GetString("OfflineAuthButtonText", Culture);
        public static string OfflineAuthMessage => resourceMan.GetString("OfflineAuthMessage", Culture);
        public static string OfflineAuthTitle => resourceMan.GetString("OfflineAuthTitle", Culture);
        public static string OnlineAuthButtonText => resourceMan.GetString("OnlineAuthButtonText", Culture);
        public static string OnlineAuthMessage => resourceMan.GetString("OnlineAuthMessage", Culture);
        public static string OpenLicenseTitle => resourceMan.GetString("OpenLicenseTitle", Culture);
        public static string RevokeAlreadyRunningMessage => resourceMan.GetString("RevokeAlreadyRunningMessage", Culture);
        /// <summary>
        /// The EU variants are separate keys looked up the same way, and nothing in this class
        /// chooses between them.
        /// </summary>
        public static string RevokeEidDuplicateErrorMessage => resourceMan.GetString("RevokeEidDuplicateErrorMessage", Culture);
        public static string RevokeEidDuplicateErrorMessageEU => resourceMan.GetString("RevokeEidDuplicateErrorMessageEU", Culture);
        public static string RevokeEidErrorMessageEU => resourceMan.GetString("RevokeEidErrorMessageEU", Culture);
        public static string RevokeErrorMessage => resourceMan.GetString("RevokeErrorMessage", Culture);
        public static string RevokeNetWorkErrorMessage => resourceMan.GetString("RevokeNetWorkErrorMessage", Culture);
        public static string RevokeOtherErrorMessage => resourceMan.GetString("RevokeOtherErrorMessage", Culture);
        public static string RevokeSuccessMessage => resourceMan.GetString("RevokeSuccessMessage", Culture);
        public static string TrialLicenseMessage1 => resourceMan.GetString("TrialLicenseMessage1", Culture);
        public static string TrialLicenseText => resourceMan.GetString("TrialLicenseText", Culture);
        public static string TrialRadioButtonExpiredMessage => resourceMan.GetString("TrialRadioButtonExpiredMessage", Culture);
        public static string TrialRadioButtonMessage => resourceMan.GetString("TrialRadioButtonMessage", Culture);
    }
}
