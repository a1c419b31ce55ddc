/*
 * Signatures of the shredder's events; progress carries a percentage and the bytes done so far.
 */
namespace ALREVIO.ProgramShell.Delegates
{
	public delegate void StartFileDeleteDelegate (string name);

	public delegate void ProgressChangeDelegate (int percentage, long currentSize);

	public delegate void CompleteFullDelegate ();

	public delegate void CompleteDelegate (long size);
}
