using System.Runtime.CompilerServices;

namespace IxvaNex.UI.ViewModels.Controls.Restore
{
    /// <summary>
    /// Base of the restore tree nodes.
    /// </summary>
    public abstract class RestoreItemViewModel
    {
        public string Name
        {
            get { return string.Empty; }
        }

        public abstract bool? IsChecked { get; set; }
    }
}
