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
    /// Forwards DataGrid sorting to an asynchronous IPagingView and marks the event handled once
    /// the model has sorted.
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
            await pagesModel.Sorting(e.Column.SortMemberPath, e.Column.SortDirection != null && e.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending).ConfigureAwait(true);
            // Handled is set only after the await, when the grid's Sorting event has already
            // returned, so the grid may still apply its own sort.
            e.Handled = true;
        }
    }
}
