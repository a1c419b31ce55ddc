using System.IO;
using System.Security.Cryptography;
using ALREVIO.ProgramShell.Delegates;

namespace ALREVIO.ProgramShell.Helpers
{
	/// <summary>
	/// Overwrites the first bytes of a file, pass after pass. A pass is a byte pattern repeated
	/// over the length, or null for random bytes. Each pass is flushed to the disk before the next.
	/// </summary>
	public class SecureRemoving
	{
		// A multiple of every pattern's length, so a pattern runs on unbroken from one block to the next.
		const int BlockSize = 3 * 256 * 1024;

		static readonly byte[] Zeros = { 0x00 };
		static readonly byte[] Ones = { 0xFF };

		static readonly byte[][] QuickPasses = { Zeros };

		static readonly byte[][] RandomPasses = { null };

		// DoD 5220.22-M: zeros, ones, random.
		static readonly byte[][] DoD3Passes = { Zeros, Ones, null };

		// DoD 5220.22-M ECE: the three passes, a random pass, then the three passes again.
		static readonly byte[][] DoD7Passes = { Zeros, Ones, null, null, Zeros, Ones, null };

		// Gutmann's method: four random passes, the 27 fixed patterns, four random passes.
		static readonly byte[][] GutmannPasses = {
			null, null, null, null,
			new byte[] { 0x55 }, new byte[] { 0xAA },
			new byte[] { 0x92, 0x49, 0x24 }, new byte[] { 0x49, 0x24, 0x92 }, new byte[] { 0x24, 0x92, 0x49 },
			new byte[] { 0x00 }, new byte[] { 0x11 }, new byte[] { 0x22 }, new byte[] { 0x33 },
			new byte[] { 0x44 }, new byte[] { 0x55 }, new byte[] { 0x66 }, new byte[] { 0x77 },
			new byte[] { 0x88 }, new byte[] { 0x99 }, new byte[] { 0xAA }, new byte[] { 0xBB },
			new byte[] { 0xCC }, new byte[] { 0xDD }, new byte[] { 0xEE }, new byte[] { 0xFF },
			new byte[] { 0x92, 0x49, 0x24 }, new byte[] { 0x49, 0x24, 0x92 }, new byte[] { 0x24, 0x92, 0x49 },
			new byte[] { 0x6D, 0xB6, 0xDB }, new byte[] { 0xB6, 0xDB, 0x6D }, new byte[] { 0xDB, 0x6D, 0xB6 },
			null, null, null, null
		};

		/// <summary>
		/// Percentage of all passes done, and the bytes of the file done so far: the share of the
		/// passes done applied to the size, so it ends at the size whatever the number of passes.
		/// </summary>
		public event ProgressChangeDelegate OnProgressChanged;

		public void OverwriteFile_Quick (FileInfo file, long size)
		{
			Overwrite (file, size, QuickPasses);
		}

		public void OverwriteFile_Random (FileInfo file, long size)
		{
			Overwrite (file, size, RandomPasses);
		}

		public void OverwriteFile_DoD_3 (FileInfo file, long size)
		{
			Overwrite (file, size, DoD3Passes);
		}

		public void OverwriteFile_DoD_7 (FileInfo file, long size)
		{
			Overwrite (file, size, DoD7Passes);
		}

		public void OverwriteFile_Gutmann (FileInfo file, long size)
		{
			Overwrite (file, size, GutmannPasses);
		}

		void Overwrite (FileInfo file, long size, byte[][] passes)
		{
			long total = size * passes.Length;
			long done = 0;
			byte[] block = new byte[BlockSize];

			using (RandomNumberGenerator random = RandomNumberGenerator.Create ())
			using (FileStream stream = new FileStream (file.FullName, FileMode.Open, FileAccess.Write, FileShare.None)) {
				foreach (byte[] pattern in passes) {
					if (pattern != null) {
						for (int i = 0; i < block.Length; i++) {
							block [i] = pattern [i % pattern.Length];
						}
					}

					stream.Seek (0, SeekOrigin.Begin);
					for (long written = 0; written < size;) {
						int count = (int)System.Math.Min (block.Length, size - written);
						if (pattern == null) {
							random.GetBytes (block);
						}
						stream.Write (block, 0, count);
						written += count;
						done += count;

						if (OnProgressChanged != null) {
							OnProgressChanged ((int)(done * 100 / total), done / passes.Length);
						}
					}
					stream.Flush (true);
				}
			}
		}
	}
}
