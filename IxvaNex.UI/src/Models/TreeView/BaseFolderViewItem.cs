/*
 * Folder node of the checkable tree: it keeps children in an observable collection, adopts each
 * added child as its parent, and keeps its own IsChecked as an aggregate of its children. Setting
 * IsChecked stores the value, asks the parent chain to recompute, then pushes the value down the
 * whole subtree. GetItems and GetSelectedItems gather matching direct children and, for
 * AllDirectories, recurse into child folders.
 */
using IxvaNex.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace IxvaNex.UI.Models.TreeView
{
	public class BaseFolderViewItem : BaseTreeViewItem, ITreeViewFolder
	{
		bool _isExpanded;

		public BaseFolderViewItem()
		{
			// The handler is wired to this concrete collection, so children added to it later get
			// Parent set and feed into the folder's check state.
			var childrens = new ObservableCollection<ITreeViewItem>();
			childrens.CollectionChanged += CollectionChanged;

			IsFile = false;
			Childrens = childrens;
		}

		/// <summary>
		/// Represents children of current folder.
		/// NOTE: Implemented as ObservableCollection.
		/// </summary>
		public ICollection<ITreeViewItem> Childrens { get; protected set; }

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				// Returning early avoids a change notification and an UpdateIsExpanded call when
				// the value does not change.
				if (value.Equals(_isExpanded))
					return;

				_isExpanded = value;
				OnPropertyChanged("IsExpanded");

				UpdateIsExpanded(value);
			}
		}

		public bool IsOnceSelection { get; set; }

		// INFO: This event are not raised if internal implementation for Childrens property changed!
		protected internal virtual void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				// OfType skips null entries and items that are not BaseTreeViewItem, so those
				// never get a parent.
				var childs = e.NewItems.OfType<BaseTreeViewItem>().Where(x => x != null);
				foreach (var child in childs)
				{
					child.Parent = this;

					// Each added child triggers a recompute: adding a checked child to a folder
					// holding one unchecked child makes the folder null.
					UpdateIsCheckedParent(child.IsChecked);
				}
			}
		}

		/// <summary>
		/// Hook called after IsExpanded changes; the base does nothing.
		/// </summary>
		protected internal virtual void UpdateIsExpanded(bool isExpanded)
		{
		}

		protected internal override void UpdateIsChecked(bool? isChecked)
		{
			base.UpdateIsChecked(isChecked);

			// A null value is never pushed down; with IsOnceSelection a true value checks only
			// this folder, while false still clears the whole subtree.
			if (isChecked.HasValue && (!IsOnceSelection || isChecked != true))
			{
				UpdateIsCheckedChildrens(isChecked);
			}
		}

		protected internal override void UpdateIsCheckedChildrens(bool? isChecked)
		{
			base.UpdateIsCheckedChildrens(isChecked);

			// Children set their value without notifying parents, so ancestors are not recomputed
			// once per descendant.
			foreach (var item in Childrens.OfType<BaseTreeViewItem>())
			{
				item.UpdateIsCheckedChildrens(isChecked);
			}
		}

		protected internal override void UpdateIsCheckedParent(bool? isChecked)
		{
			// Any null child makes the folder null; otherwise no false child gives true, all false
			// gives false, and a mix gives null. With no children All holds, so an empty folder
			// becomes true.
			if (Childrens.Any(x => !x.IsChecked.HasValue))
			{
				_isChecked = null;
				OnPropertyChanged("IsChecked");
			}
			else if (Childrens.All(x => x.IsChecked != false))
			{
				_isChecked = true;
				OnPropertyChanged("IsChecked");
			}
			else if (Childrens.All(x => x.IsChecked == false))
			{
				_isChecked = false;
				OnPropertyChanged("IsChecked");
			}
			else if (Childrens.Any(x => x.IsChecked == false))
			{
				_isChecked = null;
				OnPropertyChanged("IsChecked");
			}

			// After recomputing itself the folder passes the request on, so every ancestor up to
			// the root is refreshed.
			base.UpdateIsCheckedParent(isChecked);
		}

		#region Methods

		/// <summary>
		/// Direct children come first, then each child folder's matches with the same arguments;
		/// TopDirectoryOnly returns only direct children.
		/// </summary>
		public override IEnumerable<ITreeViewItem> GetItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
		{
			var results = new List<ITreeViewItem>();

			if (type == TreeViewItemTypes.Files)
			{
				results.AddRange(Childrens.Where(x => x.IsFile));
			}
			else if (type == TreeViewItemTypes.Folders)
			{
				results.AddRange(Childrens.Where(x => !x.IsFile));
			}
			else
			{
				results.AddRange(Childrens);
			}

			if (searchOption == System.IO.SearchOption.AllDirectories)
			{
				foreach (ITreeViewFolder item in Childrens.OfType<ITreeViewFolder>())
				{
					results.AddRange(item.GetItems(type, searchOption));
				}
			}

			return results;
		}

		/// <summary>
		/// Only children whose IsChecked is exactly true count, so a partly checked (null) folder
		/// is left out while its checked descendants are still collected.
		/// </summary>
		public override IEnumerable<ITreeViewItem> GetSelectedItems(TreeViewItemTypes type = TreeViewItemTypes.All, System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
		{
			var results = new List<ITreeViewItem>();

			if (type == TreeViewItemTypes.Files)
			{
				results.AddRange(Childrens.Where(x => x != null && x.IsFile && x.IsChecked == true));
			}
			else if (type == TreeViewItemTypes.Folders)
			{
				results.AddRange(Childrens.Where(x => x != null && !x.IsFile && x.IsChecked == true));
			}
			else
			{
				results.AddRange(Childrens.Where(x => x != null && x.IsChecked == true));
			}

			if (searchOption == System.IO.SearchOption.AllDirectories)
			{
				foreach (ITreeViewFolder item in Childrens.Where(x => x != null).OfType<ITreeViewFolder>())
				{
					results.AddRange(item.GetSelectedItems(type, searchOption));
				}
			}

			return results;
		}

		#endregion
	}
}
