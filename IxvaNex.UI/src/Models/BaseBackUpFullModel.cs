/*
 * Abstract base for backup models that exposes a long total size through a NotifyTaskCompletion
 * wrapper.
 */
namespace IxvaNex.UI.Models
{
	public abstract class BaseBackUpFullModel : IBackUpFullModel
	{
		public NotifyTaskCompletion<long> TotalSize { get; set; }
	}
}
