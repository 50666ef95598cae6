using System;
using System.Windows.Media;

namespace NetworkScannerToolNew.Model
{
    public class ImageDetails
    {
        public ImageSource ThumbnailImage { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string PageNumber { get; set; }
        public DateTime CreatedDate { get; set; }
        public int PageCount { get; set; }
        public double ImageHeight { get; set; }
        public double ImageWidth { get; set; }
    }
}
