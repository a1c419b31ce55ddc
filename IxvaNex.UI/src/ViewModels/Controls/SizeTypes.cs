/*
 * B is set to -1, so Kb is 0, Mb 1, Gb 2 and Tb 3.
 */
namespace IxvaNex.UI.ViewModels.Controls
{
    public enum SizeTypes
    {
        B = -1,
        Kb,
        Mb,
        Gb,
        Tb
    }
}
