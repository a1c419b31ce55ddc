/*
 * Links a WebBrowser to bindings in both directions. Setting CurrentUrl navigates the browser. The
 * browser's Navigating and Navigated events write Uri and CurrentUrl back and run the matching
 * commands, each receiving the target Uri. Both handlers are subscribed in OnAttached and removed
 * in OnDetaching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Navigation;

namespace IxvaNex.UI.Behaviours
{
    public class WebBrowserCurrentUrlBehaviour : Behavior<WebBrowser>
    {
        public static readonly DependencyProperty CurrentUrlProperty = DependencyProperty.Register(
            "CurrentUrl", typeof (Uri), typeof (WebBrowserCurrentUrlBehaviour), new PropertyMetadata(default(Uri), CurrentUrlPropertyChanged));

        public Uri CurrentUrl
        {
            get { return (Uri) GetValue(CurrentUrlProperty); }
            set { SetValue(CurrentUrlProperty, value); }
        }

        private static void CurrentUrlPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var requestedUri  = dependencyPropertyChangedEventArgs.NewValue as Uri;
            var behavior      = dependencyObject as WebBrowserCurrentUrlBehaviour;

            // A null Uri is ignored, so clearing the binding does not navigate. No navigation
            // starts when Source already equals the requested Uri, which can stop the Navigated
            // write-back from navigating again.
            if (behavior == null || requestedUri == null || behavior.AssociatedObject.Source == requestedUri)
            {
                return;
            }

            behavior.AssociatedObject.Navigate(requestedUri);
        }

        /// <summary>
        /// Uri is written only by the Navigating handler. It has no change callback, so setting it
        /// from a binding does not navigate.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register(
            "Uri", typeof (Uri), typeof (WebBrowserCurrentUrlBehaviour),new PropertyMetadata(default(Uri)));

        public Uri Uri
        {
            get { return (Uri) GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public static readonly DependencyProperty NavigatedCommandProperty = DependencyProperty.Register(
            "NavigatedCommand", typeof (ICommand), typeof (WebBrowserCurrentUrlBehaviour), new PropertyMetadata(default(ICommand)));

        public ICommand NavigatedCommand
        {
            get { return (ICommand) GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }

        public static readonly DependencyProperty NavigatingCommandProperty = DependencyProperty.Register(
            "NavigatingCommand", typeof (ICommand), typeof (WebBrowserCurrentUrlBehaviour), new PropertyMetadata(default(ICommand)));

        public ICommand NavigatingCommand
        {
            get { return (ICommand) GetValue(NavigatingCommandProperty); }
            set { SetValue(NavigatingCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.Navigated  += AssociatedObject_Navigated;
            base.AssociatedObject.Navigating += AssociatedObject_Navigating;
            base.OnAttached();
        }

        private void AssociatedObject_Navigated(object sender, NavigationEventArgs e)
        {
            // Both the write-back and the command are skipped when NavigatedCommand is null, so
            // CurrentUrl then keeps its last bound value.
            if (NavigatedCommand != null)
            {
                CurrentUrl = e.Uri;
                NavigatedCommand.Execute(e.Uri);
            }
        }

        private void AssociatedObject_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (NavigatingCommand != null)
            {
                Uri = e.Uri;
                // The command gets only the target Uri, not the event args, so it cannot cancel
                // the navigation through e.Cancel.
                NavigatingCommand.Execute(e.Uri);
            }
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Navigated  -= AssociatedObject_Navigated;
            base.AssociatedObject.Navigating -= AssociatedObject_Navigating;
            base.OnDetaching();
        }
    }
}
