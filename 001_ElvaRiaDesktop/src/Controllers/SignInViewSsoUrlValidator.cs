using System;
using System.ComponentModel.Design;

namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// Runs a two-step sign-in address check and reports the result through its own three events. The
  /// helper validators come from the parent provider passed to the constructor.
  /// </summary>
  internal class SignInViewSsoUrlValidator : IDisposable, IServiceProvider
  {
    private bool disposed;
    private System.ComponentModel.Design.ServiceContainer services;

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposed flag makes repeat calls do nothing. The handlers of a validation still running
    /// are removed from the helper services first. Errors from disposing the container are
    /// swallowed so that disposal never throws.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        try
        {
          this.UnregisterEvents();
          this.services.Dispose();
        }
        catch
        { }

        this.disposed = true;
      }
    }

    /// <summary>
    /// Returns null when there is no container, instead of throwing.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType)
    {
      if (this.services != null)
      {
        return this.services.GetService(serviceType);
      }

      return null;
    }

    public event EventHandler<UrlValidationEventArgs> ValidationStarted;
    public event EventHandler<UrlValidationEventArgs> ValidationCompleted;
    public event EventHandler<UrlValidationEventArgs> ValidationAborted;

    /// <summary>
    /// 	Initializes a new instance of the <see cref="SignInViewSsoUrlValidator"/> class.
    /// </summary>
    /// <param name = "parentProvider">The parent provider.</param>
    public SignInViewSsoUrlValidator(IServiceProvider parentProvider)
    {
      this.services = new ServiceContainer(parentProvider);
    }

    /// <summary>
    /// 	Releases unmanaged resources and performs other cleanup operations before the
    ///     <see cref = "SignInViewSsoUrlValidator" /> is reclaimed by garbage collection.
    /// </summary>
    ~SignInViewSsoUrlValidator()
    {
      this.Dispose(false);
    }

    public void BeginValidation(SsoUrlSources source, SchoolSso schoolSso, string accountName)
    {
      UrlValidationEventArgs e = new UrlValidationEventArgs();

      // Raised before any helper starts, with empty arguments: no Source, Url or Error yet.
      this.OnValidationStarted(e);

      // Handlers are added on every call and removed only on a completion, an abort or Dispose.
      // A new validation should therefore start only after the previous one has ended, or each
      // helper event will reach this object twice.
      this.RegisterEvents();

      // With a known school, its stored SSO address is checked first. Otherwise the address is
      // looked up from the account name. Both paths end in UrlValidator, whose result ends the
      // whole run.
      if (schoolSso != null)
      {
        var ssoUrlValidator = this.GetService<SsoUrlValidator>();
        ssoUrlValidator.BeginValidation(source, schoolSso.SsoUrl);
      }
      else
      {
        var ssoUrlRetriever = this.GetService<SsoUrlRetriever>();
        ssoUrlRetriever.BeginRetrieveUrl(source, accountName);
      }
    }

    private void RegisterEvents()
    {
      var ssoUrlValidator = this.GetService<SsoUrlValidator>();
      ssoUrlValidator.ValidationStarted += this.ssoUrlValidator_ValidationStarted;
      ssoUrlValidator.ValidationCompleted += this.ssoUrlValidator_ValidationCompleted;
      ssoUrlValidator.ValidationAborted += this.ssoUrlValidator_ValidationAborted;

      var ssoUrlRetriever = this.GetService<SsoUrlRetriever>();
      ssoUrlRetriever.RetrieveStarted += this.ssoUrlRetriever_RetrieveStarted;
      ssoUrlRetriever.RetrieveCompleted += this.ssoUrlRetriever_RetrieveCompleted;
      ssoUrlRetriever.RetrieveAborted += this.ssoUrlRetriever_RetrieveAborted;

      var urlValidator = this.GetService<UrlValidator>();
      urlValidator.ValidationStarted += this.urlValidator_ValidationStarted;
      urlValidator.ValidationCompleted += this.urlValidator_ValidationCompleted;
      urlValidator.ValidationAborted += this.urlValidator_ValidationAborted;
    }

    /// <summary>
    /// Unregisters from all events used in this controller
    /// </summary>
    private void UnregisterEvents()
    {
      var ssoUrlValidator = this.GetService<SsoUrlValidator>();
      ssoUrlValidator.ValidationStarted -= this.ssoUrlValidator_ValidationStarted;
      ssoUrlValidator.ValidationCompleted -= this.ssoUrlValidator_ValidationCompleted;
      ssoUrlValidator.ValidationAborted -= this.ssoUrlValidator_ValidationAborted;

      var ssoUrlRetriever = this.GetService<SsoUrlRetriever>();
      ssoUrlRetriever.RetrieveStarted -= this.ssoUrlRetriever_RetrieveStarted;
      ssoUrlRetriever.RetrieveCompleted -= this.ssoUrlRetriever_RetrieveCompleted;
      ssoUrlRetriever.RetrieveAborted -= this.ssoUrlRetriever_RetrieveAborted;

      var urlValidator = this.GetService<UrlValidator>();
      urlValidator.ValidationStarted -= this.urlValidator_ValidationStarted;
      urlValidator.ValidationCompleted -= this.urlValidator_ValidationCompleted;
      urlValidator.ValidationAborted -= this.urlValidator_ValidationAborted;
    }

    private void ssoUrlValidator_ValidationStarted(object sender, UrlValidationEventArgs e)
    {
    }

    /// <summary>
    /// The SSO-specific check passed, so hand the same source and address to the general URL check.
    /// </summary>
    private void ssoUrlValidator_ValidationCompleted(object sender, UrlValidationEventArgs e)
    {
      var urlValidator = this.GetService<UrlValidator>();
      urlValidator.BeginValidation(e.Source, e.Url);
    }

    /// <summary>
    /// Every end state unregisters first, so one helper's later events cannot reach this object
    /// again.
    /// </summary>
    private void ssoUrlValidator_ValidationAborted(object sender, UrlValidationEventArgs e)
    {
      this.UnregisterEvents();

      this.OnValidationAborted(new UrlValidationEventArgs { Error = e.Error, Url = e.Url });
    }

    private void ssoUrlRetriever_RetrieveStarted(object sender, UrlRetrieveEventArgs e)
    {
    }

    /// <summary>
    /// A retrieved address still has to pass the general URL check before sign-in can use it.
    /// </summary>
    private void ssoUrlRetriever_RetrieveCompleted(object sender, UrlRetrieveEventArgs e)
    {
      var urlValidator = this.GetService<UrlValidator>();
      urlValidator.BeginValidation(e.Source, e.Url);
    }

    private void ssoUrlRetriever_RetrieveAborted(object sender, UrlRetrieveEventArgs e)
    {
      this.UnregisterEvents();
      // A failed lookup has no address, so only the error is passed on.
      this.OnValidationAborted(new UrlValidationEventArgs { Error = e.Error });
    }

    private void urlValidator_ValidationStarted(object sender, UrlValidationEventArgs e)
    {
    }

    private void urlValidator_ValidationCompleted(object sender, UrlValidationEventArgs e)
    {
      this.UnregisterEvents();

      this.OnValidationCompleted(new UrlValidationEventArgs { Url = e.Url, Source = e.Source });
    }

    private void urlValidator_ValidationAborted(object sender, UrlValidationEventArgs e)
    {
      this.UnregisterEvents();

      this.OnValidationAborted(new UrlValidationEventArgs { Error = e.Error, Source = e.Source });
    }

    /// <summary>
    /// Raise the ValidationStarted event
    /// </summary>
    private void OnValidationStarted(UrlValidationEventArgs e)
    {
      if (this.ValidationStarted != null)
      {
        this.ValidationStarted(this, e);
      }
    }

    /// <summary>
    /// Raise the ValidationCompleted event
    /// </summary>
    private void OnValidationCompleted(UrlValidationEventArgs e)
    {
      if (this.ValidationCompleted != null)
      {
        this.ValidationCompleted(this, e);
      }
    }

    /// <summary>
    /// Raise the ValidationAborted event
    /// </summary>
    private void OnValidationAborted(UrlValidationEventArgs e)
    {
      if (this.ValidationAborted != null)
      {
        this.ValidationAborted(this, e);
      }
    }
  }
}
