using System.Collections.Generic;
using System.IO;

namespace Fernwartung_Client.filetransfer
{
    public class DriveInformation
    {
        /// <summary>
        /// The machine's ready drives, with their shell icons where nativeIcons is set.
        /// </summary>
        public static List<Drive> getInfo(bool nativeIcons)
        {
            var drives = new List<Drive>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    drives.Add(new Drive(drive.Name, drive.VolumeLabel, drive.DriveType.ToString(), drive.DriveFormat, drive.TotalSize, drive.TotalFreeSpace, drive.AvailableFreeSpace,
                        nativeIcons ? PathInformation.getDirectoryIcon(drive.Name, true) : null));
                }
            }
            return drives;
        }
    }
}
