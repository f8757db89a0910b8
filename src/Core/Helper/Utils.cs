using System;
using System.IO;

namespace OutlookSyncback.Core.Helper
{
    internal static class Utils
    {
        /// <summary>
        /// Deletes a folder, with its content when recursive is set. onDeleted, when not null, is
        /// told the path removed.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive, Action<string> onDeleted)
        {
            Directory.Delete(path, recursive);
            if (onDeleted != null)
                onDeleted(path);
        }
    }
}
