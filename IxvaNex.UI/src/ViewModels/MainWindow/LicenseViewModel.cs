/*
 * Holds what an account and license page shows: a fixed title and subtitle, a list of entity
 * items, a paid flag, and an Update method that tells bound views to re-read the license fields.
 */
using System.Collections.Generic;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class LicenseViewModel : BaseViewModel, ISubTitleViewModel, ITitleViewModel
    {
        #region ---Fields---
            #region -Entities-
        public IEnumerable<LicenseEntityItemViewModel> Entities { get; }
            #endregion
        #endregion

        #region ---Constructors---
        /// <summary>
        /// Title and SubTitle are get-only, so this constructor is the only place they can be set.
        /// </summary>
        public LicenseViewModel()
        {
            Title = "My Account";
            SubTitle = "Upgrade Account";
        }
        #endregion

        #region ---Properties---
        public bool IsPayed { get; set; }
        public RelayCommand BuyCommand { get; private set; }
        public string Title { get; }
        public string SubTitle { get; }
        #endregion

        #region ---Methods---
        /// <summary>
        /// Raises change notifications by string name so that any binding on these paths re-reads
        /// its value; IsPayed raises nothing in its own setter, so a new value reaches the view
        /// only once Update runs.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("PackageName");
            OnPropertyChanged("ExperationDate");
            OnPropertyChanged("LeftDays");
            OnPropertyChanged("LeftDaysVisibility");
            OnPropertyChanged("OverdueVisibility");

            OnPropertyChanged("LicenceCount");
            OnPropertyChanged("AmountOfSpace");
            OnPropertyChanged(nameof(IsPayed));
        }
        #endregion

        #region ---LicenseEntityItemViewModel Class---
        public class LicenseEntityItemViewModel : BaseViewModel
        {
            private bool _isVisible;
            public IEnumerable<string> RightsStrings { get; set; }
            public string EntityName { get; set; }
            public string EntityDesc { get; set; }
            public bool IsVisible
            {
                get => _isVisible;
                // Notifies on every assignment, even when the value is unchanged.
                set
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }
        #endregion
    }
}
