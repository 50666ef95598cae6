/*
 * Shows one scan file's name, cut with "..." to fit 120 device-independent units, with the full
 * name as a tooltip and the path in Tag.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// One received scan file in the remote scan file list; Tag holds the file path.
    /// </summary>
    public class UCScanFile : UserControl
    {
        public UCScanFile(string path)
        {
            Tag = path;
            ToolTip = Path.GetFileName(path);
            Content = new TextBlock { Text = TrimGivenFileName(Path.GetFileName(path), 120) };
        }

        public string TrimGivenFileName(string fileName, int maxWidth)
        {
            string text = fileName;
            // Drops one character per pass, measuring with "..." appended once the name has been
            // shortened; a name that already fits is returned unchanged, and the loop stops at one
            // character even if that is still too wide.
            while (text.Length > 1 && MeasureWidth(text == fileName ? text : text + "...") > maxWidth)
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text == fileName ? text : text + "...";
        }

        private double MeasureWidth(string text)
        {
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
            return formatted.Width;
        }
    }
}
