/*
 * These tests build fake profile files under a temporary folder and write real registry keys under
 * HKLM and HKCU, so they need write access to HKLM. Each test registers browsers or the chat
 * client, calls FindBrowsers, then checks GetSizeInfo's megabyte arrays and what CleanBrowser
 * leaves on disk, shredding with WinFileShreder and Quick. xUnit builds a new instance for each
 * test and calls Dispose after it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ALREVIO.ProgramShell.Helpers;
using ALREVIO.WinLibrary;
using ALREVIO.WinLibrary.Files;
using Microsoft.Win32;
using Xunit;

namespace ALREVIO.Tests
{
	/// <summary>
	/// BrowserCleaner reads USERPROFILE once, so every test here shares one profile folder, and
	/// the registry keys each test writes are removed after it.
	/// </summary>
	public class BrowserCleanerTests : IDisposable
	{
		const string StartMenuInternet = @"SOFTWARE\Clients\StartMenuInternet";
		/// <summary>
		/// A new GUID for each run keeps runs apart; the field is static so the one value set below
		/// holds for all tests.
		/// </summary>
		static readonly string Profile = Path.Combine (Path.GetTempPath (), "browsercleaner-" + Guid.NewGuid ());

		static BrowserCleanerTests ()
		{
			// The static constructor runs before the first test instance is built, so the variable
			// is set before any test touches BrowserCleaner.
			Environment.SetEnvironmentVariable ("USERPROFILE", Profile);
		}

		public void Dispose ()
		{
			// With false, a key that is missing is no error, so a test that wrote none still
			// disposes without throwing.
			Registry.LocalMachine.DeleteSubKeyTree (StartMenuInternet, false);
			Registry.CurrentUser.DeleteSubKeyTree (@"Software\Skype", false);
			// The folder is removed so the next test starts with no files under the same profile
			// path.
			if (Directory.Exists (Profile)) {
				Directory.Delete (Profile, true);
			}
		}

		/// <summary>
		/// Writes one StartMenuInternet entry: the key's default value is the display name and the
		/// default of shell\open\command is the command. A null leaves that value unset, which is
		/// how incomplete entries are made.
		/// </summary>
		static void RegisterBrowser (string key, string displayName, string command)
		{
			using (RegistryKey browser = Registry.LocalMachine.CreateSubKey (StartMenuInternet + "\\" + key))
			using (RegistryKey open = browser.CreateSubKey (@"shell\open\command")) {
				if (displayName != null) {
					browser.SetValue (null, displayName);
				}
				if (command != null) {
					open.SetValue (null, command);
				}
			}
		}

		static void RegisterBrowsers ()
		{
			RegisterBrowser ("IEXPLORE.EXE", "Internet Explorer", "iexplore.exe");
			RegisterBrowser ("Google Chrome", "Google Chrome", "chrome.exe");
			RegisterBrowser ("FIREFOX.EXE", "Mozilla Firefox", "firefox.exe");
			RegisterBrowser ("OperaStable", "Opera Stable", "opera.exe");
			RegisterBrowser ("Safari.exe", "Safari", "safari.exe");
		}

		/// <summary>
		/// Writes a zero-filled file of the given length under the fake profile, creating its
		/// folders, and returns the full path.
		/// </summary>
		static string Write (string relativePath, int length)
		{
			string path = Path.Combine (Profile, relativePath);
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			File.WriteAllBytes (path, new byte[length]);
			return path;
		}

		/// <summary>
		/// Chooses every kind; CleanIndex stays false.
		/// </summary>
		static BrowserCleanerInfo All ()
		{
			return new BrowserCleanerInfo {
				CleanTemporary = true, CleanHistory = true, CleanCookie = true, CleanDownloads = true, CleanForm = true,
				CleanSkypeChat = true, CleanSkypeReceivedFiles = true
			};
		}

		[Fact]
		public void FindBrowsersNamesTheRegisteredBrowsersAndSkipsIncompleteEntries ()
		{
			// With nothing registered no browser is found, and the sizes of a browser not found
			// are null rather than zeros.
			Assert.Empty (BrowserCleaner.FindBrowsers ());
			Assert.Null (BrowserCleaner.GetSizeInfo (Browser.Chrome, All ()));

			RegisterBrowsers ();
			// Nameless lacks a display name, Commandless lacks a command, and Shellless below
			// lacks the whole shell\open\command key.
			RegisterBrowser ("Nameless", null, "nameless.exe");
			RegisterBrowser ("Commandless", "Chrome Beta", null);
			using (RegistryKey shellless = Registry.LocalMachine.CreateSubKey (StartMenuInternet + @"\Shellless")) {
				shellless.SetValue (null, "Chrome Dev");
			}

			List<string> browsers = BrowserCleaner.FindBrowsers ();

			// FindBrowsers reports its own names, not the display names: Mozilla Firefox comes
			// back as Firefox, Opera Stable as Opera, and Google Chrome as Google chrome. The
			// three incomplete entries are left out.
			Assert.Equal (new [] { "Firefox", "Google chrome", "Internet Explorer", "Opera", "Safari" }, browsers.OrderBy (b => b));
			// Once Firefox is found it gives five zero sizes, because no profile files exist yet.
			Assert.Equal (new double[5], BrowserCleaner.GetSizeInfo (Browser.Firefox, All ()));
		}

		[Fact]
		public void EachBrowsersSizesAndCleaningCoverItsRegisteredFilesAndFolders ()
		{
			// Lengths are picked to give round megabytes: 1024*1024 bytes is 1.0 MB and 512*1024
			// is 0.5 MB. The 10-byte files matter only for whether they exist. Positions matter
			// below: 0 to 2 are Chrome's cache, History and Web Data, and 9 sits in Safari's
			// History folder.
			string[] files = {
				Write (@"AppData/Local/Google/Chrome/User Data/Default/Cache/data_1", 1024 * 1024),
				Write (@"AppData/Local/Google/Chrome/User Data/Default/History", 512 * 1024),
				Write (@"AppData/Local/Google/Chrome/User Data/Default/Web Data", 10),
				Write (@"AppData/Roaming/Mozilla/Firefox/Profiles/abc.default/places.sqlite", 10),
				Write (@"AppData/Roaming/Mozilla/Firefox/Profiles/abc.default/cookies.sqlite", 10),
				Write (@"AppData/Local/Mozilla/Firefox/Profiles/abc.default/cache2/entries/1", 10),
				Write (@"AppData/Roaming/Opera Software/Opera Stable/Cookies", 10),
				Write (@"AppData/Local/Opera Software/Opera Stable/Cache/f_0001", 10),
				Write (@"AppData/Roaming/Opera/Opera/download.dat", 10),
				Write (@"AppData/Local/Apple Computer/Safari/History/index", 10),
				Write (@"AppData/Roaming/Apple Computer/Safari/History.plist", 10),
				Write (@"AppData/Roaming/Apple Computer/Preferences/keychain.plist", 10),
				Write (@"AppData/Local/Microsoft/Windows/Temporary Internet Files/page.htm", 10),
				Write (@"AppData/Roaming/Microsoft/Windows/Cookies/cookie.txt", 10),
			};
			RegisterBrowsers ();
			BrowserCleaner.FindBrowsers ();

			// The cache folder counts 1.0 MB in the CleanTemporary slot and History 0.5 MB in the
			// CleanHistory slot. Web Data is left out because CleanForm is false, and cookies and
			// downloads are not chosen.
			Assert.Equal (new [] { 1.0, 0.5, 0, 0, 0 }, BrowserCleaner.GetSizeInfo (Browser.Chrome, new BrowserCleanerInfo { CleanTemporary = true, CleanHistory = true, CleanForm = false }));
			// Web Data alone gives 10 / 1048576, about 0.0000095 MB, in the fifth slot, which
			// CleanForm indexes.
			Assert.Equal (new [] { 0, 0, 0, 0, 10 / (1024.0 * 1024.0) }, BrowserCleaner.GetSizeInfo (Browser.Chrome, new BrowserCleanerInfo { CleanForm = true }));

			// Only the chosen types are cleaned.
			BrowserCleaner.CleanBrowser (Browser.Chrome, new BrowserCleanerInfo { CleanHistory = true }, new WinFileShreder (), OverwriteAlgorithm.Quick);
			// Only History, the second file, is gone; the cache file and Web Data remain.
			Assert.Equal (new [] { true, false, true }, files.Take (3).Select (File.Exists));

			// Every browser is cleaned with all kinds, so each file written above, including those
			// of IE, Opera and Safari, must end up removed.
			foreach (Browser browser in new [] { Browser.IE, Browser.Chrome, Browser.Firefox, Browser.Opera, Browser.Safari }) {
				BrowserCleaner.CleanBrowser (browser, All (), new WinFileShreder (), OverwriteAlgorithm.Quick);
			}

			Assert.All (files, file => Assert.False (File.Exists (file), file));
			// Folders are emptied and kept.
			Assert.True (Directory.Exists (Path.GetDirectoryName (files [0])));
			// The Safari History folder is also emptied and kept.
			Assert.True (Directory.Exists (Path.GetDirectoryName (files [9])));
		}

		[Fact]
		public void TheChatClientIsFoundSizedAndCleaned ()
		{
			// No Software\Skype key exists yet; writing Phone\SkypePath is enough to count as
			// installed.
			Assert.False (BrowserCleaner.IsSkypeInstalled ());
			using (RegistryKey phone = Registry.CurrentUser.CreateSubKey (@"Software\Skype\Phone")) {
				phone.SetValue ("SkypePath", @"C:\Skype.exe");
			}
			Assert.True (BrowserCleaner.IsSkypeInstalled ());

			// The received file is 1.0 MB and the chatsync file 0.5 MB; main.db starts empty and
			// becomes a SQLite database below.
			string received = Write (@"AppData/Roaming/Skype/My Skype Received Files/photo.jpg", 1024 * 1024);
			Write (@"AppData/Roaming/Skype/live#3auser/chatsync/ab/1.dat", 512 * 1024);
			string database = Write (@"AppData/Roaming/Skype/live#3auser/main.db", 0);
			using (var connection = new SQLiteConnection ("data source=" + database)) {
				connection.Open ();
				// Each table gets one row so the effect of cleaning can be counted.
				foreach (string table in new [] { "Messages", "Conversations", "Chats", "Contacts" }) {
					using (var command = new SQLiteCommand ("create table " + table + " (id integer); insert into " + table + " values (1);", connection)) {
						command.ExecuteNonQuery ();
					}
				}
			}

			// The chatsync file counts 0.5 MB in the first slot and the received files 1.0 MB in
			// the second. main.db, though it now holds tables, adds to neither, or the first slot
			// would not be exactly 0.5.
			Assert.Equal (new [] { 0.5, 1.0, 0, 0, 0, 0 }, BrowserCleaner.GetSizeInfo (Browser.Skype, All ()));

			// Cleaning only chats must leave the received file and clear the message tables while
			// keeping Contacts.
			BrowserCleaner.CleanBrowser (Browser.Skype, new BrowserCleanerInfo { CleanSkypeChat = true }, new WinFileShreder (), OverwriteAlgorithm.Quick);
			Assert.True (File.Exists (received));
			using (var connection = new SQLiteConnection ("data source=" + database)) {
				connection.Open ();
				foreach (string table in new [] { "Messages", "Conversations", "Chats", "Contacts" }) {
					using (var command = new SQLiteCommand ("select count(*) from " + table, connection)) {
						// Contacts keeps its one row; the other three tables are emptied.
						Assert.Equal (table == "Contacts" ? 1L : 0L, (long)command.ExecuteScalar ());
					}
				}
			}

			// Cleaning received files removes the file but keeps its folder.
			BrowserCleaner.CleanBrowser (Browser.Skype, new BrowserCleanerInfo { CleanSkypeReceivedFiles = true }, new WinFileShreder (), OverwriteAlgorithm.Quick);
			Assert.False (File.Exists (received));
			Assert.True (Directory.Exists (Path.GetDirectoryName (received)));
		}
	}
}
