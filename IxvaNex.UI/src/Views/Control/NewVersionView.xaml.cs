/*
 * When the window loads, it fixes its size and places itself near the bottom-right corner of the
 * screen work area. It closes when its ICloseable DataContext raises RequestClose.
 */
using System.Windows;
using IxvaNex.UI.Interfaces;

namespace IxvaNex.UI.Views.Control
{
    /// <summary>
    /// Interaction logic for NewVersionView.xaml
    /// </summary>
    public partial class NewVersionView : Window
    {
        public NewVersionView()
        {
            InitializeComponent();
            Loaded += NewVersionView_Loaded;
        }

        private void NewVersionView_Loaded(object sender, RoutedEventArgs e)
        {
            var workingArea = SystemParameters.WorkArea;

            // Falls back to 150 when the window has not been measured yet and reports a size of 0.
            var winHeight = ActualHeight > 0 ? ActualHeight : 150;
            var winWidth = ActualWidth > 0 ? ActualWidth : 150;

            MaxHeight = MinHeight = winHeight;
            MaxWidth = MinWidth = winWidth;

            // For example, with a work area bottom of 1040 and a height of 150, Top is 865; with a
            // right edge of 1920 and a width of 300, Left is 1610.
            Top = workingArea.Bottom - winHeight - 25;
            Left = workingArea.Right - winWidth - 10;

            // DataContext has to be set before Loaded fires; a DataContext assigned later is never
            // connected to Close.
            if (DataContext is ICloseable)
            {
                (DataContext as ICloseable).RequestClose += (s, e2) => Close();
            }
        }
    }
}
