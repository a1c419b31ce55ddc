/*
 * Step view model that adds a name, an annotation, an icon, checked and enabled flags, navigation
 * bar and sticker visibility, and a read-only vertical scroll bar setting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.Controls
{
    public interface IStepViewModel : IViewModel
    {
        string StepName { get; set; }

        string Annotation { get; set; }

        bool IsNavigationBarVisible { get; set; }

        ScrollBarVisibility VerticalScrollBarVisibility { get; }

        ImageSource StepIcon { get; set; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }

        Visibility StickerVisibility { get; set; }
    }
}
