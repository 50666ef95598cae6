namespace FTPServer.BusinessLogic
{
    /// <summary>
    /// An FTP user accepted by <see cref="UserStore"/>.
    /// </summary>
    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string HomeDir { get; set; }
    }
}
