namespace ALREVIO.ProgramShell.Helpers
{
	/// <summary>
	/// How a file's content is overwritten before it is removed.
	/// </summary>
	public enum OverwriteAlgorithm
	{
		None,
		Quick,
		Random,
		DoD_3,
		DoD_7,
		Gutmann
	}
}
