using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.Behaviours
{
    /// <summary>
    /// Forwards DataGrid sorting to an asynchronous IPagingView and marks the event handled, so
    /// only the model sorts.
    /// </summary>
    public sealed class SortingGridBehavior : Behavior<DataGrid>
    {
        public IPagingView PagesModel
        {
            get { return (IPagingView) GetValue(PagesModelProperty); }
            set { SetValue(PagesModelProperty, value); }
        }

        public static readonly DependencyProperty PagesModelProperty = DependencyProperty.Register(
            "PagesModel", typeof (IPagingView), typeof (SortingGridBehavior), new PropertyMetadata(default(IPagingView)));

        protected override void OnAttached()
        {
            base.AssociatedObject.Sorting += AssociatedObject_Sorting;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Sorting -= AssociatedObject_Sorting;
        }

        /// <summary>
        /// async void is what an event handler allows; an exception from Sorting surfaces on the
        /// dispatcher.
        /// </summary>
        private async void AssociatedObject_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var pagesModel = PagesModel;
            if (pagesModel == null) return;
            // The next direction is taken from the column's current state: Ascending becomes
            // Descending, otherwise Ascending.
            var direction = e.Column.SortDirection != null && e.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            // Handled is set before the await, while the grid's Sorting event is still running,
            // so the grid leaves the sort to the model; the column shows the new direction.
            e.Handled = true;
            e.Column.SortDirection = direction;
            await pagesModel.Sorting(e.Column.SortMemberPath, direction).ConfigureAwait(true);
        }
    }
}
