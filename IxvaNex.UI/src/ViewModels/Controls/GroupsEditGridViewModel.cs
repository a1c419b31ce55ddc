/*
 * Grid view model for groups. Its constructor wires only AddAccountCommand, which opens a content
 * window as a dialog; the other commands and Sources are exposed read-only for binding.
 */
using System.Collections;
using System.Windows.Input;
using IxvaNex.UI.Models;
using IxvaNex.UI.Views;

namespace IxvaNex.UI.ViewModels.Controls
{
    public class GroupsEditGridViewModel : HighLoadBaseViewModel
    {
        public GroupsEditGridViewModel()
        {
            AddAccountCommand = new RelayCommand(OnAddAccountCommand);
        }

        private void OnAddAccountCommand(object obj)
        {
            var window = new ContentWindowView();
            window.ShowDialog();
        }

        public ICommand AddAccountCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public IList Sources { get; }
    }
}
