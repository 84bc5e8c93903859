/*
 * Looks up a single sign-on login URL for an email account from the online API and reports the
 * outcome through events. BeginRetrieveUrl raises RetrieveStarted on the caller's thread, checks
 * the address, and either raises RetrieveAborted at once or queues RetrieveUrlFromOnline on the
 * thread pool. That worker builds the query from OnlineSiteManager templates, reads a JSON reply,
 * and raises RetrieveCompleted with Url set or RetrieveAborted with Error set. One
 * UrlRetrieveEventArgs instance is passed to every event of a request, so fields filled in later
 * show up on the same object.
 */
using System;
using System.Net;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Web;

namespace ElvaRia.Desktop.Controllers
{
    internal class SsoUrlRetriever : IDisposable, IServiceProvider
    {
        private bool disposed;
        private System.ComponentModel.Design.ServiceContainer services;

        /// <summary>
        /// Started is raised first; Aborted or Completed then reports the result on the same args
        /// object.
        /// </summary>
        public event EventHandler<UrlRetrieveEventArgs> RetrieveStarted;
        public event EventHandler<UrlRetrieveEventArgs> RetrieveCompleted;
        public event EventHandler<UrlRetrieveEventArgs> RetrieveAborted;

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

        public SsoUrlRetriever(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~SsoUrlRetriever()
        {
            Dispose(false);
        }

        /// <summary>
        /// The source is only copied into the event args; the lookup depends solely on the account
        /// name.
        /// </summary>
        public void BeginRetrieveUrl(SsoUrlSources source, string accountName)
        {
            UrlRetrieveEventArgs args = new UrlRetrieveEventArgs()
            {
                Source = source
            };

            OnRetrieveStarted(args);

            UrlRetrieveState state = new UrlRetrieveState()
            {
                AccountName = accountName,
                Args = args
            };

            if (!StringUtil.IsValidEmailAddress(accountName))
            {
                // Null or empty input gets the "missing" message, any other rejected text the
                // "format invalid" one.
                if (string.IsNullOrEmpty(accountName))
                {
                    args.Error = new Exception("Email address is missing.");
                }
                else
                {
                    args.Error = new Exception("Email address format is invalid.");
                }
                // Aborted here runs synchronously on the caller's thread, before BeginRetrieveUrl
                // returns.
                OnRetrieveAborted(args); return;
            }

            // The method returns before the lookup ends; the later events arrive on a pool thread.
            ThreadPool.QueueUserWorkItem(RetrieveUrlFromOnline, state);
        }

        /// <summary>
        /// Network errors, a non-OK status, unreadable JSON and an unsuccessful reply all end in
        /// RetrieveAborted with the exception stored in Error.
        /// </summary>
        void RetrieveUrlFromOnline(object objState)
        {
            UrlRetrieveState state = objState as UrlRetrieveState;
            UrlRetrieveEventArgs args = state.Args;
            string accountName = state.AccountName;

            try
            {
                OnlineSiteManager osm = this.GetService<OnlineSiteManager>();
                string loginSearchQuery = osm.GetOnlineLoginUrlSearchQuery();
                string onlineApiSite = osm.GetOnlineApiSite();
                string accountEncoded = HttpUtility.UrlEncode(accountName);
                string sUrlSearchQuery = string.Format(loginSearchQuery, onlineApiSite, accountEncoded);

                HttpWebRequest request = HttpWebRequest.Create(sUrlSearchQuery) as HttpWebRequest;
                request.Accept = "application/json";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // GetResponse already throws a WebException for error statuses, so this
                    // catches other non-200 replies such as 204.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(string.Format("Server error (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));
                    }

                    var serializer = new DataContractJsonSerializer(typeof(Response));
                    var lookup = serializer.ReadObject(response.GetResponseStream()) as Response;

                    // Both the success flag and a non-empty loginUrl are required; the message
                    // field is not used here.
                    if (!lookup.Success || string.IsNullOrEmpty(lookup.LoginUrl))
                    {
                        throw new Exception("Cannot retrieve Single Sign On URL.");
                    }

                    // The reported URL is loginUrl passed through GetFormattedApiUrl, which gets
                    // this retriever as its service provider.
                    string url = StringUtil.GetFormattedApiUrl(this, lookup.LoginUrl);
                    args.Url = url;
                }
            }
            catch (Exception e)
            {
                args.Error = e;
                OnRetrieveAborted(args);
                return;
            }

            // Raised outside the try, so exceptions from Completed handlers are not reported
            // through RetrieveAborted.
            OnRetrieveCompleted(args);
        }

        /// <summary>
        /// Handlers run synchronously on whichever thread raises the event.
        /// </summary>
        private void OnRetrieveStarted(UrlRetrieveEventArgs e)
        {
            if (RetrieveStarted != null)
            {
                RetrieveStarted(this, e);
            }
        }

        private void OnRetrieveCompleted(UrlRetrieveEventArgs e)
        {
            if (RetrieveCompleted != null)
            {
                RetrieveCompleted(this, e);
            }
        }

        private void OnRetrieveAborted(UrlRetrieveEventArgs e)
        {
            if (RetrieveAborted != null)
            {
                RetrieveAborted(this, e);
            }
        }

        /// <summary>
        /// Bundles the account and args into the single state object that QueueUserWorkItem passes
        /// to the worker.
        /// </summary>
        class UrlRetrieveState
        {
            public string AccountName { get; set; }
            public UrlRetrieveEventArgs Args { get; set; }
        }

        /// <summary>
        /// JSON reply contract; keys map to the lowercase names in the DataMember attributes.
        /// </summary>
        [DataContract]
        class Response
        {
            [DataMember(Name = "message")]
            public string Message { get; set; }
            [DataMember(Name = "success")]
            public bool Success { get; set; }
            [DataMember(Name = "loginUrl")]
            public string LoginUrl { get; set; }
        }
    }
}
