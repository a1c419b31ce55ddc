/*
 * License entry step: Validate resets IsValid to true and calls OnError when License is null or
 * empty. It then returns whatever the base Validate yields, so the base decides the final result.
 */
using System.Threading.Tasks;
using IxvaNex.UI.Models;

namespace IxvaNex.UI.ViewModels.LoginWindow
{
    public class ActivateLicenseViewModel : HighLoadBaseViewModel
    {
        private string _license;

        public string License
        {
            get { return _license; }
            set
            {
                _license = value;
                OnPropertyChanged("License");
            }
        }

        public override Task<bool> Validate()
        {
            IsValid = true;
            if (string.IsNullOrEmpty(License)) OnError();
            return base.Validate();
        }
    }
}
