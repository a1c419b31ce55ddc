/*
 * Adds an OnClosing hook, which can cancel through CancelEventArgs, and an OnClosed hook to
 * ICloseable.
 */
using System.ComponentModel;

namespace IxvaNex.UI.Interfaces
{
     public interface ICloseableExpresion : ICloseable
    {
        void OnClosed();

        void OnClosing(CancelEventArgs e);
    }
}
