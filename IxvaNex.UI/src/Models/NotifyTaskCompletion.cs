namespace IxvaNex.UI.Models
{
    /// <summary>
    /// Result of a background task, for binding. Only the backup models' screens, which nothing
    /// opens, name it.
    /// </summary>
    public class NotifyTaskCompletion<T>
    {
    }
}
