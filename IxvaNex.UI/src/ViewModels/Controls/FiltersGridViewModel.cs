/*
 * Holds the rows of a filter grid, where each row can be marked as used or as ignored, and keeps
 * those marks consistent when a row changes. The using, ignore and selection-changed handlers each
 * take the changed row as the command parameter. They apply shared rules: a row that becomes used
 * loses its ignored mark, and an all-filter row is not left used together with other used rows.
 * Edit and remove act only when the parameter is a row.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using IxvaNex.UI.Models;
using IxvaNex.UI.Views;
using IxvaNex.UI.Views.Control;

using Microsoft.VisualBasic;

#endregion

namespace IxvaNex.UI.ViewModels.Controls
{
    public class FiltersGridViewModel : HighLoadBaseViewModel
    {
        public FiltersGridViewModel(IBackUpFullModel model)
        {
            Model = model;
            // The property is read-only, so callers fill this same collection rather than
            // replacing it.
            Sources = new ObservableCollection<SelectedFilterModel>();

            EditCommand = new RelayCommand(OnEditCommand);
            RemoveCommand = new RelayCommand(OnRemoveCommand);
            SelectionChangedCommand = new RelayCommand(OnSelectionChangedCommand);
            UsingCommand = new RelayCommand(OnUsingCommand);
            IgnoreCommand = new RelayCommand(OnIgnoreCommand);
        }

        public ICommand IgnoreCommand { get; set; }
        public ICommand UsingCommand { get; set; }

        /// <summary>
        /// Marking a row ignored clears its used mark; unmarking ignore changes nothing else. A
        /// null or non-row parameter skips the rule.
        /// </summary>
        private void OnIgnoreCommand(object obj)
        {
            var currentItem = obj as SelectedFilterModel;
            if (currentItem != null && currentItem.IsIgnored) currentItem.IsUsing = false;

            var filters = Sources.Where(x => x.IsUsing).ToArray();
            var ignoreFilter = Sources.Where(x => x.IsIgnored).ToArray();
        }

        /// <summary>
        /// When a row becomes used, its ignored mark is cleared and exclusivity is kept. Using an
        /// all-filter row clears every other used row; using a specific row clears any used
        /// all-filter rows. For example, with All used and X unused, marking X used leaves only X
        /// used.
        /// </summary>
        private void OnUsingCommand(object obj)
        {
            var currentItem = obj as SelectedFilterModel;
            if (currentItem != null && currentItem.IsUsing)
            {
                currentItem.IsIgnored = false;
                if (currentItem.IsAllFilter)
                {
                    // Choosing the all filter clears use on every other used item.
                    foreach (var filter in Sources.Where(x => x.IsUsing && x != currentItem))
                        filter.IsUsing = false;
                }
                else
                {
                    foreach (var allFilterItem in Sources.Where(x => x.IsUsing && x.IsAllFilter))
                        allFilterItem.IsUsing = false;
                }
            }

            var filters = Sources.Where(x => x.IsUsing).ToArray();
            var ignoreFilter = Sources.Where(x => x.IsIgnored).ToArray();
        }

        /// <summary>
        /// Used takes precedence: a used row loses its ignored mark and triggers the same
        /// exclusivity as OnUsingCommand, and only an unused row has its ignored mark considered.
        /// </summary>
        private void OnSelectionChangedCommand(object obj)
        {
            var currentItem = obj as SelectedFilterModel;
            if (currentItem != null)
            {
                if (currentItem.IsUsing)
                {
                    currentItem.IsIgnored = false;
                    if (currentItem.IsAllFilter)
                    {
                        foreach (var filter in Sources.Where(x => x.IsUsing && x != currentItem))
                            filter.IsUsing = false;
                    }
                    else
                    {
                        foreach (var allFilterItem in Sources.Where(x => x.IsUsing && x.IsAllFilter))
                            allFilterItem.IsUsing = false;
                    }
                }
                else if (currentItem.IsIgnored) currentItem.IsUsing = false;
            }

            var filters = Sources.Where(x => x.IsUsing).ToArray();
            var ignoreFilter = Sources.Where(x => x.IsIgnored).ToArray();
        }

        /// <summary>
        /// A null or non-row parameter returns before IsBusy is touched; otherwise the finally
        /// block clears IsBusy even if work inside the try throws.
        /// </summary>
        private void OnRemoveCommand(object obj)
        {
            var currentItem = obj as SelectedFilterModel;
            if (currentItem == null) return;
            try
            {
                IsBusy = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnEditCommand(object obj)
        {
            var currentItem = obj as SelectedFilterModel;
            if (currentItem == null) return;

            var contentWindow = new ContentWindowView();
            contentWindow.ShowDialog();
        }

        public void Apply()
        {
            
        }

        public ICommand CreateCommand { get; set; }
        public ICommand EditCommand { get; set; }

        public IBackUpFullModel Model { get; set; }
        public ICommand RemoveCommand { get; set; }

        public ICommand SelectionChangedCommand { get; set; }
        public IList<SelectedFilterModel> Sources { get; }

        /// <summary>
        /// Row model for the grid. IsIgnored and IsUsing raise change notifications on every set,
        /// even when the value is unchanged.
        /// </summary>
        public class SelectedFilterModel : BaseViewModel
        {
            private bool _isIgnored;
            private bool _isUsing;

            /// <summary>
            /// Collapsed for rows that are not user-created.
            /// </summary>
            public Visibility ButtonsVisibility => IsUserCreated ? Visibility.Visible : Visibility.Collapsed;
            public string Description => string.Empty;

            public bool IsAllFilter => true;

            public bool IsIgnored
            {
                get { return _isIgnored; }
                set
                {
                    _isIgnored = value;
                    OnPropertyChanged("IsIgnored");
                }
            }

            /// <summary>
            /// Always the negation of IsAllFilter, for bindings that need the opposite flag.
            /// </summary>
            public bool IsNotAllFilter => !IsAllFilter;

            public bool IsOnlyAllFilter => true;

            public bool IsUserCreated => true;

            public bool IsUsing
            {
                get { return _isUsing; }
                set
                {
                    _isUsing = value;
                    OnPropertyChanged("IsUsing");
                }
            }

            public string Name => string.Empty;
        }
    }
}
