/*
 * Connects the browser view to the shared services. The view takes BrowserViewModel as its data
 * context. Each time SettingViewModelController requests that settings be applied, it starts a
 * WebBrowserViewUrlSearcher search and writes the outcome into the view model.
 */
namespace ElvaRia.Desktop.Views
{
    using System;

    using ElvaRia.Desktop.Controllers;

    /// <summary>
    /// Interaction logic for WebBrowserView.xaml
    /// </summary>
    public partial class WebBrowserView
    {
        public WebBrowserView()
        {
            InitializeComponent();
            BindDataContext();
        }

        /// <summary>
        /// Binds the data context, and looks the address up again each time settings are to be
        /// applied.
        /// </summary>
        private void BindDataContext()
        {
            var services = UiServiceProvider.Services;
            // Without a service provider the view gets no data context and no handlers, and
            // settings changes never move it.
            if (services == null)
            {
                return;
            }

            this.DataContext = services.GetService<BrowserViewModel>();

            var settingController = services.GetService<SettingViewModelController>();
            settingController.SettingApplicationRequested += settingController_SettingApplicationRequested;

            var urlSearcher = services.GetService<WebBrowserViewUrlSearcher>();
            urlSearcher.SearchCompleted += urlSearcher_SearchCompleted;
            urlSearcher.SearchAborted += urlSearcher_SearchAborted;
        }

        private void settingController_SettingApplicationRequested(object sender, EventArgs e)
        {
            var services = UiServiceProvider.Services;
            var urlSearcher = services.GetService<WebBrowserViewUrlSearcher>();
            // Each request starts a fresh search, and only that search's Completed or Aborted
            // outcome changes the view.
            urlSearcher.BeginSearch();
        }

        private void urlSearcher_SearchCompleted(object sender, UrlSearchEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<BrowserViewModel>();
            viewModel.CurrentViewName = "BrowserView";
            viewModel.Url = e.Url;
        }

        private void urlSearcher_SearchAborted(object sender, UrlSearchEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<BrowserViewModel>();
            // On an abort only the view name changes; Url keeps the last address found.
            viewModel.CurrentViewName = "BrowserBlankView";
        }
    }
}
