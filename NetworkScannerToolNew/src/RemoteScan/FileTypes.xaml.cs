namespace NetworkScannerToolNew.RemoteScan
{
    #region Namespaces.

    using global::RemoteScan.ScanSettings;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using SerializeManager;

    #endregion

    /// <summary>
    /// Interaction logic for FileTypes.xaml
    /// </summary>
    public partial class FileTypes
    {
        
        RemoteScanSession instance;
        NSTData nstData;

        public event EventHandler selectionClosed;
 
        /// <summary>
        /// Constructor of the <see cref="FileTypes"/> class.
        /// </summary>
        public FileTypes()
        {
            InitializeComponent();
        }

        public FileTypes(bool IsBlackWhite)
        {
            #region Initialises the components (controls)

            InitializeComponent();
            instance = RemoteScanSession.GetInstance();
                       
            System.Collections.Generic.Dictionary<string, string> options = instance.Options.FileFormatOption.GetCapableOptions();

            // If the scan mode selected is black & white, the "JPEG" button is removed.
            if (IsBlackWhite)
            {
                JPGRow.Height = new GridLength(0, GridUnitType.Pixel);
                this.Height = this.Height - 51;
            }
            // If the corresponding option is available on the MFP, the "JPEG" button
            // is shown.
            else if (options.ContainsKey("jpeg"))
            {
                JPGRow.Height = new GridLength(51, GridUnitType.Pixel);
            }

            PdfA1aTxtBlk.Text = "PDFA_1A";
            PdfA1bTxtBlk.Text = "PDFA";
            PdfTxtBlk.Text = "PDF";
            TiffTxtBlk.Text = "TIFF";
            JPEGTxtBlk.Text = "JPEG";
            DOCXTxtBlk.Text = "DOCX";
            XLSXTxtBlk.Text = "XLSX";
            PPTXTxtBlk.Text = "PPTX";
            if (options.ContainsKey("pdfa_1a"))
            {
                PDFA1APanel.Visibility = Visibility.Visible;
                PDF1ARow.Height = new GridLength(51, GridUnitType.Pixel);
            }
            else
            {
                PDFA1APanel.Visibility = Visibility.Hidden;
                PDF1ARow.Height = new GridLength(0, GridUnitType.Pixel);
            }
            // If the corresponding option is available on the MFP, the "DOCX" button
            // is shown.
            if (options.ContainsKey("docx"))
            {
                DOCXPanel.Visibility = Visibility.Visible;
                DOCXRow.Height = new GridLength(51, GridUnitType.Pixel);
            }
            else
            {
                DOCXPanel.Visibility = Visibility.Hidden;
                DOCXRow.Height = new GridLength(0, GridUnitType.Pixel);
            }

            // If the corresponding option is available on the MFP, the "XLSX" button
            // is shown.
            if (options.ContainsKey("xlsx"))
            {
                XLSXPanel.Visibility = Visibility.Visible;
                XLSXRow.Height = new GridLength(51, GridUnitType.Pixel);
            }
            else
            {
                XLSXPanel.Visibility = Visibility.Hidden;
                XLSXRow.Height = new GridLength(0, GridUnitType.Pixel);
            }

            // If the corresponding option is available on the MFP, the "PPTX" button
            // is shown.
            if (options.ContainsKey("pptx"))
            {
                PPTXPanel.Visibility = Visibility.Visible;
                PPTXRow.Height = new GridLength(51, GridUnitType.Pixel);
            }
            else
            {
                PPTXPanel.Visibility = Visibility.Hidden;
                PPTXRow.Height = new GridLength(0, GridUnitType.Pixel);
            }
           

            #endregion

            // Checks the radio button of the previously selected file type.
            switch (instance.FileFormatUI)
            {
                case "pdfa_1a":
                    PdfA1aRadBtn.IsChecked = true;
                    break;
                case "pdfa":
                    PdfA1bRadBtn.IsChecked = true;
                    break;
                case "pdf":
                    PdfRadBtn.IsChecked = true;
                    break;
                case "jpeg":
                    JPEGRadBtn.IsChecked = true;
                    break;
                case "tiff":
                    TiffRadBtn.IsChecked = true;
                    break;
                case "docx":
                    DOCXRadBtn.IsChecked = true;                    
                    break;
                case "xlsx":
                    XLSXRadBtn.IsChecked = true;
                    break;
                case "pptx":
                    PPTXRadBtn.IsChecked = true;
                    break;
                default:
                    PdfRadBtn.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Represents the MouseDown handler of the PDFA-1A button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFA1APanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PdfA1aRadBtn.IsChecked = true;
            instance.FileFormatUI = "pdfa_1a";
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PDFA-1B button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFA1BPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PdfA1bRadBtn.IsChecked = true;
            instance.FileFormatUI = "pdfa";
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PDF button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PdfRadBtn.IsChecked = true;
            instance.FileFormatUI = "pdf";
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the TIFF button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void TIFFPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TiffRadBtn.IsChecked = true;
            instance.FileFormatUI = "tiff";
            instance.UseOCR = false;
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the JPEG button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void JPEGPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JPEGRadBtn.IsChecked = true;
            instance.FileFormatUI = "jpeg";
            instance.UseOCR = false;
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the DOCX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void DOCXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DOCXRadBtn.IsChecked = true;
            instance.FileFormatUI = "docx";
           
            if (selectionClosed != null)
                selectionClosed(sender, e);

            Close();
        }

        /// <summary>
        /// Represents the MouseDown handler of the XLSX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void XLSXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            XLSXRadBtn.IsChecked = true;
            instance.FileFormatUI = "xlsx";
            
            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PPTX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PPTXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PPTXRadBtn.IsChecked = true;
            instance.FileFormatUI = "pptx";

            Storyboard unLoadAnimation = TryFindResource("UnloadAnimation") as Storyboard;
            unLoadAnimation.Completed += animation_Completed;
            unLoadAnimation.Begin(this);
        }

        /// <summary>
        /// Called when the file types dialog is loaded.
        /// </summary>
        /// <param name="sender">The reference the raise event.</param>
        /// <param name="e">The event consists of the routed event.</param>
        private void FileTypesDialog_Loaded(object sender, RoutedEventArgs e)
        {
            double left = System.Windows.SystemParameters.PrimaryScreenWidth; // Finds the Left Position of the Screen
            double top = System.Windows.SystemParameters.PrimaryScreenHeight; // Finds the Top Position of the Screen

            Left = (left / 2) - 180 + 350;
            Top = this.Owner.Top + this.Height;
        }

        /// <summary>
        /// Represents the event when the animation window is completed.
        /// </summary>
        /// <param name="sender">the reference to the raise event.</param>
        /// <param name="e">the event consists of the routed event.</param>
        private void animation_Completed(object sender, EventArgs e)
        {
            this.Close();

            if (selectionClosed != null)
                selectionClosed(sender, e);
        }
    }
}
