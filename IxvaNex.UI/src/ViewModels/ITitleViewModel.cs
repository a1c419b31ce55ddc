/*
 * Exposes a single read-only Title string to implementers and views.
 */
namespace IxvaNex.UI.ViewModels
{
    public interface ITitleViewModel
    {
        string Title { get; }
    }
}
