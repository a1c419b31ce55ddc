/*
 * Keeps a list of files and folders picked through Windows Forms dialogs and shreds the selected
 * entries with WinFileShreder. Folder sizes are summed recursively on a worker task, file sizes
 * are read directly, and each entry becomes a Document holding its byte count and a formatted size
 * string. Starting an erase asks for confirmation and opens a progress window whose cancel action
 * fires a CancellationTokenSource. The shredder's events are attached to UpdateProgress,
 * OnFileComplete and OnFileChanged only while a run lasts, and a run that finishes empties the
 * list. The list lives in a static field, so every instance of this view model shows the same
 * entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using IxvaNex.UI.Helpers;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels.ContentWindow;
using IxvaNex.UI.Views;
using BLL.Common.Events;
using ALREVIO.ProgramShell.Helpers;
using ALREVIO.WinLibrary.Files;

namespace IxvaNex.UI.ViewModels.MainWindow
{
    public class DocumentEraserViewModel : HighLoadBaseViewWithProgressModel, ITitleViewModel
    {
        #region Private
        /// <summary>
        /// Turns byte counts into the display strings stored with each Document, through
        /// GetOutputObjectSize.
        /// </summary>
        private readonly CalculateSizeHelper _calculateSizeHelper;
        /// <summary>
        /// One shredder is reused for every run, which is why OnStartCommand removes its event
        /// handlers again after each run.
        /// </summary>
        private readonly WinFileShreder _winFileShreder;
        private bool _isQuickOverride;
        /// <summary>
        /// Static, so the entries outlive a single view model instance and are shared by all of
        /// them; OnCheckAllCommand, OnCleanCommand and a finished run replace it through the
        /// DocumentList setter.
        /// </summary>
        private static ObservableCollection<Document> _documentList = new ObservableCollection<Document>();
        /// <summary>
        /// Backs IsListNotEmpty; set to true after each add and recomputed from the count whenever
        /// the whole collection is replaced.
        /// </summary>
        private bool _isListNotEmpty;
        #endregion //Private

        #region Constructors

        public DocumentEraserViewModel()
        {
            AddFolderCommand = new RelayCommand(OnAddFolderCommand);
            AddFilesCommand = new RelayCommand(OnAddFilesCommand);
            StartCommand = new RelayCommand(OnStartCommand);
            CheckAllCommand = new RelayCommand(OnCheckAllCommand);
            CleanCommand = new RelayCommand(OnCleanCommand);
            _calculateSizeHelper = new CalculateSizeHelper();
            _winFileShreder = new WinFileShreder();
            _isListNotEmpty = false;
            IsBusy = false;
        }
        #endregion //Constructors

        #region Props
        public string Title { get; private set; }

        /// <summary>
        /// When IsFullOverride is false the getter forces the stored value to true, so quick mode
        /// reads as chosen unless full mode is on; with full mode on it returns whatever was last
        /// set.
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
        public string QuickAnnotation
        {
            get { return "Simple erasure method. Overwrites the files with pseudorandom data."; }
        }

        /// <summary>
        /// The only mode flag GetOverrideType reads: true picks DoD_3, false picks Random.
        /// </summary>
        public bool IsFullOverride { get; set; }
        public string FullAnnotation
        {
            get
            {
                return
                    "Secure erasure in accordance with DoD 5220.22-M. Deletes files in compliance with US Department of Defence regulation DoD 5220.22-M";
            }
        }
        
        /// <summary>
        /// Passed unchanged as the third argument of every Delete call in OnStartCommand.
        /// </summary>
        public bool IsRemoveLockedOverride { get; set; }
        public string RemoveLockedAnnotation
        {
            get
            {
                return "Remove Locked files from disk";
            }
        }
        /// <summary>
        /// Items added to the existing collection do not pass through this setter, so the add
        /// commands set IsListNotEmpty themselves; only whole replacements recompute it here from
        /// the new count.
        /// </summary>
        public ObservableCollection<Document> DocumentList
        {
            get { return _documentList; }
            private set
            {
                _documentList = value;
                IsListNotEmpty = _documentList.Count > 0;
                OnPropertyChanged("DocumentList");
            }
        }

        public bool IsListNotEmpty
        {
            get { return _isListNotEmpty; }
            private set
            {
                _isListNotEmpty = value;
                OnPropertyChanged("IsListNotEmpty");
            }
        }

        #endregion //Props

        #region Commands
        #region Bindable
        public ICommand AddFolderCommand { get; private set; }
        public ICommand AddFilesCommand { get; private set; }
        public ICommand StartCommand { get; private set; }
        public ICommand CheckAllCommand { get; private set; }
        public ICommand CleanCommand { get; private set; }
        #endregion //Bindable

        #region Imp
        /// <summary>
        /// Adds the picked folder as one selected directory entry. The recursive size sum runs on a
        /// worker task, away from the calling thread, and IsBusy is cleared in finally even if
        /// enumeration throws.
        /// </summary>
        private async void OnAddFolderCommand(object obj)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var path = dialog.SelectedPath;
                    // NOTE: Разрешаем добавлять в список только уникальные пути
                    if (_documentList.Any(x => x.Path == path)) return;

                    var directoryInfo = new System.IO.DirectoryInfo(path);
                    var folderName = directoryInfo.Name;
                    long totalDirectorySize = 0;
                    var size = string.Empty;

                    // After this await the handler resumes on the captured synchronization
                    // context, so the Add below runs on the thread that invoked the command, not
                    // on the worker.
                    await Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            IsBusy = true;
                            totalDirectorySize = GetDirectoryTotalSize(directoryInfo);
                            size = _calculateSizeHelper.GetOutputObjectSize(totalDirectorySize);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    });


                    // NOTE: Добавляем в список папку
                    _documentList.Add(new Document(true, folderName, size, path, true, totalDirectorySize));
                    // The new entry is selected, flagged as a directory and carries the total byte
                    // count; IsListNotEmpty is set here because Add bypasses the DocumentList
                    // setter.
                    IsListNotEmpty = true;
                }
            }
        }

        /// <summary>
        /// Adds each picked file as a selected, non-directory entry; a listed path is skipped with
        /// continue, so the rest of a multi-selection is still added. Sizes are read on the calling
        /// thread, with no worker task.
        /// </summary>
        private void OnAddFilesCommand(object obj)
        {
            OpenFileDialog fileDialog = new OpenFileDialog { Multiselect = true };
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string file in fileDialog.FileNames)
                {
                    // NOTE: Разрешаем добавлять в список только уникальные пути
                    if (_documentList.Any(x => x.Path == file)) continue;

                    string fileName = System.IO.Path.GetFileName(file); // Получаем имя файла с расширением
                    var fileInfo = new System.IO.FileInfo(file);

                    long size = GetFileTotalSize(fileInfo);
                    var sizeStr = _calculateSizeHelper.GetOutputObjectSize(size);
                    _documentList.Add(new Document(true, fileName, sizeStr, file, false, size));
                    IsListNotEmpty = true;
                }
            }
        }

        /// <summary>
        /// Confirms with the user, then shreds every selected entry that still exists on disk. A
        /// cancel or an error is reported to the progress window.
        /// </summary>
        private async void OnStartCommand(object obj)
        {
            if (MessageBoxResult.No == IxvaNex.UI.Views.Control.MessageBox.Show("Do you want to delete selected items?", "SecureShredder", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                return;
            }
            ResetProgress();
            progressViewModel = new ProgressViewModel() { State = "starting" };
            // Show returns at once, so the erase below starts while the window is open; its cancel
            // action is the only caller of tokenSource.Cancel.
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

            // The token is checked before each entry, handed to every Delete call, and given to
            // Task.Run so a cancel before the task starts skips its body.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            CancellationToken cancelationToken = tokenSource.Token;
            progressViewModel.CancelAction = () =>
            {
                tokenSource.Cancel();
            };
            // The mode is read once, before the worker starts, so changing the flags during a run
            // does not affect it.
            OverwriteAlgorithm overwriteAlgorithm = GetOverrideType();

            await Task.Run(() =>
            {
                // Subscribing inside the run and unsubscribing in finally keeps the reused
                // shredder from collecting duplicate handlers over repeated runs.
                _winFileShreder.OnProgressChanged += UpdateProgress;
                _winFileShreder.OnFileDeleteComplete += OnFileComplete;
                _winFileShreder.OnFileChanged += OnFileChanged;
                try
                {
                    // The starting totals count the selected entries only.
                    ReportProgressHelper.ReportProgress(new ProgressArgs
                    {
                        Progress = 0,
                        State = e_ProgressStates.Starting,
                        FilesCount = DocumentList.Count(x => x.IsSelected),
                        DataLength = DocumentList.Where(x => x.IsSelected).Sum(x => x.Size)
                    }, progress);
                    // The filter is evaluated as the loop goes; an entry whose path no longer
                    // exists is skipped without any report.
                    foreach (var doc in DocumentList.Where(e => e.IsSelected))
                    {
                        // A cancel lands in the OperationCanceledException catch, which reports
                        // Canceling at 100 percent; the list is not cleared, since the reset below
                        // is skipped.
                        cancelationToken.ThrowIfCancellationRequested();

                        if (doc.IsDirectory)
                        {
                            var dir = new System.IO.DirectoryInfo(doc.Path);
                            if (dir.Exists)
                            {
                                _winFileShreder.Delete(dir, overwriteAlgorithm, IsRemoveLockedOverride, true,
                                    cancelationToken);
                            }
                        }
                        else
                        {
                            var file = new System.IO.FileInfo(doc.Path);
                            if (file.Exists)
                            {
                                _winFileShreder.Delete(file, overwriteAlgorithm, IsRemoveLockedOverride, true,
                                    cancelationToken);
                            }
                        }
                    }
                    // Runs only when every selected entry was processed; the setter empties the
                    // whole list, unselected entries included, and sets IsListNotEmpty to false.
                    DocumentList = new ObservableCollection<Document>();
                    ReportProgressHelper.ReportProgress(new ProgressArgs
                    {
                        Progress = 100,
                        State = e_ProgressStates.Completed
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
                }
                catch (Exception ex)
                {
                    // Any other exception ends the run at the first failing entry and reports its
                    // message with the Error state; Progress is left unset.
                    ReportProgressHelper.ReportProgress(new ProgressArgs
                    {
                        State = e_ProgressStates.Error,
                        WarningMessage = ex.Message
                    }, progress);
                }
                finally
                {
                    _winFileShreder.OnProgressChanged -= UpdateProgress;
                    _winFileShreder.OnFileDeleteComplete -= OnFileComplete;
                    _winFileShreder.OnFileChanged -= OnFileChanged;
                }
            }, cancelationToken);
        }

        /// <summary>
        /// Rebuilds every entry with the selection flag taken from the command parameter, which
        /// must be a bool or the cast throws; three entries and true give three new, all-selected
        /// Documents with the same names, sizes and paths. The old collection is cleared, then the
        /// new one is assigned through the notifying setter.
        /// </summary>
        private void OnCheckAllCommand(object obj)
        {
            var documents = new ObservableCollection<Document>();
            foreach (var doc in _documentList)
            {
                documents.Add(new Document((bool)obj, doc.Name, doc.HumanSize, doc.Path, doc.IsDirectory, doc.Size));
            }
            _documentList.Clear();
            DocumentList = documents;
        }

        /// <summary>
        /// After confirmation the whole list is replaced with an empty one, every entry and not
        /// only selected ones; nothing on disk is touched.
        /// </summary>
        private void OnCleanCommand(object obj)
        {
            if (MessageBoxResult.No == IxvaNex.UI.Views.Control.MessageBox.Show("Selected items will be removed. Are you sure?", "SecureShredder", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                return;
            }
            DocumentList = new ObservableCollection<Document>();
        }

        #endregion //Imp
        #endregion //Commands

        #region Private Methods

        /// <summary>
        /// Sums file lengths in this folder plus the recursive totals of its subfolders. A folder
        /// with files of 100 and 200 bytes and a subfolder holding one 50-byte file gives 300 + 50
        /// = 350; an empty folder gives 0. Enumeration errors such as denied access propagate to
        /// the caller.
        /// </summary>
        private long GetDirectoryTotalSize(System.IO.DirectoryInfo directoryInfo)
        {
            return directoryInfo.EnumerateFiles().Sum(file => file.Length) +
                   directoryInfo.EnumerateDirectories().Sum(dir => GetDirectoryTotalSize(dir));
        }

        private long GetFileTotalSize(System.IO.FileInfo fileInfo)
        {
            return fileInfo.Length;
        }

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
