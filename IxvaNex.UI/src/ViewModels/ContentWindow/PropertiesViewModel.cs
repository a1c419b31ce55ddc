/*
 * Holds the editable limits of a backup's properties form and converts between stored raw values
 * and what the form shows. Each size or time limit has a raw nullable value plus three bound
 * parts: an enable flag, a whole-number count and a unit taken from Sizes or Times. The raw value
 * is the count times the unit's Delta; sizes are counted in the first size unit and times in
 * minutes. The constructor splits an existing raw value into the largest unit that divides it
 * evenly. After that, every setter of the three parts goes through one Update method, which
 * rewrites the raw value and raises change events for all three parts. The count and percent
 * limits have only a flag and a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.Controls;
using IxvaNex.UI.Views;
using IxvaNex.UI.Views.Control;

namespace IxvaNex.UI.ViewModels.ContentWindow
{
    public class PropertiesViewModel : BaseViewModel
    {
        /// <summary>
        /// The Enable, View and SelectedType fields are written directly by the constructor and the
        /// Update methods, bypassing their public setters, so no change event is raised until the
        /// Update method raises it.
        /// </summary>
        private bool _maxBackupSizeEnable;
        private int _maxBackupSizeView;
        private PropertiesTypeViewModel<SizeTypes> _maxBackupSizeSelectedType;
        private Int64? _maxFileSize;
        private bool _maxFileSizeEnable;
        private int _maxFileSizeView;
        private PropertiesTypeViewModel<SizeTypes> _maxFileSizeSelectedType;
        private Int64? _maxBackupsSize;
        private bool _maxBackupsSizeEnable;
        private int _maxBackupsSizeView;
        private PropertiesTypeViewModel<SizeTypes> _maxBackupsSizeSelectedType;
        private TimeSpan? _maxStoreTime;
        private bool _maxStoreTimeEnable;
        private int _maxStoreTimeView;
        private PropertiesTypeViewModel<TimeTypes> _maxStoreTimeSelectedType;
        private Int32? _maxBackupCount;
        private bool _maxBackupCountEnable;
        private int _maxBackupCountView;
        private Int32? _maxPercent;
        private bool _maxPercentEnable;
        private int _maxPercentView;
        private IEnumerable<PropertiesTypeViewModel<SizeTypes>> _sizes;
        private IEnumerable<PropertiesTypeViewModel<TimeTypes>> _times;
        private Int64? _maxBackupSize;
        private bool _copyPermissions;
        private bool _copyAttributes;
        private bool _startOnShutdown;

        /// <summary>
        /// Derives the bound parts from the current raw values, then wires the help command. For
        /// each size limit, the loop walks Sizes in order and keeps the last unit whose Delta is
        /// not above the value and divides it evenly, stopping at the first unit that fails either
        /// test.
        /// </summary>
        public PropertiesViewModel(IBackUpFullModel backup)
        {
            Model = backup;
            _maxBackupSizeSelectedType = Sizes.First();
            // For 2048, Mb (Delta 1024) passes and is kept; Gb (1048576) exceeds 2048, so the loop
            // stops and the count becomes 2. For 1536, Mb fails because 1536 % 1024 = 512, so Kb
            // stays with a count of 1536. A null value makes the lifted comparison false, so the
            // first unit stays.
            for (int i = 1; i < Sizes.Count() && Sizes.ElementAt(i).Delta <= MaxBackupSize && MaxBackupSize%Sizes.ElementAt(i).Delta == 0; i++)
                _maxBackupSizeSelectedType = Sizes.ElementAt(i);
            _maxBackupSizeEnable = MaxBackupSize != null;
            // A disabled limit shows a count of 1. The cast to int takes a long quotient that is
            // exact, because the chosen unit either divides the value or has Delta 1.
            _maxBackupSizeView = (int)(!_maxBackupSizeEnable ? 1 : MaxBackupSize.Value/_maxBackupSizeSelectedType.Delta);

            _maxFileSizeSelectedType = Sizes.First();
            for (int i = 1; i < Sizes.Count() && Sizes.ElementAt(i).Delta <= MaxFileSize && MaxFileSize%Sizes.ElementAt(i).Delta == 0; i++)
                _maxFileSizeSelectedType = Sizes.ElementAt(i);
            _maxFileSizeEnable = MaxFileSize != null;
            _maxFileSizeView = (int)(!_maxFileSizeEnable ? 1 : MaxFileSize.Value/_maxFileSizeSelectedType.Delta);

            _maxBackupsSizeSelectedType = Sizes.First();
            for (int i = 1; i < Sizes.Count() && Sizes.ElementAt(i).Delta <= MaxBackupsSize && MaxBackupsSize%Sizes.ElementAt(i).Delta == 0; i++)
                _maxBackupsSizeSelectedType = Sizes.ElementAt(i);
            _maxBackupsSizeEnable = MaxBackupsSize != null;
            _maxBackupsSizeView = (int) (!_maxBackupsSizeEnable ? 1 : MaxBackupsSize.Value/_maxBackupsSizeSelectedType.Delta);

            _maxStoreTimeSelectedType = Times.First();
            // Unlike the size loops, this loop checks MaxStoreTime for null explicitly, because
            // reading .Value on a null TimeSpan? would throw. TotalMinutes is a double, so a
            // fractional minute fails the modulo test and the unit stays at minutes. Example: 2880
            // passes Hours (60) and Days (1440), then fails Months (43200 > 2880), giving 2 Days.
            for (int i = 1; i < Times.Count() && MaxStoreTime != null && Times.ElementAt(i).Delta <= MaxStoreTime.Value.TotalMinutes && MaxStoreTime.Value.TotalMinutes % Times.ElementAt(i).Delta == 0; i++)
                _maxStoreTimeSelectedType = Times.ElementAt(i);
            _maxStoreTimeEnable = MaxStoreTime != null;
            // The double quotient is cast to int, so with minutes as the unit any fraction is
            // dropped, for example 90.5 becomes 90.
            _maxStoreTimeView = (int)(!_maxStoreTimeEnable ? 1 : MaxStoreTime.Value.TotalMinutes/_maxStoreTimeSelectedType.Delta);

            _maxPercentEnable = MaxPercent != null;
            // The conditional has type int?, so the literal 1 is lifted and .Value is read only
            // after the null case has been replaced.
            _maxPercentView = (!_maxPercentEnable ? 1 : MaxPercent).Value;

            _maxBackupCountEnable = MaxBackupCount != null;
            _maxBackupCountView = (!_maxBackupCountEnable ? 1 : MaxBackupCount).Value;

            ShowHelpCommand = new RelayCommand(OnShowHelpCommand);
        }

        public RelayCommand ShowHelpCommand { get; private set; }

        public IBackUpFullModel Model { get; }

        /// <summary>
        /// Raw maximum file size, counted in the first unit of Sizes (Delta 1); null means no
        /// limit. Setting it directly raises only its own change event and leaves the flag, count
        /// and unit unchanged.
        /// </summary>
        public Int64? MaxFileSize
        {
            get { return _maxFileSize; }
            set
            {
                _maxFileSize = value;
                OnPropertyChanged("MaxFileSize");
            }
        }

        /// <summary>
        /// Each of the three bound parts passes its new value, together with the other two current
        /// fields, into UpdateMaxFileSize, so changing any one part recomputes MaxFileSize.
        /// </summary>
        public bool MaxFileSizeEnable
        {
            get { return _maxFileSizeEnable; }
            set { UpdateMaxFileSize(value, _maxFileSizeView, _maxFileSizeSelectedType); }
        }

        public Int32 MaxFileSizeView
        {
            get { return _maxFileSizeView; }
            set { UpdateMaxFileSize(_maxFileSizeEnable, value, _maxFileSizeSelectedType); }
        }

        public PropertiesTypeViewModel<SizeTypes> MaxFileSizeSelectedType
        {
            get { return _maxFileSizeSelectedType; }
            set { UpdateMaxFileSize(_maxFileSizeEnable, _maxFileSizeView, value); }
        }

        /// <summary>
        /// Returns a fixed hint text while IsNotFull is true, and null otherwise, so no tooltip is
        /// shown.
        /// </summary>
        public string MaxFileSizeToolTip
        {
            get
            {
                if (IsNotFull)
                    return "Файл не сжимается и копируется вместе с несколькими частями";
                return null;
            }
        }

        /// <summary>
        /// Raw backup size, in the same base unit as MaxFileSize; null when the limit is off.
        /// </summary>
        public Int64? MaxBackupSize
        {
            get { return _maxBackupSize; }
            set
            {
                _maxBackupSize = value;
                OnPropertyChanged("MaxBackupSize");
            }
        }

        /// <summary>
        /// Routes through UpdateMaxBackupSize like the file size parts, keeping the count and unit
        /// when the flag changes.
        /// </summary>
        public bool MaxBackupSizeEnable
        {
            get { return _maxBackupSizeEnable; }
            set { UpdateMaxBackupSize(value, _maxBackupSizeView, _maxBackupSizeSelectedType); }
        }

        public Int32 MaxBackupSizeView
        {
            get { return _maxBackupSizeView; }
            set { UpdateMaxBackupSize(_maxBackupSizeEnable, value, _maxBackupSizeSelectedType); }
        }

        public PropertiesTypeViewModel<SizeTypes> MaxBackupSizeSelectedType
        {
            get { return _maxBackupSizeSelectedType; }
            set { UpdateMaxBackupSize(_maxBackupSizeEnable, _maxBackupSizeView, value); }
        }

        public string MaxBackupSizeToolTip
        {
            get
            {
                if (IsNotFull)
                    return "Если модель для CD/DVD, то выбранный размер продублируется на сколько это необходимо";
                return null;
            }
        }

        /// <summary>
        /// Raw size kept separately from MaxBackupSize, driven by its own Enable, View and
        /// SelectedType parts.
        /// </summary>
        public Int64? MaxBackupsSize
        {
            get { return _maxBackupsSize; }
            set
            {
                _maxBackupsSize = value;
                OnPropertyChanged("MaxBackupsSize");
            }
        }

        public bool MaxBackupsSizeEnable
        {
            get { return _maxBackupsSizeEnable; }
            set { UpdateMaxBackupsSize(value, _maxBackupsSizeView, _maxBackupsSizeSelectedType); }
        }

        public Int32 MaxBackupsSizeView
        {
            get { return _maxBackupsSizeView; }
            set { UpdateMaxBackupsSize(_maxBackupsSizeEnable, value, _maxBackupsSizeSelectedType); }
        }

        public PropertiesTypeViewModel<SizeTypes> MaxBackupsSizeSelectedType
        {
            get { return _maxBackupsSizeSelectedType; }
            set { UpdateMaxBackupsSize(_maxBackupsSizeEnable, _maxBackupsSizeView, value); }
        }

        public string MaxBackupsSizeToolTip
        {
            get
            {
                if (IsNotFull)
                    return "Если копирование пакетами, то на каждый пакет выделяется выбранный размер, а не суммарный";
                return null;
            }
        }

        /// <summary>
        /// Raw storage period. The form edits it in whole units of Times, measured in minutes; null
        /// means no limit.
        /// </summary>
        public TimeSpan? MaxStoreTime
        {
            get { return _maxStoreTime; }
            set
            {
                _maxStoreTime = value;
                OnPropertyChanged("MaxStoreTime");
            }
        }

        public bool MaxStoreTimeEnable
        {
            get { return _maxStoreTimeEnable; }
            set { UpdateMaxStoreTime(value, _maxStoreTimeView, _maxStoreTimeSelectedType); }
        }

        public Int32 MaxStoreTimeView
        {
            get { return _maxStoreTimeView; }
            set { UpdateMaxStoreTime(_maxStoreTimeEnable, value, _maxStoreTimeSelectedType); }
        }

        public PropertiesTypeViewModel<TimeTypes> MaxStoreTimeSelectedType
        {
            get { return _maxStoreTimeSelectedType; }
            set { UpdateMaxStoreTime(_maxStoreTimeEnable, _maxStoreTimeView, value); }
        }

        public string MaxStoreTimeToolTip
        {
            get
            {
                if (IsNotFull)
                    return "Используется для автоматического удаления копий";
                return null;
            }
        }

        /// <summary>
        /// Raw backup count limit with no unit, so the count shown equals the stored value.
        /// </summary>
        public Int32? MaxBackupCount
        {
            get { return _maxBackupCount; }
            set
            {
                _maxBackupCount = value;
                OnPropertyChanged("MaxBackupCount");
            }
        }

        public bool MaxBackupCountEnable
        {
            get { return _maxBackupCountEnable; }
            set { UpdateMaxBackupCount(value, _maxBackupCountView); }
        }

        public Int32 MaxBackupCountView
        {
            get { return _maxBackupCountView; }
            set { UpdateMaxBackupCount(_maxBackupCountEnable, value); }
        }

        public string MaxBackupCountToolTip
        {
            get
            {
                if (IsNotFull)
                    return "Если количество резервных копий превысит это значение, то старые резервные копии будут автоматически удалены";
                return null;
            }
        }

        /// <summary>
        /// Raw percent limit, stored as the shown count without any unit conversion.
        /// </summary>
        public Int32? MaxPercent
        {
            get { return _maxPercent; }
            set
            {
                _maxPercent = value;
                OnPropertyChanged("MaxPercent");
            }
        }

        public bool MaxPercentEnable
        {
            get { return _maxPercentEnable; }
            set { UpdateMaxPercent(value, _maxPercentView); }
        }

        public Int32 MaxPercentView
        {
            get { return _maxPercentView; }
            set { UpdateMaxPercent(_maxPercentEnable, value); }
        }

        public string MaxPercentToolTip
        {
            get
            {
                if (IsNotIncremental)
                    return "Процент от размера оригинального архива";
                return null;
            }
        }

        /// <summary>
        /// Inverse of IsNotIncremental, used to enable the percent controls.
        /// </summary>
        public bool MaxPercentEnableByDestination
        {
            get
            {
                return !IsNotIncremental;
            }
        }

        public Boolean CopyPermissions
        {
            get { return _copyPermissions; }
            set
            {
                _copyPermissions = value;
                OnPropertyChanged("CopyPermissions");
            }
        }

        public Boolean CopyAttributes
        {
            get { return _copyAttributes; }
            set
            {
                _copyAttributes = value;
                OnPropertyChanged("CopyAttributes");
            }
        }

        public Boolean StartOnShutdown
        {
            get { return _startOnShutdown; }
            set
            {
                _startOnShutdown = value;
                OnPropertyChanged("StartOnShutdown");
            }
        }

        /// <summary>
        /// Size units in ascending order of Delta, built once and cached in _sizes so every read
        /// returns the same instances. The constructor loops rely on this order, and the Update
        /// methods look entries up here by Value. Delta counts the first unit, so Tb is 1024 * 1024
        /// * 1024 = 1073741824 of them, which still fits an int constant before widening to Int64.
        /// </summary>
        public IEnumerable<PropertiesTypeViewModel<SizeTypes>> Sizes
        {
            get
            {
                return _sizes ?? (_sizes = new[]
                {
                    new PropertiesTypeViewModel<SizeTypes>
                    {
                        Name = string.Empty,
                        Value = SizeTypes.Kb,
                        Delta = 1
                    },
                    new PropertiesTypeViewModel<SizeTypes>
                    {
                        Name = string.Empty,
                        Value = SizeTypes.Mb,
                        Delta = 1024
                    },
                    new PropertiesTypeViewModel<SizeTypes>
                    {
                        Name = string.Empty,
                        Value = SizeTypes.Gb,
                        Delta = 1024 * 1024
                    },
                    new PropertiesTypeViewModel<SizeTypes>
                    {
                        Name = string.Empty,
                        Value = SizeTypes.Tb,
                        Delta = 1024 * 1024 * 1024
                    }
                });
            }
        }

        /// <summary>
        /// Time units in minutes, cached like Sizes. Months and Years use fixed lengths of 30 and
        /// 365 days, so one Year is always 525600 minutes, whatever the calendar.
        /// </summary>
        public IEnumerable<PropertiesTypeViewModel<TimeTypes>> Times
        {
            get
            {
                return _times ?? (_times = new[]
                {
                    new PropertiesTypeViewModel<TimeTypes>
                    {
                        Name = string.Empty,
                        Value = TimeTypes.Minutes,
                        Delta = 1
                    },
                    new PropertiesTypeViewModel<TimeTypes>
                    {
                        Name = string.Empty,
                        Value = TimeTypes.Hours,
                        Delta = 60
                    },
                    new PropertiesTypeViewModel<TimeTypes>
                    {
                        Name = string.Empty,
                        Value = TimeTypes.Days,
                        Delta = 60 * 24
                    },
                    new PropertiesTypeViewModel<TimeTypes>
                    {
                        Name = string.Empty,
                        Value = TimeTypes.Months,
                        Delta = 60 * 24 * 30
                    },
                    new PropertiesTypeViewModel<TimeTypes>
                    {
                        Name = string.Empty,
                        Value = TimeTypes.Years,
                        Delta = 60 * 24 * 365
                    }
                });
            }
        }

        /// <summary>
        /// Fixed at true, which makes MaxPercentToolTip return its text and
        /// MaxPercentEnableByDestination return false.
        /// </summary>
        public bool IsNotIncremental
        {
            get
            {
                return true;
            }
        }

        public bool IsFull
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Fixed at true, so each tooltip keyed on IsNotFull returns its text.
        /// </summary>
        public bool IsNotFull
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the three bound fields, then sets the raw value through its setter, then raises
        /// change events for the three parts, since their fields were written directly. The unit is
        /// re-read from Sizes by Value, so the stored reference is a cached entry even if the
        /// caller passed another instance; if no entry matches, FirstOrDefault stores null.
        /// Example: enabled, count 5 and Mb give 5 * 1024 = 5120. Disabling resets the count to 1
        /// and the raw value to null, but keeps the chosen unit.
        /// </summary>
        private void UpdateMaxBackupSize(bool isEnable, int view, PropertiesTypeViewModel<SizeTypes> type)
        {
            _maxBackupSizeEnable = isEnable;
            _maxBackupSizeSelectedType = Sizes.FirstOrDefault(x => x.Value == type.Value);
            if (isEnable)
            {
                _maxBackupSizeView = view;
                // An int count times the Int64 Delta is computed as Int64, so the product is not
                // limited to the int range.
                MaxBackupSize = view*type.Delta;
            }
            else
            {
                _maxBackupSizeView = 1;
                MaxBackupSize = null;
            }

            OnPropertyChanged("MaxBackupSizeEnable");
            OnPropertyChanged("MaxBackupSizeView");
            OnPropertyChanged("MaxBackupSizeSelectedType");
        }

        /// <summary>
        /// Same steps as UpdateMaxBackupSize, applied to the file size fields.
        /// </summary>
        private void UpdateMaxFileSize(bool isEnable, int view, PropertiesTypeViewModel<SizeTypes> type)
        {
            _maxFileSizeEnable = isEnable;
            _maxFileSizeSelectedType = Sizes.FirstOrDefault(x => x.Value == type.Value);
            if (isEnable)
            {
                _maxFileSizeView = view;
                MaxFileSize = view*type.Delta;
            }
            else
            {
                _maxFileSizeView = 1;
                MaxFileSize = null;
            }

            OnPropertyChanged("MaxFileSizeEnable");
            OnPropertyChanged("MaxFileSizeView");
            OnPropertyChanged("MaxFileSizeSelectedType");
        }

        /// <summary>
        /// Same steps as UpdateMaxBackupSize, applied to the MaxBackupsSize fields.
        /// </summary>
        private void UpdateMaxBackupsSize(bool isEnable, int view, PropertiesTypeViewModel<SizeTypes> type)
        {
            _maxBackupsSizeEnable = isEnable;
            _maxBackupsSizeSelectedType = Sizes.FirstOrDefault(x => x.Value == type.Value);
            if (isEnable)
            {
                _maxBackupsSizeView = view;
                MaxBackupsSize = view*type.Delta;
            }
            else
            {
                _maxBackupsSizeView = 1;
                MaxBackupsSize = null;
            }

            OnPropertyChanged("MaxBackupsSizeEnable");
            OnPropertyChanged("MaxBackupsSizeView");
            OnPropertyChanged("MaxBackupsSizeSelectedType");
        }

        /// <summary>
        /// Same steps as the size updates, but the raw value is built as a TimeSpan from count
        /// times Delta minutes; for example, 3 Days gives TimeSpan.FromMinutes(3 * 1440).
        /// </summary>
        private void UpdateMaxStoreTime(bool isEnable, int view, PropertiesTypeViewModel<TimeTypes> type)
        {
            _maxStoreTimeEnable = isEnable;
            _maxStoreTimeSelectedType = Times.FirstOrDefault(x => x.Value == type.Value);
            if (isEnable)
            {
                _maxStoreTimeView = view;
                MaxStoreTime = TimeSpan.FromMinutes(view * type.Delta);
            }
            else
            {
                _maxStoreTimeView = 1;
                MaxStoreTime = null;
            }

            OnPropertyChanged("MaxStoreTimeEnable");
            OnPropertyChanged("MaxStoreTimeView");
            OnPropertyChanged("MaxStoreTimeSelectedType");
        }

        /// <summary>
        /// Count limits have no unit. When enabled, the shown count is stored as is; disabling
        /// resets it to 1 and the raw value to null. Only two change events are raised, because
        /// there is no unit part.
        /// </summary>
        private void UpdateMaxBackupCount(bool isEnable, int view)
        {
            _maxBackupCountEnable = isEnable;
            if (isEnable)
            {
                _maxBackupCountView = view;
                MaxBackupCount = view;
            }
            else
            {
                _maxBackupCountView = 1;
                MaxBackupCount = null;
            }

            OnPropertyChanged("MaxBackupCountEnable");
            OnPropertyChanged("MaxBackupCountView");
        }

        /// <summary>
        /// Same steps as UpdateMaxBackupCount, applied to the percent fields.
        /// </summary>
        private void UpdateMaxPercent(bool isEnable, int view)
        {
            _maxPercentEnable = isEnable;
            if (isEnable)
            {
                _maxPercentView = view;
                MaxPercent = view;
            }
            else
            {
                _maxPercentView = 1;
                MaxPercent = null;
            }

            OnPropertyChanged("MaxPercentEnable");
            OnPropertyChanged("MaxPercentView");
        }

        /// <summary>
        /// Applies to the model given at construction by calling the overload.
        /// </summary>
        public void Apply()
        {
            Apply(Model);
        }

        public void Apply(IBackUpFullModel model)
        {
        }

        /// <summary>
        /// A named unit option that adds Delta, the number of base units one of this unit holds.
        /// Delta defaults to 1, so an entry that does not set it counts as the base unit.
        /// </summary>
        public class PropertiesTypeViewModel<T> : NameValueModel<T>
        {
            public PropertiesTypeViewModel()
            {
                Delta = 1;
            }

            public Int64 Delta { get; set; }
        }

        /// <summary>
        /// Shows the command parameter's text in a message box with only an OK button.
        /// </summary>
        private void OnShowHelpCommand(object obj)
        {
            MessageBox.Show(obj.ToString(), "SecureBackup", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, false);
        }
    }
}
