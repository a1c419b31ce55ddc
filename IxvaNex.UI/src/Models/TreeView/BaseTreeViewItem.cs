/*
 * Leaf node of a checkable tree: a file by default, unchecked at start, with an optional parent
 * folder. Setting IsChecked runs UpdateIsChecked, which stores the value, raises the change and
 * asks the parent to recompute its tri-state from its children. GetItems and GetSelectedItems
 * return this node alone when its kind matches the filter.
 */
using IxvaNex.UI.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvaNex.UI.Models.TreeView
{
	public class BaseTreeViewItem : BaseViewModel, ITreeViewItem
	{
		protected bool? _isChecked;

		public BaseTreeViewItem()
		{
			IsFile = true;
			_isChecked = false;
		}

		public string Name { get; set; }

		public string FullName { get; set; }

		public bool IsFile { get; protected set; }

		public bool? IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				UpdateIsChecked(value);
			}
		}

		/// <summary>
		/// Represents parent for current item.
		/// NOTE: Can be null.
		/// </summary>
		public ITreeViewFolder Parent { get; protected internal set; }

		#region Methods

		public virtual IEnumerable<ITreeViewItem> GetItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
		{
			if (type == TreeViewItemTypes.Files && IsFile)
				return new BaseTreeViewItem[] { this };

			if (type == TreeViewItemTypes.Folders && !IsFile)
				return new BaseTreeViewItem[] { this };

			return Enumerable.Empty<ITreeViewItem>();
		}

		public virtual IEnumerable<ITreeViewItem> GetSelectedItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
		{
			if (IsChecked == true)
			{
				if (type == TreeViewItemTypes.Files && IsFile)
					return new BaseTreeViewItem[] { this };

				if (type == TreeViewItemTypes.Folders && !IsFile)
					return new BaseTreeViewItem[] { this };
			}

			return Enumerable.Empty<ITreeViewItem>();
		}

		#endregion

		protected internal virtual void UpdateIsChecked(bool? isChecked)
		{
			_isChecked = isChecked;

			OnPropertyChanged("IsChecked");

			(Parent as BaseTreeViewItem)?.UpdateIsCheckedParent(isChecked);
		}

		/// <summary>
		/// Used when a folder pushes a state down; it does not call the parent, so a folder
		/// sweeping its subtree does not trigger a recompute per child.
		/// </summary>
		protected internal virtual void UpdateIsCheckedChildrens(bool? isChecked)
		{
			_isChecked = isChecked;

			OnPropertyChanged("IsChecked");
		}

		/// <summary>
		/// A leaf has no children to aggregate, so it only forwards the request upward; folders
		/// override this to derive their own state first.
		/// </summary>
		protected internal virtual void UpdateIsCheckedParent(bool? isChecked)
		{
			(Parent as BaseTreeViewItem)?.UpdateIsCheckedParent(isChecked);
		}
	}
}
