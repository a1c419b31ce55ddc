/*
 * Publishes the attached element's rendered size as the bindable Width and Height properties. The
 * values are copied once on attach and then again on every SizeChanged event. Writing either
 * property does not resize the element; SizeSetBehaviour is the behaviour that writes a size back.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace IxvaNex.UI.Behaviours
{
    public sealed class SizeBehaviour : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof (double), typeof (SizeBehaviour), new PropertyMetadata(default(double)));

        public double Width
        {
            get { return (double) GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof (double), typeof (SizeBehaviour), new PropertyMetadata(default(double)));

        public double Height
        {
            get { return (double) GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        protected override void OnAttached()
        {
            // ActualWidth and ActualHeight are 0 until the element's first layout pass, and the
            // SizeChanged that follows that pass supplies the real size.
            Width          = AssociatedObject.ActualWidth;
            Height         = AssociatedObject.ActualHeight;
            AssociatedObject.SizeChanged += AssociatedObjectOnSizeChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= AssociatedObjectOnSizeChanged;
        }

        private void AssociatedObjectOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // NewSize is the size after layout, so, for example, a grid resized to 300 by 200
            // pushes 300 and 200 into both bindings.
            Width  = sizeChangedEventArgs.NewSize.Width;
            Height = sizeChangedEventArgs.NewSize.Height;
        }
    }
}
