using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ALREVIO.MacLibrary.Files;
using ALREVIO.ProgramShell.Helpers;

namespace Example
{
	/// <summary>
	/// Runs the shredder's jobs on the paths given on the command line.
	/// </summary>
	static class Program
	{
		static int Main (string[] args)
		{
			if (args.Length < 2) {
				Console.WriteLine ("usage: Example.exe shred ALGORITHM PATH...");
				Console.WriteLine ("       Example.exe wipe ALGORITHM FOLDER SIZE...");
				Console.WriteLine ("       Example.exe icns FILE.icns FILE.png");
				Console.WriteLine ("ALGORITHM: " + string.Join (", ", Enum.GetNames (typeof(OverwriteAlgorithm))));
				return 2;
			}

			if (args [0] == "icns") {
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

			var algorithm = (OverwriteAlgorithm)Enum.Parse (typeof(OverwriteAlgorithm), args [1], true);
			var shreder = new MacFileShreder ();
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
					string clean = Path.Combine (args [2], "cleaner" + items.Count + ".dat");
					File.Create (clean).Close ();
					items.Add (Tuple.Create (new FileInfo (clean), long.Parse (size)));
				}
				shreder.OnFullComplete += () => Console.WriteLine ("free space wiped");
				shreder.WipeFreeSpace (items, algorithm);
			}
			return 0;
		}
	}
}
