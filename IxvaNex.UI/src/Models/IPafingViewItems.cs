/*
 * A settable view page index, a single-page flag, and RelayCommands that move to the first, next,
 * previous and last page.
 */
namespace IxvaNex.UI.Models
{
    public interface IPafingViewItems
    {
        int ViewPageIndex { get; set; }

        bool IsNotSinglePage { get; }

        RelayCommand MoveFirstCommand { get;}

        RelayCommand MoveNextCommand { get; }

        RelayCommand MoveBackCommand { get; }

        RelayCommand MoveEndCommand { get; }
    }
}
