using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IxvaNex.UI.Models
{
    /// <summary>
    /// Base of the view models: change notices and the validation flags. A Validate override sets
    /// IsValid, calls OnError for each failed check and ends with base.Validate().
    /// </summary>
    public class BaseViewModel : IViewModel
    {
        private bool _isValid = true;
        private bool _isInvalid;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public bool IsInvalid
        {
            get { return _isInvalid; }
            set
            {
                _isInvalid = value;
                OnPropertyChanged("IsInvalid");
            }
        }

        public string Error { get; protected set; }

        public virtual Task<bool> Validate()
        {
            IsInvalid = !IsValid;
            return Task.FromResult(IsValid);
        }

        protected void OnError()
        {
            IsValid = false;
            IsInvalid = true;
        }

        public void Dispose()
        {
        }
    }
}
