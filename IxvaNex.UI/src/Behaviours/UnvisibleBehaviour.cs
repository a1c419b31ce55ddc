/*
 * Hides the attached element on attach, then shows it again 250 ms later.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;

namespace IxvaNex.UI.Behaviours
{
    public sealed class UnvisibleBehaviour : Behavior<FrameworkElement>
    {
        protected override async void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Visibility = Visibility.Hidden;
            // Hidden keeps the element's layout space. ConfigureAwait(true) resumes on the UI
            // thread, which the Visibility write requires.
            await Task.Delay(TimeSpan.FromMilliseconds(250)).ConfigureAwait(true);
            AssociatedObject.Visibility = Visibility.Visible;
        }
    }
}
