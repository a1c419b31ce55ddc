using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    /// <summary>
    /// Dialog for adding an excluded folder; only the grid that nothing opens asks for it.
    /// </summary>
    public class ExcludeDirectoryCreateEditViewModel : BaseViewModel
    {
        public static ExcludeDirectoryCreateEditViewModel GetCreateWindow()
        {
            return new ExcludeDirectoryCreateEditViewModel();
        }
    }
}
