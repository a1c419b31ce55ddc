/*
 * Adds a read-only SubTitle alongside the Title from ITitleViewModel.
 */
namespace IxvaNex.UI.ViewModels
{
    public interface ISubTitleViewModel : ITitleViewModel
    {
        string SubTitle { get; }
    }
}
