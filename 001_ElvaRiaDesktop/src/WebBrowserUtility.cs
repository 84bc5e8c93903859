namespace ElvaRia.Desktop
{
  using System;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Security;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using Microsoft.Win32;

  /// <summary>
  /// Useful methods to support the WebBrowser component.
  /// </summary>
  internal class WebBrowserUtility
  {
    /// <summary>
    /// Supported versions of Internet Explorer emulation
    /// </summary>
    /// <remarks>
    /// Enum values can be found here: https://msdn.microsoft.com/en-us/library/ee330730.aspx
    /// </remarks>
    public enum BrowserEmulationVersion : int
    {
      /// <summary>
      /// Not using emulation
      /// </summary>
      Default = 0,
      /// <summary>
      /// 7000: Internet Explorer 7. Webpages are displayed in IE7 Standards mode, regardless of the !DOCTYPE directive.
      /// </summary>
      Version7 = 7000,
      /// <summary>
      /// 8000: Internet Explorer 8. Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
      /// </summary>
      Version8 = 8000,
      /// <summary>
      /// 8888: Internet Explorer 8. Webpages containing standards-based !DOCTYPE directives are displayed in IE8 Standards mode.
      /// </summary>
      Version8Standards = 8888,
      /// <summary>
      /// 9000: Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.
      /// </summary>
      Version9 = 9000,
      /// <summary>
      /// 9999: Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 Standards mode.
      /// </summary>
      Version9Standards = 9999,
      /// <summary>
      /// 10000: Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode.
      /// </summary>
      Version10 = 10000,
      /// <summary>
      /// 10001: Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 Standards mode.
      /// </summary>
      Version10Standards = 10001,
      /// <summary>
      /// 11000: Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 mode.
      /// </summary>
      Version11 = 11000,
      /// <summary>
      /// 11001: Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Edge mode.
      /// </summary>
      Version11Edge = 11001
    }

    /// <summary>
    /// User agent session option for urlmon.dll
    /// </summary>
    private const int URLMON_OPTION_USERAGENT = 0x10000001;

    private const string INTERNET_EXPLORER_ROOT_KEY = @"Software\Microsoft\Internet Explorer";

    private const string BROWSER_EMULATION_KEY = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

    private static string systemUserAgent;

    [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
    private static extern int UrlMkGetSessionOption(int option, StringBuilder buffer, uint inputSize, ref uint outputSize, uint reserved);

    [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
    private static extern int UrlMkSetSessionOption(int dwOption, string pBuffer, int dwBufferLength, int dwReserved);

    /// <summary>
    /// Source URL dependency property. When this is set, the <see cref="WebBrowser.Source" /> property gets set.
    /// </summary>
    public static readonly DependencyProperty BindableSourceProperty =
      DependencyProperty.RegisterAttached("BindableSource", typeof(string), typeof(WebBrowserUtility),
        new UIPropertyMetadata(null, BindableSourcePropertyChanged));

    /// <summary>
    /// Returns the value of the BindableSourceProperty
    /// </summary>
    /// <param name="obj">WebBrowser control</param>
    /// <returns>Bindable source property value</returns>
    public static string GetBindableSource(DependencyObject obj)
    {
      return (string)obj.GetValue(BindableSourceProperty);
    }

    /// <summary>
    /// Sets the value of the BindableSourceProperty
    /// </summary>
    /// <param name="obj">WebBrowser control</param>
    /// <param name="value">Bindable source property value</param>
    public static void SetBindableSource(DependencyObject obj, string value)
    {
      obj.SetValue(BindableSourceProperty, value);
    }

    public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      WebBrowser webBrowser = o as WebBrowser;
      if (webBrowser != null)
      {
        string uri = e.NewValue as string;
        // Null or empty clears the page. Any other text must be an absolute URI, or the Uri
        // constructor throws.
        webBrowser.Source = !string.IsNullOrEmpty(uri) ? new Uri(uri) : null;
      }
    }

    public static readonly DependencyProperty BindableObjectForScriptingProperty =
      DependencyProperty.RegisterAttached("BindableObjectForScripting", typeof(object), typeof(WebBrowserUtility),
        new PropertyMetadata(null, BindableObjectForScriptingChanged));

    /// <summary>
    /// Getter for <see cref="BindableObjectForScriptingProperty"/> dependency property.
    /// </summary>
    /// <param name="obj">The Web Browser control</param>
    /// <returns>The Object for Scripting</returns>
    public static object GetBindableObjectForScripting(DependencyObject obj)
    {
      return obj.GetValue(BindableObjectForScriptingProperty);
    }

    /// <summary>
    /// Setter for <see cref="BindableObjectForScriptingProperty"/> dependency property.
    /// </summary>
    /// <param name="obj">The WebBrowser control</param>
    /// <param name="value">The Object for Scripting</param>
    public static void SetBindableObjectForScripting(DependencyObject obj, object value)
    {
      obj.SetValue(BindableObjectForScriptingProperty, value);
    }

    /// <summary>
    /// Only a WebBrowser takes the value. WPF requires a COM-visible object here, such as
    /// WebBrowserJavaScriptController.
    /// </summary>
    public static void BindableObjectForScriptingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      WebBrowser s = o as WebBrowser;
      if (s != null)
      {
        s.ObjectForScripting = e.NewValue;
      }
    }

    public static readonly DependencyProperty BindableHideScriptErrorsProperty =
      DependencyProperty.RegisterAttached("BindableHideScriptErrors", typeof(bool), typeof(WebBrowserUtility),
        new PropertyMetadata(false, BindableHideScriptErrorsChanged));

    /// <summary>
    /// Getter for <see cref="BindableHideScriptErrorsProperty"/> dependency property.
    /// </summary>
    /// <param name="obj">The WebBrowser control</param>
    /// <returns>The value for hide script errors flag</returns>
    public static bool GetBindableHideScriptErrors(DependencyObject obj)
    {
      return (bool)obj.GetValue(BindableHideScriptErrorsProperty);
    }

    /// <summary>
    /// Setter for <see cref="BindableHideScriptErrorsProperty"/> dependency property.
    /// </summary>
    /// <param name="obj">THe WebBrowser control</param>
    /// <param name="value">The hide script errors flag</param>
    public static void SetBindableHideScriptErrors(DependencyObject obj, bool value)
    {
      obj.SetValue(BindableHideScriptErrorsProperty, value);
    }

    /// <summary>
    /// WPF's WebBrowser does not expose IWebBrowser2.Silent, so the value is set through the
    /// private ActiveX field. If the field is missing or the native browser does not exist yet, the
    /// flag is not applied, and nothing applies it later.
    /// </summary>
    public static void BindableHideScriptErrorsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      WebBrowser s = o as WebBrowser;
      if (s == null)
      {
        return;
      }

      FieldInfo f = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
      if (f == null)
      {
        return;
      }

      object x = f.GetValue(s);
      if (x == null)
      {
        return;
      }

      bool error = (bool)e.NewValue;
      x.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, x, new object[] { error });
    }

    /// <summary>
    /// Returns the current Internet Explorer major version
    /// </summary>
    public static int GetInternetExplorerMajorVersion()
    {
      int version = 0;
      try
      {
        using (RegistryKey ie = Registry.LocalMachine.OpenSubKey(INTERNET_EXPLORER_ROOT_KEY))
        {
          if (ie != null)
          {
            // svcVersion is read before Version because newer installs keep the real version
            // there. Example: "11.0.9600.18921" gives 11. A value without a dot, a non-numeric
            // prefix, a missing key or denied access all give 0.
            object value = ie.GetValue("svcVersion", null) ?? ie.GetValue("Version", null);
            if (value != null)
            {
              string versionString = value.ToString();
              int indexOfDot = versionString.IndexOf('.');
              if (indexOfDot != -1)
              {
                int.TryParse(versionString.Substring(0, indexOfDot), out version);
              }
            }
          }
        }
      }
      catch (SecurityException)
      { }
      catch (UnauthorizedAccessException)
      { }

      return version;
    }

    /// <summary>
    /// Returns a browser emulation version based on the Internet Explorer version
    /// </summary>
    /// <param name="ieMajorVersion">Current Internet Explorer version</param>
    public static int GetEmulationVersion(int ieMajorVersion)
    {
      // The following logic converts the current IE version to a supported browser emulation
      // version - see http://msdn.microsoft.com/en-us/library/ee330730.aspx for details
      BrowserEmulationVersion emulationVersion = BrowserEmulationVersion.Default;

      // Below 7, including the 0 returned when the version could not be read, maps to Default.
      // SetProgramEmulationVersion then writes nothing.
      if (ieMajorVersion < 7)
      {
        emulationVersion = BrowserEmulationVersion.Default;
      }
      else if (ieMajorVersion == 7)
      {
        emulationVersion = BrowserEmulationVersion.Version7;
      }
      else if (ieMajorVersion == 8)
      {
        emulationVersion = BrowserEmulationVersion.Version8Standards;
      }
      else if (ieMajorVersion == 9)
      {
        emulationVersion = BrowserEmulationVersion.Version9Standards;
      }
      else if (ieMajorVersion == 10)
      {
        emulationVersion = BrowserEmulationVersion.Version10Standards;
      }
      else
      {
        // Use the greatest version emulation this application supports
        emulationVersion = BrowserEmulationVersion.Version11Edge;
      }

      return (int)emulationVersion;
    }

    /// <summary>
    /// Returns the current browser emulation version
    /// </summary>
    /// <param name="programName">The name of the program which browser emulation to retrieve</param>
    public static int GetProgramEmulationVersion(string programName)
    {
      BrowserEmulationVersion emulationVersion = BrowserEmulationVersion.Default;

      try
      {
        using (RegistryKey browserEmulationKey = Registry.CurrentUser.OpenSubKey(BROWSER_EMULATION_KEY, true))
        {
          if (browserEmulationKey != null)
          {
            // A missing value returns Default. Only security and access errors are caught, so a
            // value that cannot convert to int throws. The cast does not check that the number is
            // one of the enum members.
            object value = browserEmulationKey.GetValue(programName, null);
            if (value != null)
            {
              emulationVersion = (BrowserEmulationVersion)Convert.ToInt32(value);
            }
          }
        }
      }
      catch (SecurityException)
      { }
      catch (UnauthorizedAccessException)
      { }

      return (int)emulationVersion;
    }

    /// <summary>
    /// Sets the browser emulation version for the calling program to the specified Internet Explorer version
    /// </summary>
    /// <param name="programName">The name of the program to set browser emulation for</param>
    /// <param name="ieMajorVersion">The current Internet Explorer version</param>
    public static void SetProgramEmulationVersion(string programName, int ieMajorVersion)
    {
      int emulationVersion = GetEmulationVersion(ieMajorVersion);
      // Default (0) means no emulation, so no registry value is written.
      if (emulationVersion <= 0)
      {
        return;
      }

      try
      {
        // Written under CurrentUser, which needs no administrator rights.
        // FEATURE_BROWSER_EMULATION entries are keyed by executable file name, so programName
        // should be that name.
        using (RegistryKey browserEmulationKey = Registry.CurrentUser.CreateSubKey(BROWSER_EMULATION_KEY))
        {
          if (browserEmulationKey != null)
          {
            browserEmulationKey.SetValue(programName, emulationVersion);
          }
        }
      }
      catch (SecurityException)
      { }
      catch (UnauthorizedAccessException)
      { }
    }

    /// <summary>
    /// Gets the original system user agent
    /// </summary>
    public static string GetSystemUserAgent()
    {
      // The first non-empty result is kept. It holds the original agent only if this is called
      // before SetUserAgent. An empty result is not cached and is read again on the next call.
      if (!string.IsNullOrEmpty(systemUserAgent))
      {
        return systemUserAgent;
      }

      systemUserAgent = GetUserAgent();
      return systemUserAgent;
    }

    /// <summary>
    /// Returns the current user agent
    /// </summary>
    public static string GetUserAgent()
    {
      // Asks urlmon for the process-wide session user agent, in ANSI characters, up to 4096. The
      // return code is not checked, so a failed call gives an empty string.
      uint bufferSize = 4096;
      StringBuilder buffer = new StringBuilder((int) bufferSize);
      UrlMkGetSessionOption(URLMON_OPTION_USERAGENT, buffer, bufferSize, ref bufferSize, 0);
      string userAgent = buffer.ToString();
      return userAgent;
    }

    /// <summary>
    /// Sets a new user agent
    /// </summary>
    public static void SetUserAgent(string userAgent)
    {
      // The length is the string's character count, which matches the ANSI byte count only for
      // single-byte characters. A null userAgent throws before the native call.
      UrlMkSetSessionOption(URLMON_OPTION_USERAGENT, userAgent, userAgent.Length, 0);
    }
  }
}
