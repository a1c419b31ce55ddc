using System.Collections.Generic;
using System.IO;
using ALREVIO.ProgramShell;
using ALREVIO.ProgramShell.Helpers;

namespace ALREVIO.WinLibrary
{
    /// <summary>
    /// Holds a browser's files and folders under the clean types, sizes them and shreds them.
    /// Folders are emptied and kept, files are removed.
    /// </summary>
    public class BrowserHelper
    {
        private readonly Dictionary<CleanInfoType, List<CleanedObjectInfo>> cleanObjects = new Dictionary<CleanInfoType, List<CleanedObjectInfo>>();

        public void AddCleanObject(CleanInfoType type, IEnumerable<CleanedObjectInfo> objects)
        {
            if (!cleanObjects.ContainsKey(type))
                cleanObjects[type] = new List<CleanedObjectInfo>();

            cleanObjects[type].AddRange(objects);
        }

        /// <summary>
        /// A Chromium-style profile: the cache folder (the profile's own Cache folder when
        /// cachePath is null), and the history, cookie, download and form data files.
        /// </summary>
        public void InitOperaChrome(string profilePath, string cachePath)
        {
            AddCleanObject(CleanInfoType.CleanTemporary, new[] { new CleanedObjectInfo { isDirectory = true, path = cachePath ?? Path.Combine(profilePath, "Cache") } });
            AddCleanObject(CleanInfoType.CleanHistory, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profilePath, "History") } });
            AddCleanObject(CleanInfoType.CleanCookie, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profilePath, "Cookies") } });
            AddCleanObject(CleanInfoType.CleanDownloads, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profilePath, "DownloadMetadata") } });
            AddCleanObject(CleanInfoType.CleanForm, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(profilePath, "Web Data") } });
        }

        /// <summary>
        /// The history, download and form files of a Safari folder.
        /// </summary>
        public void InitSafari(string path)
        {
            AddCleanObject(CleanInfoType.CleanHistory, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(path, "History.plist") } });
            AddCleanObject(CleanInfoType.CleanDownloads, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(path, "Downloads.plist") } });
            AddCleanObject(CleanInfoType.CleanForm, new[] { new CleanedObjectInfo { isDirectory = false, path = Path.Combine(path, "Form Values") } });
        }

        /// <summary>
        /// The objects registered under each type that info chooses.
        /// </summary>
        private IEnumerable<KeyValuePair<CleanInfoType, CleanedObjectInfo>> ChosenObjects(BrowserCleanerInfo info)
        {
            var chosen = new Dictionary<CleanInfoType, bool>
                {
                    { CleanInfoType.CleanTemporary, info.CleanTemporary },
                    { CleanInfoType.CleanHistory, info.CleanHistory },
                    { CleanInfoType.CleanCookie, info.CleanCookie },
                    { CleanInfoType.CleanDownloads, info.CleanDownloads },
                    { CleanInfoType.CleanForm, info.CleanForm }
                };
            foreach (var objects in cleanObjects)
            {
                if (!chosen[objects.Key]) continue;

                foreach (var cleanedObject in objects.Value)
                    yield return new KeyValuePair<CleanInfoType, CleanedObjectInfo>(objects.Key, cleanedObject);
            }
        }

        /// <summary>
        /// The size of what each chosen type covers, in megabytes, indexed by CleanInfoType. A
        /// missing file or folder counts nothing.
        /// </summary>
        public double[] GetSize(BrowserCleanerInfo info)
        {
            var sizes = new double[5];
            foreach (var cleanedObject in ChosenObjects(info))
            {
                var path = cleanedObject.Value.path;
                if (cleanedObject.Value.isDirectory && Directory.Exists(path))
                    sizes[(int)cleanedObject.Key] += DirHelper.GetDirectorySize(path);
                else if (!cleanedObject.Value.isDirectory && File.Exists(path))
                    sizes[(int)cleanedObject.Key] += new FileInfo(path).Length / DirHelper.BytesInMegabyte;
            }

            return sizes;
        }

        /// <summary>
        /// Shreds the objects of every chosen type. The shredder passes over a missing path.
        /// </summary>
        public virtual void Clear(BrowserCleanerInfo info, ShrederInterface shrederer, OverwriteAlgorithm algorithm)
        {
            foreach (var cleanedObject in ChosenObjects(info))
            {
                if (cleanedObject.Value.isDirectory)
                    shrederer.Delete(new DirectoryInfo(cleanedObject.Value.path), algorithm, false, true);
                else
                    shrederer.Delete(new FileInfo(cleanedObject.Value.path), algorithm, false, true);
            }
        }
    }
}
