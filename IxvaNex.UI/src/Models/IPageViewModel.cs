/*
 * Synchronous paging: refresh, step or jump between pages, and sort by key and direction.
 * SortingOldGridBehavior calls Sorting.
 */
using System.ComponentModel;

namespace IxvaNex.UI.Models
{
    public interface IPageViewModel
    {
        bool IsNotSinglePage { get; }

        void Sorting(string sortingKey, ListSortDirection direction);

        void Refresh();

        void MoveNext();

        void MoveBack();

        void MoveBegin();

        void MoveEnd();

        void MoveTo(int index);
    }
}
