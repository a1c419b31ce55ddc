/*
 * Drives MacFileShreder against a temporary folder full of files filled with 0x5A, so the test can
 * tell whether they were overwritten. Handlers on OnFileChanged, OnProgressChanged,
 * OnFileDeleteComplete and OnFullComplete record what is reported and in what order. The tests
 * cover single files, folders, mixed lists, the free-space wipe and the pass count of each
 * OverwriteAlgorithm. In these tests, a fourth argument of true removes a file once it is
 * overwritten, while false leaves the overwritten file in place. A token that is already canceled
 * must throw before anything on disk changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ALREVIO.MacLibrary.Files;
using ALREVIO.ProgramShell.Helpers;
using Xunit;

namespace ALREVIO.Tests
{
	public class ShrederTests : IDisposable
	{
		readonly DirectoryInfo root = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "shreder-" + Guid.NewGuid ()));

		public void Dispose ()
		{
			// Refresh is needed because DirectoryInfo.Exists holds the value cached when the
			// object was created.
			root.Refresh ();
			if (root.Exists) {
				root.Delete (true);
			}
		}

		FileInfo WriteFile (string relativePath, int length)
		{
			string path = Path.Combine (root.FullName, relativePath);
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			// The 0x5A fill differs from the zero bytes of the Quick pass, so the test can tell
			// overwritten content from the original.
			File.WriteAllBytes (path, Enumerable.Repeat ((byte)0x5A, length).ToArray ());
			return new FileInfo (path);
		}

		[Fact]
		public void ShreddingAFileOverwritesItRaisesTheEventsAndRemovesIt ()
		{
			FileInfo file = WriteFile ("secret.txt", 5000);
			var shreder = new MacFileShreder ();
			var events = new List<string> ();
			shreder.OnFileChanged += name => events.Add ("changed " + name);
			shreder.OnProgressChanged += (percentage, size) => events.Add ("progress " + percentage + " " + size);
			shreder.OnFileDeleteComplete += size => events.Add ("complete " + size);

			Assert.True (shreder.Delete (file, OverwriteAlgorithm.Quick, false, true));

			// Events arrive in a fixed order: the file name, one progress report at 100 percent
			// with the size in bytes, then completion with the same size.
			Assert.Equal (new [] { "changed secret.txt", "progress 100 5000", "complete 5000" }, events);
			Assert.Empty (root.GetFileSystemInfos ());

			FileInfo kept = WriteFile ("kept.txt", 5000);
			shreder.Delete (kept, OverwriteAlgorithm.Quick, false, false);
			// The call with false overwrites the file but keeps it, so Quick leaves 5000 zero
			// bytes.
			Assert.Equal (new byte[5000], File.ReadAllBytes (kept.FullName));
		}

		[Fact]
		public void NoneRemovesTheFileWithoutOverwritingAndAMissingFileCountsAsDone ()
		{
			FileInfo file = WriteFile ("plain.txt", 100);
			var shreder = new MacFileShreder ();
			var progress = 0;
			shreder.OnProgressChanged += (percentage, size) => progress++;

			Assert.True (shreder.Delete (file, OverwriteAlgorithm.None, false, false));
			// None writes no passes, so no progress is reported and the original bytes survive.
			Assert.Equal (0, progress);
			Assert.All (File.ReadAllBytes (file.FullName), b => Assert.Equal (0x5A, b));

			Assert.True (shreder.Delete (file, OverwriteAlgorithm.None, false, true));
			Assert.False (File.Exists (file.FullName));
			// Once the file is gone, deleting it again still returns true, and so does deleting a
			// folder that never existed.
			Assert.True (shreder.Delete (file, OverwriteAlgorithm.Quick, false, true));
			Assert.True (shreder.Delete (new DirectoryInfo (Path.Combine (root.FullName, "missing")), OverwriteAlgorithm.Quick, false));
		}

		[Fact]
		public void EachAlgorithmWritesItsPassesAndReportsTheSizeOnce ()
		{
			var expectedPasses = new Dictionary<OverwriteAlgorithm, int> {
				{ OverwriteAlgorithm.Quick, 1 },
				{ OverwriteAlgorithm.Random, 1 },
				{ OverwriteAlgorithm.DoD_3, 3 },
				{ OverwriteAlgorithm.DoD_7, 7 },
				{ OverwriteAlgorithm.Gutmann, 35 },
			};
			foreach (var expected in expectedPasses) {
				// The file is named after the algorithm, for example "DoD_3.bin".
				FileInfo file = WriteFile (expected.Key + ".bin", 4096);
				var shreder = new MacFileShreder ();
				var reports = new List<Tuple<int, long>> ();
				shreder.OnProgressChanged += (percentage, size) => reports.Add (Tuple.Create (percentage, size));

				shreder.Delete (file, expected.Key, false, false);

				// One report a pass for a file smaller than a block, the last one at the file's size.
				Assert.Equal (expected.Value, reports.Count);
				// The last report carries 100 percent and the full 4096 bytes.
				Assert.Equal (Tuple.Create (100, 4096L), reports.Last ());
				// Reported sizes never go down from one pass to the next.
				Assert.True (reports.Select (r => r.Item2).SequenceEqual (reports.Select (r => r.Item2).OrderBy (s => s)));
				byte[] content = File.ReadAllBytes (file.FullName);
				Assert.Equal (4096, content.Length);
				if (expected.Key == OverwriteAlgorithm.Quick) {
					// Quick writes only zeros.
					Assert.All (content, b => Assert.Equal (0, b));
				} else {
					// The last pass of the others is random.
					Assert.True (content.Distinct ().Count () > 16);
				}
			}
		}

		[Fact]
		public void AFolderIsEmptiedAndKeptWhenSpecialAndRemovedOtherwise ()
		{
			// "special" holds two files, one of them in a subfolder; "plain" holds one, in a
			// subfolder.
			WriteFile (Path.Combine ("special", "a.txt"), 10);
			WriteFile (Path.Combine ("special", "sub", "b.txt"), 10);
			WriteFile (Path.Combine ("plain", "sub", "c.txt"), 10);
			var shreder = new MacFileShreder ();
			var completed = new List<long> ();
			shreder.OnFileDeleteComplete += completed.Add;

			var special = new DirectoryInfo (Path.Combine (root.FullName, "special"));
			// With true, the folder itself stays but loses everything inside it.
			Assert.True (shreder.Delete (special, OverwriteAlgorithm.Random, false, true));
			Assert.True (special.Exists);
			Assert.Empty (special.GetFileSystemInfos ());

			Assert.True (shreder.Delete (new DirectoryInfo (Path.Combine (root.FullName, "plain")), OverwriteAlgorithm.Random, false));
			// The three-argument call removes "plain" completely, so only "special" is left.
			Assert.Equal (new [] { "special" }, root.GetDirectories ().Select (d => d.Name));
			// One completion is raised for each of the three 10-byte files across both folders.
			Assert.Equal (new long[] { 10, 10, 10 }, completed);
		}

		[Fact]
		public void AFolderWhoseSubfolderStaysKeepsItsName ()
		{
			FileInfo locked = WriteFile (Path.Combine ("parent", "sub", "locked.txt"), 10);
			var parent = new DirectoryInfo (Path.Combine (root.FullName, "parent"));

			// FileShare.None keeps the shredder from opening the file, so "sub" cannot be emptied.
			using (locked.Open (FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
				new MacFileShreder ().Delete (parent, OverwriteAlgorithm.Quick, false);
			}

			// The parent whose subfolder survived keeps the name "parent".
			Assert.Equal (new [] { "parent" }, root.GetDirectories ().Select (d => d.Name));
			Assert.True (locked.Exists);
		}

		[Fact]
		public void TheListDeleteRemovesFilesAndFoldersAndReportsTheEnd ()
		{
			FileInfo file = WriteFile ("one.txt", 10);
			WriteFile (Path.Combine ("folder", "two.txt"), 10);
			var shreder = new MacFileShreder ();
			var full = 0;
			shreder.OnFullComplete += () => full++;

			// The list mixes FileInfo and DirectoryInfo items, and OnFullComplete is raised once
			// for the whole list.
			shreder.Delete (new List<object> { file, new DirectoryInfo (Path.Combine (root.FullName, "folder")) }, OverwriteAlgorithm.Quick, false, true);

			Assert.Empty (root.GetFileSystemInfos ());
			Assert.Equal (1, full);
		}

		[Fact]
		public void TheFreeSpaceWipeFillsEachPlaceholderToItsSizeThenDeletesThemAll ()
		{
			// Each placeholder starts empty; its paired number is the size it must be filled to.
			var items = new List<Tuple<FileInfo, long>> {
				Tuple.Create (WriteFile ("cleaner0.dat", 0), 3000L),
				Tuple.Create (WriteFile ("cleaner1.dat", 0), 1000L),
			};
			var shreder = new MacFileShreder ();
			var lengthsAtCompletion = new List<string> ();
			var full = 0;
			// Records the reported size together with every file's current length at that moment.
			shreder.OnFileDeleteComplete += size => lengthsAtCompletion.Add (size + ":" + string.Join (",", root.GetFiles ().OrderBy (f => f.Name).Select (f => f.Length)));
			shreder.OnFullComplete += () => full++;

			shreder.WipeFreeSpace (items, OverwriteAlgorithm.DoD_3);

			// Every placeholder stays, filled, until all are written.
			Assert.Equal (new [] { "3000:3000,0", "1000:3000,1000" }, lengthsAtCompletion);
			Assert.Empty (root.GetFileSystemInfos ());
			Assert.Equal (1, full);
		}

		[Fact]
		public void ACancelStopsTheWorkWithOperationCanceledException ()
		{
			FileInfo file = WriteFile ("one.txt", 10);
			var folder = new DirectoryInfo (Path.Combine (root.FullName, "folder"));
			WriteFile (Path.Combine ("folder", "two.txt"), 10);
			var shreder = new MacFileShreder ();
			var full = 0;
			shreder.OnFullComplete += () => full++;
			// This token is canceled from the start.
			var token = new CancellationToken (true);

			Assert.Throws<OperationCanceledException> (() => shreder.Delete (new List<object> { file, folder }, OverwriteAlgorithm.Quick, false, true, token));
			Assert.Throws<OperationCanceledException> (() => shreder.WipeFreeSpace (new List<Tuple<FileInfo, long>> { Tuple.Create (file, 10L) }, OverwriteAlgorithm.Quick, token));
			Assert.Throws<OperationCanceledException> (() => shreder.Delete (folder, OverwriteAlgorithm.Quick, false, false, token));

			Assert.True (file.Exists);
			// Nothing was touched: the file still exists, the folder's file keeps its 0x5A bytes,
			// and no full completion was raised.
			Assert.Equal (Enumerable.Repeat ((byte)0x5A, 10), File.ReadAllBytes (Path.Combine (folder.FullName, "two.txt")));
			Assert.Equal (0, full);
		}
	}
}
