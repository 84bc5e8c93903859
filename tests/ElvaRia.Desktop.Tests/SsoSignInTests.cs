/*
 * Starts SignInViewSsoUrlValidator.BeginValidation with a URL source, an optional school and an
 * email, then checks which event comes back and its arguments. A chosen school completes with that
 * school's URL unless its page answers 404. An email alone completes with the URL looked up for
 * it, or aborts with a fixed message when the email is malformed, empty or not registered. With
 * source Default and a school but no email, the school's URL itself is accepted or rejected.
 */
using ElvaRia.Desktop.Controllers;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// The sign-in view's SSO URL check, against the online service stand-in.
    /// </summary>
    public class SsoSignInTests
    {
        /// <summary>
        /// completes states which event the test expects. It is compared with which event actually
        /// came, so the same helper serves passing and aborting cases and returns the arguments
        /// either way.
        /// </summary>
        static UrlValidationEventArgs Validate(TestServices test, SsoUrlSources source, SchoolSso school, string email, bool completes)
        {
            var validator = test.Get<SignInViewSsoUrlValidator>();
            var outcome = TestServices.WaitForOutcome<UrlValidationEventArgs>(
                (completed, aborted) => { validator.ValidationCompleted += completed; validator.ValidationAborted += aborted; },
                () => validator.BeginValidation(source, school, email));
            // On a mismatch, the failure message shows the error message, if there is one.
            Assert.True(completes == outcome.Item1, outcome.Item2.Error?.Message);
            return outcome.Item2;
        }

        [Fact]
        public void AChosenSchoolCompletesWithItsSsoUrl()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var school = new SchoolSso { Id = "102", Name = "Harbour View Junior School", SsoUrl = "http://localhost:5080/sso/102" };

                var e = Validate(test, SsoUrlSources.OnlineEmailSchool, school, "pupil@harbourview.example.edu", true);

                Assert.Equal("http://localhost:5080/sso/102", e.Url);
                Assert.Equal(SsoUrlSources.OnlineEmailSchool, e.Source);
            }
        }

        [Fact]
        public void ASchoolWhoseSsoPageIsMissingAborts()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var school = new SchoolSso { Id = "999", Name = "Closed School", SsoUrl = "http://localhost:5080/sso/999" };

                // No page is served for id 999, and the abort error's message includes the 404
                // status.
                var e = Validate(test, SsoUrlSources.OnlineEmailSchool, school, "pupil@harbourview.example.edu", false);

                Assert.Contains("404", e.Error.Message);
            }
        }

        [Fact]
        public void AnEmailAloneCompletesWithTheRetrievedUrlMadeAbsolute()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                // No school is passed, so the URL comes from the email lookup. The expected value
                // includes scheme, host and port.
                var e = Validate(test, SsoUrlSources.Default, null, "pupil@ridgecreek.example.edu", true);

                Assert.Equal("http://localhost:5080/sso/201", e.Url);
            }
        }

        /// <summary>
        /// The three cases are a malformed address, an empty one and a well-formed one with no URL
        /// on record; each must abort with exactly this message.
        /// </summary>
        [Theory]
        [InlineData("pupil@@ridgecreek", "Email address format is invalid.")]
        [InlineData("", "Email address is missing.")]
        [InlineData("pupil@unregistered.example.org", "Cannot retrieve Single Sign On URL.")]
        public void AnEmailWithoutAnSsoUrlAborts(string email, string message)
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var e = Validate(test, SsoUrlSources.Default, null, email, false);

                Assert.Equal(message, e.Error.Message);
            }
        }

        [Fact]
        public void AnUntrustedSourceIsCheckedByTheService()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var known = new SchoolSso { SsoUrl = "http://localhost:5080/sso/101" };
                var unknown = new SchoolSso { SsoUrl = "http://localhost:5080/sso/unknown" };

                // The email is null here, so only the school's URL is checked: id 101 is accepted
                // as given, and the unknown path is rejected with a message that names the URL.
                Assert.Equal(known.SsoUrl, Validate(test, SsoUrlSources.Default, known, null, true).Url);
                var e = Validate(test, SsoUrlSources.Default, unknown, null, false);
                Assert.Equal("http://localhost:5080/sso/unknown is invalid.", e.Error.Message);
            }
        }
    }
}
