using BLL.MainProvider;
using BLL.Messages.HubMessages.Actions;
using BLL.Messages.HubMessages.Actions.Responses;
using HubBase;

namespace IxvaNex.UI.Models
{
	/// <summary>
	/// ChangeUserInfo currently has an empty body.
	/// </summary>
	public class ChangeUserInfoModel
	{
		public void ChangeUserInfo()
		{
		}
	}
}
