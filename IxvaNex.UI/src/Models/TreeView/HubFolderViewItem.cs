/*
 * Folder variant whose children collection can be replaced wholesale and whose selection query
 * flattens checked files and child folder selections.
 */
using IxvaNex.UI.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvaNex.UI.Models.TreeView
{
	public class HubFolderViewItem : BaseFolderViewItem
	{
		public ICollection<ITreeViewItem> SetChildrens(ICollection<ITreeViewItem> childrens)
		{
			// Parent is set here because the replacement collection is not wired to
			// CollectionChanged.
			foreach (BaseTreeViewItem item in childrens)
			{
				item.Parent = this;
			}

			return Childrens = childrens;
		}

		public override IEnumerable<ITreeViewItem> GetSelectedItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
		{
			var results = new List<ITreeViewItem>();
			results.AddRange(Childrens.Where(x => x.IsFile && x.IsChecked == true));
			// Filters are fixed: checked direct files plus each child folder's full recursive
			// selection with default arguments.
			results.AddRange(Childrens.OfType<BaseFolderViewItem>().SelectMany(x => x.GetSelectedItems()));

			return results;
		}
	}
}
