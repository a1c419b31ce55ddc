using ALREVIO.MacLibrary.Files;

namespace ALREVIO.WinLibrary.Files
{
	/// <summary>
	/// The shredder under the name the Windows parts use.
	/// </summary>
	public class WinFileShreder : MacFileShreder
	{
	}
}
