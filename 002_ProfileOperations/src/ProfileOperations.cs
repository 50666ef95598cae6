/*
 * Declares the value types and enums that profile operations share: per-scanner results, the
 * device protocol kind, pending profile counts, operation codes, and the buttons and images for
 * message boxes. The structs are plain field holders with no logic, so copies are independent
 * values.
 */
namespace ProfileOperations
{
    using Mfpif;
    using SerializeManager;
    using Sharp.Logger;
    using ProfileOperations.ScannerCommunication;

    //Addition for key/impresion profile feature-start
    public struct ProfileOperationResult
    {
        /// <summary>
        /// Plain string fields with no checks; a default instance holds null in all four.
        /// </summary>
        public string scannerIP;
        public string profileName;
        public string status;
        public string opcode;
    }
    //Addition for key/impresion profile feature-end

    public enum MfpModel
    {
        /// <summary>
        /// If the product is using mfpif
        /// </summary>
        Mfpif,
        /// <summary>
        /// If the product is using ProfileOperation
        /// </summary>
        Cprxml,
        /// <summary>
        /// If the Mfp device type is not set
        /// </summary>
        Invalid
    }

    /// <summary>
    /// Info to track the 1S1P pending profile count for scanners
    /// </summary>
    public struct PendingProfileInfo
    {
        /// <summary>
        /// Pairs a scanner address with a profile count; the default value has a null address and a
        /// count of 0.
        /// </summary>
        public string ScannerIP;
        public int ProfileCount;
    }

    /// <summary>
    //profile operation
    /// </summary>
    public enum ProfileOpCode
    {
        /// <summary>
        /// The members take implicit values 0 to 6 in declared order, so reordering them changes
        /// any stored or compared integer.
        /// </summary>
        Add,
        Update,
        Delete,
        Noop,
        AddUpdateDelete,
        /// <summary>
        /// This is used for custom op code 
        /// </summary>
        All,
        /// <summary>
        /// Used to validate the profile name
        /// </summary>
        Validate
    }
    //profile operation
    /// <summary>
    /// Indicates which all buttons can come on the message box
    /// </summary>
    public enum ErrorMessageWindowButton
    {
        OK,
        OKCancel,
        /// <summary>
        /// The explicit 3 leaves the value 2 unused: OK is 0, OKCancel is 1, YesNoCancel is 3,
        /// YesNo is 4 and OpenFolderOK is 5.
        /// </summary>
        YesNoCancel = 3,
        YesNo,
        OpenFolderOK

    }

    /// <summary>
    /// Indicates which all Images can come on the message box
    /// </summary>
    public enum ErrorMessageWindowImage
    {
        /// <summary>
        /// No Image
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Error
        /// </summary>
        Error = 0x00000010,
        /// <summary>
        /// Hand
        /// </summary>
        Hand = 0x00000010,
        /// <summary>
        /// Stop
        /// </summary>
        Stop = 0x00000010,
        /// <summary>
        /// Question
        /// </summary>
        Question = 0x00000020,
        /// <summary>
        /// Exclamation
        /// </summary>
        Exclamation = 0x00000030,
        /// <summary>
        /// Warning
        /// </summary>
        Warning = 0x00000030,
        /// <summary>
        /// Information
        /// </summary>
        Information = 0x00000040,
        /// <summary>
        /// Asterisk
        /// </summary>
        Asterisk = 0x00000040,
    }
}
