/*
 * Lists the screen positions a window can be placed at.
 */
namespace NetworkScannerToolNew
{
    /// <summary>
    /// This enumerator specifies the possible position for a window.
    /// </summary>
    public enum WindowPositions
    {
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        CenterScreen
    }
}
