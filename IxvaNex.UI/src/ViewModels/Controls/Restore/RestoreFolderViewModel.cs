/*
 * Folder node of the restore tree. Setting IsChecked to true or false pushes the same value to
 * every file and folder beneath it, while null stays on this folder alone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IxvaNex.UI.ViewModels.Controls.Restore
{
    public class RestoreFolderViewModel : RestoreItemViewModel
    {
        public RestoreFolderViewModel()
        {
            Children = new ObservableCollection<RestoreItemViewModel>();
        }


        public ObservableCollection<RestoreItemViewModel> Children { get; set; }

        private bool? _isChecked = false;
        public override bool? IsChecked 
        {
            get { return _isChecked; }
            set
            {
                SetIsChecked(value, true, true);
            }
        }
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an equal value stops repeated notifications when a folder is set again
            // to the value it already has.
            if (value == _isChecked)
                return;

            _isChecked = value;
            OnPropertyChanged("IsChecked");

            // Null is the mixed state and is not pushed down, so children keep their own values.
            if (updateChildren && _isChecked.HasValue)
            {
                var all = GetDescendants(Children);
                foreach (var child in all)
                {
                    child.IsChecked = value;
                }
            }
        }

        private IEnumerable<RestoreItemViewModel> GetDescendants(IEnumerable<RestoreItemViewModel> items)
        {
            var result = new List<RestoreItemViewModel>();
            foreach (var item in items)
            {
                if (item is RestoreFolderViewModel)
                {
                    // The list is built post-order. For children [f, B] where folder B holds g,
                    // the list is [f, g, B], so nested contents are set before their folder.
                    result.AddRange(GetDescendants((item as RestoreFolderViewModel).Children));
                    result.Add(item);
                }
                else
                {
                    result.Add(item);
                }
            }
            return result;
        }

    }
}
