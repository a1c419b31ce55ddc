/*
 * Supplies an action that applies settings to a ContentWindowView instance.
 */
using System;
using IxvaNex.UI.Views;

namespace IxvaNex.UI.ViewModels
{
    public interface IContentWindowViewModel
    {
        Action<ContentWindowView> ApplySettings { get; }
    }
}
