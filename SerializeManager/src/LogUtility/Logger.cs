using System;
using System.IO;
using System.Linq;

namespace LogUtility
{
    public static class Logger
    {
        static string sLogFileName;
        private static readonly object lockObj = new object();

        public static bool EnableLog;
        public static String Path;
        public static string AssemblyName;
        /// <summary>Log files older than this many days are deleted when a new one is made (0 keeps all).</summary>
        public static int expiryDays;
        /// <summary>A new log file is started once the current one passes this many MB (0: no limit).</summary>
        public static int fileSize;

        public static void WriteLog(string message, string whichModule)
        {
            if (!EnableLog) return;

            try
            {
                lock (lockObj)
                {
                    string path = sLogFileName;

                    if (string.IsNullOrEmpty(path) || (fileSize > 0 && File.Exists(path) && new FileInfo(path).Length >= fileSize * 1024L * 1024L))
                    {
                        path = CreateLogFile();
                    }

                    using (StreamWriter w = File.AppendText(path))
                    {
                        w.WriteLine(string.Format("{0}, {1} - {2}", DateTime.Now.ToLongTimeString(), message, whichModule));
                    }
                }
            }
            catch (Exception)
            {
                // The log file cannot be written; logging this failure would recurse without end.
            }
        }

        static string CreateLogFile()
        {
            try
            {
                Directory.CreateDirectory(Path);
                DeleteExpiredLogs();
                sLogFileName = System.IO.Path.Combine(Path, AssemblyName + "_" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".txt");

                using (FileStream fileStream = File.Open(sLogFileName, FileMode.OpenOrCreate))
                {
                    return fileStream.Name;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message, "CreateLogFile");
            }

            return string.Empty;
        }

        static void DeleteExpiredLogs()
        {
            if (expiryDays <= 0) return;
            foreach (FileInfo old in new DirectoryInfo(Path).GetFiles(AssemblyName + "_*.txt").Where(f => f.LastWriteTime < DateTime.Now.AddDays(-expiryDays)))
            {
                old.Delete();
            }
        }
    }
}
