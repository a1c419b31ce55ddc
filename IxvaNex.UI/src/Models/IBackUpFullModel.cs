/*
 * Exposes TotalSize as a settable NotifyTaskCompletion that wraps a 64-bit value.
 */
using System;
namespace IxvaNex.UI.Models
{
    public interface IBackUpFullModel
    {
        NotifyTaskCompletion<Int64> TotalSize { get; set; }
    }
}
