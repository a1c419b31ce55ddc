/*
 * Mutable description of one drive, keeping each byte count next to its display string, plus a
 * flag that marks the system drive.
 */
namespace IxvaNex.UI.Models
{
    public class Drive
    {
        #region Poperties
        public string DriveLetter { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public long TotalSizeBytes { get; set; }
        public string TotalSize { get; set; }
        public long FreeSpaceBytes { get; set; }
        public string FreeSpace { get; set; }
        public bool IsSystemDrive { get; set; }
        /// <summary>
        /// Derived inverse, so bindings can enable or show items only for non-system drives without
        /// a converter.
        /// </summary>
        public bool IsNotSystemDrive
        {
            get
            {
                return !IsSystemDrive;
            }
        }
        #endregion

        /// <summary>
        /// The arguments mix display strings and byte counts in an order that differs from the
        /// properties; isSystemDrive defaults to false.
        /// </summary>
        public Drive(bool isSelected, string driveLetter, string name, string totalSize, long totalSizeBytes, string freeSpace, long freeSpaceBytes, bool isSystemDrive = false)
        {
            this.IsSelected = isSelected;
            this.Name = name;
            this.TotalSize = totalSize;
            this.FreeSpace = freeSpace;
            this.IsSystemDrive = isSystemDrive;
            this.DriveLetter = driveLetter;
            this.TotalSizeBytes = totalSizeBytes;
            this.FreeSpaceBytes = freeSpaceBytes;
        }
    }
}
