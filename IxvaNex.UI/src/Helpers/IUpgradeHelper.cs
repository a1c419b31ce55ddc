/*
 * Asynchronous refresh and upgrade from a URL, with cancellation, an integer progress value, an
 * upgrading flag and DownloadProgressChanged-style events.
 */
using System.Net;
using System.Threading.Tasks;

namespace IxvaNex.UI.Helpers
{
    public interface IUpgradeHelper
    {
        Task RefreshAsync();

        Task UpgradeAsync(string url);

        event DownloadProgressChangedEventHandler UpgradeProgressChanged;

        void CancelAsync();

        int UpgradeProgress { get; }

        bool IsUpgrading { get; }
    }
}
