/*
 * A settings panel where the user chooses between a date format from a combo box and a typed
 * custom prefix. The radio-button handlers enable the chosen input, disable the other and drop its
 * opacity to half. The combo, text box and radio handlers all rebuild ExampleTxtBlk as
 * ExampleText, a space, the chosen value, "(2)" and ETCText. OK and Cancel only raise events to
 * the host, and Help opens the user manual.
 */
using NetworkScannerToolNew.Localization;
using System.Windows;
using System.Windows.Controls;


namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for AcquireProperties.xaml
    /// </summary>
    public partial class AcquireProperties : UserControl
    {
        /// <summary>
        /// Raised with the OK button as argument; the control keeps no copy of the choices, so a
        /// subscriber must read them from the control.
        /// </summary>
        public event AcquirePropertiesOKSelectedEvent AcquirePropertiesOKSelected;
        public event AcquirePropertiesCancelSelectedEvent AcquirePropertiesCancelSelected;
        public AcquireProperties()
        {
            InitializeComponent();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            AcquirePropertiesOKSelected(sender);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            AcquirePropertiesCancelSelected(sender);
        }

        /// <summary>
        /// With no combo selection, SelectedValue is null and the previous example text is left
        /// unchanged.
        /// </summary>
        private void CurrentDateFormatRadio_Checked(object sender, RoutedEventArgs e)
        {
            CurrentDateFormatCombo.IsEnabled = true;
            CurrentDateFormatCombo.Opacity = 1;
            CustomPrefixTxtBox.IsEnabled = false;
            CustomPrefixTxtBox.Opacity = 0.5;
            string comboSelectedVal = CurrentDateFormatCombo.SelectedValue?.ToString();
            if (comboSelectedVal != null)
            {
                ExampleTxtBlk.Text = NetworkScannerToolNew.Localization.Resources.ExampleText + " " + comboSelectedVal + "(2)" + NetworkScannerToolNew.Localization.Resources.ETCText;
            }
        }

        /// <summary>
        /// Only disables the combo; the dimming is done by CustomPrefixRadio_Checked.
        /// </summary>
        private void CurrentDateFormatRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            CurrentDateFormatCombo.IsEnabled = false;
        }

        private void CustomPrefixRadio_Checked(object sender, RoutedEventArgs e)
        {
            CustomPrefixTxtBox.IsEnabled = true;
            CustomPrefixTxtBox.Opacity = 1;
            CurrentDateFormatCombo.IsEnabled = false;
            CurrentDateFormatCombo.Opacity = 0.5;
            // An empty prefix clears the example instead of showing a bare "(2)"; prefix "Scan"
            // gives ExampleText + " Scan(2)" + ETCText.
            if (CustomPrefixTxtBox.Text != string.Empty)
            {
                ExampleTxtBlk.Text = NetworkScannerToolNew.Localization.Resources.ExampleText + " " + CustomPrefixTxtBox.Text + "(2)" + NetworkScannerToolNew.Localization.Resources.ETCText;
            }
            else
            {
                ExampleTxtBlk.Text = string.Empty;
            }
        }

        private void CustomPrefixRadio_UnChecked(object sender, RoutedEventArgs e)
        {
            CustomPrefixTxtBox.IsEnabled = false;           
        }

        private void CurrentDateFormatCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forces the first item whenever the selection becomes empty, so the combo is not left
            // without a choice; setting the index here re-enters this handler.
            if (CurrentDateFormatCombo.SelectedIndex == -1)
            {
                CurrentDateFormatCombo.SelectedIndex = 0;
            }
            string comboSelectedVal = CurrentDateFormatCombo.SelectedItem?.ToString();
            if (comboSelectedVal != null)
            {
                ExampleTxtBlk.Text = NetworkScannerToolNew.Localization.Resources.ExampleText + " " + comboSelectedVal + "(2)" + NetworkScannerToolNew.Localization.Resources.ETCText;
            }
        }

        private void CustomPrefixTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs whichever radio is checked, and unlike CustomPrefixRadio_Checked an empty box
            // still produces ExampleText + " (2)" + ETCText.
            if (CustomPrefixTxtBox.Text != null)
            {
                ExampleTxtBlk.Text = NetworkScannerToolNew.Localization.Resources.ExampleText + " " + CustomPrefixTxtBox.Text + "(2)" + NetworkScannerToolNew.Localization.Resources.ETCText;
            }
        }

        public void Help_Click(object sender, RoutedEventArgs e)
        {
            App.UserManual_Click();
        }
    }
}
