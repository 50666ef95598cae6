using System;
using System.IO;

namespace NSTProfileUpgrader
{
    public static class Logger
    {
        static string sLogFileName;
        private static readonly object lockObj = new object();

        public static bool EnableLog;
        public static String Path;
        public static string AssemblyName;

        public static void WriteLog(string message, string whichModule)
        {
            if (!EnableLog) return;

            try
            {
                string path = sLogFileName;

                if (string.IsNullOrEmpty(path))
                {
                    path = CreateLogFile();
                }

                lock (lockObj)
                {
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
                sLogFileName = Path + "\\" + AssemblyName + "_" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".txt";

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
    }
}
