using System;
using System.IO;

namespace ALREVIO.ProgramShell
{
	/// <summary>
	/// Shared services of the program's parts.
	/// </summary>
	public static class ProgramShell
	{
		static readonly object logLocker = new object ();

		/// <summary>
		/// Appends the exception, with the time, to the program's log in the user's local
		/// application data folder. A log that cannot be written is passed over.
		/// </summary>
		public static void EchoToLog (Exception ex)
		{
			try {
				string folder = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "ALREVIO");
				Directory.CreateDirectory (folder);
				lock (logLocker) {
					File.AppendAllText (Path.Combine (folder, "ProgramShell.log"), DateTime.Now.ToString ("u") + " " + ex + Environment.NewLine);
				}
			} catch (IOException) {
			} catch (UnauthorizedAccessException) {
			}
		}
	}
}
