/*
 * Modal folder picker: the user ticks folders in the tree held by the base class, and Start turns
 * the ticks into a list of full paths. Start validates, collects SelectedFolders, marks IsStarted
 * and closes through the same path as Cancel. The caller tells the two apart only by IsStarted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;
using IxvaNex.UI.Models.TreeView;
using IxvaNex.UI.ViewModels.Controls;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class AddDirectoriesViewModel : SelectFolderBaseViewModel, IContentWindowViewModel, ICloseable
    {
        #region Constructors

        public AddDirectoriesViewModel() : this(Enumerable.Empty<String>())
        {

        }

        public AddDirectoriesViewModel(IEnumerable<String> directories)
        {
            // Stays empty until Validate runs, so reading it after a cancel yields no paths rather
            // than null.
            SelectedFolders = Enumerable.Empty<String>();
            StartCommand = new RelayCommand(OnStartCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);

            UpdateFolders(directories);
            Update();
        }

        #endregion

        #region Properties

        public bool IsStarted { get; private set; }

        public Action<ContentWindowView> ApplySettings
        {
            get
            {
                return window =>
                {
                    // The chained assignment makes the starting size also the minimum the user can
                    // shrink to.
                    window.Height = window.MinHeight = 390d;
                    window.Width = window.MinWidth = 375d;
                    window.ResizeMode = ResizeMode.CanResize;
                    window.WindowStyle = WindowStyle.SingleBorderWindow;
                    window.IsModalWindow = true;
                };
            }
        }

        #endregion

        #region Commands

        public RelayCommand StartCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        #endregion

        #region Events

        public event System.EventHandler<System.EventArgs> RequestClose;

        #endregion

        #region Command's methods

        private void OnCancelCommand(object obj)
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Failed validation leaves IsStarted false and the window open. Because the method is
        /// async void, exceptions from Validate are not returned to the command's caller.
        /// </summary>
        private async void OnStartCommand(object obj)
        {
            if (!await Validate())
            {
                return;
            }
            IsStarted = true;
            OnCancelCommand(obj);
        }

        #endregion

        #region Methods

        public override Task<bool> Validate()
        {
            IsValid = true;

            // Only BaseFolderViewItem roots are asked for their selected folders. ToArray fixes
            // the list as it stands at this moment.
            SelectedFolders = Folders.OfType<BaseFolderViewItem>().SelectMany(x => x.GetSelectedItems(TreeViewItemTypes.Folders)).Select(x => x.FullName).ToArray();

            return base.Validate();
        }

        #endregion
    }
}
