
/*
 * Declares an empty base schedule model and three empty subclasses for create, edit and copy.
 */
namespace IxvaNex.UI.Models
{
	public class BaseScheduleFullModel
	{
	}

	public class CreateScheduleFullModel : BaseScheduleFullModel
	{
	}

	public class EditScheduleFullModel : BaseScheduleFullModel
	{
	}

	public class CopyScheduleFullModel : BaseScheduleFullModel
	{
	}
}
