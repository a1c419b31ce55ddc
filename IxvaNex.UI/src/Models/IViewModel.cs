/*
 * Disposable, change-notifying view model with settable IsValid and IsInvalid flags, an Error
 * string and an asynchronous Validate.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IxvaNex.UI.Models
{
    public interface IViewModel : IDisposable, INotifyPropertyChanged
    {
        bool IsValid { get; set; }

        bool IsInvalid { get; set; }

        string Error { get; }

        Task<bool> Validate();
    }
}
