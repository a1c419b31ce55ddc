/*
 * Five time units, minutes through years, with default values 0 to 4.
 */
namespace IxvaNex.UI.ViewModels.Controls
{
    public enum TimeTypes
    {
        Minutes,
        Hours,
        Days,
        Months,
        Years
    }
}
