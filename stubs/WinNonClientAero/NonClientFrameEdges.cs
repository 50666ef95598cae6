// Stands in for the window chrome library WinNonClientAero: the frame edges a window draws itself.
using System;

namespace WinNonClientAero
{
    [Flags]
    public enum NonClientFrameEdges
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8
    }
}
