/*
 * Carries the old and new password strings entered for a password change.
 */
using System.Windows;

namespace IxvaNex.UI.Models
{
	public class ChangePasswordModel
	{
		public string OldPassword { get; set; }
		public string NewPassword { get; set; }

		public void ChangePassword()
		{
		}
	}
}
