using System;
using System.IO;

namespace OutlookSyncback.Core.Helper
{
    internal static class Utils
    {
        /// <summary>
        /// Deletes a folder, read-only files included, with its subfolders when recursive is set.
        /// onDeleted, when not null, is told each path removed.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive, Action<string> onDeleted)
        {
            if (recursive)
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                    if (onDeleted != null)
                        onDeleted(file);
                }
                foreach (string directory in Directory.GetDirectories(path))
                {
                    DeleteDirectory(directory, true, onDeleted);
                }
            }
            Directory.Delete(path, false);
            if (onDeleted != null)
                onDeleted(path);
        }
    }
}
