using System;
using System.Windows.Input;
using BLL.Common.Events;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    /// <summary>
    /// The erasers' progress window. Its one command cancels the job while it runs and closes the
    /// window once the job has ended (Completed, Canceling or Error: the erasers report Canceling
    /// after the work has stopped).
    /// </summary>
    public class ProgressViewModel : BaseViewModel, ICloseable
    {
        private string _state;

        public ProgressViewModel()
        {
            CancelCommand = new RelayCommand(OnCancelCommand);
        }

        public string State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        public double Progress { get; private set; }

        public int? FilesProcessed { get; private set; }

        public int? FilesCount { get; private set; }

        public string ProcessingObjectName { get; private set; }

        public string WarningMessage { get; private set; }

        public bool IsDone { get; private set; }

        public Action CancelAction { get; set; }

        public ICommand CancelCommand { get; private set; }

        public event EventHandler<EventArgs> RequestClose;

        public void UpdateProgress(ProgressArgs args)
        {
            State = args.State.ToString();
            Progress = args.Progress ?? Progress;
            FilesProcessed = args.FilesProcessed;
            FilesCount = args.FilesCount;
            ProcessingObjectName = args.ProcessingObjectName;
            WarningMessage = args.WarningMessage;
            IsDone = args.State == e_ProgressStates.Completed || args.State == e_ProgressStates.Canceling || args.State == e_ProgressStates.Error;
            // An empty name tells the bindings that every property changed.
            OnPropertyChanged(string.Empty);
        }

        private void OnCancelCommand(object obj)
        {
            if (IsDone)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                CancelAction?.Invoke();
            }
        }
    }
}
