
/*
 * Model type that offers a parameterless ChangeUserInfo method returning nothing.
 */
namespace IxvaNex.UI.Models
{
	public class ChangeUserInfoModel
	{
		public void ChangeUserInfo()
		{
		}
	}
}
