namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// Where an SSO URL came from; SsoUrlValidator trusts every source but Default.
  /// </summary>
  public enum SsoUrlSources
  {
    Default,
    ManualUniqueAccess,
    ServerService,
    Online,
    OnlineEmail,
    OnlineEmailSchool
  }
}
