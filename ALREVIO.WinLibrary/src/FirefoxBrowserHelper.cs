/*
 * Lists the profile folders once, when the helper is built, and registers for each profile the
 * files and the cache folder that the base class later sizes and shreds. Profiles created after
 * that are not covered.
 */
using System.IO;

namespace ALREVIO.WinLibrary
{
    /// <summary>
    /// Firefox: each profile under profilesPath\Profiles has its history (with the downloads),
    /// cookies and form history, and its cache under cachePath\Profiles.
    /// </summary>
    public class FirefoxBrowserHelper : BrowserHelper
    {
        public FirefoxBrowserHelper(string profilesPath, string cachePath)
        {
            var profiles = new DirectoryInfo(Path.Combine(profilesPath, "Profiles"));
            // With no Profiles folder nothing is registered, and GetSize reports zero for those
            // types.
            if (profiles.Exists)
            {
                foreach (var profile in profiles.GetDirectories())
                {
                    // Nothing is registered under CleanDownloads here, so choosing it covers no
                    // Firefox file.
                    AddCleanObject(CleanInfoType.CleanHistory, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profile.FullName, "places.sqlite") } });
                    AddCleanObject(CleanInfoType.CleanCookie, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profile.FullName, "cookies.sqlite") } });
                    AddCleanObject(CleanInfoType.CleanForm, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profile.FullName, "formhistory.sqlite") } });
                }
            }

            var cacheProfiles = new DirectoryInfo(Path.Combine(cachePath, "Profiles"));
            if (cacheProfiles.Exists)
            {
                // Cache folders come from listing the separate cache root, so a profile with no
                // folder there gets no cache entry.
                foreach (var profile in cacheProfiles.GetDirectories())
                    AddCleanObject(CleanInfoType.CleanTemporary, new[] { new CleanedObjectInfo { isDirectory = true, path = Path.Combine(profile.FullName, "cache2") } });
            }
        }
    }
}
