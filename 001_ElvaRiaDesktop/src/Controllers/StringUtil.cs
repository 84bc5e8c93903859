namespace ElvaRia.Desktop.Controllers
{
    using System;
    using System.Linq;

    // System.
    using System.Net.Mail;

    /// <summary>
    /// The string utilitly class.
    /// </summary>
    internal static class StringUtil
    {
        /// <summary>
        /// Validates the URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Whether the URL is valid.</returns>
        public static bool IsValidUrl(string url)
        {
            // Validate the null value.
            if (string.IsNullOrEmpty(url))
            {
                // Null or empty input is rejected before Uri.TryCreate, so callers may pass null
                // safely.
                return false;
            }

            // Check whether it is valid uri.
            Uri uri = null;
            // UriKind.Absolute makes relative paths such as "/api/login" fail here rather than
            // pass as valid.
            bool result = Uri.TryCreate(url, UriKind.Absolute, out uri);

            if (!result)
            {
                return false;
            }

            // Check whether it is http protocols.
            if (((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps)))
            {
                // Only http and https pass; other absolute schemes such as ftp or file return
                // false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the email address.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <returns>
        /// Whether valide the email address.
        /// </returns>
        public static bool IsValidEmailAddress(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return false;
            }

            // Check it has @ sign.
            if (!emailAddress.Contains('@'))
            {
                return false;
            }

            // Check it start with @ sign.
            if (emailAddress.StartsWith("@"))
            {
                return false;
            }

            // Check it end with @ sign.
            if (emailAddress.EndsWith("@"))
            {
                return false;
            }

            // Check it start with mail address.
            MailAddress mailAddress = null;
            // The three checks above reject the simplest shapes before the constructor is tried.
            try
            {
                mailAddress = new MailAddress(emailAddress);
            }
            catch
            {
                // The MailAddress constructor throws on malformed input; every exception is mapped
                // to false.
                return false;
            }

            // Check the hostname.
            string hostName = mailAddress.Host;
            // An address whose parsed host is empty is rejected even though it parsed.
            if (string.IsNullOrEmpty(hostName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the formatted API URL.
        /// </summary>
        /// <param name="parentProvider">The parent provider.</param>
        /// <param name="apiUrl">The API URL.</param>
        /// <returns>The formatted API URL.</returns>
        public static string GetFormattedApiUrl(IServiceProvider parentProvider, string apiUrl)
        {
            if (string.IsNullOrEmpty(apiUrl))
            {
                // Null or empty input is returned as is, without looking up the login site.
                return apiUrl;
            }

            // The lowercase copy is used only for the prefix tests; absolute URLs are returned in
            // their original casing.
            string lowerApi = apiUrl.ToLower();
            if (lowerApi.StartsWith("http://"))
            {
                return apiUrl;
            }

            if (lowerApi.StartsWith("https://"))
            {
                return apiUrl;
            }

            OnlineSiteManager online = parentProvider.GetService<OnlineSiteManager>();
            string onlineUrl = online.GetOnlineLoginSite();

            return string.Format("{0}/{1}", onlineUrl, apiUrl.TrimStart('/'));
        }
    }
}
