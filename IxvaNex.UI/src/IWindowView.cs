/*
 * A disposable window that holds an IView, set through SetViewModel or SetViewModelBeforeDispose,
 * with Show, Close and a close command.
 */
using System;
using System.Windows.Input;
using IxvaNex.UI.Models;

namespace IxvaNex.UI
{
    public interface IWindowView : IDisposable
    {
        IView ViewModel { get; }

        ICommand CloseWindowCommand { get; }

        void SetViewModel(IView viewModel);
        void SetViewModelBeforeDispose(IView viewModel);
        void Show();
        void Close();
    }
}
