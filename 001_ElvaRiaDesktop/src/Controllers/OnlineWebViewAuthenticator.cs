using System;
using System.ComponentModel.Design;
using System.Web;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading;

namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// This class contains functionality to authenticate with online SSO providers over a web view.
  /// </summary>
  class OnlineWebViewAuthenticator : IDisposable, IServiceProvider
  {
    /// <summary>
    /// Resolves services through its own container, which chains to the parent provider given at
    /// construction, so OnlineSiteManager may come from the parent.
    /// </summary>
    private bool disposed;
    private ServiceContainer services;

    #region Events

    public event EventHandler<OnlineAuthenticationEventArgs> AuthenticationStarted;
    public event EventHandler<OnlineAuthenticationEventArgs> AuthenticationCompleted;
    public event EventHandler<OnlineAuthenticationEventArgs> AuthenticationAborted;

    #endregion

    #region Construction & Destruction

    public OnlineWebViewAuthenticator(IServiceProvider parentProvider)
    {
      this.services = new ServiceContainer(parentProvider);
    }

    ~OnlineWebViewAuthenticator()
    {
      this.Dispose(false);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose failures are swallowed so Dispose never throws, and the disposed flag turns repeated
    /// calls into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        try
        {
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

    #region Callbacks

    /// <summary>
    /// Returns at once. The outcome arrives later, only through AuthenticationCompleted or
    /// AuthenticationAborted.
    /// </summary>
    public void BeginValidation(string url)
    {
      ValidationState state = new ValidationState();
      state.Url = url;
      ThreadPool.QueueUserWorkItem(ValidateUrl, state);
    }

    /// <summary>
    /// Navigate to the URL being validated and watch where the navigation ends.
    /// </summary>
    /// <param name="objState">the state object of validation</param>
    private void ValidateUrl(object objState)
    {
      ValidationState state = (ValidationState)objState;
      try
      {
        // The WebBrowser is built inside this action because a WPF control has to be created and
        // driven on a dispatcher thread, not on the pool thread running this method.
        Action dispatchWork = new Action(() =>
        {
          WebBrowser browser = new WebBrowser();
          browser.Navigated += new NavigatedEventHandler(browser_Navigated);
          browser.Navigating += new NavigatingCancelEventHandler(browser_Navigating);
          // Each browser carries its own state in Tag, so concurrent validations each report the
          // URL they were started with.
          browser.Tag = state;
          browser.Navigate(state.Url);
          return;
        });
        DispatchUtil.Dispatch(dispatchWork);
      }
      catch (Exception ex)
      {
        // Failures here are reported as an abort carrying Error, raised on the pool thread.
        // Completion and abort from browser_Navigated are raised on the browser's thread instead.
        OnlineAuthenticationEventArgs aae = new OnlineAuthenticationEventArgs();
        aae.Error = ex;
        this.OnAuthenticationAborted(aae);
        return;
      }
    }

    private void browser_Navigating(object sender, NavigatingCancelEventArgs e)
    {
    }

    private void browser_Navigated(object sender, NavigationEventArgs e)
    {
      WebBrowser browser = (WebBrowser)sender;
      ValidationState state = (ValidationState)browser.Tag;

      bool isPage = true;
      // An empty query always counts as a real page and reports completion.
      string query = e.Uri.Query;
      if (!string.IsNullOrEmpty(query))
      {
        OnlineSiteManager site = this.GetService<OnlineSiteManager>();
        string queryPattern = site.GetOnlineLoginReturnQuery();
        // Both sides are lowered so the match ignores case. For example, a pattern of "ret=x"
        // matches the query "?a=1&RET=X" and reports an abort.
        query = query.ToLower();
        queryPattern = queryPattern.ToLower();
        if (query.Contains(queryPattern))
        {
          isPage = false;
        }
      }

      OnlineAuthenticationEventArgs eventArgs = new OnlineAuthenticationEventArgs();
      // Url is the address passed to BeginValidation, not e.Uri, the address the browser ended on.
      eventArgs.Url = state.Url;
      if (isPage)
      {
        this.OnAuthenticationCompleted(eventArgs);
      }
      else
      {
        this.OnAuthenticationAborted(eventArgs);
      }

      // Disposal is requested only after the handlers have run, so they still see a live browser.
      DispatchUtil.DisposeLaterInUi(browser);
    }

    #endregion

    #region Event Dispatchers

    /// <summary>
    /// Raises the <see cref="AuthenticationStarted"/> event.
    /// </summary>
    /// <param name="e">the event argument of authentication start event</param>
    private void OnAuthenticationStarted(OnlineAuthenticationEventArgs e)
    {
      if (this.AuthenticationStarted != null)
      {
        this.AuthenticationStarted(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="AuthenticationCompleted"/> event.
    /// </summary>
    /// <param name="e">the event argument of authentication completed event</param>
    private void OnAuthenticationCompleted(OnlineAuthenticationEventArgs e)
    {
      if (this.AuthenticationCompleted != null)
      {
        this.AuthenticationCompleted(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="AuthenticationAborted"/> event.
    /// </summary>
    /// <param name="e">the event argument of authentication aborted event</param>
    private void OnAuthenticationAborted(OnlineAuthenticationEventArgs e)
    {
      if (this.AuthenticationAborted != null)
      {
        this.AuthenticationAborted(this, e);
      }
    }

    #endregion

    /// <summary>
    /// Represent the state of validating online authentication URL.
    /// </summary>
    private class ValidationState
    {
      #region Properties

      /// <summary>
      /// Get or set the URL to be validated.
      /// </summary>
      public string Url { get; set; }

      #endregion
    }
  }
}
