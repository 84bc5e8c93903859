/*
 * Checks that a URL answers an HTTP request without an error status and reports progress through
 * events. BeginValidation raises ValidationStarted and aborts at once if StringUtil rejects the
 * format. Otherwise it queues a pool-thread callback that requests the URL and raises Completed,
 * or Aborted with the exception in Error. No source is exempt and the online API is not involved;
 * the source is only copied into the event args.
 */
using System;
using System.Net;
using System.Threading;

namespace ElvaRia.Desktop.Controllers
{
    internal class UrlValidator : IDisposable, IServiceProvider
    {
        /// <summary>
        /// Set by the first Dispose so a later Dispose or the finalizer doesn't dispose the
        /// container again.
        /// </summary>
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

        /// <summary>
        /// Exceptions from disposing the container are swallowed, and the disposing flag is not
        /// consulted.
        /// </summary>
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

        public UrlValidator(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~UrlValidator()
        {
            Dispose(false);
        }

        public void BeginValidation(SsoUrlSources source, string url)
        {
            UrlValidationEventArgs args = new UrlValidationEventArgs()
            {
                Source = source,
                Url = url
            };

            OnValidationStarted(args);

            // Runs on the caller's thread, so an invalid URL raises Aborted before BeginValidation
            // returns.
            if (!StringUtil.IsValidUrl(url))
            {
                args.Error = new Exception("Single Sign On URL is not in a valid format.");
                OnValidationAborted(args); return;
            }
            // The lambda captures url and args; the pool's state argument is unused.
            WaitCallback callback = (state) =>
                {
                    try
                    {
                        this.ValidateUrl(url);
                    }
                    catch (Exception e)
                    {
                        args.Error = e;
                        this.OnValidationAborted(args);
                        return;
                    }
                    this.OnValidationCompleted(args);
                };
            // Returns immediately; Completed or Aborted is raised later on a pool thread.
            ThreadPool.QueueUserWorkItem(callback);
        }

        /// <summary>
        /// Sends a plain GET; GetResponse throws a WebException for error statuses, which also ends
        /// in Aborted, while a status below 400 such as 200 or 204 passes.
        /// </summary>
        void ValidateUrl(string url)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                HttpStatusCode status = response.StatusCode;
                // Casting to int compares the numeric status code, so 399 passes and 400 fails.
                if ((int)status >= 400)
                {
                    throw new Exception(string.Format("Error occurred while validating URL (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));
                }
            }
        }

        /// <summary>
        /// Handlers run synchronously on the raising thread, which for Started is the caller's.
        /// </summary>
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

    }
}
