namespace NetworkScannerToolNew.RemoteScan
{
    #region Namespaces.

    using global::RemoteScan.ScanSettings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using SerializeManager;

    #endregion

    /// <summary>
    /// Interaction logic for FileTypeCtrl.xaml
    /// </summary>
    public partial class FileTypeCtrl 
    {
        RemoteScanSession instance;
        List<FileTypeObj> items;
        FileFormat FileFor;
        NSTData nstData;

        public event EventHandler selectionClosed;

        public class FileTypeObj
        {
            private string _FType;
            private bool _IsChecked;
            public FileTypeObj()
            {
                IsChecked = false;
            }

            public bool IsChecked
            {
                get { return _IsChecked; }
                set { _IsChecked = value; }
            }

            public string FType
            {
                get { return _FType; }
                set { _FType = value; }
            }
        }
        /// <summary>
        /// Constructor of the <see cref="FileTypeCtrl"/> class.
        /// </summary>
        public FileTypeCtrl(FileFormat File)
        {
            FileFor = File;
            InitializeComponent();
        }
        public FileTypeCtrl(bool IsBlackWhite, FileFormat File)
        {
            #region Initialises the components (controls)
            FileFor = File;
            InitializeComponent();
            instance = RemoteScanSession.GetInstance();
            Dictionary<string, string> options = instance.Options.FileFormatOption.GetCapableOptions();
            items = new List<FileTypeObj>()
            {
                new FileTypeObj()
                {
                    FType = "PDF/A-1a",
                },
                new FileTypeObj()
                {
                    FType = "PDF/A-1b",
                },
                new FileTypeObj()
                {
                    FType = "PDF",
                },
                new FileTypeObj()
                {
                    FType = "TIFF",
                },
                new FileTypeObj()
                {
                    FType = "JPEG",
                },
                new FileTypeObj()
                {
                    FType = "DOCX",
                },
                new FileTypeObj()
                {
                    FType = "XLSX",
                },
                new FileTypeObj()
                {
                    FType = "PPTX",
                },
            };

            // If the scan mode selected is black & white, the "JPEG" button is removed.
            if (IsBlackWhite)
            {
                Remove("JPEG");
            }
            // If the corresponding option is available on the MFP, the "JPEG" button
            // is shown.
            else if (options.ContainsKey("jpeg"))
            {
                Add("JPEG");
            }
            else
            {
                Remove("JPEG");
            }
            if (options.ContainsKey("pdfa_1a"))
            {
                Add("PDF/A-1a");
            }
            else
            {
                Remove("PDF/A-1a");
            }
            // If the corresponding option is available on the MFP, the "DOCX" button
            // is shown.
            if (options.ContainsKey("docx"))
            {
                Add("DOCX");
            }
            else
            {
                Remove("DOCX");
            }

            // If the corresponding option is available on the MFP, the "XLSX" button
            // is shown.
            if (options.ContainsKey("xlsx"))
            {
                Add("XLSX");
            }
            else
            {
                Remove("XLSX");
            }

            // If the corresponding option is available on the MFP, the "PPTX" button
            // is shown.
            if (options.ContainsKey("pptx"))
            {
                Add("PPTX");
            }
            else
            {
                Remove("PPTX");
            }
            lvTypeList.ItemsSource = items;
            #endregion

            // Marks the previously selected file type as checked.
            switch (FileFormatUITemp)
            {
                case "pdfa_1a":
                    Add("PDF/A-1a",true);
                    break;
                case "pdfa":
                    Add("PDF/A-1b",true);
                    break;
                case "pdf":
                    Add("PDF", true);
                    break;
                case "jpeg":
                    Add("JPEG", true);
                    break;
                case "tiff":
                    Add("TIFF", true);
                    break;
                case "docx":
                    Add("DOCX", true);
                    break;
                case "xlsx":
                    Add("XLSX", true);
                    break;
                case "pptx":
                    Add("PPTX", true);
                    break;
                default:
                    Add("PDF", true);
                    break;
            }
        }

        private void Add(string data, bool ischecked = false)
        {
            FileTypeObj tempobj = items.Where(item => item.FType == data).FirstOrDefault();

            if (tempobj == null && !ischecked)
            {
                items.Add(new FileTypeObj()
                {
                    FType = data,
                });
            }
            else if (tempobj != null)
            {
                tempobj.IsChecked = ischecked;
            }
        }
        private void Remove(string data)
        {
            FileTypeObj tempobj = items.Where(item => item.FType == data).FirstOrDefault();
            items.Remove(tempobj);
        }
        /// <summary>
        /// Represents the MouseDown handler of the PDFA-1A button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFA1APanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "pdfa_1a";
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PDFA-1B button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFA1BPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "pdfa";
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PDF button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PDFPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "pdf";
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the TIFF button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void TIFFPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "tiff";
            instance.UseOCR = false;
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the JPEG button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void JPEGPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "jpeg";
            instance.UseOCR = false;
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the DOCX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void DOCXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "docx";
           
            if (selectionClosed != null)
                selectionClosed(sender, e);

            CloseWin();
        }

        /// <summary>
        /// Represents the MouseDown handler of the XLSX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void XLSXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "xlsx";
            animation_Completed(null, null);
        }

        /// <summary>
        /// Represents the MouseDown handler of the PPTX button on the Filet Types dialog.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The events arguments.</param>
        private void PPTXPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FileFormatUITemp = "pptx";
            animation_Completed(null, null);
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
        }

        /// <summary>
        /// Represents the event when the animation window is completed.
        /// </summary>
        /// <param name="sender">the reference to the raise event.</param>
        /// <param name="e">the event consists of the routed event.</param>
        public void animation_Completed(object sender, EventArgs e)
        {
            CloseWin();
            if (selectionClosed != null)
                selectionClosed(sender, e);
        }

        /// <summary>
        /// Called when we are click on close / side button
        /// and closing of <see cref="FileTypeCtrl"/> window.
        /// </summary>
        private void CloseWin()
        {
            FileFor.GdChild.Visibility = Visibility.Hidden;
            FileFor.GdChild.Children.Clear();
            FileFor.PolyShape.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Called when the file types dialog is unloaded.
        /// </summary>
        /// <param name="sender">The reference the raise event.</param>
        /// <param name="e">The event consists of the routed event.</param>
        private void FileTypesDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            FileFor.GdChild.Visibility = Visibility.Hidden;
            FileFor.GdChild.Children.Clear();
            FileFor.PolyShape.Visibility = Visibility.Hidden;
        }

        private void lvTypeList_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            if (lvTypeList.SelectedItem != null)
            {
                FileTypeObj Obj = lvTypeList.SelectedItem as FileTypeObj;
                Obj.IsChecked = true;
                switch (Obj.FType)
                {
                    case "PDF/A-1a":
                        FileFormatUITemp = "pdfa_1a";
                        break;
                    case "PDF/A-1b":
                        FileFormatUITemp = "pdfa";
                        break;
                    case "PDF":
                        FileFormatUITemp = "pdf";
                        break;
                    case "JPEG":
                        FileFormatUITemp = "jpeg";
                        instance.UseOCR = false;
                        break;
                    case "TIFF":
                        // The OCR property is set to false.
                        FileFormatUITemp = "tiff";
                        instance.UseOCR = false;
                        break;
                    case "DOCX":
                        FileFormatUITemp = "docx";
                        break;
                    case "XLSX":
                        FileFormatUITemp = "xlsx";
                        break;
                    case "PPTX":
                        FileFormatUITemp = "pptx";
                        break;
                    default:
                        FileFormatUITemp = "pdf";
                        break;
                }
                animation_Completed(null, null);
            }
        }

        private void lvTypeList_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public static string FileFormatUITemp = string.Empty;
       
    }
}
