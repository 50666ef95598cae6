// The structured-storage COM interfaces (ole32) that LoadNsToolDatFile opens nsTool.dat with, in their vtable order.
using System;
using System.Runtime.InteropServices;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace NSTProfileUpgrader.PInvoke_Native
{
    /// <summary>
    /// ole32 calls these members by vtable slot, not by name, so their order must stay as declared.
    /// Without PreserveSig, a failing HRESULT surfaces as a COMException, and the out parameter
    /// carries the real result.
    /// </summary>
    [ComImport, Guid("0000000b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStorage
    {
        void CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStream ppstm);
        /// <summary>
        /// Unlike CreateStream, this method takes its open mode as a plain uint, so STGM flags are
        /// passed as their numeric value, and the reserved arguments take zero.
        /// </summary>
        void OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr reserved1, uint grfMode, uint reserved2, out IStream ppstm);
        void CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStorage ppstg);
        void OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, uint reserved, out IStorage ppstg);
        void CopyTo(uint ciidExclude, [MarshalAs(UnmanagedType.LPArray)] Guid[] rgiidExclude, IntPtr snbExclude, IStorage pstgDest);
        void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgDest, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName, uint grfFlags);
        void Commit(uint grfCommitFlags);
        void Revert();
        /// <summary>
        /// The enumerator comes back as a raw COM pointer, which the caller has to wrap or release
        /// itself.
        /// </summary>
        void EnumElements(uint reserved1, IntPtr reserved2, uint reserved3, out IntPtr ppenum);
        void DestroyElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);
        void RenameElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsOldName, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName);
        void SetElementTimes([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr pctime, IntPtr patime, IntPtr pmtime);
        void SetClass(ref Guid clsid);
        void SetStateBits(uint grfStateBits, uint grfMask);
        void Stat(out STATSTG pstatstg, STATFLAG grfStatFlag);
    }

    /// <summary>
    /// The same slot-order rule as IStorage applies here. This IStream, not the ComTypes one, is
    /// what OpenStream and CreateStream hand back.
    /// </summary>
    [ComImport, Guid("0000000c-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream
    {
        /// <summary>
        /// Reads up to cb bytes into pv. The number of bytes actually read is written through
        /// pcbRead, which may be IntPtr.Zero when the count is not needed.
        /// </summary>
        void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb, IntPtr pcbRead);
        void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb, IntPtr pcbWritten);
        void Seek(long dlibMove, uint dwOrigin, IntPtr plibNewPosition);
        void SetSize(long libNewSize);
        void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten);
        void Commit(uint grfCommitFlags);
        void Revert();
        void LockRegion(long libOffset, long cb, uint dwLockType);
        void UnlockRegion(long libOffset, long cb, uint dwLockType);
        void Stat(out STATSTG pstatstg, STATFLAG grfStatFlag);
        void Clone(out IStream ppstm);
    }
}
