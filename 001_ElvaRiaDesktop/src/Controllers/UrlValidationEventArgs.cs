namespace ElvaRia.Desktop.Controllers
{
    /// <summary>
    /// The URL validation evnet arguments.
    /// </summary>
    internal class UrlValidationEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="UrlValidationEventArgs" /> class.
        /// </summary>
        public UrlValidationEventArgs()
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
