/*
 * Modal settings dialog for one backup model, split into a properties view model and a filters
 * view model. Both are built in OnLoaded, not in the constructor, so Properties and Filters are
 * null until the host calls it, and Apply needs them. Apply writes both back in order, sets
 * IsApply and closes. Close only closes, leaving IsApply false.
 */
using System;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.Controls;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Views;
using System.Windows;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class AdvansedSettingsViewModel : BaseViewModel, ILoaded, ICloseable, IContentWindowViewModel
    {
        #region Fields

        private PropertiesViewModel _properties;
        private FiltersGridViewModel _filters;
        private bool _isExpanded;

        /// <summary>
        /// Largest tab height reported so far; it starts at 0.
        /// </summary>
        private Double _maxTabHeight;

        #endregion

        #region Constructors

        public AdvansedSettingsViewModel(IBackUpFullModel backup)
        {
            Model = backup;

            CloseCommand = new RelayCommand(OnCloseCommand);
            ApplyCommand = new RelayCommand(OnApplyCommand);
        }

        #endregion

        #region Properties

        public IBackUpFullModel Model { get; set; }

        public PropertiesViewModel Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
                OnPropertyChanged("Properties");
            }
        }

        public FiltersGridViewModel Filters
        {
            get
            {
                return _filters;
            }
            set
            {
                _filters = value;
                OnPropertyChanged("Filters");
            }
        }

        public Boolean IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public Boolean IsFiltered
        {
            // Fixed at true; nothing in this class changes it.
            get { return true; }
        }

        public Double MaxTabHeight
        {
            get { return _maxTabHeight; }
            set
            {
                // The value only grows. With 0 stored, 300 is kept, a later 250 is ignored without
                // notification, and 320 then replaces it. Zero or negative values are never
                // stored.
                if (value <= _maxTabHeight)
                {
                    return;
                }
                _maxTabHeight = value;
                OnPropertyChanged("MaxTabHeight");
            }
        }

        #endregion

        #region Commands

        public RelayCommand CloseCommand { get; private set; }

        public RelayCommand ApplyCommand { get; private set; }

        #endregion

        #region Methods & ILoaded implementation

        public void OnLoaded()
        {
            // Each call builds fresh view models from Model, so a repeated load drops any
            // unapplied edits in the previous ones.
            this.Properties = new PropertiesViewModel(Model);
            Filters = new FiltersGridViewModel(Model);
        }

        #endregion

        #region Events

        public event System.EventHandler<System.EventArgs> RequestClose;

        #endregion

        #region Methods

        private void OnCloseCommand(object obj)
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        private void OnApplyCommand(object obj)
        {
            // If Properties.Apply throws, the filters are not applied, IsApply stays false and the
            // window does not close.
            this.Properties.Apply();
            this.Filters.Apply();
            IsApply = true;
            // IsApply is set before closing through OnCloseCommand, so a RequestClose handler can
            // read the final result.
            OnCloseCommand(null);
        }

        #endregion

        public Action<ContentWindowView> ApplySettings
        {
            get
            {
                return window =>
                {
                    window.Height = 515d;
                    window.Width = 800d;
                    window.IsModalWindow = true;
                    window.ResizeMode = ResizeMode.NoResize;
                };
            }
        }

        public Boolean IsApply { get; private set; }
    }
}
