namespace ElvaRia.Desktop.Controllers
{
    /// <summary>
    /// The Online Authentication Event Arguments
    /// </summary>
    internal class OnlineAuthenticationEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        public string Url
        {
            // Auto-property with no checks; it holds null until assigned.
            get;
            set;
        }
    }
}
