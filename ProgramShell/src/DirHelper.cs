using System.IO;

namespace ALREVIO.ProgramShell.Helpers
{
	public static class DirHelper
	{
		public const double BytesInMegabyte = 1024 * 1024;

		/// <summary>
		/// The total size of the folder's files and of all below it, in megabytes.
		/// </summary>
		public static double GetDirectorySize (DirectoryInfo directory)
		{
			long size = 0;
			foreach (FileInfo file in directory.GetFiles ("*", SearchOption.AllDirectories)) {
				size += file.Length;
			}
			return size / BytesInMegabyte;
		}

		public static double GetDirectorySize (string path)
		{
			return GetDirectorySize (new DirectoryInfo (path));
		}
	}
}
