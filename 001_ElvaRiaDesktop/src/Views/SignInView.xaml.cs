namespace ElvaRia.Desktop.Views
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using ElvaRia.Desktop.Controllers;
    using ElvaRia.Desktop.Resources;

    using MahApps.Metro.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    public partial class SignInView
    {
        #region Fields

        /// <summary>
        /// The result of last search is saved to this field.
        /// </summary>
        private List<SchoolSso> lastSearchResult;

        /// <summary>
        /// The selected from search result is saved to this field.
        /// </summary>
        private SchoolSso lastSelectedResult;

        #endregion

        #region Constructors and Destructors
        public SignInView()
        {
            InitializeComponent();
            BindDataContext();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the Loaded event of the MetroContentControl control.
        /// Navigates to the browser view at once if a log in method was saved previously.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MetroContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var settings = services.GetService<SettingController>();
            // Reads the method after the constructor's InitializeSsoContentDefault may have
            // rewritten it. Any other value, such as Default, leaves the sign-in view on screen.
            var logInMethod = settings.GetLogInMethod();
            switch (logInMethod)
            {
                case LogInMethods.Direct:
                    NavigateToBrowserViewDirectly();
                    break;
                case LogInMethods.SSO:
                case LogInMethods.UniqueSso:
                    // Goes ahead without validating the URL again. It relies on lastSelectedResult
                    // set during BindDataContext or on a valid saved e-mail, and otherwise stays
                    // on this view.
                    NavigateToBrowserViewViaSso();
                    break;
            }
        }

        /// <summary>
        /// When [click online] button clicked, navigates to BrowserView with a direct URL.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSignInOnline_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens before Direct is saved. With Direct stored, the Loaded handler
            // later goes to the browser view without showing the sign-in choices.
            NavigateToBrowserViewDirectly();

            var services = UiServiceProvider.Services;
            var settings = services.GetService<SettingController>();
            settings.SetLogInMethod(LogInMethods.Direct);
        }

        /// <summary>
        /// Handles the GotFocus event of the txtSsoLogin control, to show past search result if any.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtSsoLogin_GotFocus(object sender, RoutedEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.ShowSchoolList = true;
        }

        /// <summary>
        /// Handles the LostFocus event of the txtSsoLogin control, to close displayed past search result.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtSsoLogin_LostFocus(object sender, RoutedEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.ShowSchoolList = false;
            viewModel.SearchResultVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the LostKeyboardFocus event of the txtSsoLogin control, to close displayed search result.
        /// This method is to solve the problem that clicking on radio button doesn't causing LostFocus event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void txtSsoLogin_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.ShowSchoolList = false;
            viewModel.SearchResultVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the KeyUp event of the txtSsoLogin control, to search immediately when press enter key was performed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void txtSsoLogin_KeyUp(object sender, KeyEventArgs e)
        {
            // Repeated key events from holding Enter are ignored, so one press starts one search.
            if (e.Key == Key.Return && e.IsRepeat == false)
            {
                SearchSchools();
            }
        }

        /// <summary>
        /// Clears the sign in error message when the text changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs" /> instance containing the event data.</param>
        private void txtSsoLogin_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            // Any edit clears a previous validation error.
            viewModel.SignInErrorMessage = null;
            viewModel.SignInErrorMessageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the btnClearSelectedSchool button, to revert to email input mode.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClearSelectedSchool_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected school, the next SSO sign-in uses the typed e-mail only.
            this.lastSelectedResult = null;

            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.SsoLoginEmailPanelVisibility = Visibility.Visible;
            // Hidden rather than Collapsed keeps the panel's size in the Grid cell it shares with
            // the e-mail box, so the layout does not jump when switching.
            viewModel.SelectedSchoolPanelVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts validating the SSO URL of the selected school or entered email.
        /// If the URL is valid, <c>BrowserView</c> is displayed. 
        /// If the URL is invalid, an error message is displayed, prompting user try again. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSignInSso_Click(object sender, RoutedEventArgs e)
        {
            NavigateToOnlineViaSso();
        }

        /// <summary>
        /// Binds the data context.
        /// </summary>
        private void BindDataContext()
        {
            var services = UiServiceProvider.Services;
            // Without a service provider the view gets no DataContext and no handlers are
            // attached.
            if (services == null)
            {
                return;
            }

            // Runs before the DataContext and the PropertyChanged handler are attached, so setting
            // SsoLoginEmail inside it does not start a school search. The login method it writes
            // is already stored when the Loaded handler reads it.
            InitializeSsoContentDefault();

            var viewModel = services.GetService<SignInViewModel>();
            this.DataContext = viewModel;
            viewModel.PropertyChanged += signInViewModel_PropertyChanged;

            var settingViewModel = services.GetService<SettingViewModel>();
            settingViewModel.PropertyChanged += settingViewModel_PropertyChanged;

            var schoolSearcher = services.GetService<SchoolSearcher>();
            schoolSearcher.SearchStarted += schoolSearcher_SearchStarted;
            schoolSearcher.SearchCompleted += schoolSearcher_SearchCompleted;
            schoolSearcher.SearchAborted += schoolSearcher_SearchAborted;

            var urlvalidator = services.GetService<SignInViewSsoUrlValidator>();
            urlvalidator.ValidationStarted += signInViewSsoUrlValidator_ValidationStarted;
            urlvalidator.ValidationCompleted += signInViewSsoUrlValidator_ValidationCompleted;
            urlvalidator.ValidationAborted += signInViewSsoUrlValidator_ValidationAborted;

            // lastSearchResult can only have been set by InitializeSsoContentDefault above.
            // Selecting index 0 after the handler is attached lets signInViewModel_PropertyChanged
            // take the single saved school as lastSelectedResult. The Loaded handler's SSO path
            // then uses that school.
            if (this.lastSearchResult != null)
            {
                viewModel.SearchResultSelectedSchoolIndex = 0;
            }
        }

        /// <summary>
        /// The UI content to display the initial SSO setting.
        /// </summary>
        private void InitializeSsoContent()
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            var settings = services.GetService<SettingController>();
            var ssoUrlEnabled = settings.GetSsoEnableStatus();
            if (ssoUrlEnabled)
            {
                var ssoUrl = settings.GetSsoUrl();
                if (!string.IsNullOrEmpty(ssoUrl))
                {
                    string schoolId = null;
                    string schoolName = null;
                    var schoolSsoUrl = settings.GetSchoolSsoSsoUrl();
                    if (string.Compare(ssoUrl, schoolSsoUrl, true) == 0)
                    {
                        schoolId = settings.GetSchoolSsoSchoolId();
                        schoolName = settings.GetSchoolSsoSchoolName();
                    }

                    if (string.IsNullOrEmpty(schoolName))
                    {
                        schoolName = "Single Sign On login";
                    }

                    var savedValue = new SchoolSso { Id = schoolId, Name = schoolName, SsoUrl = schoolSsoUrl };
                    var searchResults = new List<SchoolSso> { savedValue };
                    this.lastSearchResult = searchResults;
                    viewModel.SearchResultSchoolNames = searchResults.Select(s => s.Name).ToList();
                }
            }

            var accountEmail = settings.GetAccountEmail();
            viewModel.SsoLoginEmail = accountEmail;
        }

        /// <summary>
        /// The UI content to display the initial SSO setting.
        /// </summary>
        private void InitializeSsoContentDefault()
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            var settings = services.GetService<SettingController>();

            var currentLoginMethod = LogInMethods.Default;
            var defaultSearchResult = GetDisplayedSchoolSso();
            if (defaultSearchResult != null)
            {
                var searchResults = new List<SchoolSso> { defaultSearchResult };
                this.lastSearchResult = searchResults;
                viewModel.SearchResultSchoolNames = searchResults.Select(s => s.Name).ToList();

                // A unique access point hides the online button, the "or" text and the whole SSO
                // input panel, so no other sign-in path can be chosen on this view.
                if (defaultSearchResult.UniqueAccessPoint)
                {
                    viewModel.OnlineLogInPanelVisibility = Visibility.Collapsed;
                    viewModel.OnlineSsoConjunctionPanelVisibility = Visibility.Collapsed;
                    viewModel.SsoLoginInputDisplayPanelVisibility = Visibility.Collapsed;

                    currentLoginMethod = LogInMethods.UniqueSso;
                }
            }

            var accountEmail = settings.GetAccountEmail();
            viewModel.SsoLoginEmail = accountEmail;

            // When the default portal is the unique access point, UniqueSso is always stored, so
            // Loaded goes straight to it. Otherwise a stored UniqueSso is reset to Default, and
            // Loaded no longer skips this view for a portal that is not the unique access point.
            // Direct and SSO are kept as stored.
            if (currentLoginMethod == LogInMethods.UniqueSso)
            {
                settings.SetLogInMethod(currentLoginMethod);
            }
            else
            {
                var logInMethod = settings.GetLogInMethod();
                if (logInMethod == LogInMethods.UniqueSso)
                {
                    settings.SetLogInMethod(currentLoginMethod);
                }
            }
        }

        /// <summary>
        /// Gets the SSO URL on which will be viewed when display browser without navigating target URL.
        /// </summary>
        /// <returns>The SSO URL to be displayed, or null.</returns>
        private SchoolSso GetDisplayedSchoolSso()
        {
            var services = UiServiceProvider.Services;
            var settings = services.GetService<SettingController>();
            var defaultSsoEnabled = settings.GetDefaultSsoEnabledStatus();
            var defaultSsoUniqueAccessPoint = settings.GetDefaultSsoUrlUniqueAccessPointStatus();
            var defaultSsoUrl = settings.GetDefaultSsoUrl();
            var ssoUrlEnabled = settings.GetSsoEnableStatus();
            var ssoUrl = settings.GetSsoUrl();

            // Order of precedence: first the default portal when it is the unique access point,
            // then the saved SSO URL, then the default portal. The default portal is used only
            // when no valid account e-mail is saved. Otherwise the result is null.
            if (defaultSsoUniqueAccessPoint)
            {
                if (defaultSsoEnabled && !string.IsNullOrEmpty(defaultSsoUrl))
                {
                    var searchResult = new SchoolSso
                                           {
                                               Id = null, 
                                               Name = "School Single Sign On login portal", 
                                               SsoUrl = defaultSsoUrl, 
                                               UniqueAccessPoint = true
                                           };
                    return searchResult;
                }
            }

            if (ssoUrlEnabled && !string.IsNullOrEmpty(ssoUrl))
            {
                string schoolId = null;
                string schoolName = null;
                var schoolSsoUrl = settings.GetSchoolSsoSsoUrl();
                // Compared ignoring case, so "X/SSO" and "x/sso" match. The saved school's id and
                // name are used only on a match; otherwise the entry has a null id and a generic
                // name.
                if (string.Compare(ssoUrl, schoolSsoUrl, true) == 0)
                {
                    schoolId = settings.GetSchoolSsoSchoolId();
                    schoolName = settings.GetSchoolSsoSchoolName();
                }

                if (string.IsNullOrEmpty(schoolName))
                {
                    schoolName = "Single Sign On login";
                }

                var searchResult = new SchoolSso { Id = schoolId, Name = schoolName, SsoUrl = ssoUrl };
                return searchResult;
            }

            var accountEmail = settings.GetAccountEmail();
            // With a valid saved e-mail the non-unique default portal is not offered, and null is
            // returned.
            if (string.IsNullOrEmpty(accountEmail) || !StringUtil.IsValidEmailAddress(accountEmail))
            {
                if (defaultSsoEnabled && !string.IsNullOrEmpty(defaultSsoUrl))
                {
                    var searchResult = new SchoolSso
                                           {
                                               Id = null, 
                                               Name = "School Single Sign On login portal", 
                                               SsoUrl = defaultSsoUrl
                                           };
                    return searchResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Search schools based on the email address already entered.
        /// </summary>
        private void SearchSchools()
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            var email = viewModel.SsoLoginEmail;
            // An empty e-mail hides the progress and result panels. An invalid one returns without
            // touching them, so the last result stays until a valid address is typed. Every
            // keystroke reaches here through SsoLoginEmail, and Enter searches again.
            if (string.IsNullOrEmpty(email))
            {
                viewModel.SearchInProgressPanelVisibility = Visibility.Collapsed;
                viewModel.SearchResultPanelVisibility = Visibility.Collapsed;
                return;
            }

            if (!StringUtil.IsValidEmailAddress(email))
            {
                return;
            }

            var schoolSearcher = services.GetService<SchoolSearcher>();
            schoolSearcher.BeginSearch(email);
        }

        /// <summary>
        /// Navigates to the browser view via SSO without validating the SSO URL online.
        /// </summary>
        private void NavigateToOnlineViaSsoWithoutValidation()
        {
            var services = UiServiceProvider.Services;

            var viewModel = services.GetService<SignInViewModel>();
            var email = viewModel.SsoLoginEmail;
            var selectedSchool = this.lastSelectedResult;
            if (selectedSchool != null)
            {
                var settings = services.GetService<SettingController>();
                settings.SetSchoolSsoSchoolId(selectedSchool.Id);
                settings.SetSchoolSsoSchoolName(selectedSchool.Name);
                settings.SetSchoolSsoSsoUrl(selectedSchool.SsoUrl);

                var skipSsoTextbox = false;
                var ssoUniqueAccessPoint = settings.GetDefaultSsoUrlUniqueAccessPointStatus();
                var defaultSsoEnabled = settings.GetDefaultSsoEnabledStatus();
                var defaultSsoUrl = settings.GetDefaultSsoUrl();
                if (ssoUniqueAccessPoint)
                {
                    if (defaultSsoEnabled && !string.IsNullOrEmpty(defaultSsoUrl))
                    {
                        skipSsoTextbox = true;
                    }
                }

                var svm = services.GetService<SsoSettingViewModel>();
                if (!skipSsoTextbox)
                {
                    svm.SsoVisibility = Visibility.Visible;
                }

                svm.SsoUrlEnabled = true;
                svm.SsoUrl = selectedSchool.SsoUrl;

                var avm = services.GetService<AccountSettingViewModel>();
                if (!skipSsoTextbox)
                {
                    avm.AccountVisibility = Visibility.Visible;
                }

                avm.EmailAddress = email;
            }
            else if (StringUtil.IsValidEmailAddress(email))
            {
                var svm = services.GetService<SsoSettingViewModel>();
                svm.SsoVisibility = Visibility.Visible;
                svm.SsoUrlEnabled = false;

                var avm = services.GetService<AccountSettingViewModel>();
                avm.AccountVisibility = Visibility.Visible;
                avm.EmailAddress = email;
            }
            else
            {
                return;
            }

            var mvm = services.GetService<MainWindowViewModel>();
            mvm.ResizeMode = ResizeMode.CanResizeWithGrip;
            mvm.CurrentViewName = "WebBrowserView";
            mvm.WindowWidth = 1125;
            mvm.WindowHeight = 800;

            var settingController = services.GetService<SettingViewModelController>();
            settingController.ResetSettingChangeStatus();
            settingController.RequestApplyingSettings();
        }

        /// <summary>
        /// Navigates to the browser view via SSO.
        /// </summary>
        private void NavigateToOnlineViaSso()
        {
            var services = UiServiceProvider.Services;

            var viewModel = services.GetService<SignInViewModel>();
            var validator = services.GetService<SignInViewSsoUrlValidator>();
            // The online button, the clear button and the SSO button stay disabled while
            // validation runs, so the selection cannot change during it. ValidationAborted and
            // NavigateToBrowserViewViaSso enable them again.
            viewModel.SignInOnlineActionControlEnableStatus = false;
            viewModel.ClearSelectedSchoolControlVisibility = Visibility.Collapsed;
            viewModel.SignInSsoActionControlEnableStatus = false;
            viewModel.SignInErrorMessage = null;
            viewModel.SignInErrorMessageVisibility = Visibility.Collapsed;

            var email = viewModel.SsoLoginEmail;
            var selectedSchool = this.lastSelectedResult;
            // Default means no school was chosen. The validator then gets only the e-mail, and
            // selectedSchool is passed as null.
            var ssoUrlSource = SsoUrlSources.Default;
            if (selectedSchool != null)
            {
                if (selectedSchool.UniqueAccessPoint)
                {
                    ssoUrlSource = SsoUrlSources.ManualUniqueAccess;
                }
                else
                {
                    ssoUrlSource = SsoUrlSources.OnlineEmailSchool;
                }
            }
            
            validator.BeginValidation(ssoUrlSource, selectedSchool, email);
        }

        /// <summary>
        /// Navigates to the browser view via direct login method.
        /// </summary>
        private void NavigateToBrowserViewDirectly()
        {
            var services = UiServiceProvider.Services;

            {
                // Direct sign-in clears the account e-mail and turns SSO off in the settings.
                var avm = services.GetService<AccountSettingViewModel>();
                avm.AccountVisibility = Visibility.Visible;
                avm.EmailAddress = null;
            }

            {
                var svm = services.GetService<SsoSettingViewModel>();
                svm.SsoVisibility = Visibility.Visible;
                svm.SsoUrlEnabled = false;
            }

            var mainWindowViewModel = services.GetService<MainWindowViewModel>();
            mainWindowViewModel.ResizeMode = ResizeMode.CanResizeWithGrip;
            mainWindowViewModel.CurrentViewName = "WebBrowserView";
            mainWindowViewModel.WindowWidth = 1125;
            mainWindowViewModel.WindowHeight = 800;

            // Move window position if it is outside screen
            var screen = System.Windows.Forms.Screen.FromHandle(
                new System.Windows.Interop.WindowInteropHelper(
                    (Window)mainWindowViewModel.WindowObject).Handle);
            var screenBounds = screen.WorkingArea;
            // Keeps the 1125 by 800 window inside the working area. Example: bottom 1040 and Y 400
            // give 400 + 800 = 1200 > 1040, so Y becomes 240. A working area less than 800 high
            // gives a negative fit, which is clamped to 0.
            if (screenBounds.Bottom < mainWindowViewModel.WindowYPosition + 800)
            {
                var fit = screenBounds.Bottom - 800;
                mainWindowViewModel.WindowYPosition = fit >= 0 ? fit : 0;
            }

            // Same rule horizontally with the 1125 width. Example: right 1920 and X 1000 give 2125
            // > 1920, so X becomes 795.
            if (screenBounds.Right < mainWindowViewModel.WindowXPosition + 1125)
            {
                var fit = screenBounds.Right - 1125;
                mainWindowViewModel.WindowXPosition = fit >= 0 ? fit : 0;
            }

            var settingController = services.GetService<SettingViewModelController>();
            settingController.ResetSettingChangeStatus();
            settingController.RequestApplyingSettings();
        }
        
        /// <summary>
        /// Navigates to the browser view via SSO, without any clicking.
        /// </summary>
        private void NavigateToBrowserViewViaSso()
        {
            var services = UiServiceProvider.Services;

            var viewModel = services.GetService<SignInViewModel>();
            // Restores the controls disabled by NavigateToOnlineViaSso first, so they are usable
            // again if this method returns early below.
            viewModel.SignInOnlineActionControlEnableStatus = true;
            viewModel.ClearSelectedSchoolControlVisibility = Visibility.Visible;
            viewModel.SignInSsoActionControlTitle = uistrings.signinsso;
            viewModel.SignInSsoActionControlEnableStatus = true;
            viewModel.SignInSsoActionInProgressIndicatorVisibility = Visibility.Collapsed;

            var email = viewModel.SsoLoginEmail;
            var selectedSchool = this.lastSelectedResult;
            if (selectedSchool != null)
            {
                // The chosen school is saved so GetDisplayedSchoolSso can match it against the SSO
                // URL on the next start and show its name.
                var settings = services.GetService<SettingController>();
                settings.SetSchoolSsoSchoolId(selectedSchool.Id);
                settings.SetSchoolSsoSchoolName(selectedSchool.Name);
                settings.SetSchoolSsoSsoUrl(selectedSchool.SsoUrl);

                var skipSsoTextbox = false;
                var ssoUniqueAccessPoint = settings.GetDefaultSsoUrlUniqueAccessPointStatus();
                var defaultSsoEnabled = settings.GetDefaultSsoEnabledStatus();
                var defaultSsoUrl = settings.GetDefaultSsoUrl();
                // With a unique access point the SSO and account sections of the settings are not
                // made visible, but the URL and e-mail are still applied.
                if (ssoUniqueAccessPoint)
                {
                    if (defaultSsoEnabled && !string.IsNullOrEmpty(defaultSsoUrl))
                    {
                        skipSsoTextbox = true;
                    }
                }

                var svm = services.GetService<SsoSettingViewModel>();
                if (!skipSsoTextbox)
                {
                    svm.SsoVisibility = Visibility.Visible;
                }

                svm.SsoUrlEnabled = true;
                svm.SsoUrl = selectedSchool.SsoUrl;

                var avm = services.GetService<AccountSettingViewModel>();
                if (!skipSsoTextbox)
                {
                    avm.AccountVisibility = Visibility.Visible;
                }

                avm.EmailAddress = email;
            }
            else if (StringUtil.IsValidEmailAddress(email))
            {
                var svm = services.GetService<SsoSettingViewModel>();
                svm.SsoVisibility = Visibility.Visible;
                svm.SsoUrlEnabled = false;
                
                var avm = services.GetService<AccountSettingViewModel>();
                avm.AccountVisibility = Visibility.Visible;
                avm.EmailAddress = email;
            }
            else
            {
                // With neither a school nor a valid e-mail, the sign-in view stays and no error
                // message is shown.
                return;
            }

            var mainWindowViewModel = services.GetService<MainWindowViewModel>();
            // This method is reached from the validator's ValidationCompleted event as well as
            // from Loaded. Here the window changes go through DispatchUtil.Dispatch, unlike the
            // direct path.
            DispatchUtil.Dispatch(
                () =>
                    {
                        mainWindowViewModel.ResizeMode = ResizeMode.CanResizeWithGrip;
                        mainWindowViewModel.CurrentViewName = "WebBrowserView";
                        mainWindowViewModel.WindowWidth = 1125;
                        mainWindowViewModel.WindowHeight = 800;
                    });    

            var settingController = services.GetService<SettingViewModelController>();
            settingController.ResetSettingChangeStatus();
            settingController.RequestApplyingSettings();
        }

        /// <summary>
        /// Searches schools again when the setting view is closed while the sign in view is displayed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void settingViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ViewOpened":
                    var services = UiServiceProvider.Services;
                    var settingVM = services.GetService<SettingViewModel>();
                    // Acts only when the settings view closes while this view is current. The
                    // search then runs again with the current e-mail.
                    if (!settingVM.ViewOpened)
                    {
                        var mwvm = services.GetService<MainWindowViewModel>();
                        if (mwvm.CurrentViewName == "SignInView")
                        {
                            this.SearchSchools();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Searches schools when the email changes and displays the school selected from the search result.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void signInViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SsoLoginEmail":
                    SearchSchools();
                    break;
                case "SearchResultSelectedSchoolIndex":
                    var viewModel = (SignInViewModel)sender;
                    var selectedIndex = viewModel.SearchResultSelectedSchoolIndex;
                    // -1 means nothing is selected and is skipped. The count check guards against
                    // an index beyond the end of lastSearchResult.
                    if (selectedIndex >= 0)
                    {
                        viewModel.SearchResultSummaryVisibility = Visibility.Hidden;
                        viewModel.SearchResultPanelVisibility = Visibility.Collapsed;
                        if (this.lastSearchResult.Count > selectedIndex)
                        {
                            this.lastSelectedResult = this.lastSearchResult[selectedIndex];
                            viewModel.SelectedSchoolPanelVisibility = Visibility.Visible;
                            viewModel.SsoLoginEmailPanelVisibility = Visibility.Hidden;
                            viewModel.SelectedSchoolName = this.lastSelectedResult.Name;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Displays progress indicator while searching schools with email address.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.SchoolSearchEventArgs" /> instance containing the event data.</param>
        private void schoolSearcher_SearchStarted(object sender, SchoolSearchEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.SearchInProgressPanelVisibility = Visibility.Visible;
            viewModel.SearchResultPanelVisibility = Visibility.Collapsed;
            viewModel.SelectedSchoolPanelVisibility = Visibility.Hidden;
            viewModel.SsoLoginEmailPanelVisibility = Visibility.Visible;
            // Set to -1 before the lists are cleared. The PropertyChanged handler ignores negative
            // indexes, so this reset selects nothing from the old result.
            viewModel.SearchResultSelectedSchoolIndex = -1;
            if (viewModel.SearchResultSchoolNames != null)
            {
                viewModel.SearchResultSchoolNames.Clear();
            }

            if (this.lastSearchResult != null)
            {
                this.lastSearchResult = null;
            }
        }

        /// <summary>
        /// Hides the progress indicator and displays the schools list as search result.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.SchoolSearchEventArgs" /> instance containing the event data.</param>
        private void schoolSearcher_SearchCompleted(object sender, SchoolSearchEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.SearchInProgressPanelVisibility = Visibility.Collapsed;
            viewModel.SearchResultPanelVisibility = Visibility.Visible;
            viewModel.SelectedSchoolPanelVisibility = Visibility.Hidden;
            viewModel.SsoLoginEmailPanelVisibility = Visibility.Visible;

            // e.Result is enumerated here, by ToList and by Count below, so it must yield the same
            // items in the same order each time.
            viewModel.SearchResultSchoolNames = e.Result.Select(s => s.Name).ToList();
            var searchResultCount = viewModel.SearchResultSchoolNames.Count;
            if (searchResultCount <= 0)
            {
                // With zero matches only the summary text is shown. With one or more, the summary
                // is collapsed and the list is shown.
                viewModel.SearchResultSummary = "No school is found.";
                viewModel.SearchResultSummaryVisibility = Visibility.Visible;
                viewModel.SearchResultVisibility = Visibility.Collapsed;
                viewModel.ShowSchoolList = false;
            }
            else if (searchResultCount == 1)
            {
                viewModel.SearchResultSummary = "1 school is found.";
                viewModel.SearchResultSummaryVisibility = Visibility.Collapsed;
                viewModel.SearchResultVisibility = Visibility.Visible;
                viewModel.ShowSchoolList = true;
            }
            else
            {
                viewModel.SearchResultSummary = string.Format("{0} schools are found.", searchResultCount);
                viewModel.SearchResultSummaryVisibility = Visibility.Collapsed;
                viewModel.SearchResultVisibility = Visibility.Visible;
                viewModel.ShowSchoolList = true;
            }

            // Assigned after the names list and before the single-result selection below, so the
            // index the PropertyChanged handler receives refers to this list. Both lists come from
            // e.Result in the same order, so a ListBox index is also an index here.
            this.lastSearchResult = e.Result.ToList();
            if (e.Result.Count() == 1)
            {
                // A single match is selected at once. The handler then collapses the result panel
                // and shows the school name instead of the list.
                viewModel.SearchResultSelectedSchoolIndex = 0;
            }
        }

        /// <summary>
        /// Hides the progress indicator.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.SchoolSearchEventArgs" /> instance containing the event data.</param>
        private void schoolSearcher_SearchAborted(object sender, SchoolSearchEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.SearchInProgressPanelVisibility = Visibility.Collapsed;
            viewModel.SearchResultPanelVisibility = Visibility.Collapsed;
            viewModel.SelectedSchoolPanelVisibility = Visibility.Hidden;
            viewModel.SsoLoginEmailPanelVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets UI to display starting SSO URL validation.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.UrlValidationEventArgs" /> instance containing the event data.</param>
        private void signInViewSsoUrlValidator_ValidationStarted(object sender, UrlValidationEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            // A null title leaves only the progress ring showing where the SSO button title was.
            viewModel.SignInSsoActionControlTitle = null;
            viewModel.SignInSsoActionInProgressIndicatorVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Navigates to the browser view and perferms the targeted requested action.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.UrlValidationEventArgs" /> instance containing the event data.</param>
        private void signInViewSsoUrlValidator_ValidationCompleted(object sender, UrlValidationEventArgs e)
        {
            // Navigation runs before the method is saved. SSO is stored even for a unique access
            // point; InitializeSsoContentDefault turns it into UniqueSso on the next start while
            // that portal is still the unique access point.
            this.NavigateToBrowserViewViaSso();

            var services = UiServiceProvider.Services;
            var settings = services.GetService<SettingController>();
            settings.SetLogInMethod(LogInMethods.SSO);
        }

        /// <summary>
        /// Displays the error message.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElvaRia.Desktop.Controllers.UrlValidationEventArgs" /> instance containing the event data.</param>
        private void signInViewSsoUrlValidator_ValidationAborted(object sender, UrlValidationEventArgs e)
        {
            var services = UiServiceProvider.Services;
            var viewModel = services.GetService<SignInViewModel>();
            viewModel.SignInOnlineActionControlEnableStatus = true;
            viewModel.ClearSelectedSchoolControlVisibility = Visibility.Visible;
            viewModel.SignInSsoActionControlTitle = uistrings.signinsso;
            viewModel.SignInSsoActionControlEnableStatus = true;
            viewModel.SignInSsoActionInProgressIndicatorVisibility = Visibility.Collapsed;

            // The message stays until the text changes or the next sign-in attempt clears it.
            viewModel.SignInErrorMessage = e.Error.Message;
            viewModel.SignInErrorMessageVisibility = Visibility.Visible;
        }

        #endregion
    }
}
