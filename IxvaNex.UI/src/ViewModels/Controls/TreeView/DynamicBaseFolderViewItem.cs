/*
 * Tree folder that starts with one null placeholder child and clears it on first expand. Selection
 * gathering walks the checked state down the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvaNex.UI.Interfaces;

namespace IxvaNex.UI.ViewModels.Controls.TreeView
{
    public class DynamicBaseFolderViewItem : Models.TreeView.BaseFolderViewItem
    {
        public DynamicBaseFolderViewItem(String fullName)
        {
            FullName = fullName;

            // Falling back to FullName keeps a label for paths whose Name comes out empty.
            if (string.IsNullOrEmpty(Name))
            {
                Name = FullName;
            }

            Childrens.Add(null);
        }

        protected internal override void UpdateIsExpanded(bool isExpanded)
        {
            try
            {
                if (isExpanded)
                {
                    // All null means only placeholders are present. All on an empty list is also
                    // true, so an already emptied folder is cleared again without effect.
                    if (Childrens.All(x => x == null))
                    {
                        Childrens.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public override IEnumerable<ITreeViewItem> GetSelectedItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
        {
            List<ITreeViewItem> selectList = new List<ITreeViewItem>();

            // In the mixed state, each non-null folder child is asked in turn. A fully checked
            // node returns itself alone, without its children, and an unchecked node gives an
            // empty list. The type filter is only passed on to children and is never tested
            // against this node.
            if (IsChecked == null)
            {
                foreach (var folder in Childrens.Where(x=>x!=null).OfType<ITreeViewFolder>())
                {
                    selectList.AddRange(folder.GetSelectedItems(type, searchOption));
                }
            }
            if (IsChecked == true)
            {
                selectList.Add(this);
                return selectList;
            }
            return selectList;
        }
    }
}
