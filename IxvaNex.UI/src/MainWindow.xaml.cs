/*
 * Builds the main window and, once it has loaded, registers a reason string with Windows for the
 * process's main window handle, which Windows can show if the session shuts down while that window
 * exists.
 */
using System;
using System.Diagnostics;
using System.Windows;
using IxvaNex.UI.ViewModels.MainWindow;

namespace IxvaNex.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Win32 import, and the reason is passed to it as a UTF-16 string pointer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pwszReason);

        static void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ShutdownBlockReasonCreate(Process.GetCurrentProcess().MainWindowHandle, "Backup files in processing");
        }
    }
}
