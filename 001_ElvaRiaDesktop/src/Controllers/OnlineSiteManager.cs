/*
 * Supplies region-specific online site addresses and URL query templates from resource tables,
 * keeping the culture of those tables in step with a stored region country. Each public getter
 * first calls TryToUpdateCultureInfo, which reads the region country from the SettingController
 * obtained through the service container and, when it differs from the cached currentCountry,
 * applies the matching culture before the resource value is read. InitializeCultureInfo instead
 * starts from the thread's current culture: when it differs from the last one saved, it maps it to
 * a country, stores that as the region country if known, applies it and saves the new culture
 * name. Services resolve through a ServiceContainer built on the parent provider passed to the
 * constructor.
 */
using System;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Globalization;

namespace ElvaRia.Desktop.Controllers
{
    internal class OnlineSiteManager : IDisposable, IServiceProvider
    {
        /// <summary>
        /// Set by the first Dispose so later calls, including the one from the finalizer, don't
        /// dispose the container again.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Lookups this container can't satisfy fall back to the parent provider given to the
        /// constructor.
        /// </summary>
        private System.ComponentModel.Design.ServiceContainer services;
        /// <summary>
        /// Region country last applied by TryToUpdateCultureInfo; it starts null, so a stored null
        /// region country causes no setup on the first call.
        /// </summary>
        string currentCountry;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag isn't consulted, and any exception thrown while disposing the
        /// container is swallowed.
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

        public OnlineSiteManager(IServiceProvider parentProvider)
        {
            services = new System.ComponentModel.Design.ServiceContainer(parentProvider);
        }

        ~OnlineSiteManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets online login site url.
        /// </summary>
        public string GetOnlineLoginSite()
        {
            // Re-syncing first makes the value follow a region country changed in settings since
            // the previous call.
            TryToUpdateCultureInfo();
            return Desktop.Resources.onlinesites.login;
        }

        /// <summary>
        /// Gets online login return query.
        /// </summary>
        public string GetOnlineLoginReturnQuery()
        {
            TryToUpdateCultureInfo();
            return Desktop.Resources.urlstrings.onlineReturnString;
        }

        /// <summary>
        /// Gets online sso url search url.
        /// </summary>
        public string GetOnlineLoginUrlSearchQuery()
        {
            TryToUpdateCultureInfo();
            return Desktop.Resources.urlstrings.loginUrlSearchString;
        }

        /// <summary>
        /// Gets online api site url.
        /// </summary>
        public string GetOnlineApiSite()
        {
            TryToUpdateCultureInfo();
            return Desktop.Resources.onlinesites.api;
        }

        public string GetSchoolSearchQuery()
        {
            TryToUpdateCultureInfo();
            return Desktop.Resources.urlstrings.schoolSearchString;
        }

        public string GetSchoolSsoUrlValidationQuery()
        {
            TryToUpdateCultureInfo();
            return Desktop.Resources.urlstrings.ssoUrlValidationString;
        }

        /// <summary>
        /// Example: thread culture "en-NZ" with "en-AU" saved stores "New Zealand", switches the
        /// resources to en-NZ and saves "en-NZ"; an unmapped culture such as "fr-FR" leaves the
        /// region country and resources alone but is still saved.
        /// </summary>
        public void InitializeCultureInfo()
        {
            SettingController sc = this.GetService<SettingController>();
            string oldCountry = sc.GetLastSystemCulture();
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            string newCountry = ci.TextInfo.CultureName;
            // A stored region country stays in force for as long as the system culture matches the
            // saved one.
            if (oldCountry == newCountry) return;
            string countryName = GetCountryName(newCountry);
            if (!string.IsNullOrEmpty(countryName))
            {
                sc.SetRegionCountry(countryName);
            }
            SetupCultureInfo(countryName);
            sc.SetLastSystemCulture(newCountry);
        }

        /// <summary>
        /// Returns true only when the region country changed; currentCountry is updated even when
        /// that country maps to no culture, so the resources then keep their previous culture.
        /// </summary>
        bool TryToUpdateCultureInfo()
        {
            bool bRet = false;

            SettingController sc = this.GetService<SettingController>();
            string newCountry = sc.GetRegionCountry();
            if (newCountry != currentCountry)
            {
                SetupCultureInfo(newCountry);
                currentCountry = newCountry;
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Exact, case-sensitive match on three culture names; any other name, including null,
        /// gives null.
        /// </summary>
        string GetCountryName(string cultureName)
        {
            string countryName = null;

            if (cultureName == "en-AU")
            {
                countryName = "Australia";
            }
            else if (cultureName == "en-NZ")
            {
                countryName = "New Zealand";
            }
            else if (cultureName == "en-GB")
            {
                countryName = "United Kingdom";
            }

            return countryName;
        }

        /// <summary>
        /// Inverse of GetCountryName but case-insensitive, so "new zealand" gives "en-NZ"; null or
        /// unknown names give null.
        /// </summary>
        string GetCultureName(string countryName)
        {
            string cultureName = null;

            if (string.Compare(countryName, "Australia", true) == 0)
            {
                cultureName = "en-AU";
            }
            else if (string.Compare(countryName, "New Zealand", true) == 0)
            {
                cultureName = "en-NZ";
            }
            else if (string.Compare(countryName, "United Kingdom", true) == 0)
            {
                cultureName = "en-GB";
            }

            return cultureName;
        }

        /// <summary>
        /// Only the calling thread's UI culture and the three resource classes' static Culture are
        /// set; the thread's formatting culture is left unchanged.
        /// </summary>
        void SetupCultureInfo(string countryName)
        {
            string cultureName = GetCultureName(countryName);

            if (!string.IsNullOrEmpty(cultureName))
            {
                CultureInfo ci = CultureInfo.GetCultureInfo(cultureName);
                Thread.CurrentThread.CurrentUICulture = ci;
                Desktop.Resources.onlinesites.Culture = ci;
                Desktop.Resources.urlstrings.Culture = ci;
                Desktop.Resources.uistrings.Culture = ci;
            }
        }
    }
}
