/*
 * Backs a modal dialog that selects folders and a file filter for a search. The filter starts as
 * ".*" and is trimmed on every set. Search runs Validate, which needs at least one checked folder
 * and a filter of distinct alphanumeric extensions or a single star. Only when the base Validate
 * returns true does it set IsSearched and raise RequestClose. Cancel raises RequestClose with
 * IsSearched still false.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Models.TreeView;
using IxvaNex.UI.ViewModels.Controls;
using IxvaNex.UI.Views;
using System.Threading.Tasks;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class ScanStartViewModel : SelectFolderBaseViewModel, ICloseable, IContentWindowViewModel
    {
        private string _filtersString;
        
        #region Properties
        public System.Action<ContentWindowView> ApplySettings
        {
            get
            {                
                return (x) =>
                {
                    x.Height = x.MinHeight = 390;
                    x.Width = x.MinWidth = 375;
                    x.ResizeMode = System.Windows.ResizeMode.CanResize;
                    x.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                    x.IsModalWindow = true;
                };
            }
        }

        public string FiltersString
        {
            get
            {
                return _filtersString;
            }
            set
            {
                // Trimming here lets the filter pattern and the duplicate check work on the text
                // without leading or trailing spaces.
                _filtersString = value.Trim();
                OnPropertyChanged("FiltersString");
            }
        }

        public bool IsSearched { get; set; }
        #endregion

        #region Commands
        public RelayCommand SearchCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
        #endregion

        #region Events
        public event EventHandler<EventArgs> RequestClose;
        #endregion

        public ScanStartViewModel()
        {
            this.IsSearched = false;
            // The default ".*" matches the single-star form and splits into one token, so it
            // passes validation as is.
            this.FiltersString = ".*";

            this.SearchCommand = new RelayCommand(OnSearchCommand);
            this.CancelCommand = new RelayCommand(OnCancelCommand);

            this.UpdateFolders();
            this.Update();
        }

        private void OnCancelCommand(object obj)
        {
            // The handler is copied to a local before the null check, so a subscriber removed in
            // between cannot cause a null call.
            EventHandler<EventArgs> handler = this.RequestClose;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }

		/// <summary>
		/// This is async void because commands cannot await; a failed check returns before
		/// RequestClose, so the dialog stays open.
		/// </summary>
		private async void OnSearchCommand(object obj)
		{
			if(await this.Validate())
			{
				this.IsSearched = true;
			}
			else
			{
				return;
			}

			EventHandler<EventArgs> handler = this.RequestClose;

			if (handler != null)
				handler(this, EventArgs.Empty);
		}

        public override Task<bool> Validate()
        {
            // Both the folder check and the filter checks run even after an earlier failure, each
            // calling OnError, before the base Validate gives the final result.
            this.IsValid = true;

            this.SelectedFolders = this.Folders.OfType<BaseFolderViewItem>().SelectMany(x => x.GetSelectedItems(TreeViewItemTypes.Folders, SearchOption.AllDirectories))
                                                                            .Select(x => x.FullName).ToArray();

            if (!this.SelectedFolders.Any())
            {
                OnError();
            }

            if (string.IsNullOrEmpty(FiltersString))
            {
                OnError();
            }
            else
            {
                // Extensions are alphanumeric with an optional dot and joined by semicolons, as in
                // "jpg;.png", or the filter is a lone optional-dot star.
                Regex filtersRegex = new Regex(@"^(((([ ]{0,}[.]?[A-Za-z0-9]+;[ ]{0,})|([ ]{0,}[.]?[A-Za-z0-9]+[ ]{0,}$))+)|([ ]{0,}[.]?[*]{1}[ ]{0,}))$");
                
                if (!filtersRegex.IsMatch(FiltersString))
                {
                    OnError();
                }
				else
				{
					// Splitting removes spaces, semicolons and dots, so "jpg; .jpg" gives jpg
					// twice and is rejected as a duplicate, while "jpg;JPG" passes because the
					// comparison is case-sensitive.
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

            return base.Validate();
        }
    }
}
