// Stands in for the window chrome library WinNonClientAero: the frame edges a window draws itself.
using System;

namespace WinNonClientAero
{
    [Flags]
    public enum NonClientFrameEdges
    {
    }
}
