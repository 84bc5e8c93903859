namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// The settings file's content. Public, since XmlSerializer needs it; each section is null until
  /// it is created.
  /// </summary>
  public class SettingXml
  {
    public AccountSettings Account { get; set; }
    public SsoSettings Sso { get; set; }
    public RegionSettings Region { get; set; }
    public SchoolSsoSettings SchoolSso { get; set; }
    public LogInSettings LogIn { get; set; }
    public DefaultSsoSettings DefaultSso { get; set; }

    public class AccountSettings
    {
      public string Email { get; set; }
    }

    public class SsoSettings
    {
      public bool Enabled { get; set; }
      public string SsoUrl { get; set; }
    }

    public class RegionSettings
    {
      public string Country { get; set; }
      public string LastSystemCulture { get; set; }
    }

    public class SchoolSsoSettings
    {
      public string SchoolId { get; set; }
      public string SchoolName { get; set; }
      public string SsoUrl { get; set; }
    }

    public class LogInSettings
    {
      public string Method { get; set; }
    }

    /// <summary>
    /// The administrator's unique SSO settings, written by the installer action.
    /// </summary>
    public class DefaultSsoSettings
    {
      public bool Enabled { get; set; }
      public string SsoUrl { get; set; }
      public bool UniqueAccessPoint { get; set; }
    }
  }
}
