/*
 * Holds the email address entered for a forgotten-password request.
 */
using System.Windows;

namespace IxvaNex.UI.Models
{
	public class ForgotPasswordModel
	{
		public string Email { get; set; }
	}
}
