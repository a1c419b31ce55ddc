/*
 * Declares a single parameterless OnLoaded callback for implementers.
 */
namespace IxvaNex.UI.Interfaces
{
    public interface ILoaded
    {
        void OnLoaded();
    }
}
