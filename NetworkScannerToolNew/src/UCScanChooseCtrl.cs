using SerializeManager;
using System.Windows.Controls;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Remote scan: the scanner to scan from (App.RemoteScanSelected); remembers the one chosen before
    /// </summary>
    public class UCScanChooseCtrl : ComboBox
    {
        public string previousMFPIP = string.Empty;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Scanner scanner = SelectedItem as Scanner;
            if (scanner != null && scanner != App.RemoteScanSelected)
            {
                previousMFPIP = App.RemoteScanSelected.IPAddress;
                App.RemoteScanSelected = scanner;
                App.RemoteScanInstance = null;
            }
        }
    }
}
