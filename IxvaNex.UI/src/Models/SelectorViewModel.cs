using System.Windows;

namespace IxvaNex.UI.Models
{
	/// <summary>
	/// View model that allows binding to <see cref="T"/> specification.
	/// This is default brocker that provides two-way access for <see cref="T"/> on property Model, and <see cref="IsChecked"/> property.
	/// </summary>
	public class SelectorViewModel<T> : BaseViewModel
	{
		/// <summary>
		/// Items start visible and unchecked; Group stays null until set.
		/// </summary>
		public SelectorViewModel(T model)
		{
			Model = model;

			Visibility = Visibility.Visible;
		}

		bool _isChecked;
		string _group;
		Visibility _visibility;

		/// <summary>
		/// NOTE: Static property binding are not supported.
		/// </summary>
		public T Model { get; private set; }

		public bool IsChecked
		{
			get { return _isChecked; }
			// Raises IsChecked changed on every set, even when the value is the same.
			set
			{
				_isChecked = value;
				OnPropertyChanged("IsChecked");
			}
		}

		public string Group
		{
			get { return _group; }
			set
			{
				_group = value;
				OnPropertyChanged("Group");
			}
		}

		/// <summary>
		/// Lets a list hide an item without removing it from its source collection.
		/// </summary>
		public Visibility Visibility
		{
			get { return _visibility; }
			set
			{
				_visibility = value;
				OnPropertyChanged("Visibility");
			}
		}
	}
}
