using System.Windows;
using System.Windows.Threading;

namespace ElvaRia.Desktop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Subscribed before service setup so exceptions raised there on the UI thread are
            // swallowed too.
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            UiServiceProvider.InitializeServices(null);

            SetupWebBrowser();
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marks every UI-thread exception as handled, so the dispatcher keeps the application
            // running instead of shutting it down.
            e.Handled = true;
        }

        public void SetupWebBrowser()
        {
            UiServiceProvider.InitializeWebBrowserEmulation();
            UiServiceProvider.InitializeWebBrowserUserAgent();
        }
    }
}
