/*
 * Tree folder item that adds a child collection to ITreeViewItem, along with settable IsExpanded
 * and IsOnceSelection flags.
 */
using System.Collections.Generic;

namespace IxvaNex.UI.Interfaces
{
    public interface ITreeViewFolder : ITreeViewItem
    {
        ICollection<ITreeViewItem> Childrens { get;}

        bool IsExpanded
        {
            get;
            set;
        }

        bool IsOnceSelection
        {
            get;
            set;
        }
    }
}
