/*
 * Locates per-user data folders for several browsers and Skype, detects installed browsers from
 * the machine registry, and measures or wipes their stored data. The static constructor builds
 * every path from USERPROFILE and then rewrites them for the older Windows profile layout. For any
 * browser other than Skype, FindBrowsers must run before GetSizeInfo or CleanBrowser, because it
 * fills the browserHelpers map that both look up; a browser missing from the map gives null sizes
 * and no cleaning. Skype bypasses the map and is measured and cleaned straight from its folder,
 * including deleting rows from each account's main.db.
 */
namespace ALREVIO.WinLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using Microsoft.Win32;

    using ALREVIO.ProgramShell.Helpers;
    using ALREVIO.WinLibrary.Files;
    using System.Threading;
    using System.Linq;

    public static class BrowserCleaner
    {
        /// <summary>
        /// Absolute folder paths, set once by the static constructor and possibly rewritten by
        /// CheckWindowsVersion; FindBrowsers reads them when it builds helpers, and the Skype
        /// methods read SkypePath on every call.
        /// </summary>
        private static string IETemporaryFiles, GooglePath, MozilaPath, MozilaCachePath,
                              OperaCache, Opera, OperaCacheNew, OperaNew,
                              SafariLocalPath, SafariRoamingPath, SafariPreferencesPath, IECookies, IEHistory,
                              SkypePath;

        /// <summary>
        /// Maps each detected browser to the helper that measures and clears it; it stays empty
        /// until the first FindBrowsers call and is rebuilt from scratch by every later one. Skype
        /// never gets an entry.
        /// </summary>
        private static readonly Dictionary<Browser, BrowserHelper> browserHelpers;

        static BrowserCleaner()
        {
            // Each path is USERPROFILE plus a fixed subfolder; if the variable is unset,
            // GetEnvironmentVariable returns null and the concatenation yields a path that starts
            // with a backslash.
            GooglePath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Google\\Chrome\\User Data\\Default\\";
            MozilaPath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Mozilla\\Firefox\\";
            MozilaCachePath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Mozilla\\Firefox\\";
            OperaCache = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Opera\\Opera\\";
            Opera = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Opera\\Opera";
            OperaCacheNew = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Opera Software\\Opera Stable\\Cache";
            OperaNew = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Opera Software\\Opera Stable";
            SafariLocalPath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Apple Computer\\Safari";
            SafariRoamingPath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Apple Computer\\Safari";
            SafariPreferencesPath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Apple Computer\\Preferences";
            SkypePath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Skype\\";

            IECookies = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Roaming\\Microsoft\\Windows\\Cookies";
            IEHistory = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Microsoft\\Windows\\History";
            IETemporaryFiles = Environment.GetEnvironmentVariable("USERPROFILE") + "\\AppData\\Local\\Microsoft\\Windows\\Temporary Internet Files";
            browserHelpers = new Dictionary<Browser, BrowserHelper>();

            // Must come after the assignments above, because it rewrites the already built paths
            // in place.
            CheckWindowsVersion();
        }

        /// <summary>
        /// Returns a six-slot array in which only slot 0 (all chatsync folders summed) and slot 1
        /// (the received-files folder) are filled; the other slots stay 0. Listing the subfolders
        /// of SkypePath throws if that folder does not exist.
        /// </summary>
        public static double[] GetSizeInfoSkype(BrowserCleanerInfo info)
        {
            double[] sizes = new double[6];
            for (int i = 0; i < 6; i++)
                sizes[i] = 0;

            DirectoryInfo di = new DirectoryInfo(SkypePath);
            foreach (DirectoryInfo subDirInfo in di.GetDirectories())
            {
                if (subDirInfo.Exists)
                {
                    // The received-files folder is measured but not searched for chatsync; every
                    // other subfolder is treated as an account folder.
                    if ("My Skype Received Files" == subDirInfo.Name)
                    {
                        sizes[1] = DirHelper.GetDirectorySize(subDirInfo);
                        continue;
                    }

                    foreach (DirectoryInfo sub in subDirInfo.GetDirectories())
                    {
                        if (sub.Name == "chatsync")
                        {
                            // Summed across account folders, with the break stopping at the first
                            // chatsync inside each one: two accounts with 1.5 and 2.0 give slot 0
                            // = 3.5.
                            sizes[0] += DirHelper.GetDirectorySize(sub.FullName);
                            break;
                        }
                    }
                }
            }

            return sizes;
        }

        /// <summary>
        /// Skype figures are rounded to three decimals here, so 12.34567 becomes 12.346. Other
        /// browsers return their helper's figures as given, and a browser not found by the last
        /// FindBrowsers call returns null.
        /// </summary>
        public static double[] GetSizeInfo(Browser browser, BrowserCleanerInfo info)
        {
            if (browser == Browser.Skype)
            {
                double[] sizes = GetSizeInfoSkype(info);
                for (int i = 0; i < 6; i++)
                    sizes[i] = Math.Round(sizes[i], 3);

                return sizes;
            }

            if (!browserHelpers.ContainsKey(browser)) return null;
            return browserHelpers[browser].GetSize(info);
        }

        private static void CheckWindowsVersion()
        {
            // At major version 6 and above the AppData paths stay as built. Below it, each path
            // has its AppData\Local or AppData\Roaming part swapped for the older folder names, so
            // ...\AppData\Roaming\Skype\ becomes ...\Application Data\Skype\.
            int vistaSevenVersion = 6;
            if (Environment.OSVersion.Version.Major < vistaSevenVersion)
            {
                GooglePath = GooglePath.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                MozilaPath = MozilaPath.Replace("\\AppData\\Roaming", "\\Application Data");
                MozilaCachePath = MozilaCachePath.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                OperaCache = OperaCache.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                Opera = Opera.Replace("\\AppData\\Roaming", "\\Application Data");
                OperaCacheNew = OperaCacheNew.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                OperaNew = OperaNew.Replace("\\AppData\\Roaming", "\\Application Data");
                SafariLocalPath = SafariLocalPath.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                SafariRoamingPath = SafariRoamingPath.Replace("\\AppData\\Roaming", "\\Application Data");
                SafariPreferencesPath = SafariPreferencesPath.Replace("\\AppData\\Roaming", "\\Application Data");
                IECookies = IECookies.Replace("\\AppData\\Roaming", "\\Application Data");
                IEHistory = IEHistory.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                IETemporaryFiles = IETemporaryFiles.Replace("\\AppData\\Local", "\\Local Settings\\Application Data");
                SkypePath = SkypePath.Replace("\\AppData\\Roaming", "\\Application Data");
            }
        }

        /// <summary>
        /// Reads the machine-wide StartMenuInternet registry key and returns the display names of
        /// recognised browsers, registering a helper for each one. If the key is absent the list
        /// comes back empty, and the helper map has already been cleared by then.
        /// </summary>
        public static List<string> FindBrowsers()
        {
            var browsers = new List<string>();

            // Clearing first means a second call replaces the earlier detections instead of
            // merging with them.
            browserHelpers.Clear();
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet"))
            {
                if (key == null) return browsers;

                // The query runs lazily in the foreach, outside the try. A browser subkey lacking
                // shell\open\command gives a null path and is skipped below. None of the opened
                // subkeys are disposed.
                var applications = from appKey in key.GetSubKeyNames()
                                   select new { appKey, appName = key.OpenSubKey(appKey).GetValue(null) } into appInfo
                                   select new
                                   {
                                       appInfo,
                                       path = key.OpenSubKey(appInfo.appKey).OpenSubKey("shell")
                                                                           ?.OpenSubKey("open")
                                                                           ?.OpenSubKey("command")
                                                                           ?.GetValue(null)
                                   } into t
                                   select new
                                   {
                                       appName = t.appInfo.appName,
                                       path = t.path
                                   };

                foreach (var app in applications)
                {
                    // Entries without a display name or an open command are ignored.
                    if (app.appName == null || app.path == null) continue;

                    // The try covers one entry: a failure is written to the console and the loop
                    // moves on to the next entry. Dictionary.Add throws on a second entry for the
                    // same browser, for example two keys whose names both contain chrome. Because
                    // browsers.Add comes after it, that browser is still listed only once.
                    try
                    {
                        // Matching is by lowercase substring in the order below, and the first
                        // test that matches wins. A name such as Mozilla Firefox becomes Firefox
                        // through mozilla, and a name containing explorer is taken as IE even if
                        // it also contains another term.
                        string curName = app.appName.ToString().ToLower();

                        if (curName.Contains("explorer"))
                        {
                            browserHelpers.Add(Browser.IE, new IEBrowserHelper(IECookies, IEHistory, IETemporaryFiles));
                            browsers.Add("Internet Explorer");
                        }
                        else if (curName.Contains("chrome"))
                        {
                            var googleHelper = new BrowserHelper();
                            // Null goes in the second argument, where the Opera branch passes its
                            // cache path.
                            googleHelper.InitOperaChrome(GooglePath, null);
                            browserHelpers.Add(Browser.Chrome, googleHelper);
                            browsers.Add("Google chrome");
                        }
                        else if (curName.Contains("mozilla"))
                        {
                            browserHelpers.Add(Browser.Firefox, new FirefoxBrowserHelper(MozilaPath, MozilaCachePath));
                            browsers.Add("Firefox");
                        }
                        else if (curName.Contains("opera"))
                        {
                            var browserHelper = new BrowserHelper();
                            // Opera covers both folder layouts: the newer Opera Software folders
                            // go through InitOperaChrome, and the AddCleanObject calls below add
                            // the older Opera\Opera cache folders and .dat files under their
                            // matching categories.
                            browserHelper.InitOperaChrome(OperaNew, OperaCacheNew);
                            browserHelper.AddCleanObject(CleanInfoType.CleanTemporary, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(OperaCache, "cache")
                                    },
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(OperaCache, "application_cache")
                                    },
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(OperaCache, "jumplist_icon_cache")
                                    },
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(OperaCache, "temporary_downloads")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanHistory, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = false,
                                        path = Path.Combine(Opera, "global_history.dat")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanCookie, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = false,
                                        path = Path.Combine(Opera, "cookies4.dat")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanDownloads, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = false,
                                        path = Path.Combine(Opera, "download.dat")
                                    }
                                });
                            browserHelpers.Add(Browser.Opera, browserHelper);
                            browsers.Add("Opera");
                        }
                        else if (curName.Contains("safari"))
                        {
                            var browserHelper = new BrowserHelper();
                            // Safari takes its base from the roaming folder. Its cache and history
                            // entries below come from the local folder, and its form entry comes
                            // from the Preferences folder.
                            browserHelper.InitSafari(SafariRoamingPath);
                            browserHelper.AddCleanObject(CleanInfoType.CleanTemporary, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = false,
                                        path = Path.Combine(SafariLocalPath, "Cache.db")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanHistory, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(SafariLocalPath, "History")
                                    },
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(SafariLocalPath, "Webpage Previews")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanCookie, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = true,
                                        path = Path.Combine(SafariRoamingPath, "Cookies")
                                    }
                                });
                            browserHelper.AddCleanObject(CleanInfoType.CleanForm, new[]
                                {
                                    new CleanedObjectInfo
                                    {
                                        isDirectory = false,
                                        path = Path.Combine(SafariPreferencesPath, "keychain.plist")
                                    }
                                });
                            browserHelpers.Add(Browser.Safari, browserHelper);
                            browsers.Add("Safari");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Write(ex.Message);
                    }
                }
            }

            return browsers;
        }


        /// <summary>
        /// Detection uses the per-user key and its SkypePath value, not the folder probed
        /// elsewhere.
        /// </summary>
        public static bool IsSkypeInstalled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Skype\Phone"))
            {
                return key != null && key.GetValue("SkypePath") != null;
            }
        }

        /// <summary>
        /// Skype is cleaned by three full passes of ClearSkype over its folder. Any other browser
        /// is passed to its helper only if the last FindBrowsers call registered it; otherwise
        /// nothing happens.
        /// </summary>
        public static void CleanBrowser(Browser curBrowser, BrowserCleanerInfo info,
                                        WinFileShreder shrederer, OverwriteAlgorithm algorithm)
        {
            if (curBrowser == Browser.Skype)
            {
                for (int i = 0; i < 3; i++)
                    ClearSkype(info, shrederer, algorithm);

                return;
            }

            if (browserHelpers.ContainsKey(curBrowser))
                browserHelpers[curBrowser].Clear(info, shrederer, algorithm);
        }

        private static void CleanSkypeTable(SQLiteConnection connection, string tableName)
        {
            // The table name is inserted into the SQL text rather than bound as a parameter, and
            // only the fixed names in ClearSkype reach it. The statement has no WHERE clause, so
            // every row in the table is deleted.
            using (var command = new SQLiteCommand(string.Format("delete from {0}", tableName), connection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Walks each subfolder of SkypePath once. Received-files and Content folders are shredded
        /// when CleanSkypeReceivedFiles is set and then skipped; when it is not set, they fall
        /// through to the chat check like any account folder.
        /// </summary>
        private static void ClearSkype(BrowserCleanerInfo info, WinFileShreder shrederer, OverwriteAlgorithm algorithm)
        {
            DirectoryInfo di = new DirectoryInfo(SkypePath);
            foreach (DirectoryInfo subDirInfo in di.GetDirectories())
            {
                if (subDirInfo.Exists)
                {
                    if ("My Skype Received Files" == subDirInfo.Name || "Content" == subDirInfo.Name)
                    {
                        if (info.CleanSkypeReceivedFiles)
                        {
                            // A default CancellationToken can never be cancelled, so the shred
                            // runs to completion.
                            shrederer.Delete(subDirInfo, algorithm, false, true, new CancellationToken());
                            continue;
                        }
                    }

                    if (info.CleanSkypeChat)
                    {
                        foreach (FileInfo file in subDirInfo.GetFiles())
                        {
                            // Only a file named exactly main.db, directly inside the subfolder, is
                            // opened.
                            if (file.Name != "main.db") continue;

                            var connection = new SQLiteConnection("data source=" + file.FullName);
                            try
                            {
                                // The three tables are emptied one after another. If any delete
                                // throws, for example on a missing table, the remaining tables are
                                // skipped, the finally closes the connection and the exception
                                // leaves ClearSkype.
                                connection.Open();

                                // clean table Messages
                                CleanSkypeTable(connection, "Messages");

                                // clean table Conversations
                                CleanSkypeTable(connection, "Conversations");

                                // clean table Chats
                                CleanSkypeTable(connection, "Chats");
                            }
                            finally
                            {
                                connection.Close();
                            }
                        }
                    }
                }
            }
        }
    }
}
