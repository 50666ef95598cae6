namespace DrataVo
{
    /// <summary>
    /// Shared helper of the FTP server's business logic; it holds no members yet.
    /// </summary>
    public class NSTUtility
    {
    }
}
