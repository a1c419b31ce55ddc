using System;
using System.Collections.Generic;
using System.Windows;
using MessageBox = IxvaNex.UI.Views.Control.MessageBox;

namespace IxvaNex.UI
{
    /// <summary>
    /// State shared by the whole program: its ViewController, the sources waiting to be added and
    /// the handler of unexpected errors.
    /// </summary>
    public static class App
    {
        public static ViewController Controller { get; set; }

        public static ICollection<string> ContextMenuSources { get; } = new List<string>();

        /// <summary>
        /// Logs the exception and shows its message.
        /// </summary>
        public static void OnException(Exception ex)
        {
            ALREVIO.ProgramShell.ProgramShell.EchoToLog(ex);
            MessageBox.Show(ex.Message, "SecureShredder", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
