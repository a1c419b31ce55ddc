using System.Runtime.CompilerServices;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.Controls.Restore
{
    /// <summary>
    /// Base of the restore tree nodes; a change of IsChecked is announced to the bindings.
    /// </summary>
    public abstract class RestoreItemViewModel : BaseViewModel
    {
        public string Name
        {
            get { return string.Empty; }
        }

        public abstract bool? IsChecked { get; set; }
    }
}
