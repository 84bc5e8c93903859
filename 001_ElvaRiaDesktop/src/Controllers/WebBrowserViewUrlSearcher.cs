/*
 * The saved-URL and login-site cases finish inside BeginSearch on the caller's thread, reusing the
 * arguments given to SearchStarted. The e-mail case hands the lookup to the SsoUrlRetriever
 * service and finishes later, with fresh arguments, when that retriever raises RetrieveCompleted
 * or RetrieveAborted. The searcher's handlers on the retriever are attached for each such lookup
 * and removed on the first outcome or on Dispose. Services come from a ServiceContainer over the
 * parent provider.
 */
using System;

namespace ElvaRia.Desktop.Controllers
{
    /// <summary>
    /// Finds the address that the browser view opens, from the saved settings: the saved SSO URL
    /// when SSO is enabled, else the SSO URL of the account e-mail, else the online login site.
    /// Started is raised first, then one of Completed or Aborted.
    /// </summary>
    internal class WebBrowserViewUrlSearcher : IDisposable, IServiceProvider
    {
        private bool disposed;
        private System.ComponentModel.Design.ServiceContainer services;

        public event EventHandler<UrlSearchEventArgs> SearchStarted;
        public event EventHandler<UrlSearchEventArgs> SearchCompleted;
        public event EventHandler<UrlSearchEventArgs> SearchAborted;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    // Handlers are taken off the retriever before the container is disposed, so a
                    // retrieval that finishes later does not reach a disposed searcher.
                    UnregisterEvents();
                    services.Dispose();
                }
                catch
                {
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Gets a service from the container's service providers.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (services != null)
            {
                return services.GetService(serviceType);
            }

            return null;
        }

        public WebBrowserViewUrlSearcher(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~WebBrowserViewUrlSearcher()
        {
            Dispose(false);
        }

        public void BeginSearch()
        {
            UrlSearchEventArgs args = new UrlSearchEventArgs();

            OnSearchStarted(args);

            SettingController settings = this.GetService<SettingController>();
            string ssoUrl = settings.GetSsoUrl();
            // Both conditions are needed: SSO enabled with an empty saved URL falls through to the
            // e-mail lookup, and a saved URL with SSO disabled is ignored.
            if (settings.GetSsoEnableStatus() && !string.IsNullOrEmpty(ssoUrl))
            {
                args.Source = SsoUrlSources.OnlineEmailSchool;
                args.Url = ssoUrl;
                OnSearchCompleted(args);
                return;
            }

            // The retriever reports on its own events, so they are subscribed for this lookup
            // only.
            string email = settings.GetAccountEmail();
            // An address that StringUtil does not accept skips the lookup, and the online login
            // site is opened instead.
            if (StringUtil.IsValidEmailAddress(email))
            {
                SsoUrlRetriever ssoUrlRetriever = this.GetService<SsoUrlRetriever>();
                // Subscribing before BeginRetrieveUrl ensures that an outcome raised during that
                // call is not missed.
                ssoUrlRetriever.RetrieveCompleted += ssoUrlRetriever_RetrieveCompleted;
                ssoUrlRetriever.RetrieveAborted += ssoUrlRetriever_RetrieveAborted;
                ssoUrlRetriever.BeginRetrieveUrl(SsoUrlSources.OnlineEmail, email);
                return;
            }

            OnlineSiteManager osm = this.GetService<OnlineSiteManager>();
            args.Source = SsoUrlSources.Online;
            args.Url = osm.GetOnlineLoginSite();
            OnSearchCompleted(args);
        }

        private void UnregisterEvents()
        {
            // Removing a handler that is not attached does nothing, so Dispose can call this
            // whether or not a lookup ran.
            SsoUrlRetriever ssoUrlRetriever = this.GetService<SsoUrlRetriever>();
            ssoUrlRetriever.RetrieveCompleted -= ssoUrlRetriever_RetrieveCompleted;
            ssoUrlRetriever.RetrieveAborted -= ssoUrlRetriever_RetrieveAborted;
        }

        private void ssoUrlRetriever_RetrieveCompleted(object sender, UrlRetrieveEventArgs e)
        {
            // Unsubscribing first means later retrievals made through the same retriever service
            // are not reported by this searcher.
            UnregisterEvents();
            OnSearchCompleted(new UrlSearchEventArgs { Source = e.Source, Url = e.Url });
        }

        private void ssoUrlRetriever_RetrieveAborted(object sender, UrlRetrieveEventArgs e)
        {
            UnregisterEvents();
            // The Url is left unset; the retriever's error is passed on to the listener.
            OnSearchAborted(new UrlSearchEventArgs { Source = e.Source, Error = e.Error });
        }

        private void OnSearchStarted(UrlSearchEventArgs e)
        {
            if (SearchStarted != null)
            {
                SearchStarted(this, e);
            }
        }

        private void OnSearchCompleted(UrlSearchEventArgs e)
        {
            if (SearchCompleted != null)
            {
                SearchCompleted(this, e);
            }
        }

        private void OnSearchAborted(UrlSearchEventArgs e)
        {
            if (SearchAborted != null)
            {
                SearchAborted(this, e);
            }
        }
    }
}
