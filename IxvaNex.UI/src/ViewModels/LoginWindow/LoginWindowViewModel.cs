/*
 * Coordinates the login window. It exposes commands for each login-screen action, plus a swappable
 * ViewContent that holds the current step's view model. A RequestClose event, through ICloseable,
 * asks the window to close. Link commands read URLs from app settings, open them with
 * Process.Start and report problems in the app's message box. A helper turns a web response body
 * into a typed object from JSON.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;

using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views.Control;

using MessageBox = IxvaNex.UI.Views.Control.MessageBox;

namespace IxvaNex.UI.ViewModels.LoginWindow
{
    public class LoginWindowViewModel : BaseViewModel, ICloseable
    {
        private AuthenticateViewModel _authenticateView;
        private string                _title;
        private BaseViewModel         _viewContent;

        public LoginWindowViewModel()
        {
            ShowLoginCommand = new RelayCommand(OnShowLoginViewCommand);
            ForgotPasswordCommand = new RelayCommand(OnForgotPasswordCommand);
            AuthenticateCommand = new RelayCommand(OnAuthenticateCommand);
            ActivateCommand = new RelayCommand(OnActivateCommand);
            AdminLoginCommand = new RelayCommand(OnAdminLoginCommand);
            WebPortalCommand = new RelayCommand(OnWebPortalCommand);
            RemindLicenseCommand = new RelayCommand(OnRemindLicenseCommand);
            UpdateLicenseCommand = new RelayCommand(OnUpdateLicenseCommand);
            // The initial step is chosen only after every command exists.
            OnShowLoginViewCommand(null);
        }

        public event EventHandler<EventArgs> RequestClose;

        /// <summary>
        /// Builds the address from the CloudPackageUrl setting with a query of the form
        /// hash=&lt;encoded value&gt;, then opens it with the shell. Any exception, from building
        /// the URI or starting the process, is shown as an error box instead of escaping the
        /// command.
        /// </summary>
        private void OnUpdateLicenseCommand(object obj)
        {
            try
            {
                var builder = new UriBuilder(ConfigurationManager.AppSettings["CloudPackageUrl"]);
                builder.Query = "hash=" + HttpUtility.UrlEncode(string.Empty);

                Process.Start(builder.ToString());
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    exception.Message, 
                    "SercureBackup", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error, false);
            }
        }

        private void OnRemindLicenseCommand(object obj)
        {
            
        }

        /// <summary>
        /// An empty or missing RegisterUrl setting shows an error and stops; otherwise the URL is
        /// opened with the shell, and failures from Process.Start are not caught here.
        /// </summary>
        private static void OnWebPortalCommand(object obj)
        {
            var url = ConfigurationManager.AppSettings.Get("RegisterUrl");
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show(
                    "Online portal url not found.", 
                    "SecureBackup", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error, false);
                return;
            }
            Process.Start(url);
        }

        /// <summary>
        /// Goes through AuthenticateView, so it creates that view model on first use; the Login and
        /// Password setters trim, so null arguments throw.
        /// </summary>
        internal void ApplyDefaultCredentials(string login, string password, bool rememberMe = true)
        {
            AuthenticateView.Login = login;
            AuthenticateView.Password = password;
            AuthenticateView.RememberMe = rememberMe;
        }

        /// <summary>
        /// ViewContent must be set before this runs. The window is asked to close only after the
        /// current step validates, and only if a handler is subscribed to RequestClose.
        /// </summary>
        private async void OnAdminLoginCommand(object obj)
        {
            var isValid = await ViewContent.Validate();
            if (!isValid) return;

            if (RequestClose != null) RequestClose(this, EventArgs.Empty);
        }

        private async void OnActivateCommand(object obj)
        {
        }

        public async void ShowErrorMessage(string errorMessage)
        {
        }

        private async void OnAuthenticateCommand(object obj)
        {
        }

        /// <summary>
        /// Reads the whole body and deserializes it from JSON into T. Returns false for an empty
        /// body or any exception, such as a missing stream or malformed JSON, and result then stays
        /// null. Returns true only after deserialization succeeds.
        /// </summary>
        private static bool TryGetResponse<T>(WebResponse response, out T result) where T : class
        {
            result = default(T);
            try
            {
                using (var stream = response.GetResponseStream())
                {
                    // Throwing here routes a missing stream into the catch, so the method returns
                    // false.
                    if (stream == null) throw new NullReferenceException("Response stream is null");
                    using (var reader = new StreamReader(stream))
                    {
                        var value = reader.ReadToEnd();
                        if (string.IsNullOrEmpty(value)) return false;
                        var serializer = new JavaScriptSerializer();
                        result = serializer.Deserialize<T>(value);

                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        private void OnForgotPasswordCommand(object obj)
        {
        }

        private void OnShowLoginViewCommand(object obj)
        {
        }

        private void OnShowActivationViewCommand(object obj)
        {
        }

        public ICommand ActivateCommand { get; private set; }
        /// <summary>
        /// A new instance is built on every read, so values entered into one instance are not seen
        /// through a later read.
        /// </summary>
        public ActivateLicenseViewModel ActivateLicenseView => new ActivateLicenseViewModel();

        public ICommand AdminLoginCommand { get; private set; }
        public ICommand AuthenticateCommand { get; private set; }

        public AuthenticateViewModel AuthenticateView
        {
            get
            {
                // Created on first read and reused afterwards, so ApplyDefaultCredentials and
                // bindings share one instance.
                _authenticateView = _authenticateView ?? new AuthenticateViewModel();
                return _authenticateView;
            }
        }

        public ICommand ForgotPasswordCommand { get; private set; }
        public ICommand RemindLicenseCommand { get; set; }
        public ICommand ShowLoginCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public ICommand UpdateLicenseCommand { get; set; }

        public BaseViewModel ViewContent
        {
            get { return _viewContent; }
            set
            {
                _viewContent = value;
                OnPropertyChanged("ViewContent");
            }
        }

        public ICommand WebPortalCommand { get; private set; }
    }
}
