/*
 * Checks a single sign-on URL, either accepting it outright because of where it came from or
 * asking the online API whether it is valid, and reports the result through events.
 * BeginValidation raises ValidationStarted with args holding the source and URL. It completes at
 * once for sources accepted by IsTrustedSource and aborts at once on a malformed URL. Otherwise it
 * queues a pool-thread callback that runs ValidateUrlWithOnline and raises Completed, or Aborted
 * with the exception in Error. OnlineSiteManager, resolved through the service container, supplies
 * the query template and the API site.
 */
using System;
using System.Net;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

namespace ElvaRia.Desktop.Controllers
{
    internal class SsoUrlValidator : IDisposable, IServiceProvider
    {
        private bool disposed;
        private System.ComponentModel.Design.ServiceContainer services;

        public event EventHandler<UrlValidationEventArgs> ValidationStarted;
        public event EventHandler<UrlValidationEventArgs> ValidationCompleted;
        public event EventHandler<UrlValidationEventArgs> ValidationAborted;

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

        public SsoUrlValidator(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~SsoUrlValidator()
        {
            Dispose(false);
        }

        public void BeginValidation(SsoUrlSources source, string ssoUrl)
        {
            UrlValidationEventArgs args = new UrlValidationEventArgs()
            {
                Source = source,
                Url = ssoUrl
            };

            OnValidationStarted(args);

            // For these sources Completed fires synchronously, with no format check and no
            // request.
            if (IsTrustedSource(source))
            {
                OnValidationCompleted(args);
                return;
            }

            // The format check applies only to sources outside the accepted list.
            if (!StringUtil.IsValidUrl(ssoUrl))
            {
                args.Error = new Exception("Single Sign On URL is not in a valid format.");
                OnValidationAborted(args); return;
            }
            // The lambda captures ssoUrl and args; the state argument passed by the thread pool is
            // ignored.
            WaitCallback callback = (state) =>
                {
                    try
                    {
                        ValidateUrlWithOnline(ssoUrl);
                    }
                    catch (Exception e)
                    {
                        args.Error = e;
                        this.OnValidationAborted(args);
                        return;
                    }
                    this.OnValidationCompleted(args);
                };
            // The method returns before validation finishes; Completed or Aborted then arrives on
            // a pool thread.
            ThreadPool.QueueUserWorkItem(callback);
        }

        /// <summary>
        /// True for the five listed cases; any value not listed falls through to false.
        /// </summary>
        bool IsTrustedSource(SsoUrlSources source)
        {
            bool bTrusted = false;

            switch (source)
            {
                case SsoUrlSources.ManualUniqueAccess:
                    bTrusted = true;
                    break;
                case SsoUrlSources.ServerService:
                    bTrusted = true;
                    break;
                case SsoUrlSources.Online:
                    bTrusted = true;
                    break;
                case SsoUrlSources.OnlineEmail:
                    bTrusted = true;
                    break;
                case SsoUrlSources.OnlineEmailSchool:
                    bTrusted = true;
                    break;
            }

            return bTrusted;
        }

        void ValidateUrlWithOnline(string ssoUrl)
        {
            OnlineSiteManager osm = this.GetService<OnlineSiteManager>();
            string ssoUrlValidationQuery = osm.GetSchoolSsoUrlValidationQuery();
            string onlineApiSite = osm.GetOnlineApiSite();
            string ssoUrlEncoded = HttpUtility.UrlEncode(ssoUrl);
            string sUrlValidationQuery = string.Format(ssoUrlValidationQuery, onlineApiSite, ssoUrlEncoded);

            HttpWebRequest request = WebRequest.Create(sUrlValidationQuery) as HttpWebRequest;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                // GetResponse already throws a WebException for error statuses, so this catches
                // other non-200 replies.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception(string.Format("Server error (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));
                }

                var serializer = new DataContractJsonSerializer(typeof(Response));
                var lookup = serializer.ReadObject(response.GetResponseStream()) as Response;

                // A reply without a "valid" key deserializes to false and is rejected.
                if (!lookup.Valid)
                {
                    throw new Exception(string.Format("{0} is invalid.", ssoUrl));
                }
            }
        }

        private void OnValidationStarted(UrlValidationEventArgs e)
        {
            if (ValidationStarted != null)
            {
                ValidationStarted(this, e);
            }
        }

        private void OnValidationCompleted(UrlValidationEventArgs e)
        {
            if (ValidationCompleted != null)
            {
                ValidationCompleted(this, e);
            }
        }

        private void OnValidationAborted(UrlValidationEventArgs e)
        {
            if (ValidationAborted != null)
            {
                ValidationAborted(this, e);
            }
        }

        /// <summary>
        /// JSON reply contract; only the "valid" key is read.
        /// </summary>
        [DataContract]
        class Response
        {
            [DataMember(Name = "valid")]
            public bool Valid { get; set; }
        }
    }
}
