using System;
using System.Windows;
using System.Windows.Input;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    /// <summary>
    /// The program's message box. Each button sets Result and closes the window; closing it
    /// without a choice leaves OK for an OK box and No otherwise, never Yes. The icon is not shown.
    /// </summary>
    public class ModalViewModel : BaseViewModel, ICloseable, IContentWindowViewModel
    {
        public ModalViewModel(string text, MessageBoxButton button, MessageBoxImage icon)
        {
            Text = text;
            Button = button;
            Result = button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.No;
            ResultCommand = new RelayCommand(OnResultCommand);
        }

        public string Text { get; private set; }

        public MessageBoxButton Button { get; private set; }

        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// The parameter names the result: "OK", "Yes" or "No".
        /// </summary>
        public ICommand ResultCommand { get; private set; }

        public event EventHandler<EventArgs> RequestClose;

        public Action<ContentWindowView> ApplySettings
        {
            get
            {
                return window =>
                {
                    window.Width = 400;
                    window.SizeToContent = SizeToContent.Height;
                    window.ResizeMode = ResizeMode.NoResize;
                };
            }
        }

        private void OnResultCommand(object obj)
        {
            Result = (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), (string)obj);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
