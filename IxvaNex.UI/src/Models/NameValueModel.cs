namespace IxvaNex.UI.Models
{
    /// <summary>
    /// A value with the name a list shows for it.
    /// </summary>
    public class NameValueModel<T>
    {
        public string Name { get; set; }

        public T Value { get; set; }
    }
}
