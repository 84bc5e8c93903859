/*
 * Exercises WebBrowserViewUrlSearcher's three outcomes and the settings toggle command against
 * services set up by TestServices. Settings are written through SettingController before each
 * search. Search waits for either event and fails the test, showing the searcher's error message,
 * when the outcome is not the expected one. The expected addresses are those of the local online
 * service on port 5080.
 */
using ElvaRia.Desktop.Controllers;
using ElvaRia.Desktop.Controllers.Commands;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// The address that the browser view opens after sign-in, from the saved settings, and the
    /// settings button's command.
    /// </summary>
    public class BrowserViewUrlTests
    {
        static UrlSearchEventArgs Search(TestServices test, bool completes)
        {
            var searcher = test.Get<WebBrowserViewUrlSearcher>();
            // The handlers are attached in the first delegate and the search is begun in the
            // second; Item1 tells whether Completed rather than Aborted came.
            var outcome = TestServices.WaitForOutcome<UrlSearchEventArgs>(
                (completed, aborted) => { searcher.SearchCompleted += completed; searcher.SearchAborted += aborted; },
                () => searcher.BeginSearch());
            Assert.True(completes == outcome.Item1, outcome.Item2.Error?.Message);
            return outcome.Item2;
        }

        [Fact]
        public void AnEnabledSsoUrlIsOpened()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var settings = test.Get<SettingController>();
                settings.SetAccountEmail("pupil@ridgecreek.example.edu");
                settings.SetSsoUrl("http://localhost:5080/sso/102");
                // Enabling SSO makes the saved URL win over the e-mail's lookup, and it is
                // reported with the OnlineEmailSchool source.
                settings.SetSsoEnableStatus(true);

                var e = Search(test, true);

                Assert.Equal("http://localhost:5080/sso/102", e.Url);
                Assert.Equal(SsoUrlSources.OnlineEmailSchool, e.Source);
            }
        }

        [Fact]
        public void TheAccountEmailsSsoUrlIsOpenedWhenSsoIsDisabled()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var settings = test.Get<SettingController>();
                // With SSO left disabled, the saved /sso/102 is ignored and the e-mail's lookup
                // answers /sso/201.
                settings.SetSsoUrl("http://localhost:5080/sso/102");
                settings.SetAccountEmail("pupil@ridgecreek.example.edu");

                var e = Search(test, true);

                Assert.Equal("http://localhost:5080/sso/201", e.Url);
                Assert.Equal(SsoUrlSources.OnlineEmail, e.Source);
            }
        }

        [Fact]
        public void AnAccountEmailWithoutAnSsoUrlAborts()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                // A domain with no registered school makes the retriever abort with its message.
                test.Get<SettingController>().SetAccountEmail("pupil@unregistered.example.org");

                var e = Search(test, false);

                Assert.Equal("Cannot retrieve Single Sign On URL.", e.Error.Message);
            }
        }

        [Fact]
        public void TheOnlineLoginSiteIsOpenedWithoutSsoOrEmail()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                // Nothing is saved, so neither SSO nor an e-mail applies and the login site itself
                // is expected.
                var e = Search(test, true);

                Assert.Equal("http://localhost:5080", e.Url);
                Assert.Equal(SsoUrlSources.Online, e.Source);
            }
        }

        [Fact]
        public void TheSettingsCommandOpensAndClosesThePanel()
        {
            using (var test = new TestServices())
            {
                // Initialize returns the provider from which the command resolves
                // SettingViewModel.
                var command = new ToggleSettingViewCommand(test.Initialize());
                var viewModel = test.Get<SettingViewModel>();

                // The first run opens the panel from its closed start, and the second closes it
                // again.
                command.Execute(null);
                Assert.True(viewModel.ViewOpened);
                command.Execute(null);
                Assert.False(viewModel.ViewOpened);
            }
        }
    }
}
