/*
 * Nodes of a checkable tree of file and folder items, each with a name, a full name, a parent and
 * a nullable check state. TreeViewItemTypes filters queries by kind.
 */
using System.Collections.Generic;
using System.IO;

namespace IxvaNex.UI.Interfaces
{
    public interface ITreeViewItem
    {
        string Name
        {
            get;
        }

        string FullName
        {
            get;
        }

        bool IsFile
        {
            get;
        }

        bool? IsChecked
        {
            get;
            set;
        }

        ITreeViewFolder Parent
        {
            get;
        }

        /// <summary>
        /// Both queries default to every kind of item and, through SearchOption.AllDirectories, to
        /// all nested levels rather than direct children only.
        /// </summary>
        IEnumerable<ITreeViewItem> GetItems(TreeViewItemTypes type = TreeViewItemTypes.All, SearchOption searchOption = SearchOption.AllDirectories);

        IEnumerable<ITreeViewItem> GetSelectedItems(TreeViewItemTypes type = TreeViewItemTypes.All, SearchOption searchOption = SearchOption.AllDirectories);
    }

    public enum TreeViewItemTypes
    {
        All,
        Files,
        Folders
    }
}
