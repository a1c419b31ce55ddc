using BLL.MainProvider;
using BLL.Messages.HubMessages.Actions;
using BLL.Messages.HubMessages.Actions.Responses;
using HubBase;
using System.Windows;

namespace IxvaNex.UI.Models
{
	/// <summary>
	/// Holds the e-mail entered for password recovery.
	/// </summary>
	public class ForgotPasswordModel
	{
		public string Email { get; set; }
	}
}
