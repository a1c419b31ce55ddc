/*
 * Forwards each DataGrid Sorting event to a bindable ICommand, passing the whole
 * DataGridSortingEventArgs as the parameter. The grid's own sort still runs unless the command
 * sets Handled on those args.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace IxvaNex.UI.Behaviours
{
    public sealed class SortingCommandBehavior : Behavior<DataGrid>
    {
        public static readonly DependencyProperty SortingCommandProperty = DependencyProperty.Register(
            "SortingCommand", typeof (ICommand), typeof (SortingCommandBehavior), new PropertyMetadata(default(ICommand)));

        public ICommand SortingCommand
        {
            get { return (ICommand) GetValue(SortingCommandProperty); }
            set { SetValue(SortingCommandProperty, value); }
        }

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
            // CanExecute is not consulted, and with no command bound this line does nothing.
            SortingCommand?.Execute(e);
        }
    }
}
