namespace IxvaNex.UI.Models
{
    /// <summary>
    /// View model an IWindowView hosts.
    /// </summary>
    public interface IView
    {
    }
}
