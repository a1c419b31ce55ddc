/*
 * Drives the main window: one enum value records which navigation item is active, a boolean
 * property per item exposes it for binding, and a Content property holds the view model shown in
 * the main area. Five of the commands built in the constructor replace Content with a new view
 * model and then set a selection flag, which raises notifications for every flag so the menu
 * redraws. Replacing Content disposes the previous view model first. A loop started by the
 * constructor rewrites the clock string once per second, aligned to whole seconds.
 */
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.ContentWindow;
using IxvaNex.UI.Views;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class MainWindowViewModel : HighLoadBaseViewModel
    {
        #region ---Fields---

        /// <summary>
        /// Current navigation item; it starts at Home, the enum's first and default value, so a new
        /// instance reports DocumentEraserSelected as true before any command runs.
        /// </summary>
        protected Selection MenuSelection;
        #endregion

        #region ---Properties---
        public enum Selection
        {
            Home,
            Backup,
            BackupSetGroups,
            Restore,
            Account,
            History,
            Settings,
            Help,
            ChangeAccount,
            ChangeLicense,
            Online,
            Support,
            WindowsRestore,
            BackupDetails,
            Calendar,
        }
        /// <summary>
        /// Each flag property maps to one Selection value, here Home; the setter ignores the
        /// assigned value, so any assignment, even false, makes that item current, and an
        /// assignment to the already-current item returns without raising notifications.
        /// </summary>
        public bool DocumentEraserSelected
        {
            get => MenuSelection == Selection.Home;
            set
            {
                if (MenuSelection == Selection.Home)
                    return;
                MenuSelection = Selection.Home;
                OnManuSelectionChanged();
            }
        }
        public bool SupportSelected
        {
            get => MenuSelection == Selection.Support;
            set
            {
                if (MenuSelection == Selection.Support)
                    return;
                MenuSelection = Selection.Support;
                OnManuSelectionChanged();
            }
        }
        public bool ChangeAccountSelected
        {
            get => MenuSelection == Selection.ChangeAccount;
            set
            {
                if (MenuSelection == Selection.ChangeAccount)
                    return;
                MenuSelection = Selection.ChangeAccount;
                OnManuSelectionChanged();
            }
        }
        public bool OnlineSelected
        {
            get => MenuSelection == Selection.Online;
            set
            {
                if (MenuSelection == Selection.Online)
                    return;
                MenuSelection = Selection.Online;
                OnManuSelectionChanged();
            }
        }
        public bool BackupSelected
        {
            get => MenuSelection == Selection.Backup;
            set
            {
                if (MenuSelection == Selection.Backup)
                    return;
                MenuSelection = Selection.Backup;
                OnManuSelectionChanged();
            }
        }
        /// <summary>
        /// Maps to BackupSetGroups.
        /// </summary>
        public bool DriveEraserSelected
        {
            get => MenuSelection == Selection.BackupSetGroups;
            set
            {
                if (MenuSelection == Selection.BackupSetGroups)
                    return;
                MenuSelection = Selection.BackupSetGroups;
                OnManuSelectionChanged();
            }
        }
        public bool RestoreSelected
        {
            get => MenuSelection == Selection.Restore;
            set
            {
                if (MenuSelection == Selection.Restore)
                    return;
                MenuSelection = Selection.Restore;
                OnManuSelectionChanged();
            }
        }
        public bool AccountSelected
        {
            // True for three selections, so the Account item stays highlighted on the
            // change-account and change-license pages; the setter checks only Account, so while
            // ChangeAccount is current an assignment moves the selection to Account and notifies.
            get => MenuSelection == Selection.Account || MenuSelection == Selection.ChangeAccount || MenuSelection == Selection.ChangeLicense;
            set
            {
                if (MenuSelection == Selection.Account)
                    return;
                MenuSelection = Selection.Account;
                OnManuSelectionChanged();
            }
        }
        public bool ProgramToolsSelected
        {
            get => MenuSelection == Selection.Settings;
            set
            {
                if (MenuSelection == Selection.Settings)
                    return;
                MenuSelection = Selection.Settings;
                OnManuSelectionChanged();
            }
        }
        public bool HelpSelected
        {
            get => MenuSelection == Selection.Help;
            set
            {
                if (MenuSelection == Selection.Help)
                    return;
                MenuSelection = Selection.Help;
                OnManuSelectionChanged();
            }
        }
        public bool BackupDetailsSelected
        {
            get => MenuSelection == Selection.BackupDetails;
            set
            {
                if (MenuSelection == Selection.BackupDetails)
                    return;
                MenuSelection = Selection.BackupDetails;
                OnManuSelectionChanged();
            }
        }
        public bool CalendarSelected
        {
            get => MenuSelection == Selection.Calendar;
            set
            {
                if (MenuSelection == Selection.Calendar)
                    return;
                MenuSelection = Selection.Calendar;
                OnManuSelectionChanged();
            }
        }
        /// <summary>
        /// A change can clear one flag and set another, so the notification for every flag is
        /// raised; virtual so a subclass can add its own.
        /// </summary>
        protected virtual void OnManuSelectionChanged()
        {
            OnPropertyChanged(nameof(DocumentEraserSelected));
            OnPropertyChanged(nameof(SupportSelected));
            OnPropertyChanged(nameof(BackupSelected));
            OnPropertyChanged(nameof(DriveEraserSelected));
            OnPropertyChanged(nameof(RestoreSelected));
            OnPropertyChanged(nameof(AccountSelected));
            OnPropertyChanged(nameof(ChangeAccountSelected));
            OnPropertyChanged("ChangeLicenseSelected");
            OnPropertyChanged(nameof(OnlineSelected));
            OnPropertyChanged("HistorySelected");
            OnPropertyChanged(nameof(ProgramToolsSelected));
            OnPropertyChanged(nameof(HelpSelected));
            OnPropertyChanged("WindowsRestoreSelected");
            OnPropertyChanged(nameof(BackupDetailsSelected));
            OnPropertyChanged(nameof(CalendarSelected));
        }
        #endregion

        /// <summary>
        /// Commands are created first so they exist when the view binds; the clock loop and the
        /// initial Content follow.
        /// </summary>
        public MainWindowViewModel()
        {
            DocumentEraserSelectedCommand = new RelayCommand(OnDocumentEraserCommand);
            DriveEraserCommand = new RelayCommand(OnDriveEraserCommand);
            ProgramToolsSelectedCommand = new RelayCommand(OnProgramToolsSelectedCommand);
            RelatedProductsSelectedCommand = new RelayCommand(OnRelatedProductsSelectedCommand);
            AboutSelectedCommand = new RelayCommand(OnAboutSelectedCommand);
            TicketCommand = new RelayCommand(OnTicketCommand);
            UpdateVersionCommand = new RelayCommand(OnUpdateVersionCommand);
            OnlineHelpCommand = new RelayCommand(OnOnlineHelpCommand);
            // Not awaited: the first clock value is set synchronously before the first await, then
            // the constructor carries on while the loop keeps running.
            UpdateClockAsync().ConfigureAwait(false);
            // Shows the initial page. Because MenuSelection already equals Home, the
            // DocumentEraserSelected assignment inside returns early and no selection
            // notifications are raised.
            OnDocumentEraserCommand(null);
        }

        #region ---Properties---

        private IViewModel _content;
        /// <summary>
        /// View model for the main area; the setter ends the lifetime of the one it replaces.
        /// </summary>
        public IViewModel Content
        {
            get => _content;
            set
            {
                var swatch = Stopwatch.StartNew();
                try
                {
                    // Reference comparison: reassigning the same instance neither disposes it nor
                    // notifies.
                    if (_content == value)
                        return;

                    // The outgoing view model is disposed before the new one is published, so a
                    // page must not be reused after it has been replaced.
                    _content?.Dispose();
                    _content = null;

                    _content = value;
                    OnPropertyChanged(nameof(Content));
                    // Also raises the nested path so bindings on Content.SubTitle refresh with the
                    // new page.
                    OnPropertyChanged($"{nameof(Content)}.{nameof(ISubTitleViewModel.SubTitle)}");
                }
                finally
                {
                    swatch.Stop();
                }
            }
        }

        private string _currentClockValue;

        public string CurrentClockValue
        {
            get => _currentClockValue;
            set
            {
                _currentClockValue = value;
                OnPropertyChanged(nameof(CurrentClockValue));
            }
        }
        private bool _newVersionAviable;

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public bool NewVersionAviable
        {
            get => _newVersionAviable;
            set
            {
                if (_newVersionAviable == value)
                    return;

                _newVersionAviable = value;
                OnPropertyChanged(nameof(NewVersionAviable));
            }
        }

        public ICommand DocumentEraserSelectedCommand { get; private set; }
        public ICommand TicketCommand { get; private set; }
        public ICommand ProgramToolsSelectedCommand { get; private set; }
        public ICommand UpdateVersionCommand { get; private set; }
        public ICommand OnlineHelpCommand { get; private set; }
        public ICommand AboutSelectedCommand { get; private set; }
        public ICommand RelatedProductsSelectedCommand { get; private set; }
        public ICommand DriveEraserCommand { get; private set; }
        #endregion

        #region ---Methods---
            #region -UpdateClockAsync-
        /// <summary>
        /// Runs for the life of the process; ConfigureAwait(true) resumes each step on the captured
        /// context, which for a view model created on the UI thread keeps the property updates on
        /// that thread.
        /// </summary>
        private async Task UpdateClockAsync()
        {
            CurrentClockValue = GetClockValue(DateTime.Now);
            // Waits out the rest of the current second so later ticks land near whole seconds: at
            // 250 ms past a second this waits 750 ms, and at 0 ms it waits a full 1000 ms.
            await Task.Delay(1000 - DateTime.Now.Millisecond).ConfigureAwait(true);

            while (true)
            {
                try
                {
                    // Any exception in a tick is swallowed so the loop never ends; the next tick
                    // comes a second later.
                    await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(true);
                    CurrentClockValue = GetClockValue(DateTime.Now);
                }
                catch (Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// The invariant culture gives the same month/day/year and 24-hour time layout whatever the
        /// user's regional settings.
        /// </summary>
        private static string GetClockValue(DateTime clockValue)
        {
            return clockValue.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        /// <summary>
        /// Reads the target from the app settings; a missing or empty value shows a message instead
        /// of starting a process.
        /// </summary>
        public void OnRelatedProductsSelectedCommand(object obj)
        {
            var url = ConfigurationManager.AppSettings.Get("RelatedProductsUrl");
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show("Site url not found.", "SecureBackup", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Hands the URL to Process.Start so the system opens it.
            Process.Start(url);
        }

        public void OnTicketCommand(object obj)
        {
            Content = new TicketViewModel();
            // Support is highlighted while the ticket page is shown; setting Content first means
            // the page is in place when the selection notifications fire.
            SupportSelected = true;
        }

        public void OnProgramToolsSelectedCommand(object obj)
        {
            Content = new ProgramToolsViewModel();
            ProgramToolsSelected = true;
        }

        public void OnDocumentEraserCommand(object obj)
        {
            Content = new DocumentEraserViewModel();
            DocumentEraserSelected = true;
        }

        public void OnUpdateVersionCommand(object obj)
        {
            Content = new UpdateAppViewModel();
            // The update page also reports Support as the current menu item.
            SupportSelected = true;
        }

        public void OnDriveEraserCommand(object obj)
        {
            Content = new DriveEraserViewModel();
            DriveEraserSelected = true;
        }

        /// <summary>
        /// Static and independent of Content: opens the about view in a modal window, and
        /// ShowDialog blocks until it closes.
        /// </summary>
        public static void OnAboutSelectedCommand(object obj)
        {
            new ContentWindowView
            {
                IsModalWindow = true,
                WindowContent = new AboutViewModel(),
            }.ShowDialog();
        }

        /// <summary>
        /// Same pattern as the related-products command, using the HelpUrl setting.
        /// </summary>
        public static void OnOnlineHelpCommand(object obj)
        {
            var url = ConfigurationManager.AppSettings.Get("HelpUrl");
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show("Help site url not found.", "SecureBackup", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            Process.Start(url);
        }
        #endregion
    }
}
