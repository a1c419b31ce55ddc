/*
 * Extends MenuItem with two image dependency properties, ImageSource and SelectedImageSource,
 * which both default to null. The class adds no behaviour of its own; it only stores the two
 * images so that styles, templates or bindings can read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IxvaNex.UI.Views.Control
{
    public class MainWindowMenuItem : MenuItem
    {
        #region ImageSource

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(MainWindowMenuItem), new PropertyMetadata(null));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        #endregion

        #region SelectedImageSource

        public static readonly DependencyProperty SelectedImageSourceProperty =
            DependencyProperty.Register("SelectedImageSource", typeof(ImageSource), typeof(MainWindowMenuItem), new PropertyMetadata(null));

        public ImageSource SelectedImageSource
        {
            get { return (ImageSource)GetValue(SelectedImageSourceProperty); }
            set { SetValue(SelectedImageSourceProperty, value); }
        }

        #endregion
    }
}
