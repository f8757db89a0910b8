using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace OutlookSyncback.Core
{
    /// <summary>
    /// Finds the USB drives the program can keep its data on.
    /// </summary>
    internal static class StartUpManager
    {
        /// <summary>
        /// The ready removable drives, each named without its trailing separator ("E:").
        /// </summary>
        public static string[] GetLogicalUsbDisks()
        {
            var drives = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    drives.Add(drive.Name.TrimEnd(Path.DirectorySeparatorChar));
                }
            }
            return drives.ToArray();
        }

        /// <summary>
        /// True when the data beside the program can be used without asking: in the portable
        /// edition, or when the program runs from one of the drives.
        /// </summary>
        public static bool CanLoadData(string[] drives)
        {
            if (Properties.Settings.Default.Portable)
            {
                return true;
            }
            foreach (string drive in drives)
            {
                if (!string.IsNullOrEmpty(drive) && Application.StartupPath.StartsWith(drive, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetCurrentPath()
        {
            return Path.Combine(Application.StartupPath, "BackupData");
        }

        public static bool HasBackUpData(string driveId)
        {
            return Directory.Exists(driveId + "\\BackupData");
        }

        /// <summary>
        /// The drive's volume label; empty when it can't be read.
        /// </summary>
        public static string GetDriveModel(string driveId)
        {
            try
            {
                return new DriveInfo(driveId).VolumeLabel;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
