/*
 * Shows a message as a modal ContentWindowView that hosts a ModalViewModel, and returns the view
 * model's Result once the window closes.
 */
using System.Windows;
using IxvaNex.UI.ViewModels.ContentWindow;

namespace IxvaNex.UI.Views.Control
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool showInTaskbar = false)
        {
            var viewModel = new ModalViewModel(messageBoxText, button, icon);

            var win = new ContentWindowView
            {
                Title = caption,
                WindowContent = viewModel,
                ShowInTaskbar = showInTaskbar
            };

            // ShowDialog blocks until the window closes, so Result is read only after the user has
            // answered.
            win.ShowDialog();

            return viewModel.Result;
        }
    }
}
