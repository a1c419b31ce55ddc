/*
 * Three loading states; NotLoadedYet and NotLoaded are distinct values.
 */
namespace IxvaNex.UI.Converters
{
    public enum LoadingStates
    {
        NotLoadedYet,
        Loaded,
        NotLoaded
    }
}
