/*
 * Shows a fixed-size window with the title and an indeterminate progress bar, starts the given
 * async work once the window has loaded, stores the work's integer result in Result and then
 * closes itself.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    /// <summary>
    /// Runs the given work while a modal progress window is shown; Result holds its return value.
    /// </summary>
    public class ProgressWindow : Window
    {
        private readonly Func<object[], Task<int>> work;
        private readonly object[] args;

        /// <summary>
        /// If the work throws, Result keeps this default; cast to int, OtherError is 6.
        /// </summary>
        public int Result { get; private set; } = (int)AuthResult.OtherError;

        public ProgressWindow(Window owner, string title, Func<object[], Task<int>> work, object[] args)
        {
            Owner = owner;
            Title = title;
            this.work = work;
            this.args = args;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            Content = new StackPanel
            {
                Margin = new Thickness(20),
                Children = { new TextBlock { Text = title }, new ProgressBar { IsIndeterminate = true, Width = 250, Height = 16 } }
            };
            Loaded += ProgressWindow_Loaded;
        }

        /// <summary>
        /// Being async void, this method catches exceptions from the work itself. Close runs after
        /// both success and failure, and it runs on the UI thread because the await resumes on the
        /// dispatcher's context.
        /// </summary>
        private async void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Result = await work(args);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ProgressWindow_Loaded()");
            }
            Close();
        }
    }
}
