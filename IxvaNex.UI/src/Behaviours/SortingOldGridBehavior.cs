/*
 * Passes DataGrid sorting to a synchronous IPageViewModel, using the column's SortMemberPath and a
 * direction toggled from the column's current one. The event is not marked handled, so the grid's
 * default sort handling also runs.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.Behaviours
{
    public sealed class SortingOldGridBehavior : Behavior<DataGrid>
    {
        public IPageViewModel PagesModel
        {
            get { return (IPageViewModel) GetValue(PagesModelProperty); }
            set { SetValue(PagesModelProperty, value); }
        }

        public static readonly DependencyProperty PagesModelProperty = DependencyProperty.Register(
            "PagesModel", typeof (IPageViewModel), typeof (SortingOldGridBehavior), new PropertyMetadata(default(IPageViewModel)));

        protected override void OnAttached()
        {
            base.AssociatedObject.Sorting += AssociatedObject_Sorting;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Sorting -= AssociatedObject_Sorting;
        }

        private void AssociatedObject_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Direction example: Ascending asks for Descending, while Descending or an unsorted
            // column (null) asks for Ascending, so a first click sorts ascending.
            PagesModel?.Sorting(e.Column.SortMemberPath, e.Column.SortDirection != null && e.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending);
        }
    }
}
