/*
 * Mirrors the attached control's focus into the bindable IsFocused property. OnAttached subscribes
 * to GotFocus and LostFocus, and OnDetaching removes both handlers. The flow is one-way: setting
 * IsFocused from a binding does not move focus, because the property has no change callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IxvaNex.UI.Behaviours
{
    public class FocusBehavior : Behavior<Control>
    {
        public bool IsFocused
        {
            get { return (bool) GetValue(IsFocusedProperty); }
            set { SetValue(IsFocusedProperty, value); }
        }

        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register(
            "IsFocused", typeof (bool), typeof (FocusBehavior), new PropertyMetadata(false));

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.GotFocus  += AssociatedObject_GotFocus;
            base.AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            // Seeds the value at attach time, since focus gained before attaching raised no event
            // that these handlers saw.
            IsFocused                       = base.AssociatedObject.IsFocused;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.GotFocus  -= AssociatedObject_GotFocus;
            base.AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            base.OnDetaching();
        }
    }
}
