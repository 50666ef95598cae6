/*
 * Wizard welcome step. Apart from loading its XAML, its only behavior is letting the user drag the
 * application's main window by pressing the left mouse button on the subtitle area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NstWizardNew.View.StepbyFrame
{
    /// <summary>
    /// Interaction logic for UCWelcome.xaml
    /// </summary>
    public partial class UCWelcome : UserControl
    {
        public UCWelcome()
        {
            this.InitializeComponent();
        }
        private void SubTitleGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                Application.Current.MainWindow.DragMove();
            }
        }
        
    }
}
