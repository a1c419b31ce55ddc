/*
 * Leaf node of the restore tree. It holds a three-state check value that starts unchecked and
 * raises a change notice on every set, even an unchanged one.
 */
namespace IxvaNex.UI.ViewModels.Controls.Restore
{
    public class RestoreFileViewModel: RestoreItemViewModel
    {
        private bool? _isChecked = false;
        public override bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
