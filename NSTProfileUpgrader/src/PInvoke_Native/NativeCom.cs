/*
 * Structured-storage constants for COM interop: element types, Stat flags and STGM open-mode
 * flags, with the native numeric values.
 */
namespace NSTProfileUpgrader.PInvoke_Native
{
    public enum STGTY : int
    {
        STGTY_STORAGE = 1,
        STGTY_STREAM = 2,
        STGTY_LOCKBYTES = 3,
        STGTY_PROPERTY = 4,
    }

    public enum STATFLAG : uint
    {
        STATFLAG_DEFAULT = 0,
        STATFLAG_NONAME = 1,
        STATFLAG_NOOPEN = 2
    }

    /// <summary>
    /// DIRECT, READ and FAILIFTHERE are zero, so they are defaults and HasFlag is always true for
    /// them.
    /// </summary>
    [System.Flags]
    public enum STGM : uint
    {
        DIRECT = 0, //keep all changes immediately 
        TRANSACTED = 0x00010000, //batch changes until commited
        SIMPLE = 0x08000000, //no subcontainer stream
        READ = 0x00000000,
        WRITE = 0x00000001,
        READWRITE = 0x00000002,
        SHARE_DENY_NONE = 0x00000040,
        /// <summary>
        /// SHARE_DENY_READ (0x30) shares bits with SHARE_EXCLUSIVE and SHARE_DENY_WRITE, so choose
        /// one share mode rather than OR-ing them.
        /// </summary>
        SHARE_DENY_READ = 0x00000030,
        SHARE_DENY_WRITE = 0x00000020,
        SHARE_EXCLUSIVE = 0x00000010,
        PRIORITY = 0x00040000,
        DELETEONRELEASE = 0x04000000,
        NOSCRATCH = 0x00100000,
        CREATE = 0x00001000,
        CONVERT = 0x00020000,
        FAILIFTHERE = 0x00000000,
        NOSNAPSHOT = 0x00200000,
        DIRECT_SWMR = 0x00400000,
    }
};
