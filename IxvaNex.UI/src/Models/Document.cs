/*
 * Immutable file or folder entry for a list, except for IsSelected, which bindings can toggle.
 */
namespace IxvaNex.UI.Models
{
    public class Document
    {
        #region Poperties
        public bool IsSelected { get; set; }
        public string Name { get; private set; }
        public long Size { get; private set; }
        public string HumanSize { get; private set; }
        public string Path { get; private set; }
        public bool IsDirectory { get; private set; }
        #endregion

        /// <summary>
        /// Size is passed last, after the path and the directory flag, and is not checked against
        /// the preformatted HumanSize text.
        /// </summary>
        public Document(bool isSelected, string name, string humanSize, string path, bool isDirectory, long size)
        {
            this.IsSelected = isSelected;
            this.Name = name;
            this.HumanSize = humanSize;
            this.Path = path;
            this.IsDirectory = isDirectory;
            this.Size = size;
        }
    }
}
