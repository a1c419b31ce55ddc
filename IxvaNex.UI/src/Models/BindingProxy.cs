/*
 * Holds any object in a bindable Data property so that elements outside the visual tree can bind
 * to it through a resource; deriving from Freezable lets that resource inherit the DataContext.
 */
using System.Windows;

namespace IxvaNex.UI.Models
{
    public class BindingProxy : Freezable
    {
        #region Public properties
        public object Data
        {
            get
            {
                return GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
        #endregion

        #region Freezable
        /// <summary>
        /// Freezable requires this override so that WPF can clone or freeze the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
        #endregion
    }
}
