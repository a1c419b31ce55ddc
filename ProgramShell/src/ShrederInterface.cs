/*
 * WinFileShreder implements this through its base class. BrowserHelper.Clear and the example call
 * it and subscribe to its events for the start and end of each file, for progress, and for the end
 * of a whole job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ALREVIO.ProgramShell.Delegates;
using ALREVIO.ProgramShell.Helpers;

namespace ALREVIO.ProgramShell
{
	/// <summary>
	/// A shredder: overwrites files and folders with an algorithm, then removes them.
	/// </summary>
	public interface ShrederInterface
	{
		event StartFileDeleteDelegate OnFileChanged;

		event ProgressChangeDelegate OnProgressChanged;

		event CompleteFullDelegate OnFullComplete;

		event CompleteDelegate OnFileDeleteComplete;

		/// <summary>
		/// Each tuple pairs a placeholder file with the size it is to be filled to.
		/// </summary>
		void WipeFreeSpace (List<Tuple<FileInfo, long>> wipeItems, OverwriteAlgorithm overwriteAlgorithm, CancellationToken cancellationToken = default(CancellationToken));

		void Delete (List<object> items, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool needRemove, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// The callers here pass true as isSpecialFolder, and the tests check that the folder then
		/// stays, emptied.
		/// </summary>
		bool Delete (DirectoryInfo directory, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool isSpecialFolder = false, CancellationToken cancellationToken = default(CancellationToken));

		bool Delete (FileInfo file, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool needRemove, CancellationToken cancellationToken = default(CancellationToken));

		bool Delete (FileInfo file, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, long fileSize, bool needRemove);
	}
}
