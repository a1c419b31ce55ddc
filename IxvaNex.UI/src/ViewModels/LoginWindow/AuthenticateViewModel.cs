/*
 * Holds the login form's fields and checks them. Login and Password are trimmed on set and raise
 * change notifications only when the trimmed value differs. Validate reports an error for each
 * field that is blank.
 */
using System.Threading.Tasks;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.LoginWindow
{
    public class AuthenticateViewModel : HighLoadBaseViewModel
    {
        private string _login;
        private string _password;
        private bool _isClearLicense;
        private bool _rememberMe;

        public AuthenticateViewModel()
        {
            AnyKeyCommand = new RelayCommand(OnAnyKeyCommand);
        }

        public RelayCommand AnyKeyCommand { get; private set; }
        public string Login
        {
            get { return _login; }
            set
            {
                // Trimming happens before the comparison, so typing trailing spaces produces no
                // notification; a null value throws here because Trim is called on it.
                value = value.Trim();
                if (value == _login) return;
                _login = value;
                OnPropertyChanged("Login");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                value = value.Trim();
                if (value == _password) return;
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public bool IsClearLicense
        {
            get { return _isClearLicense; }
            set
            {
                if (value.Equals(_isClearLicense)) return;
                _isClearLicense = value;
                OnPropertyChanged("IsClearLicense");
            }
        }

        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                if (value.Equals(_rememberMe)) return;
                _rememberMe = value;
                OnPropertyChanged("RememberMe");
            }
        }

        /// <summary>
        /// Sets IsValid back to true each time the command runs.
        /// </summary>
        private void OnAnyKeyCommand(object obj)
        {
            IsValid = true;
            IsValid = true;
        }

        /// <summary>
        /// True only when the value has at least one non-whitespace character; null, empty and
        /// all-space strings give false.
        /// </summary>
        protected static bool ValidateValueIsEntry(string value)
        {
            return !string.IsNullOrWhiteSpace(value) &&
                   !string.IsNullOrWhiteSpace(value.Trim());
        }

        /// <summary>
        /// OnError is called once per blank field, so with both fields blank it runs twice before
        /// the base Validate gives the result.
        /// </summary>
        public override Task<bool> Validate()
        {
            IsValid = true;
            if (!ValidateValueIsEntry(Login)) OnError();
            if (!ValidateValueIsEntry(Password)) OnError();

            return base.Validate();
        }
    }
}
