/*
 * Backs a modal progress window for a scan: Value holds the progress shown, and CancelCommand lets
 * the user stop the work. The window's lifecycle calls OnLoaded, OnClosing and OnClosed, and each
 * forwards to an optional delegate set by the caller. The caller also supplies the
 * CancellationTokenSource that the cancel button triggers.
 */
using System;
using System.ComponentModel;
using System.Threading;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class ScanProcessViewModel : BaseViewModel, ILoaded, ICloseableExpresion, IContentWindowViewModel
    {
        private double _value;
        private bool _isCancelEnable;
        
        public ScanProcessViewModel()
            : this(null)
        { }

        /// <summary>
        /// The parameterless constructor passes null, so OnLoaded then does nothing. The cancel
        /// button starts enabled and the progress starts at 0.
        /// </summary>
        public ScanProcessViewModel(Action loadedAction)
        {
            LoadedAction = loadedAction;
            Value = 0;
            IsCancelEnable = true;
            CancelCommand = new RelayCommand(OnCancelCommand);
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public bool IsCancelEnable
        {
            get { return _isCancelEnable; }
            private set
            {
                _isCancelEnable = value;
                OnPropertyChanged("IsCancelEnable");
            }
        }

        public Action LoadedAction { get; set; }
        public Action<CancelEventArgs> CancelingAction { get; set; }
        public Action CanceledAction { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// Returns a new delegate on each read. It fixes the width at 365, lets the height follow
        /// the content with a minimum of 100, disables resizing and marks the window modal.
        /// </summary>
        public Action<ContentWindowView> ApplySettings
        {
            get
            {
                return window =>
                {
                    window.Width = 365;
                    window.MinHeight = 100;
                    window.ResizeMode = System.Windows.ResizeMode.NoResize;
                    window.SizeToContent = System.Windows.SizeToContent.Height;
                    window.IsModalWindow = true;
                };
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        public event EventHandler<EventArgs> RequestClose;

        public void OnLoaded()
        {
            if (LoadedAction != null)
                LoadedAction();
        }

        /// <summary>
        /// The exception is not used; only the parameterless OnError is called.
        /// </summary>
        public void OnError(Exception e)
        {
            OnError();
        }

        /// <summary>
        /// If IsValid is true and a token source is set, the click requests cancellation and turns
        /// IsCancelEnable off. Otherwise it asks the view to close by raising RequestClose, if
        /// anyone is subscribed.
        /// </summary>
        private void OnCancelCommand(object obj)
        {
            if (IsValid && CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
                IsCancelEnable = false;
            }
            else
            {
                if (RequestClose != null)
                    RequestClose(this, EventArgs.Empty);
            }
        }

        public void OnClosed()
        {
            if (CanceledAction != null)
                CanceledAction();
        }

        /// <summary>
        /// Passes the closing arguments on, so CancelingAction can read or set e.Cancel.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            if (CancelingAction != null)
                CancelingAction(e);
        }
    }
}
