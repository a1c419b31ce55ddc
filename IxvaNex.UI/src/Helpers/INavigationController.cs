/*
 * Receives the application's StartupEventArgs through a single Startup call.
 */
using System.Windows;

namespace IxvaNex.UI.Helpers
{
    public interface INavigationController
    {
        void Startup(StartupEventArgs startupEventArgs);
    }
}
