/*
 * Plain data holder for one school entry: id, name, SSO URL and a unique-access-point flag.
 */
namespace ElvaRia.Desktop {
    /// <summary>
    /// Search result.
    /// </summary>
    internal class SchoolSso {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SsoUrl { get; set; }
        public bool UniqueAccessPoint { get; set; }
    }
}
