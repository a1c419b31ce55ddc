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
                // Errors nothing else catches on the UI thread, such as a cancelled drive wipe, are
                // logged and shown instead of ending the program.
                application.DispatcherUnhandledException += (sender, e) =>
                {
                    App.OnException(e.Exception);
                    e.Handled = true;
                };
                App.Controller = new ViewController();
                App.Controller.Initialize().Wait();
                App.Controller.Start(false).Wait();
                application.Run();
            }
        }
    }
}
