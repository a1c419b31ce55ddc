/*
 * Adapts delegates to WPF's ICommand: Execute runs the stored action, CanExecute consults the
 * optional predicate, and re-query notifications come from CommandManager.
 */
using System;
using System.Windows.Input;

namespace IxvaNex.UI.Models
{
	public class RelayCommand : ICommand
	{
		public readonly Action<object> ExecuteAction;
		public readonly Predicate<object> CanExecuteAction;

		public RelayCommand(Action<object> executeAction) : this(executeAction, null)
		{
		}

		public RelayCommand(Action<object> executeAction, Predicate<object> canExecuteAction)
		{
			// Rejecting a null action here means Execute never calls a null delegate.
			if (executeAction == null)
				throw (new ArgumentNullException(nameof(executeAction)));

			ExecuteAction = executeAction;
			CanExecuteAction = canExecuteAction;
		}

		#region ICommand

		public bool CanExecute(object parameter)
		{
			// Without a predicate the command is always executable.
			return CanExecuteAction == null || CanExecuteAction(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			// Handlers are forwarded to CommandManager.RequerySuggested, so WPF re-evaluates
			// CanExecute on its own input and focus changes.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			ExecuteAction(parameter);
		}

		#endregion
	}
}
