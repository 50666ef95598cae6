namespace NetworkScannerToolNew.RemoteScan
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using global::RemoteScan.ScanSettings;

    /// <summary>
    /// Interaction logic for FileFormat.xaml: hosts FileTypeCtrl and ApplyOCR; OK copies the chosen type into the session.
    /// </summary>
    public partial class FileFormat : Window
    {
        private RemoteScanSession instance;
        public Popup OCRpop;
        public bool CancelMouseOuter = true;
        public bool BtnOKMouseOuter = true;

        public FileFormat()
        {
            InitializeComponent();
            instance = RemoteScanSession.GetInstance();
            FileTypeCtrl.FileFormatUITemp = instance.FileFormatUI;
            UpdateFileTypeText();
        }

        private void UpdateFileTypeText()
        {
            string label;
            instance.Options.FileFormatOption.GetCapableOptions().TryGetValue(FileTypeCtrl.FileFormatUITemp, out label);
            BtnFileType.Content = label ?? FileTypeCtrl.FileFormatUITemp;
        }

        private void ShowInPopup(Popup popup, UIElement child)
        {
            GdChild.Children.Clear();
            GdChild.Visibility = Visibility.Visible;
            popup.Child = child;
            popup.StaysOpen = false;
            popup.AllowsTransparency = true;
            popup.PlacementTarget = GdChild;
            popup.Placement = PlacementMode.RelativePoint;
            GdChild.Children.Add(popup);
            popup.IsOpen = true;
        }

        private void BtnFileType_Click(object sender, RoutedEventArgs e)
        {
            FileTypeCtrl fileTypeCtrl = new FileTypeCtrl("monochrome".Equals(instance.ColorMode), this);
            fileTypeCtrl.selectionClosed += (s, args) => UpdateFileTypeText();
            ShowInPopup(new Popup(), fileTypeCtrl);
        }

        public void BtnOCRSettings_Click(object sender, RoutedEventArgs e)
        {
            OCRpop = new Popup();
            ShowInPopup(OCRpop, new ApplyOCR(this));
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileTypeCtrl.FileFormatUITemp))
            {
                instance.FileFormatUI = FileTypeCtrl.FileFormatUITemp;
            }
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnOK_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BtnOKMouseOuter = false;
        }

        private void BtnOK_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BtnOKMouseOuter = true;
        }

        private void BtnCancel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CancelMouseOuter = false;
        }

        private void BtnCancel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CancelMouseOuter = true;
        }
    }
}
