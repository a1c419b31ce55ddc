/*
 * Drives the forgot-password step. The email lives in a ForgotPasswordModel, and one completion
 * flag is exposed as both IsComplete and IsNotComplete. Validate checks the email against a regex
 * pattern read from configuration.
 */
using System.Configuration;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.LoginWindow
{
    public class ForgotPasswordViewModel : HighLoadBaseViewModel
    {
        private bool   _isComplete;
        private string _message;

        public ForgotPasswordViewModel(string email = null)
        {
            Model = new ForgotPasswordModel { Email = email };
            // Setting IsNotComplete to true stores false in the shared flag, so the step starts
            // incomplete.
            IsNotComplete = true;
            SendEmailCommand = new RelayCommand(OnSendEmailCommand);
        }

        public RelayCommand SendEmailCommand { get; private set; }

        public ForgotPasswordModel Model { get; set; }

        public string Email
        {
            get { return Model.Email; }
            // The value is trimmed before storing, so a null value throws.
            set { Model.Email = value.Trim(); OnPropertyChanged("Email"); }
        }

        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                UpdateComplete(value);
            }
        }

        public bool IsNotComplete
        {
            get { return !_isComplete; }
            set
            {
                UpdateComplete(!value);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Both property names are raised together because both getters read the same field;
        /// setting either property ends here.
        /// </summary>
        public void UpdateComplete(bool isComplete)
        {
            _isComplete = isComplete;
            OnPropertyChanged("IsComplete");
            OnPropertyChanged("IsNotComplete");
        }

        private async void OnSendEmailCommand(object obj)
        {
        }

        private static bool ValidateEmailIsValid(string email)
        {
            // The pattern comes from the EmailValidationRegex app setting, and a new Regex is
            // built on each call.
            var regex = new Regex(ConfigurationManager.AppSettings["EmailValidationRegex"]);
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Only one error is reported: an empty email skips the regex check entirely.
        /// </summary>
        public override Task<bool> Validate()
        {
            IsValid = true;
            if (string.IsNullOrEmpty(Email)) OnError();
            else if (!ValidateEmailIsValid(Email)) OnError();

            return base.Validate();
        }
    }
}
