/*
 * Keeps a folder tree for a selection dialog in step with a freshly built tree and reapplies the
 * user's checked folders. UpdateFolders diffs the current and new roots through UpdateFolder,
 * which adds and removes items by FullName and recurses into folders present in both, changing
 * existing child collections in place rather than replacing them. Update polls every second: it
 * reads the checked paths into SelectedFolders, rebuilds through UpdateFolders, and stops once
 * _isUpdate is cleared by a close request or the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.Controls.TreeView;

namespace IxvaNex.UI.ViewModels.Controls
{
    public abstract class SelectFolderBaseViewModel : BaseViewModel
    {
        private ObservableCollection<ITreeViewItem> _folders;
        /// <summary>
        /// Starts true; cleared by the RequestClose handler or the finalizer, and read by Update
        /// after each pass.
        /// </summary>
        private bool _isUpdate = true;

        ~SelectFolderBaseViewModel()
        {
            _isUpdate = false;
        }

        public ObservableCollection<ITreeViewItem> Folders
        {
            get { return _folders; }
            set
            {
                _folders = value;
                OnPropertyChanged("Folders");
            }
        }

        public IEnumerable<string> SelectedFolders { get; set; }

        public bool IsStarted { get; private set; }


        /// <summary>
        /// Does nothing here; Update calls this overload each pass, so a subclass overrides it to
        /// build the new tree and pass it to the protected overload.
        /// </summary>
        public virtual void UpdateFolders(IEnumerable<string> selectedFolders = null)
        {

        }

        protected virtual void UpdateFolders(IEnumerable<ITreeViewItem> folders,
            IEnumerable<string> selectedFolders = null)
        {
            // Folders starts null, so the first call creates it empty and every new root becomes
            // an insert.
            if (Folders == null)
                Folders = new ObservableCollection<ITreeViewItem>();
            var result = UpdateFolder(Folders, folders.ToList());
            foreach (var folder in result.InsertItems)
            {
                Folders.Add(folder);
            }
            foreach (var folder in result.RemoveItems)
            {
                Folders.Remove(folder);
            }
            if (selectedFolders == null) return;
            // Each path is split on both separators and matched segment by segment, ignoring case;
            // for C:\Users\Docs the segments are C:, Users and Docs, a root named C:\ matches
            // after trimming, C: and Users are expanded, Docs is left collapsed and checked, and a
            // missing segment stops the walk with nothing checked.
            foreach (var path in selectedFolders)
            {
                ITreeViewFolder folder = null;
                var directoryNames = path.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar },
                    StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < directoryNames.Length; ++i)
                {
                    folder =
                        (folder == null ? Folders.OfType<ITreeViewFolder>() : folder.Childrens.OfType<ITreeViewFolder>())
                            .FirstOrDefault(x => string.Equals(x.Name.Trim(Path.AltDirectorySeparatorChar)
                                .Trim(Path.DirectorySeparatorChar), directoryNames[i],
                                StringComparison.OrdinalIgnoreCase));
                    if (folder == null) break;
                    folder.IsExpanded = i + 1 != directoryNames.Length;
                }
                if (folder != null)
                    folder.IsChecked = true;
            }
        }

        protected virtual UpdateFolderResult UpdateFolder(IEnumerable<ITreeViewItem> currentItems,
            IEnumerable<ITreeViewItem> newItems)
        {
            currentItems = currentItems.Where(x => x != null);
            newItems = newItems.Where(x => x != null);
            var comparer = new ItemComparer();
            // Both lists are materialized here because the caller changes the collection that
            // currentItems reads from while it walks them.
            var result = new UpdateFolderResult
            {
                RemoveItems = currentItems.Except(newItems, comparer).ToArray(),
                InsertItems = newItems.Except(currentItems, comparer).ToArray()
            };
            // Only folders whose Childrens is non-null with no null entry are recursed into; the
            // rest are added or removed whole but never diffed inside.
            var currentFolders = currentItems.OfType<ITreeViewFolder>()
                .Where(x => x.Childrens != null && x.Childrens.All(y => y != null));
            var newFolders = newItems.OfType<ITreeViewFolder>()
                .Where(x => x.Childrens != null && x.Childrens.All(y => y != null));

            // Folders matched by the comparer are paired, and their child changes are applied
            // straight to the current folder's Childrens, so the returned result only lists
            // changes at this level.
            foreach (var pair in currentFolders.Join(newFolders, x => (ITreeViewItem)x, x => (ITreeViewItem)x,
                (currentFolder, newFolder) => new {Current = currentFolder, New = newFolder}, comparer))
            {
                var childResult = UpdateFolder(pair.Current.Childrens, pair.New.Childrens);
                foreach (var folder in childResult.InsertItems)
                {
                    pair.Current.Childrens.Add(folder);
                }
                foreach (var folder in childResult.RemoveItems)
                {
                    pair.Current.Childrens.Remove(folder);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs a pass about every second until _isUpdate becomes false, once the dialog asks to
        /// close.
        /// </summary>
        protected virtual async void Update()
        {
            // The loop keeps this instance alive, so the finalizer alone would never end it.
            var closeable = this as ICloseable;
            if (closeable != null) closeable.RequestClose += (sender, e) => _isUpdate = false;
            while (true)
            {
                // Folders must be set before Update starts, since OfType on a null collection
                // throws.
                SelectedFolders = Folders.OfType<DynamicBaseFolderViewItem>()
                    .SelectMany(x => x.GetSelectedItems(TreeViewItemTypes.Folders, SearchOption.AllDirectories))
                    .Select(x => x.FullName).ToArray();
                UpdateFolders(SelectedFolders);
                // The flag is tested after the update, so one pass still runs after it is cleared.
                if (!_isUpdate) return;
                await Task.Delay(TimeSpan.FromSeconds(1.0));
            }
        }

        /// <summary>
        /// Compares only direct children, by FullName and in order, after skipping null folders,
        /// folders with null Childrens and null children; children [a, b] against [b, a] gives
        /// false.
        /// </summary>
        protected bool CompareFolders(IEnumerable<ITreeViewFolder> folders1, IEnumerable<ITreeViewFolder> folders2)
        {
            folders1 = folders1.Where(x => x != null && x.Childrens != null);
            folders2 = folders2.Where(x => x != null && x.Childrens != null);
            var children1 = folders1.SelectMany(x => x.Childrens).Where(x => x != null).Select(x => x.FullName)
                .ToArray();
            var children2 = folders2.SelectMany(x => x.Childrens).Where(x => x != null).Select(x => x.FullName)
                .ToArray();
            return children1.SequenceEqual(children2);
        }

        /// <summary>
        /// UpdateFolder fills both properties with arrays, so reading them after the collections
        /// change still gives the diff as it was computed.
        /// </summary>
        protected class UpdateFolderResult
        {
            public IEnumerable<ITreeViewItem> RemoveItems { get; set; }

            public IEnumerable<ITreeViewItem> InsertItems { get; set; }
        }

        protected class ItemComparer : IEqualityComparer<ITreeViewItem>
        {
            /// <summary>
            /// Items match by FullName; only when both FullNames are null or empty does the
            /// comparison fall back to Name.
            /// </summary>
            public bool Equals(ITreeViewItem x, ITreeViewItem y)
            {
                if (x == null && y == null) return true;
                if (x == null || y == null) return false;
                if (string.IsNullOrEmpty(x.FullName) && string.IsNullOrEmpty(y.FullName))
                    return string.Equals(x.Name, y.Name);
                return string.Equals(x.FullName, y.FullName);
            }

            public int GetHashCode(ITreeViewItem obj)
            {
                if (obj == null || obj.FullName == null) return 0;
                return obj.FullName.GetHashCode();
            }
        }
    }
}
