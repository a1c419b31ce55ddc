/*
 * The first argument picks the job. icns turns an icon file into a PNG, and browsers lists the
 * browsers found with the sizes of their data. shred, wipe and clean build one WinFileShreder with
 * the chosen algorithm and print a line as each file starts and ends. A usage error returns 2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ALREVIO.MacLibrary.Files;
using ALREVIO.ProgramShell.Helpers;
using ALREVIO.WinLibrary;
using ALREVIO.WinLibrary.Files;

namespace Example
{
	/// <summary>
	/// Runs the shredder's jobs on the paths given on the command line.
	/// </summary>
	static class Program
	{
		static int Main (string[] args)
		{
			// Only browsers may stand alone; every other job needs at least a second argument.
			if (args.Length < 1 || (args.Length < 2 && args [0] != "browsers")) {
				Console.WriteLine ("usage: Example.exe shred ALGORITHM PATH...");
				Console.WriteLine ("       Example.exe wipe ALGORITHM FOLDER SIZE...");
				Console.WriteLine ("       Example.exe icns FILE.icns FILE.png");
				Console.WriteLine ("       Example.exe browsers");
				Console.WriteLine ("       Example.exe clean ALGORITHM BROWSER");
				Console.WriteLine ("ALGORITHM: " + string.Join (", ", Enum.GetNames (typeof(OverwriteAlgorithm))));
				Console.WriteLine ("BROWSER: " + string.Join (", ", Enum.GetNames (typeof(Browser))));
				return 2;
			}

			// Every kind of data, in megabytes: temporary files, history, cookies, downloads, forms;
			// for the chat client the chats and the received files.
			var everything = new BrowserCleanerInfo {
				CleanTemporary = true, CleanHistory = true, CleanCookie = true, CleanDownloads = true, CleanForm = true,
				CleanSkypeChat = true, CleanSkypeReceivedFiles = true
			};
			if (args [0] == "browsers") {
				// GetSizeInfo gives null for a browser that FindBrowsers did not find, as the
				// tests show, so the loop prints only browsers found.
				Console.WriteLine ("found: " + string.Join (", ", BrowserCleaner.FindBrowsers ()));
				foreach (Browser browser in Enum.GetValues (typeof(Browser))) {
					// The chat client is not a registered browser, so it is checked separately.
					if (browser != Browser.Skype || BrowserCleaner.IsSkypeInstalled ()) {
						double[] sizes = BrowserCleaner.GetSizeInfo (browser, everything);
						if (sizes != null) {
							// Each size is in megabytes, one per kind of data: five for a browser
							// and six for the chat client in the tests.
							Console.WriteLine ("{0}: {1} MB", browser, string.Join (" ", sizes));
						}
					}
				}
				return 0;
			}

			if (args [0] == "icns") {
				// The two arguments after icns are the source file and the PNG to write; a null
				// bitmap means nothing could be read.
				using (Bitmap icon = ICNSLoader.CreateImageFromICNS (args [1])) {
					if (icon == null) {
						Console.WriteLine ("no picture in " + args [1]);
						return 1;
					}
					icon.Save (args [2], ImageFormat.Png);
					Console.WriteLine ("{0}: {1} x {2} written to {3}", args [1], icon.Width, icon.Height, args [2]);
				}
				return 0;
			}

			// Case-insensitive, so quick and QUICK both name Quick; an unknown name throws.
			var algorithm = (OverwriteAlgorithm)Enum.Parse (typeof(OverwriteAlgorithm), args [1], true);
			var shreder = new WinFileShreder ();
			shreder.OnFileChanged += name => Console.WriteLine ("shredding " + name);
			shreder.OnFileDeleteComplete += size => Console.WriteLine ("  done, {0} bytes", size);

			if (args [0] == "shred") {
				// As the document eraser: files removed, listed folders emptied.
				foreach (string path in args.Skip (2)) {
					if (Directory.Exists (path)) {
						shreder.Delete (new DirectoryInfo (path), algorithm, false, true);
					} else {
						shreder.Delete (new FileInfo (path), algorithm, false, true);
					}
				}
			} else if (args [0] == "wipe") {
				// As the drive eraser: empty placeholder files filled to their sizes, then deleted.
				var items = new List<Tuple<FileInfo, long>> ();
				foreach (string size in args.Skip (3)) {
					// Placeholders are numbered by how many came before. For example, wipe Quick
					// D:\ 100 200 makes cleaner0.dat and cleaner1.dat, to be filled to 100 and
					// 200.
					string clean = Path.Combine (args [2], "cleaner" + items.Count + ".dat");
					// Close releases the handle File.Create keeps, which would otherwise stand in
					// the way of the shredder opening the file.
					File.Create (clean).Close ();
					items.Add (Tuple.Create (new FileInfo (clean), long.Parse (size)));
				}
				// Subscribed before the wipe starts so the end of the job is printed.
				shreder.OnFullComplete += () => Console.WriteLine ("free space wiped");
				shreder.WipeFreeSpace (items, algorithm);
			} else if (args [0] == "clean") {
				var browser = (Browser)Enum.Parse (typeof(Browser), args [2], true);
				// Called only for its effect before cleaning; its list is not used here.
				BrowserCleaner.FindBrowsers ();
				BrowserCleaner.CleanBrowser (browser, everything, shreder, algorithm);
				Console.WriteLine (browser + " cleaned");
			}
			// Delete's results are ignored, so shred ends with 0 even if some path was not
			// removed.
			return 0;
		}
	}
}
