namespace ElvaRia.Desktop.Controllers
{
    /// <summary>
    /// The URL retrieve event arguments.
    /// </summary>
    internal class UrlRetrieveEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UrlRetrieveEventArgs" /> class.
        /// </summary>
        public UrlRetrieveEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public SsoUrlSources Source
        {
            // Plain auto-property with no checks; Source and Url are set independently of each
            // other.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        public string Url
        {
            // No validation is done here; Url holds null until assigned.
            get;
            set;
        }
    }
}
