/*
 * Presents a choice about a RestoreFullModel and records the answer on the model. Rewrite sets
 * Model.IsRewrite to true, OtherName sets it to false, and Cancel sets IsCanceled instead. Each
 * command then raises RequestClose. A ContentWindowView hosting this view model through
 * WindowContent subscribes to RequestClose and calls ApplySettings, which sizes the window and
 * makes it modal.
 */
using System;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;

namespace IxvaNex.UI.ViewModels
{
    public class RestoreRewriteViewModel : BaseViewModel, ICloseable, IContentWindowViewModel
    {
        public RestoreRewriteViewModel(RestoreFullModel model)
        {
            Model = model;
            // The height of 200 is only a starting value, because SizeToContent.Height then lets
            // the content decide the height while the width stays at 600; IsModalWindow = true
            // makes the window the App.Controller.ModalWindow.
            ApplySettings = (window) =>
            {
                window.Height = 200;
                window.Width = 600;
                window.SizeToContent = System.Windows.SizeToContent.Height;
                window.ResizeMode = System.Windows.ResizeMode.NoResize;
                window.IsModalWindow = true;
            };

            RewriteCommand = new RelayCommand(OnRewriteCommand);
            OtherNameCommand = new RelayCommand(OnOtherNameCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
        }

        #region Property

        public Action<ContentWindowView> ApplySettings { get; }

        public RestoreFullModel Model { get; }

        private bool _isCanceled;
        public bool IsCanceled
        {
            get
            {
                return _isCanceled;
            }
            set
            {
                _isCanceled = value;
                OnPropertyChanged("IsCanceled");
            }
        }

        #endregion

        #region Command

        public RelayCommand RewriteCommand { get; private set; }
        public RelayCommand OtherNameCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        #endregion 

        #region Event

        private void OnCancelCommand(object obj)
        {
            // Cancel leaves Model.IsRewrite unchanged, so IsCanceled is the only sign that neither
            // choice was made.
            IsCanceled = true;
            OnCloseWindow();
        }

        private void OnOtherNameCommand(object obj)
        {
            Model.IsRewrite = false;
            OnCloseWindow();
        }

        private void OnRewriteCommand(object obj)
        {
            Model.IsRewrite = true;
            OnCloseWindow();
        }

        public event EventHandler<EventArgs> RequestClose;

        private void OnCloseWindow()
        {
            // When nothing is subscribed, the commands still update state but no window closes.
            if (RequestClose == null) return;

            RequestClose(this, new EventArgs());
        }

        #endregion
    }
}
