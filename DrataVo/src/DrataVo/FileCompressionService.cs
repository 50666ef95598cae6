/*
 * Zips a folder into one archive and unpacks an archive into a folder, both with Shift_JIS entry
 * names so Japanese file names keep their characters. Each method first removes any file or folder
 * at the output path, then does its work and returns true. Any exception is logged and returned as
 * false, so callers must check the result.
 */
using System;
using System.IO;
using System.Text;
using Ionic;
using Ionic.Zip;
using Ionic.Zlib;

namespace DrataVo
{
    public class FileCompressionService
    {
        /// <summary>
        /// 解凍処理
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public bool UnCompression(string input, string output)
        {
            try
            {
                // 仕分け先にディレクトリが存在する場合はいったん削除し、作り直す
                if (File.Exists(output))
                {
                    File.Delete(output);
                }
                // Both a file and a folder at the output path are removed, so extraction always
                // writes into a fresh tree and anything already there is lost.
                if (Directory.Exists(output))
                {
                    Directory.Delete(output, true);
                }

                // The encoding passed here must match the one used by Compression, or names with
                // Japanese characters come out garbled.
                using (ZipFile zip = new ZipFile(input, System.Text.Encoding.GetEncoding("shift_jis")))
                {
                    zip.ExtractAll(output);
                    zip.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UnCompression()");
                return false;
            }
        }

        /// <summary>
        /// 圧縮処理
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        public bool Compression(string input, string output)
        {
            try
            {
                // 仕分け先に圧縮ファイルが存在する場合はいったん削除し、作り直す
                if (File.Exists(output))
                {
                    File.Delete(output);
                }
                if (Directory.Exists(output))
                {
                    Directory.Delete(output, true);
                }

                using (ZipFile zip = new ZipFile(System.Text.Encoding.GetEncoding("shift_jis")))
                {
                    // Speed is favoured over size. Zip64 is never used, so saving fails past the
                    // classic ZIP limits of 4 GB or 65535 entries. Files that cannot be read are
                    // skipped instead of ending the save, and -1 turns off parallel deflate.
                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                    zip.UseZip64WhenSaving = Zip64Option.Never;
                    zip.ZipErrorAction = ZipErrorAction.Skip;
                    zip.ParallelDeflateThreshold = -1;
                    // AddDirectory puts the folder's contents at the archive root, so extracting
                    // recreates them directly under the output folder.
                    zip.AddDirectory(input);
                    zip.Save(output);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Compression()");
                return false;
            }
        }
    }
}
