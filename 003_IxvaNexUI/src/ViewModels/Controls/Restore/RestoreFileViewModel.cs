namespace IxvaNex.UI.ViewModels.Controls.Restore
{
    /// <summary>
    /// A leaf in the restore tree; it holds only true or false unless a parent folder pushes null
    /// down.
    /// </summary>
    public class RestoreFileViewModel: RestoreItemViewModel
    {
        public override bool? IsChecked { get; set; } = false;
    }
}
