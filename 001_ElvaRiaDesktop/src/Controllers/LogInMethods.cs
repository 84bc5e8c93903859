namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// How the user last signed in; stored by name in the settings.
  /// </summary>
  public enum LogInMethods
  {
    Default,
    Direct,
    SSO,
    UniqueSso
  }
}
