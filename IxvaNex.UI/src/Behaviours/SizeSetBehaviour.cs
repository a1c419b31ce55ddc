using System.Windows;
using System.Windows.Interactivity;

namespace IxvaNex.UI.Behaviours
{
    /// <summary>
    /// Exposes Width and Height for binding, with change callbacks that write the new value to the
    /// attached element.
    /// </summary>
    public sealed class SizeSetBehaviour : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof (double), typeof (SizeSetBehaviour), new PropertyMetadata(default(double), WidthPropertyChanged));

        public double Width
        {
            get { return (double) GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof (double), typeof (SizeSetBehaviour), new PropertyMetadata(default(double), HeightPropertyChanged));

        public double Height
        {
            get { return (double) GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        private static void WidthPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var behavior = dependencyObject as SizeSetBehaviour;
            // NewValue is boxed, so "as double?" yields null only for a non-double value; the
            // guard then skips the write, as it does before the behaviour is attached.
            var width    = dependencyPropertyChangedEventArgs.NewValue as double?;
            if (behavior == null || width == null || behavior.AssociatedObject == null) return;
            behavior.AssociatedObject.Width = width.Value;
        }

        private static void HeightPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var behavior = dependencyObject as SizeSetBehaviour;
            var height   = dependencyPropertyChangedEventArgs.NewValue as double?;
            if (behavior == null || height == null || behavior.AssociatedObject == null) return;
            behavior.AssociatedObject.Height = height.Value;
        }
    }
}
