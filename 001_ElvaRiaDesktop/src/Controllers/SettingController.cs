/*
 * Persists the application's settings as two XML documents read and written with XmlSerializer.
 * InitializeSettings must run first. It picks a per-user folder under ApplicationData, or under
 * the temp path when that folder fails its checks, and loads or creates the general settings file
 * there. It also loads the administrator file from the ProgramFilesX86 folder when one exists.
 * Getters read the cached SettingXml objects in memory, while each setter changes the cached
 * general object and then rewrites the whole general file; no method here writes the administrator
 * file.
 */
using System;
using System.ComponentModel.Design;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;

namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// Controls to persist any application settings in XML format.
  /// </summary>
  /// <remarks>
  /// Due to the limitation of .Net framework, only the default configuration path used in
  /// the ConfigurationManager.OpenExeConfiguration() API is "All Users (Application Data\)".
  /// However, with other access right control, we will instead directly access specific folder.
  /// http://msdn.microsoft.com/en-us/library/system.configuration.configuration.filepath.aspx
  /// </remarks>
  class SettingController : IDisposable, IServiceProvider
  {
    private bool disposed;
    private ServiceContainer services;

    /// <summary>
    /// Per-user folder holding the general settings file; it is null until InitializeSettings runs,
    /// and GetSettingXmlFilePath and every general setter depend on it.
    /// </summary>
    private string settingDirPath;
    /// <summary>
    /// Administrator folder, or null when the ProgramFilesX86 folder has no application subfolder;
    /// GetSettingUniqueXmlFilePath then returns null.
    /// </summary>
    private string settingUniqueDirPath;
    /// <summary>
    /// Cached general settings; the Get/Set methods dereference it without a check, so calling them
    /// before InitializeSettings throws NullReferenceException.
    /// </summary>
    private SettingXml settingXml;
    /// <summary>
    /// Cached administrator settings; it stays null when no administrator file was found, and the
    /// three DefaultSso getters then return false or null.
    /// </summary>
    private SettingXml settingUniqueXml;

    #region Construction & Destruction

    public SettingController(IServiceProvider parentProvider)
    {
      this.services = new ServiceContainer(parentProvider);
    }

    ~SettingController()
    {
      this.Dispose(false);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        try
        {
          // Any exception from disposing the container is swallowed so that disposed is still set
          // and a later Dispose call does nothing.
          this.services.Dispose();
        }
        catch
        {
        }

        this.disposed = true;
      }
    }

    #endregion

    #region IServiceProvider Members

    object IServiceProvider.GetService(Type serviceType)
    {
      if (this.services != null)
      {
        return this.services.GetService(serviceType);
      }
      return null;
    }

    #endregion

    public void InitializeSettings()
    {
      // initialize path
      this.settingDirPath = this.GetSettingDirectoryPath();

      // initialize general settings
      string settingFilePath = this.GetSettingXmlFilePath();
      SettingXml settings = null;
      // A missing file is replaced by a default document that is written at once, so the next
      // start reads it back. A file that exists but cannot be deserialized makes XmlSerializer
      // throw InvalidOperationException out of this method, and no default is substituted.
      if (File.Exists(settingFilePath))
      {
        settings = this.GetSettingXml(settingFilePath);
      }
      else
      {
        settings = this.CreateDefaultSettingXml();
        this.SetSettingXml(settings, settingFilePath);
      }
      this.settingXml = settings;

      // initialize unique (administrator) settings
      this.settingUniqueDirPath = this.GetSettingUniqueDirectoryPath();
      string settingUniquePath = this.GetSettingUniqueXmlFilePath();
      // Both checks are needed: the path is null when the administrator folder does not exist, and
      // the folder may exist without the file; in either case settingUniqueXml is left as it was.
      if (!string.IsNullOrEmpty(settingUniquePath) && File.Exists(settingUniquePath))
      {
        settings = this.GetSettingXml(settingUniquePath);
        this.settingUniqueXml = settings;
      }
    }

    #region General Setting Methods

    public string GetAccountEmail()
    {
      SettingXml settings = this.settingXml;
      string email = null;
      // A loaded file may lack the Account element, which leaves the section null; the getter then
      // returns null instead of throwing.
      if (settings.Account != null)
      {
        email = settings.Account.Email;
      }
      return email;
    }

    public void SetAccountEmail(string email)
    {
      SettingXml settings = this.settingXml;
      // The section is created on demand so that the first write to a file loaded without it still
      // succeeds; the whole document, not only this value, is then rewritten.
      if (settings.Account == null)
      {
        settings.Account = new SettingXml.AccountSettings();
      }
      settings.Account.Email = email;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public string GetSsoUrl()
    {
      SettingXml settings = this.settingXml;
      string ssoUrl = null;
      if (settings.Sso != null)
      {
        ssoUrl = settings.Sso.SsoUrl;
      }
      return ssoUrl;
    }

    public void SetSsoUrl(string ssoUrl)
    {
      SettingXml settings = this.settingXml;
      if (settings.Sso == null)
      {
        settings.Sso = new SettingXml.SsoSettings();
      }
      settings.Sso.SsoUrl = ssoUrl;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public bool GetSsoEnableStatus()
    {
      SettingXml settings = this.settingXml;
      bool enabled = false;
      if (settings.Sso != null)
      {
        enabled = settings.Sso.Enabled;
      }
      return enabled;
    }

    public void SetSsoEnableStatus(bool enabled)
    {
      SettingXml settings = this.settingXml;
      if (settings.Sso == null)
      {
        settings.Sso = new SettingXml.SsoSettings();
      }
      settings.Sso.Enabled = enabled;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public bool GetDefaultSsoEnabledStatus()
    {
      SettingXml settings = this.settingUniqueXml;
      bool enabled = false;
      // settings itself is null when no administrator file was loaded, so both levels are checked.
      if (settings != null && settings.DefaultSso != null)
      {
        enabled = settings.DefaultSso.Enabled;
      }
      return enabled;
    }

    public string GetDefaultSsoUrl()
    {
      SettingXml settings = this.settingUniqueXml;
      string ssoUrl = null;
      if (settings != null && settings.DefaultSso != null)
      {
        ssoUrl = settings.DefaultSso.SsoUrl;
      }
      return ssoUrl;
    }

    public bool GetDefaultSsoUrlUniqueAccessPointStatus()
    {
      SettingXml settings = this.settingUniqueXml;
      bool uniqueAccessPoint = false;
      if (settings != null && settings.DefaultSso != null)
      {
        uniqueAccessPoint = settings.DefaultSso.UniqueAccessPoint;
      }
      return uniqueAccessPoint;
    }

    public string GetSchoolSsoSchoolId()
    {
      SettingXml settings = this.settingXml;
      string schoolId = null;
      if (settings.SchoolSso != null)
      {
        schoolId = settings.SchoolSso.SchoolId;
      }
      return schoolId;
    }

    public void SetSchoolSsoSchoolId(string schoolId)
    {
      SettingXml settings = this.settingXml;
      // SchoolSso is absent from the default document, so whichever of the three SchoolSso setters
      // runs first creates it.
      if (settings.SchoolSso == null)
      {
        settings.SchoolSso = new SettingXml.SchoolSsoSettings();
      }
      settings.SchoolSso.SchoolId = schoolId;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public string GetSchoolSsoSchoolName()
    {
      SettingXml settings = this.settingXml;
      string schoolName = null;
      if (settings.SchoolSso != null)
      {
        schoolName = settings.SchoolSso.SchoolName;
      }
      return schoolName;
    }

    public void SetSchoolSsoSchoolName(string schoolName)
    {
      SettingXml settings = this.settingXml;
      if (settings.SchoolSso == null)
      {
        settings.SchoolSso = new SettingXml.SchoolSsoSettings();
      }
      settings.SchoolSso.SchoolName = schoolName;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public string GetSchoolSsoSsoUrl()
    {
      SettingXml settings = this.settingXml;
      string ssoUrl = null;
      if (settings.SchoolSso != null)
      {
        ssoUrl = settings.SchoolSso.SsoUrl;
      }
      return ssoUrl;
    }

    public void SetSchoolSsoSsoUrl(string ssoUrl)
    {
      SettingXml settings = this.settingXml;
      if (settings.SchoolSso == null)
      {
        settings.SchoolSso = new SettingXml.SchoolSsoSettings();
      }
      settings.SchoolSso.SsoUrl = ssoUrl;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public string GetRegionCountry()
    {
      SettingXml settings = this.settingXml;
      string regionCountry = null;
      if (settings.Region != null)
      {
        regionCountry = settings.Region.Country;
      }
      return regionCountry;
    }

    public void SetRegionCountry(string regionCountry)
    {
      SettingXml settings = this.settingXml;
      if (settings.Region == null)
      {
        settings.Region = new SettingXml.RegionSettings();
      }
      settings.Region.Country = regionCountry;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public string GetLastSystemCulture()
    {
      SettingXml settings = this.settingXml;
      string systemCulture = null;
      if (settings.Region != null)
      {
        systemCulture = settings.Region.LastSystemCulture;
      }
      return systemCulture;
    }

    public void SetLastSystemCulture(string systemCulture)
    {
      SettingXml settings = this.settingXml;
      if (settings.Region == null)
      {
        settings.Region = new SettingXml.RegionSettings();
      }
      settings.Region.LastSystemCulture = systemCulture;
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    public LogInMethods GetLogInMethod()
    {
      SettingXml settings = this.settingXml;
      // method stays Default when the LogIn section or its string is missing.
      LogInMethods method = LogInMethods.Default;
      if (settings.LogIn != null)
      {
        string methodStr = settings.LogIn.Method;
        if (!string.IsNullOrEmpty(methodStr))
        {
          // The return value is ignored. On a failed parse TryParse assigns the enum's zero value
          // to method, which replaces the Default set above unless Default is zero. The match is
          // case-sensitive, so a stored "sso" does not parse as SSO, while a numeric string such
          // as "1" parses even if no member has that value.
          Enum.TryParse<LogInMethods>(methodStr, out method);
        }
      }
      return method;
    }

    public void SetLogInMethod(LogInMethods method)
    {
      SettingXml settings = this.settingXml;
      if (settings.LogIn == null)
      {
        settings.LogIn = new SettingXml.LogInSettings();
      }
      // The member name, not the number, is stored so it round-trips through GetLogInMethod; for a
      // value with no named member GetName returns null, and the getter then reads it back as
      // Default.
      settings.LogIn.Method = Enum.GetName(typeof(LogInMethods), method);
      string settingFilePath = this.GetSettingXmlFilePath();
      this.SetSettingXml(settings, settingFilePath);
    }

    #endregion

    #region Setting Accessing Methods

    /// <summary>
    /// Get the setting directory under roaming profile.
    /// 
    /// The directory will be created if it is not already exist.
    /// </summary>
    /// <returns></returns>
    private string GetSettingDirectoryPath()
    {
      // Starts true and is cleared by any exception from creating the folder or from the two
      // IoUtil checks, which sends the code to the temp-path fallback.
      bool hasWrittenPermission = true;
      string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string appPath = FileNames.DIR_NAME;
      string settingDir = Path.Combine(rootPath, appPath);
      try
      {
        if (!Directory.Exists(settingDir))
        {
          Directory.CreateDirectory(settingDir);
        }
        IoUtil.TestIoInFolder(settingDir);
        IoUtil.ValidateFilePermissionInFolder(settingDir, FileAccess.ReadWrite);
      }
      catch
      {
        hasWrittenPermission = false;
      }
      if (!hasWrittenPermission)
      {
        // The fallback folder is created outside the try, so a failure here propagates to
        // InitializeSettings. For example, if ApplicationData\DIR_NAME cannot be created, settings
        // go to the temp folder's DIR_NAME subfolder.
        rootPath = System.IO.Path.GetTempPath();
        settingDir = Path.Combine(rootPath, appPath);
        if (!Directory.Exists(settingDir))
        {
          Directory.CreateDirectory(settingDir);
        }
      }
      return settingDir;
    }

    /// <summary>
    /// Get the setting directory where the assembly exists if it exists.
    /// </summary>
    /// <returns></returns>
    private string GetSettingUniqueDirectoryPath()
    {
      // The folder is only looked up, never created, and a missing folder yields null, meaning
      // there are no administrator settings.
      string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
      string appPath = FileNames.DIR_NAME;
      string settingDir = Path.Combine(rootPath, appPath);
      if (Directory.Exists(settingDir))
      {
        return settingDir;
      }
      return null;
    }

    private string GetSettingXmlFilePath()
    {
      string rootDir = this.settingDirPath;
      string fileName = Path.Combine(rootDir, FileNames.SETTINGS_FILE_NAME);
      return fileName;
    }

    private string GetSettingUniqueXmlFilePath()
    {
      string rootDir = this.settingUniqueDirPath;
      if (string.IsNullOrEmpty(rootDir))
      {
        return null;
      }
      string fileName = Path.Combine(rootDir, FileNames.SETTINGS_UNIQUE_FILE_NAME);
      return fileName;
    }

    private SettingXml CreateDefaultSettingXml()
    {
      // Only Account, Sso and Region are filled in; LogIn, SchoolSso and DefaultSso stay null,
      // which their getters handle.
      SettingXml settings = new SettingXml()
      {
        Account = new SettingXml.AccountSettings(),
        Sso = new SettingXml.SsoSettings()
        {
          Enabled = DefaultSettingValues.SSO_ENABLED,
        },
        Region = new SettingXml.RegionSettings()
        {
          Country = DefaultSettingValues.REGION_COUNTRY,
        },
      };
      return settings;
    }

    private SettingXml GetSettingXml(string filePath)
    {
      // FileShare.ReadWrite lets other handles keep the file open while it is read. DTD processing
      // is prohibited, so a document containing a DTD makes the reader throw, and a null
      // XmlResolver stops external resources from being resolved.
      using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(SettingXml));
        SettingXml settings = (SettingXml)serializer.Deserialize(reader);
        return settings;
      }
    }

    private void SetSettingXml(SettingXml settings, string filePath)
    {
      // FileMode.Create truncates an existing file, so the document is replaced in full, and
      // FileShare.None blocks other opens until the stream closes.
      using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(SettingXml));
        serializer.Serialize(fs, settings);
      }
    }

    #endregion
  }
}
