/*
 * Base for step-by-step wizards: it holds the list of steps, the selected one, and flags bound to
 * the Back, Next and step-navigation controls. Derived classes fill StepActions with handlers
 * keyed by step type. The three commands find the handler for the relevant step and run it. A null
 * step or a missing selection goes to OnError instead. SelectedStep has a protected setter, so
 * moving between steps is left to derived code.
 */
using IxvaNex.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace IxvaNex.UI.ViewModels.Controls
{
    public class WizardViewModel : BaseViewModel
    {
        #region Fields

        private IStepViewModel _selectedStep;
        private ObservableCollection<IStepViewModel> _steps;
        private bool _canMoveBack;
        private bool _canMoveNext;
        private bool _isFinished;
        private bool _nextButtonVisible;
        private bool _isEnable;

        #endregion

        #region Constructors

        public WizardViewModel()
        {
            Steps = new ObservableCollection<IStepViewModel>();

            // Keys are exact runtime types. A step whose type is a subclass of a registered type
            // finds no entry, and its commands do nothing.
            StepActions = new Dictionary<Type, StepActionsArgs>();

            // Next is visible and the wizard enabled from the start. The other flags begin false
            // and SelectedStep begins null.
            NextButtonVisible = true;
            IsEnable = true;

            NavigateCommand = new RelayCommand(OnNavigateCommand);
            PrevStepCommand = new RelayCommand(OnBackCommand);
            NextStepCommand = new RelayCommand(OnNextCommand);
        }

        #endregion

        #region Properties

        public IStepViewModel SelectedStep
        {
            get { return _selectedStep; }
            protected set
            {
                // Setting goes through UpdateSelectedStep, which derived classes can override.
                UpdateSelectedStep(value);
            }
        }

        public ObservableCollection<IStepViewModel> Steps
        {
            get { return _steps; }
            protected set
            {
                _steps = value;
                OnPropertyChanged("Steps");
            }
        }

        protected IDictionary<Type, StepActionsArgs> StepActions { get; set; }

        public bool CanMoveBack
        {
            get
            {
                return _canMoveBack;
            }
            protected set
            {
                _canMoveBack = value;
                OnPropertyChanged("CanMoveBack");
            }
        }

        public bool CanMoveNext
        {
            get
            {
                return _canMoveNext;
            }
            set
            {
                _canMoveNext = value;
                OnPropertyChanged("CanMoveNext");
            }
        }

        public bool IsFinished
        {
            get
            {
                return _isFinished;
            }
            protected set
            {
                _isFinished = value;
                OnPropertyChanged("IsFinished");
                // NextButtonContent depends on IsFinished, so it is announced too and bindings
                // re-read it.
                OnPropertyChanged("NextButtonContent");
            }
        }

        public string NextButtonContent
        {
            get { return IsFinished ? String.Empty : String.Empty; }
        }

        public bool NextButtonVisible
        {
            get
            {
                return _nextButtonVisible;
            }
            set
            {
                // Unlike the other flags, this one notifies only when the value actually changes.
                if (value != _nextButtonVisible)
                {
                    _nextButtonVisible = value;
                    OnPropertyChanged("NextButtonVisible");
                }
            }
        }

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        #endregion

        #region Commands

        public RelayCommand NavigateCommand { get; private set; }

        public RelayCommand PrevStepCommand { get; private set; }

        public RelayCommand NextStepCommand { get; private set; }

        #endregion

        #region Methods

        protected virtual void UpdateSelectedStep(IStepViewModel step)
        {
            // Every step is unchecked first, so only the new step stays checked, even one not in
            // Steps. The step must not be null, because it is checked right after.
            foreach (var model in Steps)
            {
                model.IsChecked = false;
            }
            _selectedStep = step;
            _selectedStep.IsChecked = true;

            OnPropertyChanged("SelectedStep");
        }

        private void OnNavigateCommand(object obj)
        {
            // The command parameter is the target step itself. It is passed both as the step and
            // as the extra argument to the parameterised handler.
            var model = obj as IStepViewModel;
            if (model == null)
            {
                OnError();
                return;
            }

            StepActionsArgs args;
            // Navigation also requires the target step to be enabled; Back and Next do not check
            // IsEnabled.
            if (StepActions.TryGetValue(model.GetType(), out args) && model.IsEnabled)
            {
                // The parameterised handler wins: when both are set, only it runs and the plain
                // OnNavigate is skipped. The same rule holds for Back and Next.
                if (args.OnNavigateParametrizired != null)
                {
                    args.OnNavigateParametrizired(model, obj);
                }
                else
                {
                    if (args.OnNavigate != null)
                    {
                        args.OnNavigate(model);
                    }
                }
            }
        }

        private void OnBackCommand(object obj)
        {
            if (SelectedStep == null)
            {
                OnError();
                return;
            }
            StepActionsArgs args;
            // The handler is looked up by the selected step's type, not by the parameter. obj is
            // only handed on to the parameterised handler.
            if (StepActions.TryGetValue(SelectedStep.GetType(), out args))
            {
                if (args.OnBackParametrizired != null)
                {
                    args.OnBackParametrizired(SelectedStep, obj);
                }
                else
                {
                    if (args.OnBack != null)
                    {
                        args.OnBack(SelectedStep);
                    }
                }
            }
        }

        private void OnNextCommand(object obj)
        {
            if (SelectedStep == null)
            {
                OnError();
                return;
            }
            StepActionsArgs args;
            // Example: StepActions[typeof(S)] holds only OnNext. Pressing Next while a step of
            // type S is selected calls OnNext with that step. With no entry for S, nothing
            // happens.
            if (StepActions.TryGetValue(SelectedStep.GetType(), out args))
            {
                if (args.OnNextParametrizired != null)
                {
                    args.OnNextParametrizired(SelectedStep, obj);

                }
                else
                {
                    if (args.OnNext != null)
                    {
                        args.OnNext(SelectedStep);
                    }
                }
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Per-step-type handlers for the three commands. Each command uses the parameterised form
        /// when it is set and the plain one otherwise, and any of them may be left null.
        /// </summary>
        protected class StepActionsArgs
        {
            public Action<IStepViewModel> OnBack { get; set; }

            public Action<IStepViewModel, Object> OnBackParametrizired { get; set; }

            public Action<IStepViewModel> OnNavigate { get; set; }

            public Action<IStepViewModel, Object> OnNavigateParametrizired { get; set; }

            public Action<IStepViewModel> OnNext { get; set; }

            public Action<IStepViewModel, Object> OnNextParametrizired { get; set; }
        }

        #endregion
    }
}
