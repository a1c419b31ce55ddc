/*
 * Backs a modal dialog for picking folders to scan. Starting runs Validate, which collects the
 * full paths of all folders checked at any depth of the tree into SelectedFolders and calls
 * OnError when none are checked. After that, the task from the base Validate decides the outcome.
 * On success, IsStarted is set and the window closes by the same route as Cancel. The owner tells
 * a start from a cancel by reading IsStarted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.Models.TreeView;
using IxvaNex.UI.Views;
using System.Collections.Generic;
using IxvaNex.UI.ViewModels.Controls;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class ScanStartAllViewModel : SelectFolderBaseViewModel, ICloseable, IContentWindowViewModel
    {
        #region Properties
        public bool IsStarted { get; private set; }

        public System.Action<ContentWindowView> ApplySettings
        {
            get
            {
                return (x) =>
                    {
                        x.Height = x.MinHeight = 390;
                        x.Width = x.MinWidth = 375;
                        x.ResizeMode = System.Windows.ResizeMode.CanResize;
                        x.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                        x.IsModalWindow = true;
                    };
            }
        }
        #endregion

        #region Commands
        public RelayCommand StartCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
        #endregion

        #region Events
        public event EventHandler<EventArgs> RequestClose;
        #endregion

        /// <summary>
        /// SelectedFolders starts out empty so that it is never null before validation; the given
        /// folders go to UpdateFolders before Update builds the view.
        /// </summary>
        public ScanStartAllViewModel(IEnumerable<string> selectedFolders = null)
        {
            this.SelectedFolders = Enumerable.Empty<string>();

            this.StartCommand = new RelayCommand(OnStartCommand);
            this.CancelCommand = new RelayCommand(OnCancelCommand);

            this.UpdateFolders(selectedFolders);
            this.Update();
        }

        private void OnCancelCommand(object obj)
        {
            if (this.RequestClose != null) 
            {
                this.RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This is async void because commands cannot await; when validation fails, the window
        /// stays open and IsStarted stays false.
        /// </summary>
        private async void OnStartCommand(object obj)
		{
            if(!(await this.Validate()))
            {
                return;
            }

            IsStarted = true;
            // Closing reuses the cancel path, so IsStarted is the only thing that marks the close
            // as a start.
            this.OnCancelCommand(obj); 			
        }

        public override Task<bool> Validate()
        {
            this.IsValid = true;

            // OfType skips tree entries that are not folder items, and AllDirectories also
            // collects checked subfolders at any depth.
            this.SelectedFolders = this.Folders.OfType<BaseFolderViewItem>().SelectMany(x => x.GetSelectedItems(TreeViewItemTypes.Folders, SearchOption.AllDirectories))
                                                                            .Select(x => x.FullName).ToArray();

            if (!this.SelectedFolders.Any())
            {
                OnError();
            }

            return base.Validate();
        }
    }
}
