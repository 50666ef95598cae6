// Stands in for the remote-scan library's scan settings (RemoteScan.ScanSettings.RemoteScanSession and its options).
using System.Collections.Generic;
using System.Xml.Serialization;
using SerializeManager;

namespace RemoteScan.ScanSettings
{
    /// <summary>
    /// The scan settings of the remote scan, shared by the setting dialogs (one instance per process).
    /// The first instance is read from RemoteScanSettings.xml, which MainWindow.SaveScanSettingsToXmlFile writes.
    /// </summary>
    public class RemoteScanSession
    {
        private static readonly object _lock = new object();
        private static RemoteScanSession _instance;

        public static RemoteScanSession GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = XmlHelper.DeserializeFromFile(FileHelper.GetNstAppDataPath("2.0.10", "RemoteScanSettings.xml"), typeof(RemoteScanSession)) as RemoteScanSession ?? new RemoteScanSession();
                }
                return _instance;
            }
        }

        public RemoteScanSession()
        {
            Options = new RemoteScanOptions();
            OriginalSize = OriginalSizeDisplay = Options.OriginalSizeOption.GetDefaultKey();
            SendSize = Options.SendSizeOption.GetDefaultKey();
            Rotation = Options.RotationOption.GetDefaultKey();
            Resolution = Options.ResolutionOption.GetDefaultKey();
            FileFormatUI = Options.FileFormatOption.GetDefaultKey();
            ExposureMode = Options.ExposureModeOption.GetDefaultKey();
            ColorMode = "auto";
            DuplexMode = "simplex";
            DuplexDir = "book";
            HighCompressionPdfTypeUI = "none";
            SpecialMode = "none";
            ExposureLevel = 3;
            OCRLanguage = "en";
            OCROutputFont = "default";
            FeederDetectSize = PlatenDetectSize = "unknown";
            CustomSizeItemsList = new List<CustomSizeItem>();
        }

        public string OriginalSize { get; set; }
        public string OriginalSizeDisplay { get; set; }
        public string SendSize { get; set; }
        public string Rotation { get; set; }
        public string ColorMode { get; set; }
        public string DuplexMode { get; set; }
        public string DuplexDir { get; set; }
        public string Resolution { get; set; }
        public string FileFormatUI { get; set; }
        public string HighCompressionPdfTypeUI { get; set; }
        public string ExposureMode { get; set; }
        public int ExposureLevel { get; set; }
        public string SpecialMode { get; set; }
        public bool UseOCR { get; set; }
        public string OCRLanguage { get; set; }
        public string OCROutputFont { get; set; }
        public bool CorrectImageRotation { get; set; }
        public bool ExtractFileName { get; set; }
        public List<CustomSizeItem> CustomSizeItemsList { get; set; }

        // What the scanner reports; not saved.
        [XmlIgnore]
        public string FeederDetectSize { get; set; }
        [XmlIgnore]
        public string PlatenDetectSize { get; set; }
        [XmlIgnore]
        public int DetectableMinWidth { get; set; }
        [XmlIgnore]
        public int DetectableMinHeight { get; set; }
        [XmlIgnore]
        public RemoteScanOptions Options { get; set; }
    }

    /// <summary>
    /// The values a setting can take (key -> label) and its default key.
    /// </summary>
    public class ScanOption
    {
        private readonly Dictionary<string, string> _capable;
        private readonly string _defaultKey;

        public ScanOption(string defaultKey, params string[] keysAndLabels)
        {
            _defaultKey = defaultKey;
            _capable = new Dictionary<string, string>();
            for (int i = 0; i < keysAndLabels.Length; i += 2)
            {
                _capable.Add(keysAndLabels[i], keysAndLabels[i + 1]);
            }
        }

        /// <summary>
        /// A copy: callers add and remove entries on it.
        /// </summary>
        public Dictionary<string, string> GetCapableOptions()
        {
            return new Dictionary<string, string>(_capable);
        }

        public string GetDefaultKey()
        {
            return _defaultKey;
        }
    }

    /// <summary>
    /// The options of the scan settings. Exposure labels are the mode codes the dialogs translate.
    /// </summary>
    public class RemoteScanOptions
    {
        private static readonly string[] Sizes =
        {
            "a3", "A3", "a4", "A4", "a4_r", "A4R", "a5", "A5", "a5_r", "A5R", "a6", "A6", "a6_r", "A6R",
            "b4", "B4", "b5", "B5", "b5_r", "B5R", "ledger", "Ledger", "letter", "Letter", "letter_r", "Letter R",
            "legal", "Legal", "invoice", "Invoice", "invoice_r", "Invoice R", "foolscap", "Foolscap",
            "8_1/2x13_1/2", "8 1/2 x 13 1/2", "8_1/2x13_2/5", "8 1/2 x 13 2/5", "8k", "8K", "16k", "16K", "16k_r", "16K R"
        };

        public RemoteScanOptions()
        {
            List<string> original = new List<string> { "auto", "Auto" };
            original.AddRange(Sizes);
            original.AddRange(new[] { "long", "Long", "japanese_postcard_a6", "Japanese Postcard" });
            List<string> send = new List<string> { "auto", "Auto" };
            send.AddRange(Sizes);
            OriginalSizeOption = new ScanOption("auto", original.ToArray());
            SendSizeOption = new ScanOption("auto", send.ToArray());
            RotationOption = new ScanOption("rot_off", "rot_off", "Off", "rot_90", "90 Degrees");
            ResolutionOption = new ScanOption("300", "100", "100 dpi", "150", "150 dpi", "200", "200 dpi", "300", "300 dpi", "400", "400 dpi", "600", "600 dpi");
            FileFormatOption = new ScanOption("pdf", "pdfa_1a", "PDF/A-1a", "pdfa", "PDF/A-1b", "pdf", "PDF", "tiff", "TIFF", "jpeg", "JPEG", "docx", "DOCX", "xlsx", "XLSX", "pptx", "PPTX");
            ExposureModeOption = new ScanOption("auto", "text", "text", "text_print_photo", "text_print_photo", "print_photo", "print_photo", "text_photo", "text_photo", "photo", "photo", "map", "map");
        }

        public ScanOption OriginalSizeOption { get; set; }
        public ScanOption SendSizeOption { get; set; }
        public ScanOption RotationOption { get; set; }
        public ScanOption ResolutionOption { get; set; }
        public ScanOption FileFormatOption { get; set; }
        public ScanOption ExposureModeOption { get; set; }
    }
}
