/*
 * Shows the application version and the configured portal address for an about window, and opens
 * that address on request. The constructor reads both values once. NavigateCommand and
 * ShowPortalUrl then work from PortalUrl.
 */
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Models.TreeView;
using IxvaNex.UI.Views;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class AboutViewModel : BaseViewModel, IContentWindowViewModel
    {
        #region Constructors

        public AboutViewModel()
        {
            // Version comes from the WPF resource assembly's name and is formatted by
            // Version.ToString.
            Version = System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
            // A missing or empty "SiteUrl" setting only shows a warning. Construction goes on with
            // PortalUrl left null or empty.
            PortalUrl = ConfigurationManager.AppSettings.Get("SiteUrl");
            if (String.IsNullOrEmpty(PortalUrl))
            {
                IxvaNex.UI.Views.Control.MessageBox.Show("Online portal url not found.", "SecureShredder", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
            }

            NavigateCommand = new RelayCommand(OnNavigateCommand);
        }

        #endregion

        #region MyRegion

        protected virtual void OnNavigateCommand(Object obj)
        {
            // With an empty URL the command does nothing instead of starting a process.
            if (!String.IsNullOrEmpty(PortalUrl))
            {
                System.Diagnostics.Process.Start(PortalUrl);
            }
        }

        #endregion

        #region Properties

        public ICommand NavigateCommand { get; set; }

        public String Version { get; set; }

        public String PortalUrl { get; set; }

        public String ShowPortalUrl
        {
            get { return PortalUrl.Replace("http:", string.Empty).Replace("https:", string.Empty).Trim(' ', '/'); }
        }

        public Action<ContentWindowView> ApplySettings
        {
            get
            {
                return window =>
                {
                    window.Width = 370d;
                    window.Height = 480d;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.IsModalWindow = true;
                };
            }
        }

        #endregion
    }
}
