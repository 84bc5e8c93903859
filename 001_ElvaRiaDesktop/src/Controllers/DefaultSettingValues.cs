namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// Values used where no setting is stored yet.
  /// </summary>
  static class DefaultSettingValues
  {
    public const bool SSO_ENABLED = false;
    public const string REGION_COUNTRY = "Australia";
    public const int MIN_BROWSER_VERSION = 7;
  }
}
