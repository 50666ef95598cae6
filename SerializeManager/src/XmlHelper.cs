using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using LogUtility;

namespace SerializeManager
{
    /// <summary>
    /// Reads and writes the model's XML files. A missing or unreadable file reads as null.
    /// The *WithIPSyncObj pair holds a named lock for each file, since several processes
    /// (main program, FTP server, wizard) share the same files.
    /// </summary>
    public static class XmlHelper
    {
        public static object DeserializeFromFile(string path, Type type)
        {
            try
            {
                if (!File.Exists(path)) return null;
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return new XmlSerializer(type).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "DeserializeFromFile()");
                return null;
            }
        }

        public static void SerializeToFile(object obj, string path)
        {
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(folder);
                string temp = path + ".tmp";
                using (FileStream stream = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    new XmlSerializer(obj.GetType()).Serialize(stream, obj);
                }
                if (File.Exists(path)) File.Delete(path);
                File.Move(temp, path);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "SerializeToFile()");
            }
        }

        public static object DeserializeFromFileWithIPSyncObj(string path, Type type)
        {
            using (Mutex mutex = FileLock(path))
            {
                try
                {
                    return DeserializeFromFile(path, type);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        public static void SerializeToFileWithIPSyncObj(object obj, string path)
        {
            using (Mutex mutex = FileLock(path))
            {
                try
                {
                    SerializeToFile(obj, path);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Takes the lock shared by every process for this file (named after a hash of its full path).
        /// </summary>
        static Mutex FileLock(string path)
        {
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(path).ToLowerInvariant()));
            }
            Mutex mutex = new Mutex(false, "NSTXml_" + BitConverter.ToString(hash).Replace("-", ""));
            try
            {
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The process that held it ended; the lock is ours now.
            }
            return mutex;
        }
    }
}
