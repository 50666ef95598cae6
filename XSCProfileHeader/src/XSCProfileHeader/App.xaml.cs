using System.Windows;

namespace XSCProfileHeader
{
    public partial class App : Application
    {
        /// <summary>
        /// MainWindow does its work in its constructor and closes itself; then the program ends.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow();
            Shutdown();
        }
    }
}
