/*
 * Asynchronous paging contracts. IPagingView exposes the page index and page count, plus
 * Task-returning refresh, navigation and sorting. Each of these takes an optional
 * CancellationToken that defaults to none. The generic form adds a model query, a sorting
 * function, a model-to-view projection and an observable collection of view items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace IxvaNex.UI.Models
{
    public interface IPagingView
    {
        int PageIndex { get; }

        int PageCount { get; }

        Task Refresh(CancellationToken cancellationToken = default (CancellationToken));

        Task MoveFirst(CancellationToken cancellationToken = default (CancellationToken));

        Task MoveNext(CancellationToken cancellationToken = default (CancellationToken));

        Task MoveBack(CancellationToken cancellationToken = default (CancellationToken));

        Task MoveEnd(CancellationToken cancellationToken = default (CancellationToken));

        Task MoveTo(int index, CancellationToken cancellationToken = default (CancellationToken));

        /// <summary>
        /// SortingGridBehavior awaits this with the column's SortMemberPath and a toggled
        /// direction, after marking the grid's event handled.
        /// </summary>
        Task Sorting(string sortingKey, ListSortDirection direction, CancellationToken cancellationToken = default (CancellationToken));
    }

    public interface IPagingView<TModel, TView> : IPagingView
    {
        ObservableCollection<TView> ViewCollection { get; }

        Func<TModel, TView> ViewProcessing { get; }

        Func<IEnumerable<TModel>> QueryProvider { get; }

        /// <summary>
        /// Takes the models, a sort key and a direction, and returns the models as a sequence.
        /// </summary>
        Func<IEnumerable<TModel>, string, ListSortDirection, IEnumerable<TModel>> SortingProcessing { get; }
    }
}
