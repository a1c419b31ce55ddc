/*
 * Lists ready drives of chosen types and erases either their free space or their top-level
 * contents with WinFileShreder. For a free-space wipe, OnStartCommand first creates empty
 * placeholder files in each selected drive root, one per chunk of at most 1 GiB of free space, and
 * hands each file with its target length to WipeFreeSpace; for an entire-drive wipe it collects
 * the root's non-system files and folders and passes them to Delete. Preparation runs on the
 * calling thread and only the shredding runs on a worker task, with shredder events routed to the
 * progress handlers meanwhile. Any exception that escapes deletes the placeholders and is
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxvaNex.UI.Helpers;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.ContentWindow;
using IxvaNex.UI.Views;
using BLL.Common.Events;
using ALREVIO.ProgramShell.Helpers;
using ALREVIO.WinLibrary;
using ALREVIO.WinLibrary.Files;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class DriveEraserViewModel : BaseViewWIthProgressModel
    {
        #region Private

        private ObservableCollection<Drive> _driveList;
        private readonly CalculateSizeHelper _calculateSizeHelper;
        private readonly WinFileShreder _winFileShreder;
        private bool _isFreeSpace;
        private bool _isQuickOverride;
        /// <summary>
        /// Running byte total for the current start: free bytes per drive in free-space mode, used
        /// bytes (total minus free) in entire-drive mode.
        /// </summary>
        private long _totalSize;
        /// <summary>
        /// FillDrives lists only drives of these types; others, such as CDRom or Ram, are left out.
        /// </summary>
        private List<DriveType> _goodDriveStates = new List<DriveType>
        {
            DriveType.Fixed,
            DriveType.Removable,
            DriveType.NoRootDirectory,
            DriveType.Network
        };
        #endregion //Private

        #region Constructors

        /// <summary>
        /// A failure while building the commands or listing drives is shown in a message box and
        /// rethrown, so construction still fails. FillDrives runs only here, so the list reflects
        /// the drives present at that moment.
        /// </summary>
        public DriveEraserViewModel()
        {
            try
            {
                StartCommand = new RelayCommand(OnStartCommand);
                CheckAllCommand = new RelayCommand(OnCheckAllCommand);
                _driveList = new ObservableCollection<Drive>();
                _calculateSizeHelper = new CalculateSizeHelper();
                _winFileShreder = new WinFileShreder();
                FillDrives();
            }
            catch (Exception ex)
            {
                IxvaNex.UI.Views.Control.MessageBox.Show(string.Format("Failed to initialize Drive Eraser: {0}", ex.Message), "SecureShredder", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        #endregion //Constructors

        #region Props
        /// <summary>
        /// Forced to true whenever IsEntireDrive is false, so free-space mode is the default; with
        /// IsEntireDrive on it returns the last stored value.
        /// </summary>
        public bool IsFreeSpace
        {
            get
            {
                if (!IsEntireDrive)
                {
                    _isFreeSpace = true;
                }
                return _isFreeSpace;
            }
            set
            {
                _isFreeSpace = value;
            }
        }
        public string FreeSpaceAnnotation
        {
            get { return "Only free space of the selected drive will be overwritten"; }
        }

        public bool IsEntireDrive { get; set; }
        public string EntireDriveAnnotation
        {
            get { return "All data on the selected drive will be erased"; }
        }

        /// <summary>
        /// Same rule as IsFreeSpace, keyed on IsFullOverride, which alone decides the algorithm in
        /// GetOverrideType.
        /// </summary>
        public bool IsQuickOverride
        {
            get
            {
                if (!IsFullOverride)
                {
                    _isQuickOverride = true;
                }
                return _isQuickOverride;
            }
            set
            {
                _isQuickOverride = value;
            }
        }
        public string QuickOverrideAnnotation
        {
            get { return "Simple erasure method. Overwrites the files with pseudorandom data."; }
        }

        public bool IsFullOverride { get; set; }
        public string FullOverrideAnnotation
        {
            get { return "Secure erasure in accordance with DoD 5220.22 - M.Deletes files in compliance with US Department of Defence regulation DoD 5220.22 - M"; }
        }
        

        public ObservableCollection<Drive> DriveList
        {
            get { return _driveList; }
            private set
            {
                _driveList = value;
                OnPropertyChanged("DriveList");
            }
        }
        #endregion //Props

        #region Commands

        #region Bindable
        public ICommand StartCommand { get; private set; }
        public ICommand CheckAllCommand { get; private set; }
        #endregion //Bindable

        #region Imp

        /// <summary>
        /// Confirms, then prepares the work on the calling thread and shreds on a worker task; the
        /// outer catch handles anything escaping either stage.
        /// </summary>
        private async void OnStartCommand(object obj)
        {
            if (MessageBoxResult.No == IxvaNex.UI.Views.Control.MessageBox.Show("Do you want to start the process of cleaning?", "SecureShredder", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                return;
            }
            var alg = GetOverrideType();
            // A deferred query over DriveList, evaluated again at each Sum and at the foreach, so
            // it reflects the IsSelected values at those moments.
            var list = DriveList.Where(e => e.IsSelected);
            List<object> items = new List<object>();
            // Each pair is an empty placeholder file and the number of bytes WipeFreeSpace is
            // given for it.
            List<Tuple<FileInfo, long>> wipeItems = new List<Tuple<FileInfo, long>>();
            List<string> completeDirectories = new List<string>();
            try
            {
                ResetProgress();
                _totalSize = 0;
                progressViewModel = new ProgressViewModel() { State = "starting" };
                 new ContentWindowView()
                {
                    WindowContent = progressViewModel,
                    Width = 445,
                    MinHeight = 150,
                    SizeToContent = SizeToContent.Height,
                    ResizeMode = ResizeMode.NoResize,
                    Title = "Erasing Documents",
                    Topmost = true,
                    IsModalWindow = true
                }.Show();
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                CancellationToken cancelationToken = tokenSource.Token;
                progressViewModel.CancelAction = () =>
                {
                    tokenSource.Cancel();
                };
                // The first total counts free bytes in free-space mode, otherwise full capacity; a
                // 100 GiB drive with 40 GiB free gives 40 GiB or 100 GiB.
                ReportProgressHelper.ReportProgress(new ProgressArgs
                {
                    Progress = 0,
                    State = e_ProgressStates.Starting,
                    DataLength = IsFreeSpace ? list.Sum(x => x.FreeSpaceBytes) : list.Sum(x => x.TotalSizeBytes)
                }, progress);

                foreach (var drive in list)
                {
                    // DriveLetter is filled from DriveInfo.Name in FillDrives, a root such as C:\,
                    // so info is the drive's root folder.
                    var info = new DirectoryInfo(drive.DriveLetter);
                    completeDirectories.Add(info.FullName);
                    ReportProgressHelper.ReportProgress(new ProgressArgs
                    {
                        State = e_ProgressStates.Preparing,
                        DataLength = _totalSize,
                    }, progress);
                    if (IsFreeSpace)
                    {
                        // Splits the free bytes into chunks of at most 1 GiB (1073741824 bytes),
                        // one placeholder per chunk. With 2.5 GiB free the loop makes cleaner0.dat
                        // and cleaner1.dat for 1 GiB each and cleaner2.dat for the last 0.5 GiB;
                        // exactly 1 GiB gives one file, and 0 free bytes gives none.
                        var total = drive.FreeSpaceBytes;
                        const long max = 1024L * 1024L * 1024L;
                        var blockSize = max;
                        var i = 0;
                        while (total > 0)
                        {
                            cancelationToken.ThrowIfCancellationRequested();
                            if (total <= max)
                            {
                                blockSize = total;
                            }
                            string clean = Path.Combine(info.FullName, $"cleaner{i++}.dat");
                            // A leftover file with the same name is deleted first, so each
                            // placeholder starts empty; i restarts at 0 per drive, but each drive
                            // writes into its own root.
                            if (File.Exists(clean))
                            {
                                File.Delete(clean);
                            }
                            // Only an empty file is created and its stream closed at once; the
                            // target length travels alongside it in wipeItems.
                            File.Create(clean).Close();
                            wipeItems.Add(new Tuple<FileInfo, long>(new FileInfo(clean), blockSize));
                            total -= blockSize;
                        }
                        _totalSize += drive.FreeSpaceBytes;
                    }
                    else
                    {
                        // Only top-level entries of the root are gathered, and those with the
                        // System attribute are skipped; hidden entries are kept.
                        items.AddRange(info.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(file => !file.Attributes.HasFlag(FileAttributes.System)));
                        items.AddRange(info.GetDirectories("*.*", SearchOption.TopDirectoryOnly).Where(dir => !dir.Attributes.HasFlag(FileAttributes.System)));
                        _totalSize += drive.TotalSizeBytes - drive.FreeSpaceBytes;
                    }
                }
                ReportProgressHelper.ReportProgress(new ProgressArgs
                {
                    State = e_ProgressStates.Erasing,
                    DataLength = _totalSize,
                }, progress);

                await Task.Factory.StartNew(() =>
                {
                    // Handlers are attached only for this run and removed in finally, since the
                    // shredder instance is reused across starts.
                    _winFileShreder.OnProgressChanged += UpdateProgress;
                    _winFileShreder.OnFileDeleteComplete += OnFileComplete;
                    _winFileShreder.OnFileChanged += OnFileChanged;
                    try
                    {
                        if (IsFreeSpace)
                        {
                            _winFileShreder.WipeFreeSpace(wipeItems, alg, cancelationToken);
                        }
                        if (IsEntireDrive)
                        {
                            // The third and fourth arguments are fixed to true here, while the
                            // document eraser passes IsRemoveLockedOverride as the third.
                            _winFileShreder.Delete(items, alg, true, true, cancelationToken);
                        }
                        ReportProgressHelper.ReportProgress(new ProgressArgs
                        {
                            Progress = 100,
                            State = e_ProgressStates.Completed,
                        }, progress);
                    }
                    catch (OperationCanceledException)
                    {
                        ReportProgressHelper.ReportProgress(new ProgressArgs
                        {
                            Progress = 100,
                            State = e_ProgressStates.Canceling,
                            WarningMessage = "Erasing was canceled"
                        }, progress);
                        // Rethrown so the outer catch deletes the placeholder files left by a
                        // cancelled free-space wipe, as it does after an error.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ReportProgressHelper.ReportProgress(new ProgressArgs
                        {
                            State = e_ProgressStates.Error,
                            WarningMessage = ex.Message
                        }, progress);
                        // Rethrown, like the cancel case, so the outer catch can remove the
                        // placeholder files.
                        throw;
                    }
                    finally
                    {
                        _winFileShreder.OnProgressChanged -= UpdateProgress;
                        _winFileShreder.OnFileDeleteComplete -= OnFileComplete;
                        _winFileShreder.OnFileChanged -= OnFileChanged;
                    }
                }, cancelationToken);
            }
            catch (Exception exception)
            {
                // Also reached by errors during preparation, such as a failing File.Create, in
                // which case wipeItems holds only the placeholders made so far.
                Console.WriteLine(exception);
                if (wipeItems.Count > 0)
                {
                    wipeItems.ForEach(x =>
                    {
                        try
                        {
                            // Refresh reloads the cached file state, so Exists reflects whether
                            // the file is still there after the wipe; each delete has its own try
                            // so one failure does not stop the rest.
                            x.Item1.Refresh();
                            if (x.Item1.Exists)
                            {
                                x.Item1.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    });
                }
                // Rethrows the original exception with its stack trace once cleanup is done.
                throw;
            }
        }

        /// <summary>
        /// System drives are never selected, whatever the parameter, which must be a bool. With C:
        /// as the system drive and D: not, true selects only D: and false clears both. Every Drive
        /// is rebuilt with its other values copied, the old collection cleared, and the new one
        /// assigned through the notifying setter.
        /// </summary>
        private void OnCheckAllCommand(object obj)
        {
            var drives = new ObservableCollection<Drive>();
            foreach (var drive in _driveList)
            {
                bool selected = !drive.IsSystemDrive && (bool)obj;
                drives.Add(new Drive(selected, drive.DriveLetter, drive.Name, drive.TotalSize, drive.TotalSizeBytes, drive.FreeSpace, drive.FreeSpaceBytes, drive.IsSystemDrive));
            }
            _driveList.Clear();
            DriveList = drives;
        }

        #endregion //Imp

        #endregion //Commands

        #region Private Methods

        /// <summary>
        /// Keeps ready drives of the allowed types. A drive counts as system when the system folder
        /// path begins with its name, as C:\Windows\System32 does with C:\, and system drives start
        /// unselected. Free space is AvailableFreeSpace, the space available to the current user.
        /// An exception while reading one drive omits just that drive.
        /// </summary>
        private void FillDrives()
        {
            var systemRoot = Environment.GetFolderPath(Environment.SpecialFolder.System);
            var drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                if (!drive.IsReady)
                    continue;
                if (!_goodDriveStates.Contains(drive.DriveType))
                    continue;
                try
                {
                    var driveIsSystem = systemRoot.StartsWith(drive.Name);
                    var name = SystemHelper.GetDriveFullName(drive);
                    var totalSizeString = _calculateSizeHelper.GetOutputObjectSize(drive.TotalSize);
                    var freeSpaceString = _calculateSizeHelper.GetOutputObjectSize(drive.AvailableFreeSpace);
                    _driveList.Add(new Drive(!driveIsSystem, drive.Name, name, totalSizeString, drive.TotalSize, freeSpaceString, drive.AvailableFreeSpace, driveIsSystem));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Full mode maps to DoD_3, anything else to Random.
        /// </summary>
        private OverwriteAlgorithm GetOverrideType()
        {
            if (IsFullOverride)
            {
                return OverwriteAlgorithm.DoD_3;
            }
            return OverwriteAlgorithm.Random;
        }
        #endregion //Private Methods 
    }
}
