/*
 * Modal tool-window dialog with one command. The command records that the user accepted an
 * upgrade, sets the controller's restart-message flag and asks its host to close.
 */
using System;
using IxvaNex.UI.Models;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Views;
using System.Windows;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class AccessViewModel : BaseViewModel, ICloseable, IContentWindowViewModel
    {
        #region Constructors

        public AccessViewModel()
        {
            // SizeToContent.Height lets the content decide the height, so the 200 given here is
            // replaced once the content is measured. Only the width stays fixed.
            ApplySettings = window =>
            {
                window.Height = 200d;
                window.Width = 300d;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.SizeToContent = SizeToContent.Height;
                window.IsModalWindow = true;
                window.WindowStyle = WindowStyle.ToolWindow;
            };
            UpgradeLicenceCommand = new RelayCommand(OnUpgradeLicenceCommand);
        }

        #endregion

        #region Commands
        public bool IsAcceptedUpgrage { get; private set; }

        public RelayCommand UpgradeLicenceCommand { get; private set; }

        #endregion

        #region Events

        public event EventHandler<EventArgs> RequestClose;

        #endregion

        #region Command's methods

        public Action<ContentWindowView> ApplySettings { get; }

        private void OnUpgradeLicenceCommand(object obj)
        {
            // Both flags are set before RequestClose is raised, so a handler reading
            // IsAcceptedUpgrage already sees true.
            IsAcceptedUpgrage = true;
            App.Controller.IsShowRestartMessage = true;
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
