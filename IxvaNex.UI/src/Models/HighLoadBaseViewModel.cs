/*
 * Exposes one busy flag through two inverse properties, IsBusy and IsNotBusy, so bindings can use
 * either without a converter; both share one field.
 */
using System.Windows;
using System.Windows.Markup;
using IxvaNex.UI.ViewModels.ContentWindow;

namespace IxvaNex.UI.Models
{
    public class HighLoadBaseViewModel:BaseViewModel
    {
        private bool _isBusy;

        #region Helper methods

        /// <summary>
        /// Raises change for both names on every set, even when the value is unchanged, so that the
        /// inverse binding always refreshes.
        /// </summary>
        private void UpdateIsBusyProperty(bool isBusy)
        {
            _isBusy = isBusy;

            OnPropertyChanged("IsBusy");
            OnPropertyChanged("IsNotBusy");
        }
        #endregion

        #region BaseViewModel
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                UpdateIsBusyProperty(value);
            }
        }
        #endregion

        #region BaseBindable
        public bool IsNotBusy
        {
            get
            {
                return !_isBusy;
            }
            set
            {
                // Setting IsNotBusy to false marks the model busy.
                UpdateIsBusyProperty(!value);
            }
        }
        #endregion
    }
}
