/*
 * Builds one static ServiceContainer, chained to a parent provider, and fills it with the
 * controllers, validators, searchers and view models the UI reads through Services.
 * InitializeServices must run once before Services is read: until then Services is null, and a
 * second call throws. Each controller is given the container while it is still being filled, so a
 * lookup in its constructor finds only services registered before it or held by the parent.
 * Settings are loaded first and the site manager's culture info second. The window position is
 * centred in the work area, and the setting view models are bound to their controller only after
 * both exist.
 */
using ElvaRia.Desktop.Controllers;
using ElvaRia.Desktop.Controllers.Commands;
using System;
using System.ComponentModel.Design;
using System.Windows;

namespace ElvaRia.Desktop {
    /// <summary>
    /// Instantiates and exposes a service provider for the 
    /// entire UI library.
    /// Usage:
    /// UiServiceProvider.InitializeServices(sp);
    /// UiServiceProvider.Services.GetService(typeof(T));
    /// </summary>
    internal static class UiServiceProvider {
        /// <summary>
        /// UI services context.
        /// </summary>
        private static ServiceContainer services;

        /// <summary>
        /// Get the global service context for ElvaRia.UI.
        /// </summary>
        public static IServiceProvider Services {
            // Returns null before InitializeServices has run, so calling the typed GetService<T>
            // extension on it then throws NullReferenceException, because the extension calls
            // GetService on the provider.
            get {
                return UiServiceProvider.services;
            }
        }

        /// <summary>
        /// Initialize in the beginning upon app launches, only once.
        /// </summary>
        public static void InitializeServices(IServiceProvider parentProvider) {
            // Without this guard a second call would replace the container, and controllers
            // already built would keep a reference to the old one.
            if (services != null) {
                throw new Exception("Service has been initialized.");
            }

            // Lookups this container cannot answer fall through to parentProvider, so services the
            // caller registered stay reachable through Services.
            services = new ServiceContainer(parentProvider);

            // Setting
            SettingController settingController = new SettingController(services);
            // AddService throws ArgumentException if a type is already registered, so each type
            // may appear only once in this method. SettingController is registered before every
            // other service is created, so later constructors can reach it.
            services.AddService(typeof(SettingController), settingController);
            // Load all settings into entities.
            settingController.InitializeSettings();

            // Online site
            OnlineSiteManager onlineSiteManager = new OnlineSiteManager(services);
            services.AddService(typeof(OnlineSiteManager), onlineSiteManager);
            // Runs after InitializeSettings, so settings are already loaded when culture info is
            // set up.
            onlineSiteManager.InitializeCultureInfo();

            // Online Site Authenticator
            OnlineWebViewAuthenticator onlineWebViewAuthenticator = new OnlineWebViewAuthenticator(services);
            // The services from here through SignInViewSsoUrlValidator are only constructed and
            // registered, with no initialise call, so their order matters only for lookups their
            // constructors make.
            services.AddService(typeof(OnlineWebViewAuthenticator), onlineWebViewAuthenticator);

            // URL validator
            UrlValidator urlValidator = new UrlValidator(services);
            services.AddService(typeof(UrlValidator), urlValidator);

            // SSO URL validator
            SsoUrlValidator ssoUrlValidator = new SsoUrlValidator(services);
            services.AddService(typeof(SsoUrlValidator), ssoUrlValidator);

            // SSO URL retriever.
            SsoUrlRetriever ssoUrlRetriever = new SsoUrlRetriever(services);
            services.AddService(typeof(SsoUrlRetriever), ssoUrlRetriever);

            // Web browser - URL searcher
            WebBrowserViewUrlSearcher webBrowserViewUrlSearcher = new WebBrowserViewUrlSearcher(services);
            services.AddService(typeof(WebBrowserViewUrlSearcher), webBrowserViewUrlSearcher);

            // School searcher
            SchoolSearcher schoolSearcher = new SchoolSearcher(services);
            services.AddService(typeof(SchoolSearcher), schoolSearcher);

            // Sign In web browser URL validator
            SignInViewSsoUrlValidator signInViewSsoUrlValidator = new SignInViewSsoUrlValidator(services);
            services.AddService(typeof(SignInViewSsoUrlValidator), signInViewSsoUrlValidator);

            // Main Window
            Rect workingArea = SystemParameters.WorkArea;
            // WorkArea excludes the taskbar; the int casts drop any fraction, e.g. a width of
            // 1919.5 becomes 1919.
            int screenWidth = (int)workingArea.Width;
            int screenHeight = (int)workingArea.Height;
            // Centres a 897x600 window in the work area. Example: 1920x1040 at (0, 0) gives x =
            // (1920 - 897) / 2 = 511 and y = (1040 - 600) / 2 = 220; a taskbar on the left or top
            // moves the work area and the window with it. If the work area is smaller than the
            // window, the position is clamped to its left or top. For a width of 800 at 0:
            // (800 - 897) / 2 = -48, which overflows Right, so x becomes -97 and then 0.
            int xPos = (int)workingArea.Left + (screenWidth - 897) / 2;
            // With these casts the clamp is reached only when the work area is narrower than the
            // 897-pixel window.
            if (xPos + 897 > workingArea.Right) {
                xPos = (int)workingArea.Right - 897;
                if (xPos < workingArea.Left) { xPos = (int)workingArea.Left; }
            }
            // Same rule as x; at exactly the top the result is the top either way.
            int yPos = (int)workingArea.Top + (screenHeight - 600) / 2;
            if (yPos + 600 > workingArea.Bottom) {
                yPos = (int)workingArea.Bottom - 600;
                if (yPos <= workingArea.Top) { yPos = (int)workingArea.Top; }
            }
            // Start-up window state: the sign-in view, a fixed 897x600 size that matches the
            // centring above, and a settings toggle command that receives the container.
            MainWindowViewModel mainWindowViewModel = new MainWindowViewModel() {
                CurrentViewName = "SignInView",
                BackgroundColor = MainWindowStyles.DEFAULT_BACKGROUND,
                ResizeMode = ResizeMode.CanMinimize,
                ShowCloseButton = true,
                ShowMaxRestoreButton = true,
                ShowMinButton = true,
                ShowTitleBar = true,
                WindowState = WindowState.Normal,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowXPosition = xPos,
                WindowYPosition = yPos,
                WindowWidth = 897,
                WindowHeight = 600,
                RightCommandPanelVisibility = Visibility.Visible,
                // FlyOut
                ToggleSettingViewCommand = new ToggleSettingViewCommand(services)
            };

            services.AddService(typeof(MainWindowViewModel), mainWindowViewModel);

            // Sign In view.
            SignInViewModel signInViewModel = new SignInViewModel() {
                OnlineLogInPanelVisibility = Visibility.Visible,
                SignInOnlineActionControlEnableStatus = true,
                OnlineSsoConjunctionPanelVisibility = Visibility.Visible,
                SsoLoginInputDisplayPanelVisibility = Visibility.Visible,
                SsoLoginEmailPanelVisibility = Visibility.Visible,
                SelectedSchoolPanelVisibility = Visibility.Hidden,
                ClearSelectedSchoolControlVisibility = Visibility.Visible,
                SearchInProgressPanelVisibility = Visibility.Collapsed,
                SearchResultPanelVisibility = Visibility.Collapsed,
                SearchResultVisibility = Visibility.Collapsed,
                SearchResultSummaryVisibility = Visibility.Collapsed,
                SignInSsoActionControlTitle = Resources.uistrings.signinsso,
                SignInSsoActionControlEnableStatus = true,
                SignInSsoActionInProgressIndicatorVisibility = Visibility.Hidden,
                SignInErrorMessage = null,
                SignInErrorMessageVisibility = Visibility.Collapsed
            };
            // Hidden keeps an element's layout space while Collapsed gives it up, so the
            // selected-school panel and the SSO progress indicator reserve room before they
            // appear, while the search panels and error message take none until shown.
            services.AddService(typeof(SignInViewModel), signInViewModel);

            // VersionDisplay becomes the text "Version " followed by the product version that
            // Windows Forms reads from the running assembly.
            SettingViewModel settingViewModel = new SettingViewModel() {
                ViewOpened = false,
                VersionDisplay = string.Format("Version {0}", System.Windows.Forms.Application.ProductVersion)
            };
            services.AddService(typeof(SettingViewModel), settingViewModel);

            AccountSettingViewModel accountSettingViewModel = new AccountSettingViewModel() {
                AccountVisibility = Visibility.Collapsed
            };
            services.AddService(typeof(AccountSettingViewModel), accountSettingViewModel);

            SsoSettingViewModel ssoSettingViewModel = new SsoSettingViewModel() {
                SsoVisibility = Visibility.Collapsed
            };
            services.AddService(typeof(SsoSettingViewModel), ssoSettingViewModel);

            // Of the three setting sections only the region section starts visible; the account
            // and SSO sections start collapsed.
            RegionSettingViewModel regionSettingViewModel = new RegionSettingViewModel() {
                RegionVisibility = Visibility.Visible
            };
            services.AddService(typeof(RegionSettingViewModel), regionSettingViewModel);

            // Browser view.
            BrowserViewModel browserViewModel = new BrowserViewModel() {
                CurrentViewName = "BrowserBlankView",
                HideScriptErrors = true
            };
            // The browser starts on its blank view with script error dialogs suppressed.
            services.AddService(typeof(BrowserViewModel), browserViewModel);

            // Setting view-model controller.
            SettingViewModelController settingViewModelController = new SettingViewModelController(services);
            services.AddService(typeof(SettingViewModelController), settingViewModelController);
            // Binding runs only once the controller is registered and all three setting view
            // models exist, and it passes the same instances that are registered in the container,
            // so changes the controller makes are seen by anyone who looks them up.
            settingViewModelController.BindAccountSettingViewModel(accountSettingViewModel);
            settingViewModelController.BindSsoSettingViewModel(ssoSettingViewModel);
            settingViewModelController.BindRegionSettingViewModel(regionSettingViewModel);


            // JavaScript handler.
            WebBrowserJavaScriptController webBrowserJavaScriptController = new WebBrowserJavaScriptController(services);
            services.AddService(typeof(WebBrowserJavaScriptController), webBrowserJavaScriptController);
            // One controller instance is both registered and set as the browser view model's
            // script handler, so both routes reach the same object and its state.
            browserViewModel.JavaScriptHandler = webBrowserJavaScriptController;
        }

        // For a list of new settings please check:
        // http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation
        public static void InitializeWebBrowserEmulation() {
            // Nothing changes when the installed browser's major version is below
            // MIN_BROWSER_VERSION.
            int targetVersion = WebBrowserUtility.GetInternetExplorerMajorVersion();
            if (targetVersion >= DefaultSettingValues.MIN_BROWSER_VERSION) {
                // The setting is keyed by the executable's file name: the full path in the first
                // command-line argument is reduced to its name and extension.
                string appName = System.IO.Path.GetFileName(System.Environment.GetCommandLineArgs()[0]);
                int currentVersion = WebBrowserUtility.GetEmulationVersion(targetVersion);
                int emulationVersion = WebBrowserUtility.GetProgramEmulationVersion(appName);
                // The value GetEmulationVersion derives from the installed version is compared
                // with the one stored for this program, and a write happens only when they differ,
                // so later launches with an unchanged browser skip it.
                if (currentVersion != emulationVersion) {
                    WebBrowserUtility.SetProgramEmulationVersion(appName, targetVersion);
                }
            }
        }

        public static void InitializeWebBrowserUserAgent() {
            // Customize Web browser's User agent.
            // References:
            // http://stackoverflow.com/questions/9314567/how-do-i-identify-a-wpf-webbrowser-control-with-google-analytics
            // http://stackoverflow.com/questions/20498289/setting-user-agent-using-webbrowser-class
            // http://msdn.microsoft.com/en-us/library/ms537503.aspx
            string customUserAgent = Resources.onlinesites.userAgent;
            string systemUserAgent = WebBrowserUtility.GetSystemUserAgent();
            // The custom token follows the system string after one space, e.g. "A" and "B" give "A
            // B", and that combined string is what SetUserAgent receives.
            string totalUserAgent = string.Format("{0} {1}", systemUserAgent, customUserAgent);
            WebBrowserUtility.SetUserAgent(totalUserAgent);
        }
    }
}
