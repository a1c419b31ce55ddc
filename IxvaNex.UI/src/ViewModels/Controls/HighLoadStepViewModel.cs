/*
 * Carries the display state of one wizard step on top of its base class. Only IsChecked raises a
 * change notice, so a bound view sees later changes to that property alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.Controls
{
    /// <summary>
    /// A wizard step that runs long work: the step's fields over IsBusy.
    /// </summary>
    public class HighLoadStepViewModel : HighLoadBaseViewModel, IStepViewModel
    {
        private bool _isChecked;

        public string StepName { get; set; }

        public string Annotation { get; set; }

        public bool IsNavigationBarVisible { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; protected set; }

        public ImageSource StepIcon { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The field is set before the notice so handlers read the new value.
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled { get; set; }

        public Visibility StickerVisibility { get; set; }
    }
}
