/*
 * Overwrites files through one SecureRemoving instance and can then rename each file to a new GUID
 * and delete it, walking folder trees recursively. Progress from the overwriter is passed on
 * through OnProgressChanged. OnFileChanged fires before each file is overwritten and
 * OnFileDeleteComplete fires after it. The list-taking methods check the cancellation token
 * between items and raise OnFullComplete once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ALREVIO.ProgramShell;
using ALREVIO.ProgramShell.Delegates;
using ALREVIO.ProgramShell.Helpers;

namespace ALREVIO.MacLibrary.Files
{
	public class MacFileShreder : ShrederInterface
	{
		/// <summary>
		/// The constructor creates this overwriter and subscribes to its progress event, and the
		/// finalizer unsubscribes.
		/// </summary>
		public readonly SecureRemoving Shrederer;

		public MacFileShreder ()
		{
			Shrederer = new SecureRemoving ();
			Shrederer.OnProgressChanged += Shrederer_OnProgressChanged;
		}

		~MacFileShreder ()
		{
			if (Shrederer != null) {
				Shrederer.OnProgressChanged -= Shrederer_OnProgressChanged;
			}
		}

		/// <summary>
		/// Passes the percentage and size on unchanged, and does nothing when no one is subscribed.
		/// </summary>
		void Shrederer_OnProgressChanged (int persentage, long currentSize)
		{
			if (OnProgressChanged != null) {
				OnProgressChanged (persentage, currentSize);
			}
		}

		#region Events

		/// <summary>
		/// Start file deleting event
		/// </summary>
		public event StartFileDeleteDelegate OnFileChanged;

		/// <summary>
		/// Change deleting progress event
		/// </summary>
		public event ProgressChangeDelegate OnProgressChanged;

		/// <summary>
		/// Deleting full complete event
		/// </summary>
		public event CompleteFullDelegate OnFullComplete;

		/// <summary>
		/// One file deleting complete event
		/// </summary>
		public event CompleteDelegate OnFileDeleteComplete;

		#endregion


		/// <summary>
		/// Each tuple pairs a file with the number of bytes to overwrite. The first pass overwrites
		/// every file without removing it. The second pass deletes them all directly, with no GUID
		/// rename. Cancellation is checked only in the first pass, so a cancel leaves the
		/// overwritten files on disk.
		/// </summary>
		public void WipeFreeSpace (List<Tuple<FileInfo, long>> wipeItems, OverwriteAlgorithm overwriteAlgorithm, CancellationToken cancellationToken = default(CancellationToken))
		{
			foreach (Tuple<FileInfo, long> wipeItem in wipeItems) {
				cancellationToken.ThrowIfCancellationRequested ();
				Delete (wipeItem.Item1, overwriteAlgorithm, false, wipeItem.Item2, false);
			}

			foreach (Tuple<FileInfo, long> wipeItem in wipeItems) {
				wipeItem.Item1.Refresh ();
				wipeItem.Item1.Delete ();
			}

			if (OnFullComplete != null) {
				OnFullComplete ();
			}
		}

		/// <summary>
		/// Anything that is not a FileInfo is cast to DirectoryInfo. Folders are passed as not
		/// special, so folders that end up empty are removed. needRemove applies only to files in
		/// the list itself, because files inside folders are always removed.
		/// </summary>
		public void Delete (List<object> items, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool needRemove, CancellationToken cancellationToken = default(CancellationToken))
		{
			foreach (object item in items) {
				cancellationToken.ThrowIfCancellationRequested ();
				if (item is FileInfo) {
					Delete (item as FileInfo, overwriteAlgorithm, removeLocked, needRemove, cancellationToken);
				} else {
					Delete (item as DirectoryInfo, overwriteAlgorithm, removeLocked, false, cancellationToken);
				}
			}

			if (OnFullComplete != null) {
				OnFullComplete ();
			}
		}

		/// <summary>
		/// A missing folder counts as success. Any exception but a cancel is logged and yields false.
		/// </summary>
		public bool Delete (DirectoryInfo directory, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool isSpecialFolder = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			try {
				directory.Refresh ();

				if (!directory.Exists) {
					return true;
				}

				// Clears attributes such as ReadOnly on the folder before its contents are
				// processed.
				directory.Attributes = FileAttributes.Normal;

				foreach (FileInfo file in directory.GetFiles()) {
					Delete (file, overwriteAlgorithm, removeLocked, true, cancellationToken);
				}

				foreach (DirectoryInfo subDirectory in directory.GetDirectories()) {
					Delete (subDirectory, overwriteAlgorithm, removeLocked, false, cancellationToken);
				}

				// Special folders are emptied but kept. A folder that still holds files or folders
				// is also kept.
				if (!isSpecialFolder && directory.GetFileSystemInfos ().Length == 0) {
					// Renames the folder to a new GUID under the same parent, then refreshes and
					// deletes it by that name.
					directory.MoveTo (Path.Combine (directory.Parent.FullName, Guid.NewGuid ().ToString ()));
					directory.Refresh ();
					directory.Delete ();
				}

				return true;
			} catch (Exception ex) when (!(ex is OperationCanceledException)) {
				ProgramShell.ProgramShell.EchoToLog (ex);
				return false;
			}
		}

		/// <summary>
		/// Reads the file's current length and uses it as the overwrite size. A file that no longer
		/// exists counts as success.
		/// </summary>
		public bool Delete (FileInfo file, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, bool needRemove, CancellationToken cancellationToken = default(CancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested ();
			file.Refresh ();

			if (!file.Exists) {
				return true;
			}

			return Delete (file, overwriteAlgorithm, removeLocked, file.Length, needRemove);
		}

		/// <summary>
		/// fileSize can differ from the real length, as in free-space wiping. None or an unlisted
		/// algorithm value skips overwriting. Exceptions are not caught here, so they reach the
		/// caller, and the folder overload logs them.
		/// </summary>
		public bool Delete (FileInfo file, OverwriteAlgorithm overwriteAlgorithm, bool removeLocked, long fileSize, bool needRemove)
		{
			file.Refresh ();

			if (!file.Exists) {
				return true;
			}

			file.Attributes = FileAttributes.Normal;

			if (OnFileChanged != null) {
				OnFileChanged (file.Name);
			}
			switch (overwriteAlgorithm) {
			case OverwriteAlgorithm.Quick:
				Shrederer.OverwriteFile_Quick (file, fileSize);
				break;
			case OverwriteAlgorithm.Random:
				Shrederer.OverwriteFile_Random (file, fileSize);
				break;
			case OverwriteAlgorithm.None:
				break;
			case OverwriteAlgorithm.DoD_3:
				Shrederer.OverwriteFile_DoD_3 (file, fileSize);
				break;
			case OverwriteAlgorithm.DoD_7:
				Shrederer.OverwriteFile_DoD_7 (file, fileSize);
				break;
			case OverwriteAlgorithm.Gutmann:
				Shrederer.OverwriteFile_Gutmann (file, fileSize);
				break;
			}

			if (needRemove) {
				// As with folders, the file is given a GUID name in its own directory before it is
				// deleted.
				file.MoveTo (Path.Combine (file.Directory.FullName, Guid.NewGuid ().ToString ()));
				file.Refresh ();
				file.Delete ();
			}

			if (OnFileDeleteComplete != null) {
				// Reports the requested fileSize, not a measured byte count.
				OnFileDeleteComplete (fileSize);
			}
			return true;
		}
	}
}
