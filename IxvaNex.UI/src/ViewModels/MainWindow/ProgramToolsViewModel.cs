/*
 * Content view model for the program tools page; it starts with the general tab marked as
 * selected.
 */
using IxvaNex.UI.ViewModels.Controls;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    class ProgramToolsViewModel : HighLoadStepViewModel
    {
        public ProgramToolsViewModel()
        {
            IsGeneralTabSelected = true;
        }

        public bool IsGeneralTabSelected { get; set; }

    }
}
