/*
 * Runs a school lookup for an account name against the online school API and reports it through
 * events. BeginSearch marks its arguments as the newest search, raises SearchStarted on the
 * caller's thread and queues the request. The pool thread reads the query template and API site
 * from OnlineSiteManager, parses the JSON array into SchoolSso results and raises SearchCompleted
 * or SearchAborted itself, so handlers of those two run off the caller's thread. Services are
 * resolved through a ServiceContainer whose parent is the provider given to the constructor.
 */
using System;
using System.Net;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

namespace ElvaRia.Desktop.Controllers
{
    /// <summary>
    /// Searches the online service for the schools of an email address, on a thread-pool thread.
    /// Started is raised first, then one of Completed or Aborted, except for a search that a newer
    /// one has replaced, which reports nothing more.
    /// </summary>
    internal class SchoolSearcher : IDisposable, IServiceProvider
    {
        /// <summary>
        /// Set once the container has been disposed, so later Dispose calls do nothing.
        /// </summary>
        private bool disposed;
        private System.ComponentModel.Design.ServiceContainer services;
        /// <summary>
        /// The order number of the newest search started.
        /// </summary>
        private long newestOrderNumber;

        public event EventHandler<SchoolSearchEventArgs> SearchStarted;
        public event EventHandler<SchoolSearchEventArgs> SearchCompleted;
        public event EventHandler<SchoolSearchEventArgs> SearchAborted;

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
                    // Any exception from disposing is swallowed, and the searcher is marked
                    // disposed either way.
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

        public SchoolSearcher(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~SchoolSearcher()
        {
            Dispose(false);
        }

        public void BeginSearch(string accountName)
        {
            SchoolSearchEventArgs args = new SchoolSearchEventArgs()
            {
                AccountName = accountName
            };
            // A search stays newest only while this field equals its OrderNumber. For example,
            // with order numbers 1 and 2, if search 1 is still waiting when search 2 starts, the
            // field becomes 2 and search 1's outcome is dropped.
            Interlocked.Exchange(ref newestOrderNumber, args.OrderNumber);

            OnSearchStarted(args);

            ThreadPool.QueueUserWorkItem(SearchSchoolsFromOnline, args);
        }

        void SearchSchoolsFromOnline(object objState)
        {
            SchoolSearchEventArgs args = objState as SchoolSearchEventArgs;

            try
            {
                OnlineSiteManager osm = this.GetService<OnlineSiteManager>();
                string schoolSearchQuery = osm.GetSchoolSearchQuery();
                string onlineApiSite = osm.GetOnlineApiSite();
                string accountEncoded = HttpUtility.UrlEncode(args.AccountName);
                string sSchoolSearchQuery = string.Format(schoolSearchQuery, onlineApiSite, accountEncoded);

                HttpWebRequest request = HttpWebRequest.Create(sSchoolSearchQuery) as HttpWebRequest;
                request.Accept = "application/json";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // GetResponse already throws a WebException for error statuses. This check
                    // covers any other non-OK status, and both cases end in the catch below as an
                    // abort.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(string.Format("Server error (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));
                    }

                    var serializer = new DataContractJsonSerializer(typeof(School[]));
                    var schools = serializer.ReadObject(response.GetResponseStream()) as School[];
                    // An empty array completes the search with no results.
                    foreach (School school in schools)
                    {
                        args.Result.Add(new SchoolSso() { Id = school.Id, Name = school.Name, SsoUrl = school.SsoUrl });
                    }
                }
            }
            catch (Exception e)
            {
                // The error is kept on the arguments for the Aborted handler, and returning here
                // keeps a failed search from also raising SearchCompleted.
                args.Error = e;
                if (IsNewestSearch(args))
                {
                    OnSearchAborted(args);
                }
                return;
            }

            if (IsNewestSearch(args))
            {
                OnSearchCompleted(args);
            }
        }

        bool IsNewestSearch(SchoolSearchEventArgs args)
        {
            // Interlocked.Read gives an atomic 64-bit read even in 32-bit processes, where the
            // pool thread could otherwise see half of a concurrent write.
            return Interlocked.Read(ref newestOrderNumber) == args.OrderNumber;
        }

        private void OnSearchStarted(SchoolSearchEventArgs e)
        {
            if (SearchStarted != null)
            {
                SearchStarted(this, e);
            }
        }

        private void OnSearchCompleted(SchoolSearchEventArgs e)
        {
            if (SearchCompleted != null)
            {
                SearchCompleted(this, e);
            }
        }

        private void OnSearchAborted(SchoolSearchEventArgs e)
        {
            if (SearchAborted != null)
            {
                SearchAborted(this, e);
            }
        }

        /// <summary>
        /// Maps one item of the JSON array: id, name and ssoUrl.
        /// </summary>
        [DataContract]
        class School
        {
            /// <summary>
            /// The DataMember names match the lowercase JSON keys, so the C# property names can
            /// differ from them.
            /// </summary>
            [DataMember(Name = "id")]
            public string Id { get; set; }
            [DataMember(Name = "name")]
            public string Name { get; set; }
            [DataMember(Name = "ssoUrl")]
            public string SsoUrl { get; set; }
        }
    }
}
