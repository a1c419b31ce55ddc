/*
 * Main passes the command-line arguments to a SingleInstanceManager and logs any exception that
 * escapes. ViewController owns a single main window: GetMainWindow creates it lazily with a
 * MainWindowViewModel as its DataContext, and the Closed handler clears the reference so the next
 * call builds a new one. The navigation and check methods all reach the view model through
 * GetMainWindow, so calling any of them creates a window if none is open. After the window is
 * shown or hidden, any sources waiting in App.ContextMenuSources are passed one by one to
 * AddSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using IxvaNex.UI.Views.Control;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using MessageBox = IxvaNex.UI.Views.Control.MessageBox;
using System.Windows.Interop;
using ALREVIO.WinLibrary;
using IxvaNex.UI.ViewModels.MainWindow;
using System.Windows.Threading;
using ALREVIO.ProgramShell;

namespace IxvaNex.UI
{
    /// <summary>
    /// Interaction logic for MyApp.xaml
    /// </summary>
    public partial class Startup : Application
    {
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Any exception from startup is logged here, and the process then ends.
            try
            {
                SingleInstanceManager manager = new SingleInstanceManager();
                manager.Run(args);
            }
            catch (Exception ex)
            {
                ALREVIO.ProgramShell.ProgramShell.EchoToLog(ex);
            }
        }
    }

#region [ ViewController ]
    public class ViewController
    {
        /// <summary>
        /// Static, so one lock object is shared by every ViewController instance.
        /// </summary>
        public static readonly object AddSourceLocker = new object();

        public bool IsBackgroundStart { get; set; }

        public async Task Initialize()
        {
            try
            {
                Microsoft.Win32.SystemEvents.SessionEnding += (s, e) =>
                {
                };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empties the given collection: for {"a","b"} it calls AddSource("a"), removes "a", then
        /// handles "b". Because Remove drops one occurrence per pass, a duplicate such as {"a","a"}
        /// is passed on twice.
        /// </summary>
        private void AddSources(ICollection<string> sources)
        {
            while (sources.Any())
            {
                var source = sources.First();
                AddSource(source);
                sources.Remove(source);
            }
        }

        private void AddSources()
        {
            // The shared collection is emptied in place, so a second call finds nothing left.
            AddSources(App.ContextMenuSources);
        }

        public async Task ForceLogout()
        {
            // Closing raises Closed, and OnMainWindowClosed then sets MainWindow to null. If no
            // window is open, nothing happens.
            MainWindow?.Close();
        }

        public Window GetMainWindow()
        {
            // Returns the current window, so only one window and one view model exist at a time.
            if (MainWindow != null) return MainWindow;
            var mainWindowViewModel = new MainWindowViewModel();
            MainWindow = new MainWindow {DataContext = mainWindowViewModel};
            // Without this handler, MainWindow would keep pointing at a closed window, and
            // GetMainWindow would keep returning it.
            MainWindow.Closed += OnMainWindowClosed;
            return MainWindow;
        }

        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            // Detaching the handler means the closed window no longer holds a reference back to
            // this controller.
            if (MainWindow != null)
                MainWindow.Closed -= OnMainWindowClosed;

            MainWindow = null;
        }

        void MainWindowStartupNavigation(MainWindowViewModel viewModel)
        {
            // The sources are copied before the clear, so clearing the shared collection does not
            // empty what is passed on.
            var sources = App.ContextMenuSources.ToArray();
            App.ContextMenuSources.Clear();
            MainWindowStartupNavigation(viewModel, sources);
        }

        private static void MainWindowStartupNavigation(MainWindowViewModel viewModel, IEnumerable<string> sources)
        {
        }

        public void ShowMainWindow(bool isBackgroundStart)
        {
            var window = GetMainWindow();

            // A background start still creates the window, just hidden, and still adds the waiting
            // sources below.
            if (isBackgroundStart)
                window.Hide();
            else
            {
                window.Show();
            }  
            AddSources();
        }

        public async void OnDateChanged(TimeSpan obj)
        {
            // A negative span means the clock moved backwards. For example, -1 hour closes the
            // window, shows the message and then shuts the application down, in that order.
            if (obj < TimeSpan.Zero)
            {
                await ForceLogout();
                MessageBox.Show("You have changed your date or time to past. Secure Backup license depend of time and we logout to prevent the possibility of fraud.", "Secure Backup", MessageBoxButton.OK, MessageBoxImage.Hand, false);
                Application.Current.Shutdown();
            }
        }

        void StartCheckAppVersion()
        {

        }

        public async Task Start(bool backgroundStart)
        {

            try
            {
                // Any exception thrown while building or showing the window, or while adding
                // sources, ends the application after a message.
                ShowMainWindow(backgroundStart);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while start application: " + ex.Message, "SecureBackup",
                    MessageBoxButton.OK, MessageBoxImage.Hand, false);
                Application.Current.Shutdown();
            }
        }

        public async Task Deactivate()
        {
        }

        public void ShowDetails(int id)
        {
            // GetMainWindow returns the open window, and builds a new window and view model only
            // when none is open. Each navigation method here therefore acts on the window shown.
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
        }

        /// <summary>
        /// Null whenever no main window is open.
        /// </summary>
        private MainWindow MainWindow { get; set; }

        public Window ModalWindow { get; set; }

        public bool IsFocused
        {
            // After the window has closed, OnMainWindowClosed has set MainWindow to null.
            get { return MainWindow != null && MainWindow.IsActive; }
        }

        public bool IsLocked
        {
            // Always reports false, and the setter discards whatever value it is given.
            get { return false; }
            set { }
        }

        public bool IsShowRestartMessage { get; set; }

        /// <summary>
        /// Returns true whenever the DataContext is a MainWindowViewModel. Creating a window, if
        /// none exists, is a side effect of this call.
        /// </summary>
        public bool CheckScan()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return false;

            return true; // For this module we will scan drive, restore and etc in the same time
            
        }

        public bool CheckCreateBackupSet()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return false;

            return true;  // For this module we will scan drive, restore and etc in the same time
            
        }

        public bool CheckRestoreBackupSet()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return false;

            // Returns true only when the answer is not Yes: a Yes gives false, and a No gives
            // true.
            var answer = MessageBox.Show(string.Empty, "SecureBackup", MessageBoxButton.YesNo, MessageBoxImage.Question, false);
            return !(answer == MessageBoxResult.Yes);
        }

        public bool CheckUpdateApp()
        {
            // Always false.
            return false;
        }

        public void NavigateToRestore()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
        }

        public void NavigateToGroupedBackupSets()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
            // The command handler is called directly, with null as its parameter.
            mainWindowViewModel.OnDriveEraserCommand(null);
        }

        public void NavigateToBackupSetHistoryGrid()
        {
        }

        public void NavigateToBackupSetDetails(int id, Action backButtonAction = null, string frameName = null)
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
        }

        public void NavigateToBackupSetHistoryDetails(int id, Action backButtonAction = null, string frameName = null)
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
        }

        public void NavigateToBackupSetsCreationByDate(DateTime dateTime)
        {
        }

        public void NavigateToNewAppVersion()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            // Does nothing unless NewVersionAviable is set on the view model.
            if (mainWindowViewModel == null || !mainWindowViewModel.NewVersionAviable) return;
            mainWindowViewModel.OnUpdateVersionCommand(null);
        }

        public void NavigateToHome()
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
            // Passes null as the parameter of the command handler.
            mainWindowViewModel.OnDocumentEraserCommand(null);
        }

        public void AddSource(string source)
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;

            // The call above creates the main window if none is open, even though the source is
            // not used afterwards.
            if (mainWindowViewModel == null)
                return;
        }

        public void NavigateToBackupSetCopy(int id)
        {
            var mainWindowViewModel = GetMainWindow().DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
                return;
        }
    }
    #endregion
}
