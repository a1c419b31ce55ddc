/*
 * Holds a restore destination path and boolean restore options; CheckFilesRewrite returns true
 * unconditionally.
 */
namespace IxvaNex.UI.Models
{
	public class RestoreFullModel
	{
		public string DestinationFullName { get; set; }
		public bool IsErasePath { get; set; }
		public bool IsRewrite { get; set; }
		public bool IsAll { get; set; }
		public bool IsAllFiles { get; set; }

		public bool CheckFilesRewrite()
		{
			return true;
		}
	}
}
