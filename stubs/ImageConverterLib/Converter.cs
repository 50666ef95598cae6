// Stands in for ImageConverterLib.Converter (document to PNG pages for the remote scan preview).
// It renders TIFF pages with System.Drawing; PDF, XPS and Office files get no preview.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;

namespace ImageConverterLib
{
    public class Converter
    {
        public static void LoadPDFiumLib()
        {
        }

        public Task<Tuple<bool, string>> Convert2PNG(string sourcePath, string outputDir, bool overwrite, string password)
        {
            return Task.Run(() =>
            {
                string extension = Path.GetExtension(sourcePath).ToLower();
                if (extension != ".tif" && extension != ".tiff")
                {
                    return Tuple.Create(false, outputDir);
                }
                outputDir = OutputDirectory(sourcePath);
                Directory.CreateDirectory(outputDir);
                using (Image image = Image.FromFile(sourcePath))
                {
                    int pages = image.GetFrameCount(FrameDimension.Page);
                    for (int page = 0; page < pages; page++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, page);
                        image.Save(PagePath(outputDir, page + 1), ImageFormat.Png);
                    }
                }
                return Tuple.Create(true, outputDir);
            });
        }

        public static Task<string> SourcePath2ImagePath(string sourcePath)
        {
            return Task.FromResult(PagePath(OutputDirectory(sourcePath), 1));
        }

        private static string OutputDirectory(string sourcePath)
        {
            return Path.Combine(Path.GetTempPath(), "NSTPreview", Path.GetFileNameWithoutExtension(sourcePath));
        }

        private static string PagePath(string outputDir, int page)
        {
            return Path.Combine(outputDir, "page" + page.ToString("D4") + ".png");
        }
    }
}
