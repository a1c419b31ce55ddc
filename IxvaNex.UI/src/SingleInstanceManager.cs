using System;
using System.Threading;

namespace IxvaNex.UI
{
    /// <summary>
    /// Starts the program unless another instance of it is running.
    /// </summary>
    public class SingleInstanceManager
    {
        public void Run(string[] args)
        {
            bool createdNew;
            using (new Mutex(true, "IxvaNex.UI.SingleInstance", out createdNew))
            {
                if (!createdNew)
                    return;

                var application = new Startup();
                application.InitializeComponent();
                // Errors nothing else catches on the UI thread are logged and shown instead of
                // ending the program. A cancel, such as a cancelled drive wipe, is no error: the
                // progress window already reports it.
                application.DispatcherUnhandledException += (sender, e) =>
                {
                    if (!(e.Exception is OperationCanceledException))
                        App.OnException(e.Exception);
                    e.Handled = true;
                };
                // The controller and its windows are made once the dispatcher runs, so the view
                // models' progress reports are posted back to the UI thread.
                application.Startup += (sender, e) =>
                {
                    App.Controller = new ViewController();
                    App.Controller.Initialize().Wait();
                    App.Controller.Start(false).Wait();
                };
                application.Run();
            }
        }
    }
}
