using System;
using System.Configuration;
using System.IO;

namespace Common
{
    /// <summary>
    /// Settings, folder and file helpers shared by the request's building and the client's start.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns the appSettings value of key, or null when the setting is absent.
        /// </summary>
        public static String ReadSetting(String key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Clears the read-only attribute of folder and of every file and folder below it.
        /// </summary>
        public static void RemoveReadOnlyAttribute(String folder)
        {
            DirectoryInfo directory = new DirectoryInfo(folder);
            if (!directory.Exists)
            {
                return;
            }

            directory.Attributes &= ~FileAttributes.ReadOnly;
            foreach (FileSystemInfo entry in directory.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
            {
                entry.Attributes &= ~FileAttributes.ReadOnly;
            }
        }

        /// <summary>
        /// Deletes, with all they hold, the subfolders of folder whose names match pattern. A folder
        /// that does not exist yet is nothing to clean.
        /// </summary>
        public static void DeleteDirectory(String folder, String pattern)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (String subfolder in Directory.GetDirectories(folder, pattern))
            {
                Directory.Delete(subfolder, true);
            }
        }

        public static String ReadFile2String(String path)
        {
            return File.ReadAllText(path);
        }

        public static byte[] ReadFile(String path)
        {
            return File.ReadAllBytes(path);
        }

        public static String Base64Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }
    }
}
