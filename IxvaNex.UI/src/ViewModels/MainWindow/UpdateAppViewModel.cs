/*
 * Backs the software-update page. Its visibility properties are computed from Version, ChangeLog
 * and IsDownloading, and OnStatePropertyChanged re-raises all of them whenever that state may have
 * changed. The refresh command marks the view busy, re-raises the displayed values and reports web
 * or other failures in the app's message box. A download progress handler feeds the progress bar
 * value.
 */
using System;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;

using IxvaNex.UI.Models;
using IxvaNex.UI.Views.Control;

using MessageBox = IxvaNex.UI.Views.Control.MessageBox;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class UpdateAppViewModel : HighLoadBaseViewModel, ISubTitleViewModel, ITitleViewModel
    {
        private double _downloadProgressValue;
        private bool _isDownloading;

        public UpdateAppViewModel()
        {
            Title   = "Support";
            SubTitle = "Software Update";

            CancelCommand = new RelayCommand(OnCancelCommand);
            RefreshCommand = new RelayCommand(OnRefreshCommand);

            // Raised once at construction so bindings read the initial visibilities.
            OnStatePropertyChanged();
        }

        /// <summary>
        /// The visibility properties are computed getters with no backing fields, so they notify
        /// only when this method lists their names; any new state-dependent visibility must be
        /// added here.
        /// </summary>
        private void OnStatePropertyChanged()
        {
            OnPropertyChanged("AviableHeaderVisibility");
            OnPropertyChanged("NotAviableHeaderVisibility");
            OnPropertyChanged("DownloadingVisibility");
            OnPropertyChanged("UpdateButtonVisibility");
            OnPropertyChanged("WatermarkVisibiliy");
        }

        /// <summary>
        /// One header shows at a time: "available" once an available version is known, else "not
        /// available".
        /// </summary>
        public Visibility AviableHeaderVisibility => string.IsNullOrEmpty(Version) ? Visibility.Collapsed : Visibility.Visible;

        public bool CancelDownloadRequested { get; set; }
        public string ChangeLog => string.Empty;
        public string CurrentVersion => string.Empty;
        public Visibility DownloadingVisibility => IsDownloading ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Equal values are ignored, so repeated progress reports produce no extra notifications.
        /// </summary>
        public double DownloadProgressValue
        {
            get { return _downloadProgressValue; }
            set
            {
                if (value.Equals(_downloadProgressValue)) return;
                _downloadProgressValue = value;
                OnPropertyChanged("DownloadProgressValue");
            }
        }

        public string Header => string.Empty;

        public bool IsDownloading
        {
            get { return _isDownloading; }
            // Every set, even to the same value, re-raises all state visibilities, including
            // DownloadingVisibility.
            set
            {
                _isDownloading = value;
                OnStatePropertyChanged();
            }
        }

        public Visibility NotAviableHeaderVisibility => string.IsNullOrEmpty(Version) ? Visibility.Visible : Visibility.Collapsed;

        public string SubTitle { get; }
        public string Title { get; }
        public Visibility UpdateButtonVisibility => Visibility.Visible;
        public string Version => string.Empty;
        /// <summary>
        /// The placeholder shows while ChangeLog is empty and hides once it has text.
        /// </summary>
        public Visibility WatermarkVisibiliy => string.IsNullOrEmpty(ChangeLog) ? Visibility.Visible : Visibility.Collapsed;

        public ICommand UpdateCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// The finally block clears IsBusy on every path, including after an error box. Because
        /// this is async void, the catches here are the only place its errors are handled.
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            try
            {
                IsBusy = true;
                OnPropertyChanged("Title");
                OnPropertyChanged("ChangeLog");
                OnPropertyChanged("Version");
                OnStatePropertyChanged();
            }
            catch (WebException webException)
            {
                // Name-resolution and connection failures get their own message, while any other
                // web failure shows the exception's own text.
                switch (webException.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ConnectFailure:
                        MessageBox.Show(
                            string.Empty,
                            "SecureBackup",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            false);
                        break;
                    default:
                        MessageBox.Show(
                            webException.Message,
                            "SecureBackup",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error, false);
                        break;
                }
            }
            catch (Exception x)
            {
                // Non-web failures show their message and still fall through to the finally block.
                MessageBox.Show(x.Message, "SecureBackup", MessageBoxButton.OK, MessageBoxImage.Error, false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks a Yes/No question in the app's message box.
        /// </summary>
        private void OnCancelCommand(object obj)
        {
            MessageBox.Show(
                string.Empty,
                "SecureBackup",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question, false);
        }

        /// <summary>
        /// Copies ProgressPercentage, an integer from 0 to 100, into the bound value. The setter's
        /// equality check drops repeats, so several events at 42 give one notification.
        /// </summary>
        private void OnUpgradeProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressValue = e.ProgressPercentage;
        }
    }
}
