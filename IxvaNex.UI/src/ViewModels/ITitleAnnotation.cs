/*
 * Exposes a single read-only TitleAnnotation string to implementers.
 */
namespace IxvaNex.UI.ViewModels
{
    public interface ITitleAnnotation
    {
        string TitleAnnotation { get; }
    }
}
