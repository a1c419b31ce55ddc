/*
 * Backs a modal results window that closes by raising RequestClose and leaves its outcome in
 * flags: IsApply after Apply, IsRescan after a search whose filter text passes validation. The
 * opener reads these flags after the window closes. Searching first checks the filter text against
 * a pattern, then splits it into extension tokens and rejects an empty or duplicated set.
 */
using System;
using System.Linq;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Models.TreeView;
using IxvaNex.UI.Views;
using IxvaNex.UI.Helpers;
using BLL.Common.Events;
using System.Text.RegularExpressions;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class ScanResultsViewModel : HighLoadBaseViewModel, ICloseable, IContentWindowViewModel
    {
        #region Properties
        /// <summary>
        /// The window is fixed at a minimum of 880 by 590 and opened as modal.
        /// </summary>
        public System.Action<ContentWindowView> ApplySettings
        {
            get
            {
                return (x) =>
                {
                    x.Width = x.MinWidth = 880;
                    x.Height = x.MinHeight = 590;
                    x.IsModalWindow = true;
                };
            }
        }

        public IBackUpFullModel BackUp { get; set; }

		private bool _isAll;
        public bool IsAll 
        { 
			get 
			{ 
				return _isAll; 
			} 
			// The setter is protected so only this class or subclasses can change it, and each
			// change raises a notification for the bound checkbox.
			protected set
			{
                _isAll = value;
                OnPropertyChanged("IsAll");
			}
        }		

        public bool IsApply { get; set; }

        public bool IsRescan { get; set; }

        public string FiltersString { get; set; }
        #endregion

        #region Commands
        public RelayCommand SelectAllCommand { get; private set; }
        
        public RelayCommand ApplyCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }
        
        public RelayCommand SearchCommand { get; private set; }

        public RelayCommand ItemCheckedCommand { get; private set; }
        #endregion

        #region Events
        public event EventHandler<EventArgs> RequestClose;
        #endregion

        private void OnSearchCommand(object obj)
        {
            // IsValid is reset first, each failed check calls OnError, and IsValid is read
            // afterwards to decide whether to rescan.
            IsValid = true;

            if (string.IsNullOrEmpty(FiltersString))
            {
                OnError();
            }
            else
            {
                // The pattern accepts a list of alphanumeric extensions, each with an optional
                // leading dot and separated by semicolons (for example "txt; .doc"), or a single
                // optional-dot star such as ".*".
                Regex filtersRegex = new Regex(@"^(((([ ]{0,}[.]?[A-Za-z0-9]+;[ ]{0,})|([ ]{0,}[.]?[A-Za-z0-9]+[ ]{0,}$))+)|([ ]{0,}[.]?[*]{1}[ ]{0,}))$");
                
                if (!filtersRegex.IsMatch(FiltersString))
                {
                    OnError();
                }
				else
				{
					// Splitting on spaces, semicolons and dots turns "txt;.doc" into txt and doc;
					// "txt;.txt" gives txt twice and fails the duplicate check, which compares
					// case-sensitively.
					string[] filters = this.FiltersString.Split(new char[] { ' ', ';', '.' }, StringSplitOptions.RemoveEmptyEntries);
					
					if (!filters.Any())
					{
						OnError();
					}
					else if (filters.GroupBy(x => x).Any(x => x.Count() > 1))
					{
						OnError();
					}
				}
            }

            if (IsValid)
            {
                // The flag is set before closing so that the window's owner sees it once
                // RequestClose fires.
                IsRescan = true;
                OnCloseCommand(obj);
            }
        }

        private void OnCloseCommand(object obj)
        {
            if (this.RequestClose != null)
            {
                this.RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnApplyCommand(object obj)
        {
            this.IsApply = true;
            this.OnCloseCommand(obj);
        }

        private void OnSelectAllCommand(object obj)
        {
            var isChecked = obj as bool?;

            if (isChecked.HasValue)
            {
            }
        }
    }
}
