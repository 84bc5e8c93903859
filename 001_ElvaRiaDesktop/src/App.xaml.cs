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
            // shown too.
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            UiServiceProvider.InitializeServices(null);

            SetupWebBrowser();
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Shows the error, then shuts the application down, since it may no longer be in a
            // state to go on.
            e.Handled = true;
            MessageBox.Show(e.Exception.Message, "ElvaRia Desktop", MessageBoxButton.OK, MessageBoxImage.Error);
            this.Shutdown(1);
        }

        public void SetupWebBrowser()
        {
            UiServiceProvider.InitializeWebBrowserEmulation();
            UiServiceProvider.InitializeWebBrowserUserAgent();
        }
    }
}
