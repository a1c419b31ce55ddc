/*
 * Three-way confirmation dialog for a delete: keep data, delete, or cancel. Each command stores
 * its choice in Result and then raises RequestClose, so the host reads Result once the window
 * closes.
 */
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class DeleteConfirmDialogViewModel : BaseViewModel, IContentWindowViewModel, ICloseable
    {
        public enum DialogResult{ KeepData, Delete, Cancel }

        public DeleteConfirmDialogViewModel()
        {
            // Cancel is the default, so a window closed without any of the three commands reports
            // Cancel.
            Result = DialogResult.Cancel;
            // Converts the system warning icon from its Win32 handle into a WPF BitmapSource,
            // taking the whole icon.
            WarningIcon = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            KeepDataCommand = new RelayCommand(OnKeepDataCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
        }

        public ICommand KeepDataCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public Action<ContentWindowView> ApplySettings { get { return OnApplySettings; } }
        public BitmapSource WarningIcon { get; set; }

        public DialogResult Result { get; private set; }

        private void OnApplySettings(ContentWindowView contentWindowView)
        {
            contentWindowView.Width = 445;
            // Only the width is fixed; the height follows the content.
            contentWindowView.SizeToContent = SizeToContent.Height;
            contentWindowView.ResizeMode = ResizeMode.NoResize;
            contentWindowView.IsModalWindow = true;
        } 

        private void OnCancelCommand(Object obj)
        {
            Result = DialogResult.Cancel;
            OnRequestClose();
        }

        private void OnDeleteCommand(Object obj)
        {
            Result = DialogResult.Delete;
            OnRequestClose();
        }

        private void OnKeepDataCommand(Object obj)
        {
            Result = DialogResult.KeepData;
            OnRequestClose();
        }


        public event EventHandler<EventArgs> RequestClose;
        protected virtual void OnRequestClose()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot lead to a null invocation.
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
