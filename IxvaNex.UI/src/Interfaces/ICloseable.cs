/*
 * Exposes a single RequestClose event that carries plain EventArgs.
 */
using System;

namespace IxvaNex.UI.Interfaces
{
    public interface ICloseable
    {
        event EventHandler<EventArgs> RequestClose;
    }
}
