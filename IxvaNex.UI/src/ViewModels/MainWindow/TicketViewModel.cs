/*
 * Backs the support feedback form: a fixed title and subtitle, form fields bound to the view, and
 * a send command that validates while showing a busy state. The constructor starts two loaders
 * without awaiting them; both only switch IsBusy on and off. Each form property returns a constant
 * and treats an assignment only as a signal to raise change notifications.
 */
using IxvaNex.UI.Models;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class TicketViewModel : HighLoadBaseViewModel, ISubTitleViewModel, ITitleViewModel
    {
        #region ---Fields---
        /// <summary>
        /// 1024 * 1024 * 20 = 20,971,520 bytes, that is 20 MiB, held as a long.
        /// </summary>
        private const long TicketAttachmentsMaxLength = 1024 * 1024 * 20;
        #endregion

        #region ---Constructors---



        public TicketViewModel()
        {
            Title = "Support";
            SubTitle = "Feedback";
            SendCommand = new RelayCommand(OnSendCommand);

            // Neither method awaits anything, so both run to completion synchronously here and the
            // tasks they return are already complete.
            UpdateCaseTypesAsync().ConfigureAwait(false);
            UpdateOperatingSystemsAsync().ConfigureAwait(false);
            
        }
        #endregion

        #region ---Methods---
        #region -UpdateOperatingSystemsAsync-

        private async Task UpdateOperatingSystemsAsync()
        {
            try
            {
                IsBusy = true;
            }
            catch (Exception) { }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region -UpdateCaseTypesAsync-

        private async Task UpdateCaseTypesAsync()
        {
            try
            {
                IsBusy = true;
            }
            catch (Exception) { }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        /// <summary>
        /// Marks the form valid before the base check runs, so the result is whatever base.Validate
        /// decides with IsValid already true.
        /// </summary>
        public override Task<bool> Validate()
        {
            IsValid = true;
            return base.Validate();
        }

        /// <summary>
        /// async void, so no caller can observe a failure; exceptions are caught here and passed to
        /// App.OnException, and the finally clears IsBusy after the early return, the normal return
        /// and an error alike.
        /// </summary>
        private async void OnSendCommand(object obj)
        {
            try
            {
                IsBusy = true;
                if (!await Validate())
                {
                    return;
                }
                return;
            }
            catch (AggregateException ex)
            {
                // An AggregateException is unwrapped so each inner exception is reported on its
                // own.
                foreach (var item in ex.InnerExceptions)
                    App.OnException(item);
            }
            catch (Exception ex)
            {
                App.OnException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region ---Properties---
        /// <summary>
        /// The getter always returns 0 and the assigned value is not stored; a set only raises
        /// notifications for CaseType and AdditionalInfoVisible, making bindings re-read both.
        /// </summary>
        public int CaseType
        {
            get => default(int);
            set

            {
                OnPropertyChanged(nameof(CaseType));
                OnPropertyChanged("AdditionalInfoVisible");
            }
        }
        /// <summary>
        /// Like the other text fields below, this reads as an empty string, and a set only raises
        /// its own change notification.
        /// </summary>
        public string Description
        {
            get =>string.Empty;
            set
            {
                OnPropertyChanged(nameof(Description));
            }
        }
        public string Email
        {
            get =>string.Empty;
            set
            {
                OnPropertyChanged(nameof(Email));
            }
        }
        public string FName
        {
            get =>string.Empty;
            set
            {
                OnPropertyChanged(nameof(FName));
            }
        }
        public string InstalledVersion
        {
            get =>string.Empty;
            set
            {
                OnPropertyChanged(nameof(InstalledVersion));
            }
        }
        public string Subject
        {
            get =>string.Empty;
            set
            {
                OnPropertyChanged(nameof(Subject));
            }
        }
        public ICommand SendCommand { get; private set; }
        public ICommand AttachCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public string SubTitle { get; }
        public string Title { get; }
        #endregion
    }
}
