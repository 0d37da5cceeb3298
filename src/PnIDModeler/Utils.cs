using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace PnIDModeler
{
    /// <summary>
    /// File helpers for the local sync folder and the files shipped beside the add-in.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Creates the folder if it is missing and stamps a new folder with the given time.
        /// </summary>
        public static void CreateLocalFolder(string path, DateTime creationTime)
        {
            if (string.IsNullOrEmpty(path) || Directory.Exists(path))
                return;
            Directory.CreateDirectory(path);
            Directory.SetCreationTime(path, creationTime);
        }

        /// <summary>
        /// Copies source over destination, even when the destination is read-only.
        /// </summary>
        public static void OverwriteFileForced(string source, string destination)
        {
            if (File.Exists(destination))
                SetFileReadOnly(destination, false);
            File.Copy(source, destination, true);
        }

        /// <summary>
        /// Sets the last write time, even on a read-only file, whose flag is put back afterwards.
        /// </summary>
        public static void SetLastWriteTimeForced(string fileName, DateTime time)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            File.SetAttributes(fileName, attributes & ~FileAttributes.ReadOnly);
            File.SetLastWriteTime(fileName, time);
            File.SetAttributes(fileName, attributes);
        }

        public static void SetFileReadOnly(string fileName, bool bReadOnly)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            File.SetAttributes(fileName, bReadOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly);
        }

        /// <summary>
        /// Path of a file that ships beside the add-in assembly.
        /// </summary>
        public static string GetPluginPath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
        }

        /// <summary>
        /// URL-safe Base64 of the UTF-8 text: '+' and '/' become '-' and '_', and the padding is
        /// dropped.
        /// </summary>
        [Obsolete("Encodes for URLs only; use Convert.ToBase64String for plain Base64.")]
        public static string ToSafeBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
