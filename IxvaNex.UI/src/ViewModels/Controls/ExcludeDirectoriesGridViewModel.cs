/*
 * Backs a grid of directories, with four commands wired in the constructor. The add command opens
 * a content window as a dialog, hosting the create view model. A static helper walks a directory
 * tree and returns every subdirectory path beneath a root, skipping branches it cannot read.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.ContentWindow;
using IxvaNex.UI.Views;

#endregion

namespace IxvaNex.UI.ViewModels.Controls
{
    public class ExcludeDirectoriesGridViewModel : HighLoadBaseViewModel
    {
        public ExcludeDirectoriesGridViewModel()
        {
            AddAccountCommand = new RelayCommand(OnAddAccountCommand);
            EditCommand = new RelayCommand(OnEditCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            NavigateCommand = new RelayCommand(OnNavigateCommand);
        }

        private void OnAddAccountCommand(object obj)
        {
            // The window's content is whatever view model GetCreateWindow returns.
            var viewModel = ExcludeDirectoryCreateEditViewModel.GetCreateWindow();

            var window = new ContentWindowView {WindowContent = viewModel};
            window.ShowDialog();
        }

        private async void OnDeleteCommand(object obj)
        {
        }

        private static void Delete(int id)
        {
        }

        private void OnEditCommand(object obj)
        {
        }

        private void OnNavigateCommand(object obj)
        {
        }

        /// <summary>
        /// Returns paths in depth-first pre-order: each subdirectory's full path, then all paths
        /// beneath it. For a root holding A (which holds A1) and B, the result is A, A\A1, B. If
        /// listing one level throws UnauthorizedAccessException or PathTooLongException, that level
        /// adds nothing. Each recursive call has its own try, so a failure stays inside its branch
        /// and sibling directories are still listed.
        /// </summary>
        private static IEnumerable<string> GetDirectories(DirectoryInfo directory)
        {
            var list = new List<string>();
            try
            {
                // TopDirectoryOnly lists one level at a time, and the attribute filter keeps only
                // directories, so depth comes solely from the recursive call.
                foreach (var subdirectory in directory.GetFileSystemInfos("*", SearchOption.TopDirectoryOnly)
                    .Where(item => item.Attributes.HasFlag(FileAttributes.Directory)))
                {
                    list.Add(subdirectory.FullName);
                    list.AddRange(GetDirectories(subdirectory as DirectoryInfo));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (PathTooLongException)
            {
            }
            return list;
        }

        public ICommand AddAccountCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public IList Directories { get; }

        public ICommand EditCommand { get; private set; }
        public ICommand NavigateCommand { get; private set; }
    }
}
