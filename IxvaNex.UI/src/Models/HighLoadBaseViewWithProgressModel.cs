/*
 * Adds the busy flag to a view model that also reports progress; it has its own field and the same
 * paired notifications.
 */
namespace IxvaNex.UI.Models
{
    public class HighLoadBaseViewWithProgressModel : BaseViewWIthProgressModel
    {
        private bool _isBusy;

        #region Helper methods

        /// <summary>
        /// Each write notifies both names, so the controls bound to IsBusy and those bound to
        /// IsNotBusy stay in step.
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
                UpdateIsBusyProperty(!value);
            }
        }
        #endregion
    }
}
