using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    /// <summary>
    /// Represents the speed settings
    /// </summary>
    internal class SettingsSpeedViewModel : INotifyPropertyChanged
    {
        private static readonly Dictionary<long, string> speeds = new Dictionary<long, string> { { 1L, "b/s" }, { 1024L, "Kb/s" }, { 1048576L, "Mb/s" }, { 1073741824L, "Gb/s" } };
        private bool _applyCommandEnabled;
        private bool _autoBandswitchSpeedEnabled;
        private NameValueModel<long> _downloadSpeed;
        private bool _downloadSpeedEnabled;
        private IEnumerable<NameValueModel<long>> _downloadSpeeds;
        private NameValueModel<long> _uploadSpeed;
        private bool _uploadSpeedEnabled;
        private IEnumerable<NameValueModel<long>> _uploadSpeeds;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null reference.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        private static string GetSpeed(long speed)
        {
            // Takes the first unit whose quotient is below 1024, so entries must be tried smallest
            // divisor first. Speeds of 1024 Gb/s or more match no entry, and First then throws
            // InvalidOperationException. Zero and negative speeds stay in b/s.
            KeyValuePair<long, string> best = speeds.First(x => speed / x.Key < 1024);

            // Divides as double so the fraction survives, e.g. 1536 gives "1.50 Kb/s". F shows two
            // decimals with the current culture's separator.
            return string.Format("{0:F} {1}", (double)speed / best.Key, best.Value);
        }

        /// <summary>
        /// Both radio button properties read this one field, so both names are raised to refresh
        /// the two buttons together. ApplyCommandEnabled is raised as well so anything bound to
        /// that name reads it again.
        /// </summary>
        private void UpdateAutoBandswitchSpeed(bool autoBandswitchSpeedEnabled)
        {
            _autoBandswitchSpeedEnabled = autoBandswitchSpeedEnabled;
            this.OnPropertyChanged("AutoBandswitchSpeedEnabled");
            this.OnPropertyChanged("AutoBandswitchSpeedDisabled");
            this.OnPropertyChanged("ApplyCommandEnabled");
        }

        public bool OriginalDownloadSpeedEnabled { get; set; }

        public bool OriginalUploadSpeedEnabled { get; set; }

        public ICommand ApplyCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic bandswitch speed is disabled].
        /// This prevents a two-way binding path error so that RadioButtons and ViewModel (MVVM pattern) work well together.
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic bandswitch speed disabled]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoBandswitchSpeedDisabled
        {
            get { return !_autoBandswitchSpeedEnabled; }
            // Checking the manual button stores the opposite value, so the two properties can
            // never disagree.
            set { this.UpdateAutoBandswitchSpeed(!value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic bandswitch speed is enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic bandswitch speed enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoBandswitchSpeedEnabled
        {
            get { return _autoBandswitchSpeedEnabled; }
            set { this.UpdateAutoBandswitchSpeed(value); }
        }

        /// <summary>
        /// Gets or sets the download speed setting.
        /// </summary>
        /// <value>
        /// The download speed.
        /// </value>
        public NameValueModel<long> DownloadSpeed
        {
            get { return _downloadSpeed; }
            set
            {
                // There is no equality check, so listeners are notified even when the same value
                // is assigned again.
                _downloadSpeed = value;
                this.OnPropertyChanged("DownloadSpeed");
                // Every change to a speed or an on/off flag also raises ApplyCommandEnabled so the
                // apply button's state is checked again.
                this.OnPropertyChanged("ApplyCommandEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [download speed setting is enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [download speed enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool DownloadSpeedEnabled
        {
            get { return _downloadSpeedEnabled; }
            set
            {
                _downloadSpeedEnabled = value;
                this.OnPropertyChanged("DownloadSpeedEnabled");
                this.OnPropertyChanged("ApplyCommandEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the download speed setting values.
        /// </summary>
        /// <value>
        /// The download speed.
        /// </value>
        public IEnumerable<NameValueModel<long>> DownloadSpeeds
        {
            get { return _downloadSpeeds; }
            // Assigning a new sequence replaces the list of choices. The selected DownloadSpeed is
            // not changed here.
            set { _downloadSpeeds = value; this.OnPropertyChanged("DownloadSpeeds"); }
        }

        /// <summary>
        /// Gets or sets the upload speed setting.
        /// </summary>
        /// <value>
        /// The upload speed.
        /// </value>
        public NameValueModel<long> UploadSpeed
        {
            get { return _uploadSpeed; }
            set
            {
                _uploadSpeed = value;
                this.OnPropertyChanged("UploadSpeed");
                this.OnPropertyChanged("ApplyCommandEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [upload speed setting is enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [upload speed setting is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool UploadSpeedEnabled
        {
            get { return _uploadSpeedEnabled; }
            set
            {
                _uploadSpeedEnabled = value;
                this.OnPropertyChanged("UploadSpeedEnabled");
                this.OnPropertyChanged("ApplyCommandEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the upload speed.
        /// </summary>
        /// <value>
        /// The upload speed.
        /// </value>
        public IEnumerable<NameValueModel<long>> UploadSpeeds
        {
            get { return _uploadSpeeds; }
            set { _uploadSpeeds = value; this.OnPropertyChanged("UploadSpeeds"); }
        }
    }
}
