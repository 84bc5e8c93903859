/*
 * Checks how SettingController keeps its settings. A fresh profile gets fixed defaults. Values
 * written through the setters are read back by a controller from a later Initialize. The region is
 * taken from the system culture the first time it is seen, and after that it is left alone.
 */
using System.Globalization;
using System.Threading;
using ElvaRia.Desktop.Controllers;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// The settings file that every sign-in path reads and writes.
    /// </summary>
    public class SettingTests
    {
        [Fact]
        public void ANewProfileGetsTheDefaultSettings()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var settings = test.Get<SettingController>();

                Assert.Equal("Australia", settings.GetRegionCountry());
                Assert.False(settings.GetSsoEnableStatus());
                Assert.Equal(LogInMethods.Default, settings.GetLogInMethod());
                Assert.False(settings.GetDefaultSsoEnabledStatus());
            }
        }

        [Fact]
        public void SavedSettingsAreReadByTheNextStart()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var settings = test.Get<SettingController>();
                settings.SetAccountEmail("pupil@ridgecreek.example.edu");
                settings.SetSchoolSsoSchoolName("Ridge Creek College");
                settings.SetLogInMethod(LogInMethods.UniqueSso);

                // A second Initialize builds a new container and a new SettingController, so these
                // reads come from what was saved, not from the earlier instance.
                test.Initialize();
                var next = test.Get<SettingController>();
                Assert.Equal("pupil@ridgecreek.example.edu", next.GetAccountEmail());
                Assert.Equal("Ridge Creek College", next.GetSchoolSsoSchoolName());
                Assert.Equal(LogInMethods.UniqueSso, next.GetLogInMethod());
            }
        }

        [Fact]
        public void ANewSystemCultureChoosesItsRegionOnce()
        {
            // Both cultures are saved here and restored in finally, because changing the thread's
            // culture would otherwise carry over into later tests that run on the same thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                using (var test = new TestServices())
                {
                    // The culture is set before Initialize, so loading the settings sees en-NZ and
                    // picks New Zealand instead of the default Australia.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-NZ");
                    test.Initialize();
                    var settings = test.Get<SettingController>();
                    Assert.Equal("New Zealand", settings.GetRegionCountry());

                    // The same system culture again leaves a region chosen since as it is.
                    settings.SetRegionCountry("United Kingdom");
                    test.Initialize();
                    Assert.Equal("United Kingdom", test.Get<SettingController>().GetRegionCountry());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
