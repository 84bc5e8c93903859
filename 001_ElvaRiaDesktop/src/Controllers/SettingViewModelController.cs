/*
 * Connects the account, SSO and region setting view models to SettingController. Each Bind method
 * copies the stored values into a view model and then subscribes to its PropertyChanged, so later
 * edits are written straight to the settings file and set settingChanged. The owner reads that
 * flag with IsSettingChanged and clears it with ResetSettingChangeStatus. It calls
 * RequestApplyingSettings to raise SettingApplicationRequested, and raising the event neither
 * checks nor clears the flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace ElvaRia.Desktop.Controllers
{
  /// <summary>
  /// Controls to bind the setting values to specific view models, and ensure they are properly actioned.
  /// </summary>
  class SettingViewModelController : IDisposable, IServiceProvider
  {
    private bool disposed;
    private ServiceContainer services;

    /// <summary>
    /// Set by any handled property change, even one that stores the same value again; only
    /// ResetSettingChangeStatus clears it.
    /// </summary>
    private bool settingChanged;

    #region Construction & Destruction

    public SettingViewModelController(IServiceProvider parentProvider)
    {
      this.services = new ServiceContainer(parentProvider);
      this.settingChanged = false;
    }

    ~SettingViewModelController()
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

    #region Events

    public event EventHandler SettingApplicationRequested;

    #endregion

    public void BindAccountSettingViewModel(AccountSettingViewModel accountViewModel)
    {
      SettingController settings = this.GetService<SettingController>();
      accountViewModel.EmailAddress = settings.GetAccountEmail();
      // Subscribing after the assignment keeps any PropertyChanged raised while loading from
      // writing back or setting the flag; binding the same view model twice subscribes twice, so
      // each edit is handled twice.
      accountViewModel.PropertyChanged += new PropertyChangedEventHandler(accountViewModel_PropertyChanged);
    }

    public void BindSsoSettingViewModel(SsoSettingViewModel ssoViewModel)
    {
      SettingController settings = this.GetService<SettingController>();
      ssoViewModel.SsoUrl = settings.GetSsoUrl();
      ssoViewModel.SsoUrlEnabled = settings.GetSsoEnableStatus();
      ssoViewModel.PropertyChanged += new PropertyChangedEventHandler(ssoViewModel_PropertyChanged);
    }

    public void BindRegionSettingViewModel(RegionSettingViewModel regionViewModel)
    {
      SettingController settings = this.GetService<SettingController>();
      regionViewModel.SelectedRegion = settings.GetRegionCountry();
      regionViewModel.PropertyChanged += new PropertyChangedEventHandler(regionViewModel_PropertyChanged);
    }

    public bool IsSettingChanged()
    {
      return this.settingChanged;
    }

    public void ResetSettingChangeStatus()
    {
      this.settingChanged = false;
    }

    public void RequestApplyingSettings()
    {
      this.OnRequestApplyingSettings(EventArgs.Empty);
    }

    void accountViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      AccountSettingViewModel viewModel = (AccountSettingViewModel)sender;
      // Property names are matched as literal strings, so renaming a view-model property stops its
      // changes from being saved, with no error.
      if (e.PropertyName == "EmailAddress")
      {
        SettingController settings = this.GetService<SettingController>();
        settings.SetAccountEmail(viewModel.EmailAddress);
        // A non-empty email switches the login method to SSO, while clearing it leaves the method
        // as it was. Each setter rewrites the settings file, so this one change can cause two
        // writes.
        if (!string.IsNullOrEmpty(viewModel.EmailAddress))
        {
          settings.SetLogInMethod(LogInMethods.SSO);
        }
        this.settingChanged = true;
      }
    }

    void ssoViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      SsoSettingViewModel viewModel = (SsoSettingViewModel)sender;
      if (e.PropertyName == "SsoUrl")
      {
        SettingController settings = this.GetService<SettingController>();
        settings.SetSsoUrl(viewModel.SsoUrl);
        // Any URL change, including clearing it, selects SSO login.
        settings.SetLogInMethod(LogInMethods.SSO);
        this.settingChanged = true;
      }
      else if (e.PropertyName == "SsoUrlEnabled")
      {
        SettingController settings = this.GetService<SettingController>();
        settings.SetSsoEnableStatus(viewModel.SsoUrlEnabled);
        // Only enabling selects SSO; disabling leaves the stored login method unchanged.
        if (viewModel.SsoUrlEnabled)
        {
          settings.SetLogInMethod(LogInMethods.SSO);
        }
        this.settingChanged = true;
      }      
    }

    void regionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      RegionSettingViewModel viewModel = (RegionSettingViewModel)sender;
      if (e.PropertyName == "SelectedRegion")
      {
        SettingController settings = this.GetService<SettingController>();
        settings.SetRegionCountry(viewModel.SelectedRegion);
        this.settingChanged = true;
      }
    }

    private void OnRequestApplyingSettings(EventArgs e)
    {
      if (this.SettingApplicationRequested != null)
      {
        this.SettingApplicationRequested(this, e);
      }
    }
  }
}
