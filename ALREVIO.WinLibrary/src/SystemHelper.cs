using System.IO;

namespace ALREVIO.WinLibrary
{
    public static class SystemHelper
    {
        /// <summary>
        /// The drive's label with its name, for example "System (C:\)".
        /// </summary>
        public static string GetDriveFullName(DriveInfo drive)
        {
            return string.Format("{0} ({1})", drive.VolumeLabel, drive.Name);
        }
    }
}
