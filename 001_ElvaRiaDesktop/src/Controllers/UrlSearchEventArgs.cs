namespace ElvaRia.Desktop.Controllers {
    /// <summary>
    /// Carries an SSO URL found by a search, together with its source.
    /// </summary>
    internal class UrlSearchEventArgs : BaseEventArgs {
        /// <summary>
        /// SSO URL source.
        /// </summary>
        public SsoUrlSources Source { get; set; }

        /// <summary>
        /// Sso URL.
        /// </summary>
        public string Url { get; set; }
    }
}
